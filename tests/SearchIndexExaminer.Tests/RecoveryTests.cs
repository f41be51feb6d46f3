using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using Belverex.SearchIndexExaminerWizard;
using Xunit;

namespace Belverex.SearchIndexExaminer.Tests
{
    public class RecoveryTests
    {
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
            WizardSettings settings = (WizardSettings)typeof(WizardController).GetField("wizardSettings", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
            settings.InputFilePath = dirtyDatabase(BehindTheCheck.newFolder());
            controller.getCurrentStep().WizardActionOccurred(WizardActions.waNext);

            // entering file selection checks the database
            controller.getCurrentStep().WizardActionOccurred(WizardActions.waNext);

            Assert.True(settings.IsDatabaseRecoveryNeeded);
            Assert.IsType<RecoveryPreparationStep>(controller.getCurrentStep());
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

            step.prepareRecoveryFolder(recovery);

            Assert.True(File.Exists(Path.Combine(recovery, "MSS.log")));
            Assert.Equal(recovery, settings.RecoveryFolder);
            Assert.True(settings.IsDatabaseRecoveryNeeded);
            Assert.Equal(Path.Combine(recovery, "Windows.edb"), settings.getTargetDatabasePath());
            Assert.Equal(File.ReadAllText(settings.InputFilePath), File.ReadAllText(settings.getTargetDatabasePath()));
        }

        private static ProcessResult runRecovery(WizardSettings settings)
        {
            DoWorkEventArgs work = new DoWorkEventArgs(settings);
            new RecoveryProgressStep().bgWorker_DoWork(new BackgroundWorker(), work);
            return (ProcessResult)work.Result;
        }

        [Fact]
        public void recoveryRepairsTheCopyAndExtractionReadsIt()
        {
            string source = BehindTheCheck.newFolder();
            string recovery = BehindTheCheck.newFolder();
            WizardSettings settings = BehindTheCheck.settings(dirtyDatabase(source), Path.Combine(source, "out.csv"), 1, false);
            settings.RecoveryFolder = recovery;
            settings.IsDatabaseRecoveryNeeded = true;
            dirtyDatabase(recovery);
            File.WriteAllText(Path.Combine(recovery, "MSS.log"), "log");

            Assert.True(runRecovery(settings).isSuccessful());

            BehindTheCheck.extract(settings);
            Assert.Equal(1u, settings.ItemsExtracted);
            Assert.StartsWith("State: Dirty Shutdown", File.ReadAllText(settings.InputFilePath));
        }

        [Fact]
        public void recoveryFailsWithoutTheLogInTheLogFolder()
        {
            string recovery = BehindTheCheck.newFolder();
            WizardSettings settings = BehindTheCheck.settings(dirtyDatabase(BehindTheCheck.newFolder()), "", 1, false);
            settings.RecoveryFolder = recovery;
            dirtyDatabase(recovery);
            // found by its name below the folder, but esentutl looks for it in the folder itself
            Directory.CreateDirectory(Path.Combine(recovery, "logs"));
            File.WriteAllText(Path.Combine(recovery, "logs", "MSS.log"), "log");

            Assert.Equal(ProcessResult.ResultType.rtFail, runRecovery(settings).Type);
        }
    }
}
