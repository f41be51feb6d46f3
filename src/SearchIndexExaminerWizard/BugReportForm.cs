/*
 * Dialog that reports an error with a one-line summary and can expand to show the full report. It
 * either saves the report to a file or mails it through MAPI. The recipient, subject and build
 * number live in static properties that every instance shares, so they are set before any form is
 * built, and the constructor reads Build. The constructor assembles the full report and Load fills
 * in the captions. The details toggle adds or removes a BugReportDetails control and resizes the
 * form to match.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Belverex.SearchIndexExaminerWizard.Resources;
using Belverex.SearchIndexExaminerWizard.Properties;

namespace Belverex.SearchIndexExaminerWizard
{
	internal class BugReportForm : Form
	{
		private string briefDescription;
		private string fullDescription;
		private string titleMessage;
		private string defaultDetails;
		private static string toName = "";
		private static string toAddress = "";
		private static string subjectText = "";
		private static string buildNumber = "";

		private Button dontSendButton;
		private Button sendButton;
		private PictureBox errorPictureBox;
		private Button detailsButton;
		private Panel detailsPanel;
		private Label brief;
		private SaveFileDialog saveFileDialog;
		private IContainer components = null;

		public static string ToName
		{
			get
			{
				return toName;
			}
			set
			{
				toName = value;
			}
		}

		public static string ToAddress
		{
			get
			{
				return toAddress;
			}
			set
			{
				toAddress = value;
			}
		}

		public static string Subject
		{
			get
			{
				return subjectText;
			}
			set
			{
				subjectText = value;
			}
		}

		public static string Build
		{
			get
			{
				return buildNumber;
			}
			set
			{
				buildNumber = value;
			}
		}

		int initialHeight = 0;
        
		public BugReportForm(string brief, string fullText, string title)
		{
			try
			{
				// Only the text before the first newline is shown as the summary; e.g. "Disk
				// full\nat Save" shows "Disk full".
				string[] s = brief.Split('\n');
				briefDescription = s[0];
			}
			catch (Exception)
			{
				briefDescription = brief;
			}
			fullDescription = "";
			fullDescription += Engine.ApplicationName + "\n";
			// The version line is added only when Build was set to a non-empty value before
			// construction.
			if (buildNumber != string.Empty)
			{
				fullDescription += "Version: " + buildNumber + "\n";
			}
			fullDescription += "\nOS: " + System.Environment.OSVersion.ToString() + "\n";
			fullDescription += "LR: " + System.Environment.Version.ToString() + "\n";
			fullDescription += fullText;
			titleMessage = title;
			InitializeComponent();
		}

		private void sendButton_Click(object sender, EventArgs e)
		{
            // In stand-alone mode the report is saved instead of mailed. The form closes only when
            // the user confirms the save dialog and stays open on cancel.
            if (MainForm.IsStandAlone)
            {
                string execRoot = System.Reflection.Assembly.GetExecutingAssembly().Location;
                saveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(execRoot);
                saveFileDialog.FileName = "report.txt";
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    string text = subjectText + "\n" + this.fullDescription;
                    System.IO.File.WriteAllText(saveFileDialog.FileName, text, Encoding.UTF8);
                    Close();
                }
                return;
            }


            // Each failure below shows the error and undoes the steps already taken in reverse
            // order, logging off and then calling uninit. The form stays open.
            if (!Mapi.init())
			{
				MessageBox.Show(this, string.Format(StringTable.UnableToSendBugReport, StringTable.UnableToInitializeMAPI), titleMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			
			Mapi mapiHandle = new Mapi();
			if (!mapiHandle.Logon(IntPtr.Zero))
			{
				MessageBox.Show(this, string.Format(StringTable.UnableToSendBugReport, mapiHandle.Error()), titleMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
				Mapi.uninit();
				return ;
			}

			mapiHandle.AddRecip(toName, toAddress, false);

			if (!mapiHandle.Send(subjectText, fullDescription))
			{
				MessageBox.Show(this, string.Format(StringTable.UnableToSendBugReport, mapiHandle.Error()), titleMessage, MessageBoxButtons.OK, MessageBoxIcon.Error);
				mapiHandle.Logoff();
				Mapi.uninit();
				return;
			}
			mapiHandle.Logoff();
			Mapi.uninit();
			Close();
		}

		private void dontSendButton_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void BugReportForm_Load(object sender, EventArgs e)
		{
			Text = titleMessage;
			brief.Text = briefDescription;
			// Keeps the plain caption so the details toggle can append " >>" or " <<" to it
			// without the markers piling up.
			defaultDetails = detailsButton.Text;
			detailsButton.Text += " >>";

            if (MainForm.IsStandAlone)
            {
                sendButton.Text = StringTable.SaveBugReportText;
            }
            else
            {
                sendButton.Text = StringTable.SendBugReportText;
            }
		}

		private void detailsButton_Click(object sender, EventArgs e)
		{
			const int detailsHeight = 170;
			// An empty panel means the details are hidden, so this click expands them; otherwise
			// it collapses them.
			if (detailsPanel.Controls.Count == 0)
			{
				initialHeight = this.Size.Height;
				BugReportDetails bd = new BugReportDetails(fullDescription);
				this.SuspendLayout();
				// The maximum is raised before Size is set so the new height isn't clamped. For
				// example, from height 300 the form becomes 470 tall, with bounds of 470 to 770.
				MaximumSize = new Size(MaximumSize.Width, initialHeight + detailsHeight + 300);
				Size = new Size(Size.Width, initialHeight + detailsHeight);
				MinimumSize = new Size(MinimumSize.Width, initialHeight + detailsHeight);

				bd.Dock = DockStyle.Fill;
				bd.updateContent();
				detailsPanel.Controls.Add(bd);
				detailsButton.Text = defaultDetails + " <<";
				this.ResumeLayout();
			}
			else
			{
				this.SuspendLayout();
				// Clear only detaches controls, so the details control is disposed first.
				detailsPanel.Controls[0].Dispose();
				detailsPanel.Controls.Clear();
				// Minimum, maximum and size all return to the height saved on expand, which fixes
				// the collapsed form at that height. The minimum is lowered first so the smaller
				// size can apply.
				MinimumSize = new Size(MinimumSize.Width, initialHeight);
				MaximumSize = new Size(MaximumSize.Width, initialHeight);
				Size = new Size(Size.Width, initialHeight);
				detailsButton.Text = defaultDetails + " >>";
				this.ResumeLayout();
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
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BugReportForm));
			dontSendButton = new Button();
			sendButton = new Button();
			errorPictureBox = new PictureBox();
			detailsButton = new Button();
			detailsPanel = new Panel();
			brief = new Label();
			saveFileDialog = new SaveFileDialog();
			((ISupportInitialize)errorPictureBox).BeginInit();
			this.SuspendLayout();
			// 
			// dontSendButton
			// 
			resources.ApplyResources(dontSendButton, "dontSendButton");
			dontSendButton.Name = "dontSendButton";
			dontSendButton.Text = StringTable.BugReportDontSendButton;
			dontSendButton.UseVisualStyleBackColor = true;
			dontSendButton.Click += new EventHandler(dontSendButton_Click);
			// 
			// sendButton
			// 
			resources.ApplyResources(sendButton, "sendButton");
			sendButton.Name = "sendButton";
			sendButton.UseVisualStyleBackColor = true;
			sendButton.Click += new EventHandler(sendButton_Click);
			// 
			// errorPictureBox
			// 
			errorPictureBox.Image = Properties.Resources.stop_48;
			resources.ApplyResources(errorPictureBox, "errorPictureBox");
			errorPictureBox.Name = "errorPictureBox";
			errorPictureBox.TabStop = false;
			// 
			// detailsButton
			// 
			resources.ApplyResources(detailsButton, "detailsButton");
			detailsButton.Name = "detailsButton";
			detailsButton.Text = StringTable.BugReportDetailsButton;
			detailsButton.UseVisualStyleBackColor = true;
			detailsButton.Click += new EventHandler(detailsButton_Click);
			// 
			// detailsPanel
			// 
			resources.ApplyResources(detailsPanel, "detailsPanel");
			detailsPanel.Name = "detailsPanel";
			// 
			// brief
			// 
			resources.ApplyResources(brief, "brief");
			brief.Name = "brief";
			// 
			// saveFileDialog
			// 
			saveFileDialog.DefaultExt = "txt";
			resources.ApplyResources(saveFileDialog, "saveFileDialog");
			saveFileDialog.RestoreDirectory = true;
			// 
			// BugReportForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(brief);
			this.Controls.Add(errorPictureBox);
			this.Controls.Add(detailsPanel);
			this.Controls.Add(dontSendButton);
			this.Controls.Add(detailsButton);
			this.Controls.Add(sendButton);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BugReportForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Load += new EventHandler(BugReportForm_Load);
			((ISupportInitialize)errorPictureBox).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
