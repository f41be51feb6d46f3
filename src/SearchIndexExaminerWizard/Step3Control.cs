/*
 * Collects the extraction options: whether to extract content, and the output file path. Both are
 * written straight into wizardSettings as the controls change. Next and Finish act alike and go to
 * extraction progress only when testPaths returns true, while Back returns to database selection.
 * The save dialog is set to check neither folder existence nor overwriting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
    class Step3Control : CommonStep
    {
        private CheckBox extractSummaryCheck;
        private Label saveToLabel;
        private TextBox outputFileTextBox;
        private Button browseButton;
        private SaveFileDialog saveFileDialog;
        private IContainer components = null;

        public Step3Control()
        {
            InitializeComponent();
        }
        
        public override StepHeader getHeader()
        {
            return new StepHeader(StringTable.SetExtractionOptions);
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            string path = outputFileTextBox.Text;

            try
            {
                // Only the name without its extension goes to the dialog, which adds the extension
                // of the chosen filter (csv by default). The filter index is kept in
                // wizardSettings between visits.
                saveFileDialog.FileName = Path.GetFileNameWithoutExtension(path);
            }
            catch (Exception) { }
            try
            {
                saveFileDialog.InitialDirectory = Path.GetDirectoryName(path);
            }
            catch (Exception) { }

            saveFileDialog.FilterIndex = wizardSettings.FilterIndex;

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                outputFileTextBox.Text = saveFileDialog.FileName;
                wizardSettings.OutputFilePath = saveFileDialog.FileName;
                wizardSettings.FilterIndex = saveFileDialog.FilterIndex;
            }
        }

        public override void InitWizardStep()
        {
            // Overrides the checked default from InitializeComponent with the stored setting.
            extractSummaryCheck.Checked = wizardSettings.ExtractContent;

            string path = wizardSettings.OutputFilePath;
            outputFileTextBox.Text = path;

            RaiseEnableActionEvent(WizardActions.waBack, true);
            RaiseEnableActionEvent(WizardActions.waNext, true);
            RaiseEnableActionEvent(WizardActions.waFinish, true);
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

        private void Step3Control_Load(object sender, EventArgs e)
        {
 
        }

        private void extractSummaryCheck_CheckedChanged(object sender, EventArgs e)
        {
            wizardSettings.ExtractContent = extractSummaryCheck.Checked;
        }

        private void outputFileTextBox_TextChanged(object sender, EventArgs e)
        {
            // The text is stored as typed, with no trimming, on every keystroke.
            wizardSettings.OutputFilePath = outputFileTextBox.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The check box is set checked before its CheckedChanged handler is attached, so this
        /// default does not write into wizardSettings.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Step3Control));
            extractSummaryCheck = new CheckBox();
            saveToLabel = new Label();
            outputFileTextBox = new TextBox();
            browseButton = new Button();
            saveFileDialog = new SaveFileDialog();
            this.SuspendLayout();

            resources.ApplyResources(extractSummaryCheck, "extractSummaryCheck");
            extractSummaryCheck.Checked = true;
            extractSummaryCheck.CheckState = CheckState.Checked;
            extractSummaryCheck.Name = "extractSummaryCheck";
            extractSummaryCheck.Text = StringTable.Step3ControlExtractSummaryCheck;
            extractSummaryCheck.UseVisualStyleBackColor = true;
            extractSummaryCheck.CheckedChanged += new EventHandler(extractSummaryCheck_CheckedChanged);

            resources.ApplyResources(saveToLabel, "saveToLabel");
            saveToLabel.Name = "saveToLabel";
            saveToLabel.Text = StringTable.Step3ControlSaveExportedDataTo;
            saveFileDialog.Title = StringTable.Step3ControlSaveExportedDataTo;

            resources.ApplyResources(outputFileTextBox, "outputFileTextBox");
            outputFileTextBox.Name = "outputFileTextBox";
            outputFileTextBox.TextChanged += new EventHandler(outputFileTextBox_TextChanged);

            resources.ApplyResources(browseButton, "browseButton");
            browseButton.ForeColor = Color.FromArgb(0, 2, 98);
            browseButton.Name = "browseButton";
            browseButton.Text = StringTable.Step3ControlBrowseButton;
            browseButton.UseVisualStyleBackColor = true;
            browseButton.Click += new EventHandler(browseButton_Click);

            saveFileDialog.CheckPathExists = false;
            saveFileDialog.DefaultExt = "csv";
            resources.ApplyResources(saveFileDialog, "saveFileDialog");
            saveFileDialog.OverwritePrompt = false;
            saveFileDialog.RestoreDirectory = true;

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            this.Controls.Add(browseButton);
            this.Controls.Add(outputFileTextBox);
            this.Controls.Add(saveToLabel);
            this.Controls.Add(extractSummaryCheck);
            this.Name = "Step3Control";
            this.Load += new EventHandler(Step3Control_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
