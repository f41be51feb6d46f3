/*
 * Frames a step with a title label, a picture and a ruler above a margin panel that holds one step
 * control filling it. The title passed to the constructor is copied into the label when the
 * control loads.
 */
using System;

using System.Windows.Forms;

namespace Belverex.SearchIndexExaminerWizard
{
    internal class StepHeader : UserControl
    {
        private string headerString;

        private Label stepNameLabel;
        private PictureBox pictureBox;
        private Panel contentPanel;
        private HorizRuller ruller;
        private Panel marginPanel;

        private System.ComponentModel.IContainer components = null;

        public StepHeader(string stepName)
        {
            InitializeComponent();
            this.headerString = stepName;
        }

        private void StepHeader_Load(object sender, EventArgs e)
        {
            this.stepNameLabel.Text = this.headerString;
        }

        public void setContent(UserControl theControl)
        {
            SuspendLayout();
            // Clearing first keeps a single hosted control; the step is docked to fill before it
            // is added.
            this.marginPanel.Controls.Clear();
            theControl.Dock = DockStyle.Fill;
            this.marginPanel.Controls.Add(theControl);
            ResumeLayout();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepHeader));
            this.stepNameLabel = new Label();
            this.pictureBox = new PictureBox();
            this.contentPanel = new Panel();
            this.marginPanel = new Panel();
            this.ruller = new HorizRuller();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.contentPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // stepNameLabel
            // 
            resources.ApplyResources(this.stepNameLabel, "stepNameLabel");
            this.stepNameLabel.ForeColor = System.Drawing.Color.FromArgb(19, 112, 171);
            this.stepNameLabel.Name = "stepNameLabel";
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox.InitialImage = null;
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // contentPanel
            // 
            resources.ApplyResources(this.contentPanel, "contentPanel");
            this.contentPanel.BackColor = System.Drawing.SystemColors.Control;
            this.contentPanel.Controls.Add(this.marginPanel);
            this.contentPanel.Name = "contentPanel";
            // 
            // marginPanel
            // 
            resources.ApplyResources(this.marginPanel, "marginPanel");
            this.marginPanel.Name = "marginPanel";
            // 
            // ruller
            // 
            resources.ApplyResources(this.ruller, "ruller");
            this.ruller.Name = "ruller";
            // 
            // StepHeader
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.ruller);
            this.Controls.Add(this.contentPanel);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.stepNameLabel);
            this.Name = "StepHeader";
            this.Load += new EventHandler(this.StepHeader_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.contentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
