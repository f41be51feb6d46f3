using System.Windows.Forms;

namespace Belverex.SearchIndexExaminerWizard
{
    //to show horizontal rullers to make GUI more pretty =)
    class HorizRuller : System.Windows.Forms.Label
    {
        public HorizRuller() {}

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams p = base.CreateParams;
                // Replaces the whole window style taken from the base Label instead of adding bits
                // to it.
                p.Style = 0x50000010;
                return p;
            }
        }
    }
}
