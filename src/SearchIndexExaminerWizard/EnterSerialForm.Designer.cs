namespace Belverex.SearchIndexExaminerWizard
{
    partial class EnterSerialForm
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EnterSerialForm));
            this.serialTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.textInfo = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // serialTextBox
            // 
            resources.ApplyResources(this.serialTextBox, "serialTextBox");
            this.serialTextBox.Name = "serialTextBox";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.Text = global::Belverex.SearchIndexExaminerWizard.Resources.StringTable.okButtonText;
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Text = global::Belverex.SearchIndexExaminerWizard.Resources.StringTable.CancelButtonText;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // textInfo
            // 
            resources.ApplyResources(this.textInfo, "textInfo");
            this.textInfo.Name = "textInfo";
            this.textInfo.Text = global::Belverex.SearchIndexExaminerWizard.Resources.StringTable.enterSerialTextInfo;
            // 
            // EnterSerialForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.textInfo);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.serialTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterSerialForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EnterSerialForm_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox serialTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label textInfo;
    }
}
