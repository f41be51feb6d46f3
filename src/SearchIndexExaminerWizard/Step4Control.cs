/*
 * Runs the extraction step of the wizard. startStep creates a fresh Engine and starts a
 * BackgroundWorker. The worker's DoWork initializes the engine from the shared wizard settings and
 * runs the search into the settings' output writer. Engine statistics become ReportProgress calls,
 * so the progress bar and time estimate are updated through ProgressChanged rather than directly
 * from the worker. Back and Cancel only ask for confirmation, record a FinishReason and abort the
 * engine; the actual step switch or exit waits for RunWorkerCompleted. On completion, a recorded
 * error is sorted by exception type into a warning box, a bug report dialog or a retry prompt,
 * each leading on to another step.
 */
using System;

using System.Windows.Forms;

using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
    internal class Step4Control : CommonStep
    {
        private Label extractingLabel;
        private Label additionalInfo;
        private System.ComponentModel.BackgroundWorker backgroundWorker;
        private ProgressBar progressBar;

        /// <summary>
        /// Says how the run ended from the user's side. The confirmation dialogs set it on the UI
        /// thread, and RunWorkerCompleted reads it to choose between moving on, exiting and going
        /// back.
        /// </summary>
        private enum FinishReason
        {
            frComplete,
            frExit,
            frGoBack
        }

        /// <summary>
        /// Reset to frComplete at each startStep, so a confirmation given during an earlier run
        /// does not carry over.
        /// </summary>
        private FinishReason finishReason = FinishReason.frComplete;

        /// <summary>
        /// Replaced by a new Engine at each startStep, which is why the OnUpdateStatistics handler
        /// added in DoWork ends up attached once per engine.
        /// </summary>
        private Engine theEngine = null;

        /// <summary>
        /// Holds the first exception raised by the run or, failing that, by close; null means the
        /// run ended without error. DoWork writes it, and RunWorkerCompleted consumes and clears
        /// it.
        /// </summary>
        private Exception corruptionInfo = null;

        /// <summary>
        /// These versions are read from the engine only after a failure. Zero means not read, and
        /// the report then omits the matching line.
        /// </summary>
        private uint jetVersion = 0;
        private ulong baseVersion = 0;

        private System.ComponentModel.IContainer components = null;

        public Step4Control()
        {
            // This call is required by the Windows Form Designer.
            InitializeComponent();
        }

        public override StepHeader getHeader()
        {
            return new StepHeader(StringTable.ExtractionProgress);
        }

        public override void InitWizardStep()
        {
            // Next and Finish stay disabled while extracting. Back and Cancel remain live, but in
            // this step they only open a confirmation.
            RaiseEnableActionEvent(WizardActions.waBack, true);
            RaiseEnableActionEvent(WizardActions.waNext, false);
            RaiseEnableActionEvent(WizardActions.waFinish, false);
            RaiseEnableActionEvent(WizardActions.waCancel, true);
        }

        public override void startStep()
        {
            // The fields are reset and the new engine is created before RunWorkerAsync, because
            // DoWork uses theEngine and RunWorkerCompleted checks finishReason.
            additionalInfo.Text = StringTable.CalculatingEstimation;
            finishReason = FinishReason.frComplete;
            progressBar.Value = 0;

            theEngine = new Engine();
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Converts the fraction done into a whole percentage by truncation, e.g. a ratio of 0.457
        /// gives 45. The estimate rides along as UserState so ProgressChanged can show both values.
        /// </summary>
        private void theEngine_OnUpdateStatistics(object sender, double ratio, TimeSpan estimation)
        {
            int newValue = (int)(100 * ratio);
            backgroundWorker.ReportProgress(newValue, estimation);
        }

        private void extractionComplete()
        {
            RaiseSwitchStepEvent(WizardSteps.wsExtractionComplete);
        }

        public override void WizardActionOccurred(WizardActions theAction)
        {
            // Next and Finish are ignored. Back and Cancel go through confirmations that may abort
            // the running engine.
            switch (theAction)
            {
                case WizardActions.waBack:
                    AskForBackAndGoBack();
                    break;
                case WizardActions.waNext:
                    break;
                case WizardActions.waFinish:
                    break;
                case WizardActions.waCancel:
                    AskForInterruptAndQuit();
                    break;
            }
        }

        /// <summary>
        /// Show dialog box
        /// </summary>
        public void AskForBackAndGoBack()
        {
            DialogResult dlgRes =
                MessageBox.Show(StringTable.StopProcessAndGoBack,
                Engine.ApplicationName,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            // Answering No leaves the run going untouched. Yes records frGoBack and aborts; the
            // return to ComeFromStep happens later, in RunWorkerCompleted.
            if (dlgRes == DialogResult.Yes)
            {
                finishReason = FinishReason.frGoBack;
                theEngine.abort();
            }
        }

        /// <summary>
        /// Show dialog box
        /// </summary>
        public void AskForInterruptAndQuit()
        {
            DialogResult dlgRes =
                MessageBox.Show(StringTable.StopProcessAndQuit,
                Engine.ApplicationName,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            // Yes records frExit before aborting, so RunWorkerCompleted raises the exit event
            // instead of reporting the outcome.
            if (dlgRes == DialogResult.Yes)
            {
                finishReason = FinishReason.frExit;
                theEngine.abort();
            }
        }

        /// <summary>
        /// Database is locked
        /// Show user a window to stop Windows service
        /// </summary>
        private void AskToStopService()
        {
            string dbPath = this.wizardSettings.getTargetDatabasePath();
            DialogResult dlgRes =
                MessageBox.Show(String.Format(StringTable.DatabaseLocked, dbPath),
                Engine.ApplicationName,
                MessageBoxButtons.RetryCancel,
                MessageBoxIcon.Question);
            // Retry leads to the recovery preparation step. Cancel, which is also the result of
            // closing the box, returns to the welcome screen.
            RaiseSwitchStepEvent
            (
                dlgRes == DialogResult.Retry ?
                WizardSteps.wsRecoveryPreparation :
                WizardSteps.wsWelcomeScreen
            );
        }

        private void Step4Control_Load(object sender, EventArgs e)
        {

        }

        private void backgroundWorker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // Runs on the UI thread through the BackgroundWorker. The text keeps only the non-zero
            // day, hour and minute parts but always shows seconds. For example, an estimate of 1 h
            // 0 min 5 s yields the prefix, then "1" with the hours text, then "5" with the seconds
            // text.
            this.progressBar.Value = e.ProgressPercentage;
            TimeSpan est = (TimeSpan)e.UserState;
            string s = StringTable.EstimatedCompletionTime;
            if (est.Days != 0)
            {
                s += est.Days.ToString() + StringTable.Days;
            }
            if (est.Hours != 0)
            {
                s += est.Hours.ToString() + StringTable.Hours;
            }
            if (est.Minutes != 0)
            {
                s += est.Minutes.ToString() + StringTable.Minutes;
            }
            s += est.Seconds.ToString() + StringTable.Seconds;
            this.additionalInfo.Text = s;
        }

        private void backgroundWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            try
            {
                // Clears the error and version fields at the start of each run, so values from a
                // previous failure are not reported again.
                this.corruptionInfo = null;
                this.baseVersion = 0;
                this.jetVersion = 0;
                this.theEngine.init(this.wizardSettings);
                this.theEngine.OnUpdateStatistics += new Engine.UpdateStatisticsHandler(theEngine_OnUpdateStatistics);

                OutputWriter foutput = this.wizardSettings.createAssociatedWriter();
                // The output writer is built from the same settings object the engine was
                // initialized with.
                this.theEngine.runSearch(foutput);
            }
            catch (StopException)
            {

            }
            catch (Exception e2)
            {
                // Any exception other than the StopException caught above is kept for
                // RunWorkerCompleted, together with the database and engine versions for the
                // report. A StopException records nothing, so an aborted run finishes with
                // corruptionInfo still null.
                corruptionInfo = e2;

                baseVersion = theEngine.getDatabaseVersion();
                jetVersion = theEngine.getJetVersion();
            }

            try
            {
                // close runs after both success and failure. An error raised here is kept only
                // when the run itself recorded none, so the first error wins.
                this.theEngine.close();
            }
            catch (Exception e2)
            {
                if (corruptionInfo == null)
                {
                    corruptionInfo = e2;
                }
            }
        }

        private void backgroundWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread once DoWork returns. A confirmed Back or Cancel overrides any
            // recorded error: the frGoBack and frExit branches never show it.
            switch (finishReason)
            {
                case FinishReason.frComplete:
                    if (corruptionInfo == null)
                    {
                        extractionComplete();
                    }
                    else
                    {
                        // Builds two texts: the exception message for the window, and a report
                        // body taken from the exception's "details" data entry. If that entry is
                        // missing, the cast yields null and the appended lines are concatenated
                        // onto nothing.
                        String dialogHeader = StringTable.InternalError;

                        String window_dialogBody = corruptionInfo.Message;
                        String report_dialogBody = (String)corruptionInfo.Data["details"];

                        if (this.baseVersion != 0)
                        {
                            // Versions are appended in uppercase hex, e.g. a jetVersion of 4660
                            // adds "Engine: 1234" and a newline.
                            report_dialogBody += "Base: " + this.baseVersion.ToString("X") + "\n";
                        }

                        if (jetVersion != 0)
                        {
                            report_dialogBody += "Engine: " + jetVersion.ToString("X") + "\n";
                        }

                        // The type checks below run in order, and the first match wins. No branch
                        // leaves both flags true, so at most one step switch follows.
                        bool showReportBox = true;
                        bool switchToNextStep = false;

                        // A locked database skips the report. AskToStopService then offers the
                        // choice between retrying via recovery and returning to the welcome
                        // screen.
                        if (corruptionInfo is JetDatabaseLockedException)
                        {
                            corruptionInfo = null;

                            AskToStopService();
                            showReportBox = false;
                        }

                        else if (corruptionInfo is JetIncompatibleEngineException)
                        {
                            corruptionInfo = null;

                            MessageBox.Show(StringTable.IncompatibleEngine,
                                            Engine.ApplicationName,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                            showReportBox = false;
                            switchToNextStep = true;
                        }

                        else if (corruptionInfo is JetRepairableException)
                        {
                            corruptionInfo = null;

                            MessageBox.Show(StringTable.DatabaseCorruptedMessageBoxDescription,
                                            Engine.ApplicationName,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                            showReportBox = false;
                            switchToNextStep = true;
                        }

                        else if (corruptionInfo is UnsupportedDatabaseVersionException)
                        {
                            corruptionInfo = null;

                            MessageBox.Show(StringTable.DatabaseVersionUnsupported,
                                            Engine.ApplicationName,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                            showReportBox = false;
                            switchToNextStep = true;
                        }

                        else if (corruptionInfo is JetException)
                        {
                            // General Jet errors keep the report box, but with the plain error
                            // title and the formatted exception details appended.
                            dialogHeader = StringTable.Error;

                            report_dialogBody += BugReportDetails.formatExceptionDetails(corruptionInfo);
                        }
                        else if (corruptionInfo is WrongDatabaseFormatException)
                        {
                            corruptionInfo = null;

                            MessageBox.Show(StringTable.WrongDatabaseFormat,
                                            Engine.ApplicationName,
                                            MessageBoxButtons.OK,
                                            MessageBoxIcon.Warning);
                            showReportBox = false;
                            switchToNextStep = true;
                        }
                        else if (corruptionInfo is InternalErrorException || corruptionInfo is Exception)
                        {
                            // Any remaining exception keeps the internal-error title and gets the
                            // formatted details added to the report.
                            report_dialogBody += BugReportDetails.formatExceptionDetails(corruptionInfo);
                        }

                        // Cleared here for the branches that kept the error for the report.
                        corruptionInfo = null;

                        if (showReportBox)
                        {
                            // show dialog box
                            
                            BugReportForm reportDialog
                                = new BugReportForm(window_dialogBody,
                                                    report_dialogBody,
                                                    dialogHeader);
							reportDialog.ShowDialog();

                            // The modal report blocks until it is closed. The wizard then returns
                            // to the step that led here, which the controller recorded in
                            // ComeFromStep.
                            RaiseSwitchStepEvent(ComeFromStep);
                        }
						

                        if (switchToNextStep)
                        {
                            RaiseSwitchStepEvent(ComeFromStep);
                        }
                    }
                    break;
                case FinishReason.frExit:
                    RaiseExitApplicationEvent();
                    break;
                case FinishReason.frGoBack:
                    corruptionInfo = null;
                    RaiseSwitchStepEvent(ComeFromStep);
                    break;
            }
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Step4Control));
            this.extractingLabel = new Label();
            this.additionalInfo = new Label();
            this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.progressBar = new ProgressBar();
            this.SuspendLayout();
            // 
            // extractingLabel
            // 
            resources.ApplyResources(this.extractingLabel, "extractingLabel");
            this.extractingLabel.Name = "extractingLabel";
            this.extractingLabel.Text = StringTable.Step4ControlExtractingLabel;
            // 
            // additionalInfo
            // 
            resources.ApplyResources(this.additionalInfo, "additionalInfo");
            this.additionalInfo.Name = "additionalInfo";
            this.additionalInfo.Text = StringTable.Step4ControlAdditionalInfo;
            // 
            // backgroundWorker
            // 
            this.backgroundWorker.WorkerReportsProgress = true;
            this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
            this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
            this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
            // 
            // progressBar
            // 
            resources.ApplyResources(this.progressBar, "progressBar");
            this.progressBar.BackColor = System.Drawing.SystemColors.Control;
            this.progressBar.Name = "progressBar";
            // 
            // Step4Control
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.additionalInfo);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.extractingLabel);
            this.Name = "Step4Control";
            this.Load += new EventHandler(this.Step4Control_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
