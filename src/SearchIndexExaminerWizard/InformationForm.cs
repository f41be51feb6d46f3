/*
 * A fixed tool-window form, kept out of the taskbar, showing one label whose text, size and place
 * all come from the form's resources.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Belverex.SearchIndexExaminerWizard
{
    /// <summary>
    /// The "More info" window of the file selection step: where the Windows Search database
    /// usually lives and why it may be locked.
    /// </summary>
    internal class InformationForm : Form
    {
        private Label infoLabel;
        private IContainer components = null;

        public InformationForm()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the application name replaces any title the
            // resources applied.
            this.Text = Engine.ApplicationName;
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InformationForm));
            infoLabel = new Label();
            this.SuspendLayout();
            // 
            // infoLabel
            // 
            resources.ApplyResources(infoLabel, "infoLabel");
            infoLabel.Name = "infoLabel";
            // 
            // InformationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(infoLabel);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "InformationForm";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
