/*
 * Strip of Back, Next, Finish and Cancel buttons for a wizard. Each click becomes one
 * OnWizardControlAction event carrying the matching WizardActions value. The owner therefore
 * handles all navigation in one place and turns buttons on or off through enableAction.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.ComponentModel;
using Belverex.SearchIndexExaminerWizard.Resources;
using Belverex.SearchIndexExaminerWizard.Properties;

namespace Belverex.SearchIndexExaminerWizard
{
	internal class ButtonsPane : UserControl
	{
		private Button backButton;
		private Button finishButton;
		private Button cancelButton;
		private HorizRuller ruller;
		public Button nextButton;
		private IContainer components = null;

		public ButtonsPane()
		{
			InitializeComponent();
		}

		public delegate void WizardControlActionHandler(object sender, WizardActions action);
		public event WizardControlActionHandler OnWizardControlAction;

		/// <summary>
		/// Calls the event directly, so a handler has to be subscribed before any button can be
		/// clicked.
		/// </summary>
		protected void RaiseOnWizardControlActionEvent(WizardActions theAction)
		{
			OnWizardControlAction(this, theAction);
		}

		/// <summary>
		/// Maps each of the four actions to its button; any other WizardActions value changes
		/// nothing.
		/// </summary>
		public void enableAction(WizardActions theAction, bool enable)
		{
			switch (theAction)
			{
				case WizardActions.waBack: backButton.Enabled = enable; break;
				case WizardActions.waNext: nextButton.Enabled = enable; break;
				case WizardActions.waFinish: finishButton.Enabled = enable; break;
				case WizardActions.waCancel: cancelButton.Enabled = enable; break;
			}
		}
		private void backButton_Click(object sender, EventArgs e)
		{
			RaiseOnWizardControlActionEvent(WizardActions.waBack);
		}

		private void nextButton_Click(object sender, EventArgs e)
		{
			RaiseOnWizardControlActionEvent(WizardActions.waNext);
		}

		private void finishButton_Click(object sender, EventArgs e)
		{
			RaiseOnWizardControlActionEvent(WizardActions.waFinish);
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			RaiseOnWizardControlActionEvent(WizardActions.waCancel);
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ButtonsPane));
			backButton = new Button();
			nextButton = new Button();
			finishButton = new Button();
			cancelButton = new Button();
			ruller = new HorizRuller();
			this.SuspendLayout();
			// 
			// backButton
			// 
			resources.ApplyResources(backButton, "backButton");
			backButton.ForeColor = Color.FromArgb(0, 2, 98);
			backButton.Text = StringTable.BackButtonText;
			backButton.Name = "backButton";
			backButton.UseVisualStyleBackColor = true;
			backButton.Click += new EventHandler(backButton_Click);
			// 
			// nextButton
			// 
			resources.ApplyResources(nextButton, "nextButton");
			nextButton.ForeColor = Color.FromArgb(0, 2, 98);
			nextButton.Text = StringTable.NextButtonText;
			nextButton.Name = "nextButton";
			nextButton.UseVisualStyleBackColor = true;
			nextButton.Click += new EventHandler(nextButton_Click);
			// 
			// finishButton
			// 
			resources.ApplyResources(finishButton, "finishButton");
			finishButton.ForeColor = Color.FromArgb(0, 2, 98);
			finishButton.Text = StringTable.FinishButtonText;
			finishButton.Name = "finishButton";
			finishButton.UseVisualStyleBackColor = true;
			finishButton.Click += new EventHandler(finishButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.ForeColor = Color.FromArgb(0, 2, 98);
			cancelButton.Text = StringTable.CancelButtonText;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new EventHandler(cancelButton_Click);
			// 
			// ruller
			// 
			resources.ApplyResources(ruller, "ruller");
			ruller.Name = "ruller";
			// 
			// ButtonsPane
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(ruller);
			this.Controls.Add(cancelButton);
			this.Controls.Add(finishButton);
			this.Controls.Add(nextButton);
			this.Controls.Add(backButton);
			this.Name = "ButtonsPane";
			this.ResumeLayout(false);
		}
	}
}
