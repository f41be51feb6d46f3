/*
 * Wizard steps are numbered 0 to 6 in declaration order, so reordering renumbers them; actions
 * list Back, Next, Finish and Cancel.
 */
namespace Belverex.SearchIndexExaminerWizard
{
    public enum WizardSteps
    {
        wsWelcomeScreen = 0,
        wsSelectDatabaseFile,
        wsSelectExtractOptions,
        wsExtractionProgress,
        wsExtractionComplete,
        wsRecoveryPreparation,
        wsRecoveryProgress
    }

    public enum WizardActions
    {
        waBack,
        waNext,
        waFinish,
        waCancel
    }
}
