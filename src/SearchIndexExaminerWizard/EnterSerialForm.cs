/*
 * Collects a serial code. OK copies the text box into Serial and closes the form with
 * DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using Belverex.SearchIndexExaminerWizard.Resources;
namespace Belverex.SearchIndexExaminerWizard
{
    public partial class EnterSerialForm : Form
    {
        private string serialCode;

        public EnterSerialForm()
        {
            InitializeComponent();
            this.Text = Engine.ApplicationName;

        }

        private void EnterSerialForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }

        /// <summary>
        /// Stays null unless OK was clicked; cancelling leaves it null.
        /// </summary>
        public string Serial
        {
            get
            {
                return serialCode;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            serialCode = serialTextBox.Text;
            DialogResult = DialogResult.OK;
            Close();
        }
    }
}
