/*
 * Welcome page of the wizard. It offers only Next, which moves to database selection, and Cancel,
 * which exits at once. The check box stores its inverse in wizardSettings.ShowFirstPage, so
 * ticking it turns the page off.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
    class Step1Control : CommonStep
    {
        private Panel watermarkPane;
        private Panel contentPane;
        private Label welcomeText;
        private Label descriptionText;
        private CheckBox showAgainCheckBox;
        private PictureBox watermarkPictureBox;
        private IContainer components = null;

        public Step1Control()
        {
            InitializeComponent();
        }

        private void contentPane_Paint(object sender, PaintEventArgs e)
        {

        }

        public override void InitWizardStep()
        {
            // The value is inverted because a ticked box means the page is not shown again.
            // Setting Checked raises CheckedChanged only when the value changes, and that handler
            // writes back the same setting.
            showAgainCheckBox.Checked = !wizardSettings.ShowFirstPage;
            RaiseEnableActionEvent(WizardActions.waBack, false);
            RaiseEnableActionEvent(WizardActions.waNext, true);
            RaiseEnableActionEvent(WizardActions.waFinish, false);
            RaiseEnableActionEvent(WizardActions.waCancel, true);
        }

        public override void WizardActionOccurred(WizardActions theAction)
        {
            // Back is disabled in InitWizardStep and ignored here. Cancel exits without the
            // askAndQuit prompt that the other pages use.
            switch (theAction)
            {
                case WizardActions.waBack:
                    break;
                case WizardActions.waNext:
                    RaiseSwitchStepEvent(WizardSteps.wsSelectDatabaseFile);
                    break;
                case WizardActions.waFinish:
                    break;
                case WizardActions.waCancel:
                    RaiseExitApplicationEvent();
                    break;
            }
        } 

        private void Step1Control_Load(object sender, EventArgs e)
        {

        }

        private void showAgainCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            wizardSettings.ShowFirstPage = !showAgainCheckBox.Checked;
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
        /// Text from StringTable is assigned after ApplyResources, so it overrides any text in the
        /// resource file.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Step1Control));
            watermarkPane = new Panel();
            watermarkPictureBox = new PictureBox();
            contentPane = new Panel();
            showAgainCheckBox = new CheckBox();
            descriptionText = new Label();
            welcomeText = new Label();
            watermarkPane.SuspendLayout();
            ((ISupportInitialize)watermarkPictureBox).BeginInit();
            contentPane.SuspendLayout();
            this.SuspendLayout();

            watermarkPane.BackColor = SystemColors.Window;
            watermarkPane.Controls.Add(watermarkPictureBox);
            resources.ApplyResources(watermarkPane, "watermarkPane");
            watermarkPane.Name = "watermarkPane";

            resources.ApplyResources(watermarkPictureBox, "watermarkPictureBox");
            watermarkPictureBox.Image = Properties.Resources.iaImage;
            watermarkPictureBox.InitialImage = null;
            watermarkPictureBox.Name = "watermarkPictureBox";
            watermarkPictureBox.TabStop = false;

            resources.ApplyResources(contentPane, "contentPane");
            contentPane.BackColor = SystemColors.Window;
            contentPane.Controls.Add(showAgainCheckBox);
            contentPane.Controls.Add(descriptionText);
            contentPane.Controls.Add(welcomeText);
            contentPane.Name = "contentPane";
            contentPane.Paint += new PaintEventHandler(contentPane_Paint);

            resources.ApplyResources(showAgainCheckBox, "showAgainCheckBox");
            showAgainCheckBox.Name = "showAgainCheckBox";
            showAgainCheckBox.UseVisualStyleBackColor = true;
            showAgainCheckBox.CheckedChanged += new EventHandler(showAgainCheckBox_CheckedChanged);
            showAgainCheckBox.Text = StringTable.Step1ControlShowAgainCheckBox;

            resources.ApplyResources(descriptionText, "descriptionText");
            descriptionText.Name = "descriptionText";
            descriptionText.Text = StringTable.Step1ControlDescriptionText;

            resources.ApplyResources(welcomeText, "welcomeText");
            welcomeText.Name = "welcomeText";
            welcomeText.Text = StringTable.Step1ControlWelcomeText;

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(contentPane);
            this.Controls.Add(watermarkPane);
            this.Name = "Step1Control";
            this.Load += new EventHandler(Step1Control_Load);
            watermarkPane.ResumeLayout(false);
            ((ISupportInitialize)watermarkPictureBox).EndInit();
            contentPane.ResumeLayout(false);
            contentPane.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
