/*
 * Runs esentutl on a background worker to replay log files and then repair the database copy in
 * the recovery folder, and streams the tool's output into a read-only log. startStep switches the
 * process working directory to that folder and starts the worker. bgWorker_DoWork replays each log
 * set it finds and then repairs the database, passing every output line through ReportProgress to
 * bgWorker_ProgressChanged on the UI thread. Any wizard action requests cancellation, which the
 * worker notices between output lines and turns into a StopException. bgWorker_RunWorkerCompleted
 * restores the directory, enables Next and sets the status label from the combined result.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.ComponentModel;
using Belverex.SearchIndexExaminerWizard.Resources;

namespace Belverex.SearchIndexExaminerWizard
{
    class RecoveryProgressStep: CommonStep
    {
        private const string strCommandName = "esentutl";
        /// <summary>
        /// Holds the directory to restore after a run; null means no run has changed it yet.
        /// </summary>
        private string previousWorkingDirectory;
        private Label recoveryInProgressLabel;
        private ProgressBar progressBar;
        private RichTextBox recoveryLogTextBox;
        /// <summary>
        /// Replaced by a fresh worker in InitWizardStep on each visit; the handlers compare their
        /// sender against this field to ignore an older worker that is still finishing.
        /// </summary>
        private BackgroundWorker bgWorker = new BackgroundWorker();
        private ProcessResult recoveryResult = new ProcessResult();
        private IContainer components = null;

        public RecoveryProgressStep()
        {
            InitializeComponent();
        }

        public override StepHeader getHeader()
        {
            return new StepHeader(StringTable.RecoveryProgressStepTitle);
        }

        /// <summary>
        /// Next stays off until bgWorker_RunWorkerCompleted enables it. A new worker on each visit
        /// means a worker cancelled by Back is never restarted, since RunWorkerAsync throws on a
        /// worker that is still busy.
        /// </summary>
        public override void InitWizardStep()
        {
            RaiseEnableActionEvent(WizardActions.waBack, true);
            RaiseEnableActionEvent(WizardActions.waNext, false);
            RaiseEnableActionEvent(WizardActions.waFinish, false);
            RaiseEnableActionEvent(WizardActions.waCancel, true);

            progressBar.Show();
            recoveryInProgressLabel.Text = StringTable.RecoveryProgressStepInProgressLabel;
            recoveryLogTextBox.Text = "";

            bgWorker = new BackgroundWorker();
            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);
            bgWorker.ProgressChanged += new ProgressChangedEventHandler(bgWorker_ProgressChanged);
            bgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgWorker_RunWorkerCompleted);
            bgWorker.WorkerSupportsCancellation = true;
        }

        public override void WizardActionOccurred(WizardActions theAction)
        {
            // stop process on any action
            bgWorker.CancelAsync();

            // CancelAsync only sets CancellationPending, and the switch runs at once, so the
            // worker may still be ending its current child process when the next step appears.
            switch (theAction)
            {
                case WizardActions.waBack:
                    RaiseSwitchStepEvent(WizardSteps.wsRecoveryPreparation);
                    break;
                case WizardActions.waNext:
                    RaiseSwitchStepEvent(WizardSteps.wsSelectExtractOptions);
                    break;
                case WizardActions.waFinish:
                    break;
                case WizardActions.waCancel:
                    RaiseExitApplicationEvent();
                    break;
            }
        } 

        /// <summary>
        /// Keeps the newest log line in view: each addToLog assignment lands here, moves the caret
        /// to the end and scrolls to it.
        /// </summary>
        private void recoveryLogTextBox_TextChanged(object sender, EventArgs e)
        {
            recoveryLogTextBox.SelectionStart = recoveryLogTextBox.Text.Length;
            recoveryLogTextBox.ScrollToCaret();
        }

        /// <summary>
        /// This changes the current directory for the whole process. It is restored only in
        /// bgWorker_RunWorkerCompleted, so each esentutl child process starts in the recovery
        /// folder. A run started before an earlier one ended keeps the directory saved by it.
        /// </summary>
        public override void startStep()
        {
            if (previousWorkingDirectory == null)
                previousWorkingDirectory = Directory.GetCurrentDirectory();
            Directory.SetCurrentDirectory(wizardSettings.RecoveryFolder);

            // The settings object goes in as the worker argument, so bgWorker_DoWork reads it from
            // e.Argument on the worker thread.
            bgWorker.RunWorkerAsync(wizardSettings);
        }

        #region process methods
        /// <summary>
        /// Runs on a worker thread and touches no controls. The replay result is taken first, and
        /// the repair result replaces it only while the accumulated result still reports success,
        /// so a failed replay stays the reported outcome even if the repair succeeds.
        /// </summary>
        public void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            WizardSettings settings = e.Argument as WizardSettings;
            ProcessResult result = new ProcessResult();

            try
            {
                string recoveryFolder = settings.RecoveryFolder;

                ProcessResult commitResult = restoreCommitsFromLogs(worker, recoveryFolder);
                if (result.isSuccessful()) result = commitResult;

                // The database is expected in the recovery folder under its original file name:
                // input C:\data\Windows.edb with recovery folder D:\rec maps to
                // D:\rec\Windows.edb.
                string mappedInputPath = Path.Combine(recoveryFolder, Path.GetFileName(settings.InputFilePath));
                ProcessResult recoveryResult = recoverDatabase(worker, mappedInputPath);
                if (result.isSuccessful()) result = recoveryResult;
            }
            catch (StopException)
            {
                // Marking the run cancelled makes bgWorker_RunWorkerCompleted return before it
                // reads e.Result.
                e.Cancel = true;
                result.Type = ProcessResult.ResultType.rtAbort;

            }
            catch (Exception)
            {
                // Any other exception, such as esentutl failing to start, becomes rtFail instead
                // of surfacing as e.Error.
                result.Type = ProcessResult.ResultType.rtFail;
            }

            e.Result = result;
        }

        public void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // A worker left behind by Back or Cancel no longer writes to the log.
            if (sender != bgWorker)
                return;
            addToLog(e.UserState as string);
        }

        public void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A worker left behind by Back or Cancel leaves the page and the directory to the
            // current run.
            if (sender != bgWorker)
                return;

            // The directory is restored first so later steps run in the original directory. It is
            // cleared so that the next startStep saves a fresh one.
            Directory.SetCurrentDirectory(previousWorkingDirectory);
            previousWorkingDirectory = null;

            progressBar.Hide();
            // Next is enabled whatever the outcome, including a cancelled run.
            RaiseEnableActionEvent(WizardActions.waNext, true);

            // Reading e.Result of a cancelled run throws InvalidOperationException, so the method
            // returns first; the label then keeps its in-progress text.
            if (e.Cancelled)
                return;

            ProcessResult r = e.Result as ProcessResult;

            // rtAbort and any other type leave the label as it is.
            switch (r.Type)
            {
                case ProcessResult.ResultType.rtSuccess:
                    recoveryInProgressLabel.Text = StringTable.RecoveryProgressStepFinishedSuccessfullyLabel;
                    break;
                case ProcessResult.ResultType.rtFail:
                    recoveryInProgressLabel.Text = StringTable.RecoveryProgressStepFinishedWithErrorsLabel;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Each Text assignment rebuilds the whole text and raises TextChanged, which scrolls to
        /// the end.
        /// </summary>
        private void addToLog(string message, bool withNewLine = true)
        {
            recoveryLogTextBox.Text += message;
            if (withNewLine)
                recoveryLogTextBox.Text += '\n';
        }

        private void reportProgress(BackgroundWorker worker, string message)
        { 
            // ReportProgress throws unless WorkerReportsProgress is set, so it is switched on here
            // before each report. The percentage of 0 carries no meaning because the bar is a
            // marquee.
            worker.WorkerReportsProgress = true;
            worker.ReportProgress(0, message);
        }

        /// <summary>
        /// Turns a pending cancellation into a StopException that unwinds to bgWorker_DoWork. It is
        /// called before and after each command and after every output line.
        /// </summary>
        private void synchronize(BackgroundWorker worker)
        {
            if (worker.CancellationPending)
            {
                throw new StopException();
            }
        }

        private ProcessResult executeCommand(BackgroundWorker worker, string commandName, string arguments)
        { 
            ProcessStartInfo info = new ProcessStartInfo(commandName, arguments);
            // Redirecting output requires UseShellExecute to be false. The child inherits the
            // working directory set in startStep.
            info.RedirectStandardOutput = true;
            info.UseShellExecute = false;
            info.CreateNoWindow = true;

            using (Process process = new Process())
            {
                process.StartInfo = info;
                process.Start();

                string line;
                try
                {
                    // Each line is relayed before the cancellation check, so cancellation takes
                    // effect only when the child prints a line or closes its output.
                    while ((line = process.StandardOutput.ReadLine()) != null)
                    {
                        reportProgress(worker, line);
                        synchronize(worker);
                    }
                }
                catch (StopException)
                {
                    // A cancelled run stops the child instead of leaving it working on the copy.
                    if (!process.HasExited)
                        process.Kill();
                    throw;
                }

                // Output has already reached end of stream here, so this waits only for the
                // process to exit and set ExitCode.
                process.WaitForExit();

                ProcessResult result = new ProcessResult();
                // An exit code of zero keeps the default result; any other code becomes rtFail.
                if (process.ExitCode != 0)
                {
                    result.Type = ProcessResult.ResultType.rtFail;
                }

                return result;
            }
        }

        /// <summary>
        /// Collects the three-character base names of files named exactly like "abc.log" in the
        /// folder itself, where the replay looks for them. "abc00001.log" is skipped. The match is
        /// case-sensitive.
        /// </summary>
        private List<string> findLogFiles(string folder)
        {
            List<String> args = new List<String>();
            string[] files = Directory.GetFiles(folder, "*", System.IO.SearchOption.TopDirectoryOnly);
            foreach (string file in files)
            {
                string fileName = Path.GetFileName(file);
                // The length of 7 allows exactly three characters before ".log": "edb.log" gives
                // "edb", while "edbtmp.log" is skipped.
                if (fileName.Length == ".log".Length + 3 && fileName.EndsWith(".log"))
                    args.Add(fileName.Substring(0, 3));
            }
            // The list is empty when no file matches, and then no replay runs.
            return args;
        }

        private ProcessResult restoreCommitsFromLogs(BackgroundWorker worker, string folder)
        {
            synchronize(worker);

            ProcessResult result = new ProcessResult();
            IEnumerable<string> logList = findLogFiles(folder);

            foreach (string logPrefix in logList)
            {
                // {1} fills both /l and /d, so logs and database are looked for in the same
                // folder. Prefix edb and folder D:\rec give /r /a /o edb /l"D:\rec" /d"D:\rec".
                string argumentsStr = String.Format("/r /a /o {0} /l\"{1}\" /d\"{1}\"", logPrefix, folder);
                reportProgress(worker, String.Format(StringTable.RecoveryProgressStepExecuteCommandLogMessage, strCommandName, argumentsStr));

                ProcessResult stepResult = executeCommand(worker, strCommandName, argumentsStr);
                // A failed run replaces the result and the loop goes on, so the last failing run
                // is the one returned.
                if (!stepResult.isSuccessful())
                    result = stepResult;

                synchronize(worker);
            }

            return result;
        }

        private ProcessResult recoverDatabase(BackgroundWorker worker, string databasePath)
        {
            synchronize(worker);

            // Repair runs on the copy in the recovery folder, for example /p /o
            // "D:\rec\Windows.edb".
            string argumentsStr = String.Format("/p /o \"{0}\"", databasePath);
            reportProgress(worker, String.Format(StringTable.RecoveryProgressStepExecuteCommandLogMessage, strCommandName, argumentsStr));

            return executeCommand(worker, strCommandName, argumentsStr);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The marquee style animates without a percentage, which matches progress reports that
        /// carry only text.
        /// </summary>
        private void InitializeComponent()
        {
            recoveryInProgressLabel = new Label();
            progressBar = new ProgressBar();
            recoveryLogTextBox = new RichTextBox();
            this.SuspendLayout();

            recoveryInProgressLabel.AutoSize = true;
            recoveryInProgressLabel.Location = new System.Drawing.Point(0, 0);
            recoveryInProgressLabel.Name = "recoveryInProgressLabel";
            recoveryInProgressLabel.Size = new System.Drawing.Size(181, 13);
            recoveryInProgressLabel.TabIndex = 0;
            recoveryInProgressLabel.Text = StringTable.RecoveryProgressStepInProgressLabel;

            progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            progressBar.Location = new System.Drawing.Point(0, 26);
            progressBar.Name = "progressBar";
            progressBar.Size = new System.Drawing.Size(551, 23);
            progressBar.Style = ProgressBarStyle.Marquee;
            progressBar.TabIndex = 1;

            recoveryLogTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            recoveryLogTextBox.Location = new System.Drawing.Point(0, 56);
            recoveryLogTextBox.Name = "recoveryLogTextBox";
            recoveryLogTextBox.ReadOnly = true;
            recoveryLogTextBox.Size = new System.Drawing.Size(551, 113);
            recoveryLogTextBox.TabIndex = 2;
            recoveryLogTextBox.Text = "";
            recoveryLogTextBox.TextChanged += new EventHandler(recoveryLogTextBox_TextChanged);

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(recoveryLogTextBox);
            this.Controls.Add(progressBar);
            this.Controls.Add(recoveryInProgressLabel);
            this.Name = "RecoveryProgressStep";
            this.Size = new System.Drawing.Size(554, 172);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
