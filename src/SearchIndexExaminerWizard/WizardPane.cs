/*
 * Lays out the wizard screen in two panels. The content panel shows the current step, wrapped in
 * the StepHeader the step supplies or on its own if it supplies none. The control panel holds a
 * button group. Each setter clears its panel first, so only one control is shown in each.
 */
using System.ComponentModel;

using System.Windows.Forms;

namespace Belverex.SearchIndexExaminerWizard
{
    internal class WizardPane : UserControl
    {
        private Panel contentPane;
        private Panel contolPane;

        private IContainer components = null;

        public WizardPane()
        {
            InitializeComponent();
        }

        public void setContent(CommonStep theContent)
        {
            this.contentPane.Controls.Clear();

            StepHeader theHeader = theContent.getHeader();
            // A step that returns no header is docked straight into the content panel.
            if (theHeader != null)
            {
                this.contentPane.Controls.Add(theHeader);
                theHeader.Dock = DockStyle.Fill;

                theHeader.setContent(theContent);
            }
            else
            {
                this.contentPane.Controls.Add(theContent);
                theContent.Dock = DockStyle.Fill;
            }

            // startStep runs only after the step has been placed in the pane, so work it starts,
            // like the extraction worker, begins once the step is hosted.
            theContent.startStep();
        }

        public void setControlGroup(UserControl theControl)
        {
            // The previous group is removed before the new one is added and docked to fill the
            // control panel.
            this.contolPane.Controls.Clear();
            this.contolPane.Controls.Add(theControl);
            theControl.Dock = DockStyle.Fill;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WizardPane));
            this.contentPane = new Panel();
            this.contolPane = new Panel();
            this.SuspendLayout();
            // 
            // contentPane
            // 
            resources.ApplyResources(this.contentPane, "contentPane");
            this.contentPane.Name = "contentPane";
            // 
            // contolPane
            // 
            resources.ApplyResources(this.contolPane, "contolPane");
            this.contolPane.BackColor = System.Drawing.SystemColors.Control;
            this.contolPane.Name = "contolPane";
            // 
            // WizardPane
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.contolPane);
            this.Controls.Add(this.contentPane);
            this.Name = "WizardPane";
            this.ResumeLayout(false);
        }
    }
}
