/*
 * A wizard step that asks for a recovery folder, copies the files next to the selected database
 * into it and moves on to the recovery progress step. The folder comes from the settings or a
 * default under the user's documents. Next asks for confirmation before prepareRecoveryFolder
 * copies the files and marks the settings as needing recovery. Any exception from that keeps the
 * wizard on this step.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
    /// <summary>
    /// Wizard step that picks the recovery folder and copies the database's folder into it, so
    /// that the recovery repairs a copy and the original stays untouched.
    /// </summary>
    class RecoveryPreparationStep : CommonStep
    {
        private Label descriptionLabel;
        private Label folderLabel;
        private TextBox folderTextBox;
        private Button browseButton;
        private FolderBrowserDialog folderBrowserDialog;
        private IContainer components = null;

        public RecoveryPreparationStep()
        {
            InitializeComponent();
        }

        public override StepHeader getHeader()
        {
            return new StepHeader(StringTable.RecoveryPreparationStepTitle);
        }

        public override void InitWizardStep()
        {
            // Until a folder has been chosen, the default name in the user's documents is offered.
            string folder = wizardSettings.RecoveryFolder;
            if (String.IsNullOrEmpty(folder))
            {
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                folder = Path.Combine(documents, StringTable.RecoveryFolderDefaultName);
            }
            folderTextBox.Text = folder;

            // Finish stays off here; the step is left only through Back, Next or Cancel.
            RaiseEnableActionEvent(WizardActions.waBack, true);
            RaiseEnableActionEvent(WizardActions.waNext, true);
            RaiseEnableActionEvent(WizardActions.waFinish, false);
            RaiseEnableActionEvent(WizardActions.waCancel, true);
        }

        public override void WizardActionOccurred(WizardActions theAction)
        {
            switch (theAction)
            {
                case WizardActions.waBack:
                    RaiseSwitchStepEvent(WizardSteps.wsSelectDatabaseFile);
                    break;
                case WizardActions.waNext:
                    // Answering No leaves the wizard on this step with nothing copied.
                    DialogResult result = MessageBox.Show(StringTable.RecoveryPreparationMessageBoxDescription, Engine.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (result == DialogResult.Yes)
                    {
                        try
                        {
                            prepareRecoveryFolder(folderTextBox.Text);
                        }
                        catch (Exception ex)
                        {
                            // The break skips the step switch, so after a failure the user stays
                            // here and can pick another folder; IsDatabaseRecoveryNeeded is left
                            // unset.
                            MessageBox.Show(ex.Message, Engine.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                        }
                        RaiseSwitchStepEvent(WizardSteps.wsRecoveryProgress);
                    }
                    break;
                case WizardActions.waFinish:
                    break;
                case WizardActions.waCancel:
                    askAndQuit();
                    break;
            }
        }

        /// <summary>
        /// Copies the files of the database's folder, logs included, into the recovery folder and
        /// points extraction at the copy there (getTargetDatabasePath).
        /// </summary>
        public void prepareRecoveryFolder(string folder)
        {
            // Saved before copying, so the new path is kept and shown again even when a copy below
            // throws.
            wizardSettings.RecoveryFolder = folder;
            // Does nothing when the folder already exists, so an existing folder can be reused.
            Directory.CreateDirectory(folder);

            string databaseFolder = Path.GetDirectoryName(wizardSettings.InputFilePath);
            // Only files directly in the database's folder are copied; subfolders are not.
            foreach (string file in Directory.GetFiles(databaseFolder))
            {
                // Overwrite is on, so preparing the same folder again replaces earlier copies; any
                // copy that fails throws out to WizardActionOccurred.
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)), true);
            }
            // Reached only after every file was copied.
            wizardSettings.IsDatabaseRecoveryNeeded = true;
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            // The dialog opens at whatever path the text box holds; cancelling it leaves the text
            // unchanged.
            folderBrowserDialog.SelectedPath = folderTextBox.Text;
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                folderTextBox.Text = folderBrowserDialog.SelectedPath;
            }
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
            descriptionLabel = new Label();
            folderLabel = new Label();
            folderTextBox = new TextBox();
            browseButton = new Button();
            folderBrowserDialog = new FolderBrowserDialog();
            this.SuspendLayout();

            descriptionLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            descriptionLabel.Location = new System.Drawing.Point(0, 0);
            descriptionLabel.Name = "descriptionLabel";
            descriptionLabel.Size = new System.Drawing.Size(551, 80);
            descriptionLabel.TabIndex = 0;
            descriptionLabel.Text = StringTable.RecoveryPreparationStepDescription;

            folderLabel.AutoSize = true;
            folderLabel.Location = new System.Drawing.Point(0, 90);
            folderLabel.Name = "folderLabel";
            folderLabel.TabIndex = 1;
            folderLabel.Text = StringTable.RecoveryPreparationStepFolderLabel;

            folderTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            folderTextBox.Location = new System.Drawing.Point(0, 110);
            folderTextBox.Name = "folderTextBox";
            folderTextBox.Size = new System.Drawing.Size(465, 20);
            folderTextBox.TabIndex = 2;

            browseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            browseButton.ForeColor = System.Drawing.Color.FromArgb(0, 2, 98);
            browseButton.Location = new System.Drawing.Point(476, 108);
            browseButton.Name = "browseButton";
            browseButton.Size = new System.Drawing.Size(75, 23);
            browseButton.TabIndex = 3;
            browseButton.Text = StringTable.Step2ControlBrowseBtn;
            browseButton.UseVisualStyleBackColor = true;
            browseButton.Click += new EventHandler(browseButton_Click);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(browseButton);
            this.Controls.Add(folderTextBox);
            this.Controls.Add(folderLabel);
            this.Controls.Add(descriptionLabel);
            this.Name = "RecoveryPreparationStep";
            this.Size = new System.Drawing.Size(554, 172);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
