using System;
using System.Reflection;
using System.Windows.Forms;
using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
    static class Program
    {
        /// <summary>
        /// Asks for the serial until the engine accepts one or the user cancels, then runs the
        /// wizard. Argument /standalone keeps settings and reports beside the executable.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            BugReportForm.ToName = StringTable.BugReportName;
            BugReportForm.ToAddress = StringTable.BugReportAddress;
            BugReportForm.Subject = StringTable.BugReportSubject;
            BugReportForm.Build = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            MainForm.IsStandAlone = Array.IndexOf(args, "/standalone") >= 0;

            while (true)
            {
                EnterSerialForm serialForm = new EnterSerialForm();
                if (serialForm.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                if (WinSearchIndex.initialize(serialForm.Serial))
                {
                    break;
                }
                MessageBox.Show(StringTable.WrongSerial, Engine.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Application.Run(new MainForm());
        }
    }
}
