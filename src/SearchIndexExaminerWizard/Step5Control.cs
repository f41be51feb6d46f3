/*
 * Shows the extraction result. Each time the step is entered, InitWizardStep fills in the item
 * count and output path from the shared wizard settings. In the demo build it also fills in the
 * extracted-of-total text, which the Load handler makes visible along with the demo notice and the
 * purchase link. Back returns to database selection, while Finish and Cancel both exit. The two
 * link labels pass their target to Process.Start and ignore any failure.
 */
using System;

using System.Windows.Forms;
using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
    internal class Step5Control : CommonStep
    {
        private Label extractedInfoLabel;
        private LinkLabel fileLink;
        private Label finishLabel;
        private Label demoLimitationsLabel;
        private Label demoExtractionInfo;
        private LinkLabel purchaseFullVersionLink;

        private System.ComponentModel.IContainer components = null;

        public Step5Control()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        public override StepHeader getHeader()
        {
            return new StepHeader(StringTable.ExtractionComplete);
        }

        public override void InitWizardStep()
        {
            // The counts come from the shared settings object; the controller zeroes both of them
            // at startup.
            String itemsExtracted = String.Format(StringTable.ItemsExtracted, wizardSettings.ItemsExtracted.ToString());
            extractedInfoLabel.Text = itemsExtracted;
            fileLink.Text = wizardSettings.OutputFilePath;

            // for demo version: show demo text
            if (Engine.DemoVersion)
            {
                demoExtractionInfo.Text = String.Format(StringTable.DemoExtractedText,
                    wizardSettings.ItemsExtracted.ToString(),
                    wizardSettings.ItemsTotal.ToString());
            }

            // Finish is the only way forward here; Next stays disabled.
            RaiseEnableActionEvent(WizardActions.waBack, true);
            RaiseEnableActionEvent(WizardActions.waNext, false);
            RaiseEnableActionEvent(WizardActions.waFinish, true);
            RaiseEnableActionEvent(WizardActions.waCancel, true);
        }

        public override void WizardActionOccurred(WizardActions theAction)
        {
            switch (theAction)
            {
                case WizardActions.waBack:
                    // Back goes straight to database file selection rather than to ComeFromStep,
                    // so a new extraction begins by choosing the file.
                    RaiseSwitchStepEvent(WizardSteps.wsSelectDatabaseFile);
                    break;
                case WizardActions.waNext:
                    break;
                case WizardActions.waFinish:
                    RaiseExitApplicationEvent();
                    break;
                case WizardActions.waCancel:
                    RaiseExitApplicationEvent();
                    break;
            }
        }

        private void Step5Control_Load(object sender, EventArgs e)
        {
            // Visibility is set once, at Load; InitWizardStep only fills in the demo text.
            if (Engine.DemoVersion)
            {
                demoLimitationsLabel.Visible = true;
                demoExtractionInfo.Visible = true;
                purchaseFullVersionLink.Visible = true;
            }
        }

        private void fileLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Any exception from Process.Start, such as for a missing file, is swallowed, so
                // the click simply does nothing.
                System.Diagnostics.Process.Start(wizardSettings.OutputFilePath);
            }
            catch (Exception)
            {
            }
        }

        private void purchaseFullVersionLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Opens the purchase link through Process.Start; as with the file link, any
                // failure is ignored.
                System.Diagnostics.Process.Start(StringTable.PurchaseFullVersionLink);
            }
            catch (Exception)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Step5Control));
            this.extractedInfoLabel = new Label();
            this.fileLink = new LinkLabel();
            this.finishLabel = new Label();
            this.demoLimitationsLabel = new Label();
            this.demoExtractionInfo = new Label();
            this.purchaseFullVersionLink = new LinkLabel();
            this.SuspendLayout();
            // 
            // extractedInfoLabel
            // 
            resources.ApplyResources(this.extractedInfoLabel, "extractedInfoLabel");
            this.extractedInfoLabel.Name = "extractedInfoLabel";
            // 
            // fileLink
            // 
            resources.ApplyResources(this.fileLink, "fileLink");
            this.fileLink.Name = "fileLink";
            this.fileLink.Text = StringTable.Step5ControlFileLink;
            this.fileLink.TabStop = true;
            this.fileLink.UseCompatibleTextRendering = true;
            this.fileLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.fileLink_LinkClicked);
            // 
            // finishLabel
            // 
            resources.ApplyResources(this.finishLabel, "finishLabel");
            this.finishLabel.Name = "finishLabel";
            this.finishLabel.Text = StringTable.Step5ControlFinishLabel;
            // 
            // demoLimitationsLabel
            // 
            this.demoLimitationsLabel.AutoEllipsis = true;
            resources.ApplyResources(this.demoLimitationsLabel, "demoLimitationsLabel");
            this.demoLimitationsLabel.Name = "demoLimitationsLabel";
            this.demoLimitationsLabel.Text = StringTable.Step5ControlDemoLimitationsLabel;
            // 
            // demoExtractionInfo
            // 
            resources.ApplyResources(this.demoExtractionInfo, "demoExtractionInfo");
            this.demoExtractionInfo.Name = "demoExtractionInfo";
            // 
            // purchaseFullVersionLink
            // 
            resources.ApplyResources(this.purchaseFullVersionLink, "purchaseFullVersionLink");
            this.purchaseFullVersionLink.Name = "purchaseFullVersionLink";
            this.purchaseFullVersionLink.Text = StringTable.PurchaseFullVersionLink;
            this.purchaseFullVersionLink.TabStop = true;
            this.purchaseFullVersionLink.UseCompatibleTextRendering = true;
            this.purchaseFullVersionLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.purchaseFullVersionLink_LinkClicked);
            // 
            // Step5Control
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.purchaseFullVersionLink);
            this.Controls.Add(this.demoExtractionInfo);
            this.Controls.Add(this.demoLimitationsLabel);
            this.Controls.Add(this.finishLabel);
            this.Controls.Add(this.fileLink);
            this.Controls.Add(this.extractedInfoLabel);
            this.Name = "Step5Control";
            this.Load += new EventHandler(this.Step5Control_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
