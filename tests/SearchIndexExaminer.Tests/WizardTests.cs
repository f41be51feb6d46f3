/*
 * Checks that a refused serial leaves the encoder unset, and that the welcome page's Next and
 * "don't show again" choice drive the controller and carry over to the next controller.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Belverex.SearchIndexExaminerWizard;
using Xunit;

namespace Belverex.SearchIndexExaminer.Tests
{
    public class WizardTests
    {
        [Fact]
        public void refusedSerialLeavesTheEncoderUnset()
        {
            // Clears the static field first, so a non-null value afterwards could only come from
            // initialize.
            BehindTheCheck.encoder.SetValue(null, null);

            Assert.False(WinSearchIndex.initialize("1234-5678-ABCD"));
            Assert.Null(BehindTheCheck.encoder.GetValue(null));
        }

        [Fact]
        public void welcomePageNextAndDontShowAgain()
        {
            BehindTheCheck.pass();
            MainForm.IsStandAlone = false;
            // Points APPDATA at an empty folder, so the settings saved on StopWizard start from
            // nothing.
            Environment.SetEnvironmentVariable("APPDATA", BehindTheCheck.newFolder());

            WizardController controller = new WizardController();
            int updates = 0;
            controller.UpdateContentEvent += delegate { updates++; };
            controller.StartWizard();
            CommonStep welcome = controller.getCurrentStep();
            Assert.IsType<Step1Control>(welcome);

            welcome.WizardActionOccurred(WizardActions.waNext);
            Assert.IsType<Step2Control>(controller.getCurrentStep());
            // One update comes from StartWizard and one from Next.
            Assert.Equal(2, updates);

            // 'don't show again' on the welcome page, then the settings saved on the way out
            CheckBox showAgain = (CheckBox)typeof(Step1Control).GetField("showAgainCheckBox", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(welcome);
            showAgain.Checked = true;
            controller.StopWizard();

            // With the choice saved, a new controller starts on Step2Control and skips the welcome
            // page.
            Assert.IsType<Step2Control>(new WizardController().getCurrentStep());
        }
    }
}
