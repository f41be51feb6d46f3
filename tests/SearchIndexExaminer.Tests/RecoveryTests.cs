/*
 * Checks database recovery from the wizard through to extraction. The first test walks a
 * WizardController from file selection to recovery preparation and back to Finish. The other tests
 * call RecoveryPreparationStep and RecoveryProgressStep directly with settings built by
 * BehindTheCheck, then read the files on disk, where a database's text starts with its "State:"
 * line.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Belverex.SearchIndexExaminerWizard;
using Xunit;

namespace Belverex.SearchIndexExaminer.Tests
{
    public class RecoveryTests
    {
        /// <summary>
        /// Writes a dirty Windows.edb into the folder with one row, DocID 7 named report.docx, and
        /// returns what database returns, which the tests use as the input path.
        /// </summary>
        private static string dirtyDatabase(string folder)
        {
            return BehindTheCheck.database(Path.Combine(folder, "Windows.edb"), "Dirty Shutdown", "DocID\tSystem_ItemName", "7\treport.docx");
        }

        [Fact]
        public void fileSelectionLeadsADirtyDatabaseToRecoveryPreparation()
        {
            BehindTheCheck.pass();
            MainForm.IsStandAlone = false;
            Environment.SetEnvironmentVariable("APPDATA", BehindTheCheck.newFolder());
            WizardController controller = new WizardController();
            controller.UpdateContentEvent += delegate { };
            // Reads the controller's private settings so the test can check the flags that the
            // steps set.
            WizardSettings settings = (WizardSettings)typeof(WizardController).GetField("wizardSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
            string database = dirtyDatabase(BehindTheCheck.newFolder());
            controller.getCurrentStep().WizardActionOccurred(WizardActions.waNext);
            CommonStep selection = controller.getCurrentStep();

            // typed over, beginning with a quote, then pasted in quotes
            TextBox path = (TextBox)typeof(Step2Control).GetField("textBoxInput", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(selection);
            // A lone quote is set first and then the quoted path, as typing and then pasting
            // would; Next must still accept the path.
            path.Text = "\"";
            path.Text = "\"" + database + "\"";
            selection.WizardActionOccurred(WizardActions.waNext);

            Assert.True(settings.IsDatabaseRecoveryNeeded);
            Assert.IsType<RecoveryPreparationStep>(controller.getCurrentStep());

            // Back, then Finish skips the recovery, before any recovery folder was chosen
            controller.getCurrentStep().WizardActionOccurred(WizardActions.waBack);
            // Only the output path is set before Finish; the recovery folder stays unset.
            settings.OutputFilePath = Path.Combine(BehindTheCheck.newFolder(), "items.csv");
            controller.getCurrentStep().WizardActionOccurred(WizardActions.waFinish);
            Assert.IsType<Step4Control>(controller.getCurrentStep());
        }

        [Fact]
        public void preparationCopiesTheDatabaseFolderAndPointsExtractionAtTheCopy()
        {
            string source = BehindTheCheck.newFolder();
            WizardSettings settings = BehindTheCheck.settings(dirtyDatabase(source), "", 1, true);
            File.WriteAllText(Path.Combine(source, "MSS.log"), "log");
            string recovery = Path.Combine(BehindTheCheck.newFolder(), "Recovery");
            RecoveryPreparationStep step = new RecoveryPreparationStep();
            step.setSettings(settings);

            // The whole folder is copied, so the log must be there too, and the settings must now
            // target the copy, whose text matches the input.
            step.prepareRecoveryFolder(recovery);

            Assert.True(File.Exists(Path.Combine(recovery, "MSS.log")));
            Assert.Equal(recovery, settings.RecoveryFolder);
            Assert.True(settings.IsDatabaseRecoveryNeeded);
            Assert.Equal(Path.Combine(recovery, "Windows.edb"), settings.getTargetDatabasePath());
            Assert.Equal(File.ReadAllText(settings.InputFilePath), File.ReadAllText(settings.getTargetDatabasePath()));
        }

        private static DoWorkEventArgs runRecovery(WizardSettings settings, BackgroundWorker worker)
        {
            // Runs the work synchronously on the calling thread with settings as the argument;
            // callers read Result and Cancel from the returned arguments.
            DoWorkEventArgs work = new DoWorkEventArgs(settings);
            new RecoveryProgressStep().bgWorker_DoWork(worker, work);
            return work;
        }

        private static ProcessResult runRecovery(WizardSettings settings)
        {
            // A new BackgroundWorker has cancellation turned off, so this overload only returns
            // the ProcessResult.
            return (ProcessResult)runRecovery(settings, new BackgroundWorker()).Result;
        }

        [Fact]
        public void recoveryRepairsTheCopyAndExtractionReadsIt()
        {
            string source = BehindTheCheck.newFolder();
            string recovery = BehindTheCheck.newFolder();
            WizardSettings settings = BehindTheCheck.settings(dirtyDatabase(source), Path.Combine(source, "out.csv"), 1, false);
            // The recovery folder is filled by hand with a dirty copy and a log instead of calling
            // prepareRecoveryFolder.
            settings.RecoveryFolder = recovery;
            settings.IsDatabaseRecoveryNeeded = true;
            dirtyDatabase(recovery);
            File.WriteAllText(Path.Combine(recovery, "MSS.log"), "log");

            Assert.True(runRecovery(settings).isSuccessful());

            BehindTheCheck.extract(settings);
            Assert.Equal(1u, settings.ItemsExtracted);
            // Extraction reads the item while the input still reads dirty, so recovery worked only
            // on the copy.
            Assert.StartsWith("State: Dirty Shutdown", File.ReadAllText(settings.InputFilePath));
        }

        [Fact]
        public void recoveryRepairsTheCopyOfADatabaseAtTheRoot()
        {
            string recovery = BehindTheCheck.newFolder();
            string name = "sie-" + Guid.NewGuid().ToString("N") + ".edb";
            // The input sits at the root of the recovery folder's drive under a unique name, and
            // its copy uses the same name.
            string input = Path.Combine(Path.GetPathRoot(recovery), name);
            try
            {
                WizardSettings settings = BehindTheCheck.settings(BehindTheCheck.database(input, "Dirty Shutdown", "DocID"), "", 1, false);
                settings.RecoveryFolder = recovery;
                BehindTheCheck.database(Path.Combine(recovery, name), "Dirty Shutdown", "DocID");

                Assert.True(runRecovery(settings).isSuccessful());
                Assert.StartsWith("State: Clean Shutdown", File.ReadAllText(Path.Combine(recovery, name)));
            }
            finally
            {
                // The root file is outside the per-test folders, so it is removed even when an
                // assertion fails.
                File.Delete(input);
            }
        }

        [Fact]
        public void recoveryFailsWhenTheCopyCannotBeRepaired()
        {
            string recovery = BehindTheCheck.newFolder();
            WizardSettings settings = BehindTheCheck.settings(dirtyDatabase(BehindTheCheck.newFolder()), "", 1, false);
            settings.RecoveryFolder = recovery;
            File.WriteAllText(Path.Combine(recovery, "Windows.edb"), "not a database");

            Assert.Equal(ProcessResult.ResultType.rtFail, runRecovery(settings).Type);
        }

        [Fact]
        public void cancelledRecoveryStopsEsentutl()
        {
            string recovery = BehindTheCheck.newFolder();
            WizardSettings settings = BehindTheCheck.settings(dirtyDatabase(BehindTheCheck.newFolder()), "", 1, false);
            settings.RecoveryFolder = recovery;
            File.WriteAllText(Path.Combine(recovery, "MSS.log"), "log");
            // Three hundred dirty copies make the replay long enough for the cancel to arrive
            // before every copy is repaired.
            for (int i = 0; i < 300; i++)
            {
                BehindTheCheck.database(Path.Combine(recovery, "copy" + i + ".edb"), "Dirty Shutdown", "DocID");
            }
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerSupportsCancellation = true;
            // Back, as the first line reaches the log
            worker.ProgressChanged += delegate { worker.CancelAsync(); };

            Assert.True(runRecovery(settings, worker).Cancel);

            // once no esentutl works on the folder, the replay has not reached every copy
            while (Directory.GetDirectories("/proc").Any(p => File.Exists(p + "/cmdline") && readCommandLine(p + "/cmdline").Contains(recovery)))
            {
                Thread.Sleep(50);
            }
            Assert.Contains(Directory.GetFiles(recovery, "copy*.edb"), f => File.ReadAllText(f).StartsWith("State: Dirty Shutdown"));
        }

        private static string readCommandLine(string path)
        {
            try
            {
                // A process can exit between the existence check and this read; the IOException
                // then gives an empty string, which matches nothing.
                return File.ReadAllText(path);
            }
            catch (IOException)
            {
                return "";
            }
        }
    }
}
