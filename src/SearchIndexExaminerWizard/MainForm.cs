using System;
using System.Windows.Forms;

namespace Belverex.SearchIndexExaminerWizard
{
    /// <summary>
    /// The wizard window: shows the controller's current step above its buttons and closes when a
    /// step ends the application.
    /// </summary>
    internal class MainForm : Form
    {
        private static bool isStandAlone = false;

        private WizardController controller;
        private WizardPane wizardPane;
        private bool exiting = false;

        public MainForm()
        {
            this.controller = new WizardController();
            this.wizardPane = new WizardPane();
            this.wizardPane.setControlGroup(this.controller.getButtonsPane());
            this.ClientSize = this.wizardPane.Size;
            this.wizardPane.Dock = DockStyle.Fill;
            this.Controls.Add(this.wizardPane);
            this.Text = Engine.ApplicationName;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;

            this.controller.UpdateContentEvent += new WizardController.UpdateContentEventHandler(controller_UpdateContentEvent);
            this.controller.OnExitApplication += new WizardController.ExitApplicationHandler(controller_OnExitApplication);
            this.Shown += new EventHandler(MainForm_Shown);
            this.FormClosing += new FormClosingEventHandler(MainForm_FormClosing);
            this.FormClosed += new FormClosedEventHandler(MainForm_FormClosed);
        }

        /// <summary>
        /// Set from the /standalone argument before the form is created.
        /// </summary>
        public static bool IsStandAlone
        {
            get
            {
                return isStandAlone;
            }
            set
            {
                isStandAlone = value;
            }
        }

        private void controller_UpdateContentEvent(object sender)
        {
            this.wizardPane.setContent(this.controller.getCurrentStep());
        }

        /// <summary>
        /// The close waits for the step's handler to return, which may itself run inside the
        /// close box's FormClosing.
        /// </summary>
        private void controller_OnExitApplication(object sender)
        {
            this.exiting = true;
            BeginInvoke(new MethodInvoker(Close));
        }

        private void MainForm_Shown(object sender, EventArgs e)
        {
            this.controller.StartWizard();
        }

        /// <summary>
        /// The close box acts as the current step's Cancel; the step ends the application itself
        /// when it should.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!this.exiting && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                this.controller.sendCancelEvent();
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.controller.StopWizard();
        }
    }
}
