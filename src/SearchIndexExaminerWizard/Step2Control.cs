/*
 * Lets the user pick the database file by typing a path or browsing, and records it in
 * wizardSettings.InputFilePath. Each text change trims the path and, when the file exists, asks
 * Engine whether recovery is needed and enables Next and Finish. Next then goes to recovery
 * preparation or straight to extraction options depending on that flag. Finish goes to extraction
 * progress once testPaths returns true. A modeless information window can be opened beside the
 * wizard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using Belverex.SearchIndexExaminerWizard.Resources;
using System.Drawing;

namespace Belverex.SearchIndexExaminerWizard
{
    class Step2Control : CommonStep
    {
        private Label edbFileLabel;
        private OpenFileDialog openFileDialog;
        private TextBox textBoxInput;
        private Button browseBtn;
        private Label additionalInfoLabel;
        private Button moreInfoButton;
        /// <summary>
        /// One window is reused across clicks and recreated once it has been closed, since closing
        /// a shown form disposes it.
        /// </summary>
        private InformationForm infoForm = new InformationForm();
        private IContainer components = null;

        public Step2Control()
        {
            InitializeComponent();
        }


        public override StepHeader getHeader()
        {
            return new StepHeader(StringTable.SelectWinSearchDB);
        }

        private void browseBtn_Click(object sender, EventArgs e)
        {
            string path = textBoxInput.Text;

            // GetFileName and GetDirectoryName can throw on malformed text. The error is swallowed
            // so the dialog still opens.
            try
            {
                openFileDialog.FileName = Path.GetFileName(path);
            }
            catch (Exception) { }

            try
            {
                openFileDialog.InitialDirectory = Path.GetDirectoryName(path);
            }
            catch (Exception) { }

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                // Setting the text raises textBoxInput_TextChanged, which re-evaluates the
                // recovery flag and button states before the path is stored again here.
                textBoxInput.Text = openFileDialog.FileName;
                wizardSettings.InputFilePath = openFileDialog.FileName;
            }
        }

        public override void InitWizardStep()
        {
            string loadPath = wizardSettings.InputFilePath;
            // Assigning the text reruns textBoxInput_TextChanged when the text differs, which
            // refreshes IsDatabaseRecoveryNeeded. Select(0, 0) keeps the start of a long path in
            // view.
            textBoxInput.Text = loadPath;
            textBoxInput.Select(0, 0);
            openFileDialog.FileName = loadPath;

            if (File.Exists(openFileDialog.FileName))
            {
                RaiseEnableActionEvent(WizardActions.waNext, true);
                RaiseEnableActionEvent(WizardActions.waFinish, true);
            }
            else
            {
                RaiseEnableActionEvent(WizardActions.waNext, false);
                RaiseEnableActionEvent(WizardActions.waFinish, false);
            }
       
            RaiseEnableActionEvent(WizardActions.waBack, true);
            RaiseEnableActionEvent(WizardActions.waCancel, true);
        }

        public override void WizardActionOccurred(WizardActions theAction)
        {
            switch (theAction)
            {
                case WizardActions.waBack:
                    RaiseSwitchStepEvent(WizardSteps.wsWelcomeScreen);
                    break;
                case WizardActions.waNext:
                    // This flag is set by textBoxInput_TextChanged and is false when the file is
                    // missing.
                    if (wizardSettings.IsDatabaseRecoveryNeeded)
                    {
                        RaiseSwitchStepEvent(WizardSteps.wsRecoveryPreparation);
                    }
                    else
                    {
                        RaiseSwitchStepEvent(WizardSteps.wsSelectExtractOptions);
                    }
                    break;
                case WizardActions.waFinish:
                    if (testPaths())
                    {
                        RaiseSwitchStepEvent(WizardSteps.wsExtractionProgress);
                    }
                    break;
                case WizardActions.waCancel:
                    askAndQuit();
                    break;
            }
        } 

        private void Step2Control_Load(object sender, EventArgs e)
        {

        }

        private void moreInfoButton_Click(object sender, EventArgs e)
        {
            if (infoForm.IsDisposed)
                infoForm = new InformationForm();

            if (!(infoForm.Visible))
            {
                infoForm.StartPosition = FormStartPosition.Manual;
                // Negating the client origin of the control three levels up gives its screen
                // position. An origin at (300, 200) yields (-300, -200), which places the window
                // at (250, 120). The control must have three levels of parents.
                Point desktopLocation = Parent.Parent.Parent.PointToClient(new Point(0, 0));
                infoForm.Location = new Point(-desktopLocation.X - 50, -desktopLocation.Y - 80);
                infoForm.Show();
            }
            else
            {
                if (infoForm.WindowState == FormWindowState.Minimized)
                    infoForm.WindowState = FormWindowState.Normal;

                infoForm.Activate();
            }
        }

		/// <summary>
		/// Removes outer whitespace and one pair of surrounding quotes: ` "C:\a.edb" ` becomes
		/// C:\a.edb. The length check leaves a lone quote as it is, since it both starts and ends
		/// the string.
		/// </summary>
		private static string trimPath(string path) 
		{
			var result = path.Trim();
			if (result.Length > 1 && result.StartsWith("\"") && result.EndsWith("\"")) 
			{
				result = result.Remove(result.Length - 1, 1);
				result = result.Remove(0, 1);
			}
			return result;
		}

        private void textBoxInput_TextChanged(object sender, EventArgs e)
        {
			var path = trimPath(textBoxInput.Text);
			if (File.Exists(path))
            {
                // A new Engine is asked on every change that names an existing file, which
                // includes each later keystroke that still names one.
                Engine engine = new Engine();
                wizardSettings.IsDatabaseRecoveryNeeded = engine.isDatabaseRecoveryNeeded(path);

                RaiseEnableActionEvent(WizardActions.waNext, true);
                RaiseEnableActionEvent(WizardActions.waFinish, true);
            }
            else
            {
                wizardSettings.IsDatabaseRecoveryNeeded = false;

                RaiseEnableActionEvent(WizardActions.waNext, false);
                RaiseEnableActionEvent(WizardActions.waFinish, false);
            }
			
			// The path is stored trimmed even when no such file exists, so InitWizardStep shows it
			// again on return.
			wizardSettings.InputFilePath = path;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Step2Control));
            edbFileLabel = new Label();
            openFileDialog = new OpenFileDialog();
            textBoxInput = new TextBox();
            browseBtn = new Button();
            additionalInfoLabel = new Label();
            moreInfoButton = new Button();
            this.SuspendLayout();

            resources.ApplyResources(edbFileLabel, "edbFileLabel");
            edbFileLabel.Name = "edbFileLabel";
            edbFileLabel.Text = StringTable.Step2ControlEdbFileLabel;

            openFileDialog.DefaultExt = "EDB";
            resources.ApplyResources(openFileDialog, "openFileDialog");
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Filter = StringTable.Step2ControlOpenFileDialog_Filter;

            resources.ApplyResources(textBoxInput, "textBoxInput");
            textBoxInput.Name = "textBoxInput";
            textBoxInput.TextChanged += new EventHandler(textBoxInput_TextChanged);

            resources.ApplyResources(browseBtn, "browseBtn");
            browseBtn.ForeColor = Color.FromArgb(0, 2, 98);
            browseBtn.Name = "browseBtn";
            browseBtn.Text = StringTable.Step2ControlBrowseBtn;
            browseBtn.UseVisualStyleBackColor = true;
            browseBtn.Click += new EventHandler(browseBtn_Click);

            resources.ApplyResources(additionalInfoLabel, "additionalInfoLabel");
            additionalInfoLabel.Text = StringTable.Step2ControlAdditionalInfoLabel;
            additionalInfoLabel.Name = "additionalInfoLabel";

            resources.ApplyResources(moreInfoButton, "moreInfoButton");
            moreInfoButton.ForeColor = Color.FromArgb(0, 2, 98);
            moreInfoButton.Name = "moreInfoButton";
            moreInfoButton.Text = StringTable.Step2ControlMoreInfoButton;
            moreInfoButton.UseVisualStyleBackColor = true;
            moreInfoButton.Click += new EventHandler(moreInfoButton_Click);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(moreInfoButton);
            this.Controls.Add(additionalInfoLabel);
            this.Controls.Add(browseBtn);
            this.Controls.Add(textBoxInput);
            this.Controls.Add(edbFileLabel);
            this.Name = "Step2Control";
            this.Load += new EventHandler(Step2Control_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
