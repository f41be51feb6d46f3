using System;
using System.Resources;
using System.Windows.Forms;
using System.IO;
using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
    /// <summary>
    /// Base for wizard pages. The virtual methods default to no-ops or a null header. Events are
    /// raised without a null check, so the host must subscribe to them before a step raises any.
    /// </summary>
    class CommonStep : System.Windows.Forms.UserControl
    {
        //needed properties
        protected WizardSettings wizardSettings = null;
        /// <summary>
        /// Default until the host sets where the user came from.
        /// </summary>
        WizardSteps comeFromStep = WizardSteps.wsWelcomeScreen;

        public CommonStep()
        {
        }

        //needed virtual functions
        //get header
        public virtual StepHeader getHeader()
        {
            return null;
        }
        
        //start step custom logic
        public virtual void startStep()
        {
        }


        //ask for choosed action
        public virtual void WizardActionOccurred(WizardActions theAction)
        {
        }

        public virtual void InitWizardStep()
        {
        }

        //end of needed virtual functions

        //settings, set in main dialog !only for regular (not for step dialogs)
        public void setSettings(WizardSettings theSettings)
        {
            wizardSettings = theSettings;
        }
        

        //common functions
        //notify wizard about needed change in control appearence
        public delegate void EnableActionHandler(object sender, WizardActions action, bool enable);
        public event EnableActionHandler OnActionEnable;
        protected void RaiseEnableActionEvent(WizardActions theAction, bool enable)
        {
            OnActionEnable(this, theAction, enable);
        }

        //switch to the needed step
        public delegate void SwitchStepHandler(object sender, WizardSteps newStep);
        public event SwitchStepHandler OnSwitchStep;
        protected void RaiseSwitchStepEvent(WizardSteps newStep)
        {
            OnSwitchStep(this, newStep);
        }

        public WizardSteps ComeFromStep
        {
            get
            {
                return comeFromStep;
            }
            set
            {
                comeFromStep = value;
            }
        }
        
        //user wants to exit the program
        public delegate void ExitApplicationHandler(object sender);
        public event ExitApplicationHandler OnExitApplication;
        protected void RaiseExitApplicationEvent()
        {
            OnExitApplication(this);
        }
        //ask user to confirm exit from program
        protected void askAndQuit()
        {
            DialogResult result = MessageBox.Show(StringTable.QuitApplication, Engine.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result == DialogResult.Yes)
            {
                RaiseExitApplicationEvent();
            }
        }

        /// <summary>
        /// Any exception from the check is shown to the user and reported as "not found", so
        /// testOverwrite then proceeds without asking.
        /// </summary>
        protected bool exists(string path)
        {
            bool exists = false;
            try
            {
                exists = System.IO.File.Exists(path);
            }
            catch (System.Exception)
            {
                string message = string.Format(StringTable.InvalidPath, path);
                MessageBox.Show(message, Engine.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return exists;
        }
        //check, if file already exists
        protected bool testOverwrite()
        {
            if (exists(wizardSettings.OutputFilePath))
            {
          		string message = string.Format(StringTable.FileAlreadyExists, wizardSettings.OutputFilePath);
                if (MessageBox.Show(message, Engine.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
				{
					return false;
				}
            }
            return true;
        }

        //check, if paths are not equal
        protected bool testInputOutputEquality()
        {
            string inputPath = wizardSettings.getTargetDatabasePath();
            string outputPath = wizardSettings.OutputFilePath;
            // Compared as full paths regardless of letter case, as the file system finds them. A
            // path that can't be resolved is compared as written.
            try
            {
                inputPath = Path.GetFullPath(inputPath);
                outputPath = Path.GetFullPath(outputPath);
            }
            catch (System.Exception) { }
            if (String.Equals(outputPath, inputPath, StringComparison.OrdinalIgnoreCase))
            {
                string message = StringTable.InputOutputTheSame;
                MessageBox.Show(message, Engine.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }
        //check, if paths are correct
        protected bool testPaths()
        {
            // Short-circuits, so the overwrite question is asked only when the paths differ.
            return testInputOutputEquality() && testOverwrite();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "CommonStep";
            this.ResumeLayout(false);
        }
    }
}
