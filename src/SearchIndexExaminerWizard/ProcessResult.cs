namespace Belverex.SearchIndexExaminerWizard
{
    /// <summary>
    /// Outcome of one recovery command, or of the whole recovery; successful until set otherwise.
    /// </summary>
    class ProcessResult
    {
        public enum ResultType
        {
            rtSuccess,
            rtFail,
            rtAbort
        }

        private ResultType type = ResultType.rtSuccess;

        public ResultType Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public bool isSuccessful()
        {
            return type == ResultType.rtSuccess;
        }
    }
}
