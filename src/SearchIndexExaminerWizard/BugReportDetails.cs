/*
 * User control that shows a read-only block of report text and lets the user copy it. The
 * constructor normalises the line breaks, but the box stays empty until updateContent is called,
 * as BugReportForm does. The Copy menu item is enabled only while text is selected.
 * formatExceptionDetails is a static helper that turns an exception chain into report text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
	internal class BugReportDetails : UserControl
	{
		string details;
		private Button CopyAllButton;
		private RichTextBox detailsTextBox;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem copyToolStripMenuItem;
		private IContainer components = null;

		public BugReportDetails(string detailsText)
		{
			// Strips every \r and then turns each \n into \r\n, so mixed input such as "a\r\nb\nc"
			// becomes "a\r\nb\r\nc".
			details = detailsText.Replace("\r", "");
			details = details.Replace("\n", "\r\n");
			InitializeComponent();
		}
		public void updateContent()
		{
			detailsTextBox.Text = details;
		}

		private void BugReportDetails_Load(object sender, EventArgs e)
		{ 
			   
		}

		private void CopyAllButton_Click(object sender, EventArgs e)
		{
			detailsTextBox.Select(0, details.Length);
			Clipboard.SetText(details);
		}

		private void copyToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if (detailsTextBox.SelectedText != string.Empty)
			{
			    // Turns each \n of the selection into \r\n before copying.
			    string text = detailsTextBox.SelectedText.Replace("\n", "\r\n");
				Clipboard.SetText(text);		
				}
		}

		private void contextMenu_Opening(object sender, CancelEventArgs e)
		{
		    if (detailsTextBox.SelectedText != string.Empty)
			{
				copyToolStripMenuItem.Enabled = true;
			}
            else
            {
                copyToolStripMenuItem.Enabled = false;
            }
		}

		/// <summary>
		/// Recurses into InnerException, so each nested exception follows an "Inner exception:"
		/// heading. A missing or empty stack trace is left out.
		/// </summary>
		public static string formatExceptionDetails(Exception ex)
		{
			string details = "";
			details += "\n" + ex.Message;
			details += "\n\nException type:\n" + ex.GetType().FullName;
			if (ex.StackTrace != null && ex.StackTrace.Length > 0)
			{
				details += "\n\nStack dump:\n" + ex.StackTrace;
			}
			if (ex.Data != null)
			{
				foreach (System.Collections.DictionaryEntry entry in ex.Data)
				{
					details += "\n\nAdditional " + entry.Key + ":\n" + entry.Value;
				}
			}
			if (ex.InnerException != null)
			{
				details += "\n\nInner exception:\n" + formatExceptionDetails(ex.InnerException);
			}
			return details;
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
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(BugReportDetails));
			CopyAllButton = new Button();
			detailsTextBox = new RichTextBox();
			contextMenu = new ContextMenuStrip(components);
			copyToolStripMenuItem = new ToolStripMenuItem();
			contextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// CopyAllButton
			// 
			resources.ApplyResources(CopyAllButton, "CopyAllButton");
			CopyAllButton.Name = "CopyAllButton";
			CopyAllButton.Text = StringTable.BugReportCopyAllButton;
			CopyAllButton.UseVisualStyleBackColor = true;
			CopyAllButton.Click += new EventHandler(CopyAllButton_Click);
			// 
			// detailsTextBox
			// 
			resources.ApplyResources(detailsTextBox, "detailsTextBox");
			detailsTextBox.ContextMenuStrip = contextMenu;
			detailsTextBox.DetectUrls = false;
			detailsTextBox.HideSelection = false;
			detailsTextBox.Name = "detailsTextBox";
			detailsTextBox.ReadOnly = true;
			// 
			// contextMenu
			// 
			contextMenu.Items.AddRange(new ToolStripItem[] { copyToolStripMenuItem });
			contextMenu.Name = "contextMenu";
			resources.ApplyResources(contextMenu, "contextMenu");
			contextMenu.Opening += new CancelEventHandler(contextMenu_Opening);
			// 
			// copyToolStripMenuItem
			// 
			copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			copyToolStripMenuItem.Text = StringTable.BugReportDetailsCopyToolStripMenuItem;
			resources.ApplyResources(copyToolStripMenuItem, "copyToolStripMenuItem");
			copyToolStripMenuItem.Click += new EventHandler(copyToolStripMenuItem_Click);
			// 
			// BugReportDetails
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(detailsTextBox);
			this.Controls.Add(CopyAllButton);
			this.Name = "BugReportDetails";
			this.Load += new EventHandler(BugReportDetails_Load);
			contextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
