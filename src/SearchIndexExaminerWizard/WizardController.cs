/*
 * Owns the wizard's state and navigation. The constructor loads WizardSettings from a Settings.bin
 * file using DataContractSerializer, falling back to defaults on any failure. It then creates one
 * instance of every step keyed by WizardSteps, hands them all the same settings object and
 * subscribes to their events. Steps request button states, step switches and exit through those
 * events, while actions from the buttons pane are routed to whichever step is current. A switch
 * records its origin in the target's ComeFromStep and raises UpdateContentEvent. StopWizard writes
 * the settings back to the same file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Belverex.SearchIndexExaminerWizard
{
    internal class WizardController
    {
        public delegate void UpdateContentEventHandler(object sender);
        public delegate void ExitApplicationHandler(object sender);

        private WizardSettings wizardSettings;

        private ButtonsPane buttonsPane = new ButtonsPane();

        private Dictionary<WizardSteps, CommonStep> steps = new Dictionary<WizardSteps, CommonStep>();
        /// <summary>
        /// Starts at the welcome screen unless the loaded settings turn ShowFirstPage off.
        /// </summary>
        private WizardSteps currentStepIndex = WizardSteps.wsWelcomeScreen;

        string settingsFileName;

        public WizardController()
        {
            string applicationDataPath;

            // A stand-alone run keeps the settings beside the executable; otherwise they go under
            // the APPDATA folder.
            if (MainForm.IsStandAlone)
            {
                //  'Settings.bin' in the same folder as application
                string programPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
                applicationDataPath = Path.GetDirectoryName(programPath);

            }
            else
            {
                // 'Settings.bin' in the APPDATA folder
                String appData = Environment.GetEnvironmentVariable("APPDATA");
                applicationDataPath = appData + "\\Belverex\\SearchIndexExaminer\\";
            }

            this.settingsFileName = applicationDataPath + "\\Settings.bin";
            try
            {
                if (!Directory.Exists(applicationDataPath))
                {
                    // A stand-alone run never creates the folder; throwing here jumps to the
                    // catch, so default settings are used.
                    if (MainForm.IsStandAlone)
                    {
                        // If we do not have writing privilegies,
                        // force exit from try-block to create default wizardSettings
                        throw new Exception();
                    }
                    else
                    {
                        // If not exists, create folder
                        Directory.CreateDirectory(applicationDataPath);
                    }
                }

                System.Runtime.Serialization.XmlObjectSerializer formatter = new System.Runtime.Serialization.DataContractSerializer(typeof(WizardSettings));
                // FileMode.Open fails when the file is absent. That failure, like a
                // deserialization error, lands in the catch and yields default settings.
                using (Stream stream = new FileStream(this.settingsFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    this.wizardSettings = (WizardSettings)formatter.ReadObject(stream);
                }
                // A recovery request saved in an earlier session is not carried into a new one.
                this.wizardSettings.IsDatabaseRecoveryNeeded = false;
            }
            catch (Exception)
            {
                this.wizardSettings = new WizardSettings();
                this.wizardSettings.setDefaultFilenames();
            }

            if (!this.wizardSettings.ShowFirstPage)
            {
                this.currentStepIndex = WizardSteps.wsSelectDatabaseFile;
            }
            // The counts are zeroed whether the settings were loaded or defaulted.
            wizardSettings.ItemsTotal = 0;
            wizardSettings.ItemsExtracted = 0;

            this.steps[WizardSteps.wsWelcomeScreen] = new Step1Control();
            this.steps[WizardSteps.wsSelectDatabaseFile] = new Step2Control();
            this.steps[WizardSteps.wsSelectExtractOptions] = new Step3Control();
            this.steps[WizardSteps.wsExtractionProgress] = new Step4Control();
            this.steps[WizardSteps.wsExtractionComplete] = new Step5Control();
            this.steps[WizardSteps.wsRecoveryPreparation] = new RecoveryPreparationStep();
            this.steps[WizardSteps.wsRecoveryProgress] = new RecoveryProgressStep();

            // for each step: set an actionForwarders
            foreach (CommonStep step in steps.Values)
            {
                // Every step shares this one settings object, so values set in one step are seen
                // by the next.
                step.setSettings(this.wizardSettings);

                step.OnActionEnable += new CommonStep.EnableActionHandler(s_OnActionEnable);
                step.OnSwitchStep += new CommonStep.SwitchStepHandler(s_OnSwitchStep);
                step.OnExitApplication += new CommonStep.ExitApplicationHandler(s_OnExitApplication);
            }

            this.buttonsPane.OnWizardControlAction += new ButtonsPane.WizardControlActionHandler(buttonsPane_OnWizardControlAction);
        }
        void s_OnExitApplication(object sender)
        {
            OnExitApplication(sender);
        }

        void s_OnSwitchStep(object sender, WizardSteps newStep)
        {
            // The origin is recorded before currentStepIndex changes. For example, when the
            // extraction step switches to wsExtractionComplete, the completion step's ComeFromStep
            // becomes wsExtractionProgress; this is how a step can later return to whichever step
            // led in.
            this.steps[newStep].ComeFromStep = this.currentStepIndex;
            this.currentStepIndex = newStep;
            RaiseUpdateContentEvent();
        }

        void s_OnActionEnable(object sender, WizardActions theAction, bool enable)
        {
            this.buttonsPane.enableAction(theAction, enable);
        }

        private void buttonsPane_OnWizardControlAction(object sender, WizardActions action)
        {
            // The current step interprets each button click and decides whether to move on, ask
            // for confirmation or ignore it.
            this.steps[this.currentStepIndex].WizardActionOccurred(action);
        }

        public void sendCancelEvent()
        {
            // Sends Cancel as if the button were pressed, so the current step applies its own
            // handling, such as the extraction step's confirmation.
            this.steps[this.currentStepIndex].WizardActionOccurred(WizardActions.waCancel);
        }

        public event UpdateContentEventHandler UpdateContentEvent;
        protected virtual void RaiseUpdateContentEvent()
        {
            UpdateContentEvent(this);
        }

        public ButtonsPane getButtonsPane()
        {
            return this.buttonsPane;
        }

        public CommonStep getCurrentStep()
        {
            CommonStep result = this.steps[this.currentStepIndex];
            // Every call runs InitWizardStep, so button states and labels are refreshed each time
            // the current step is fetched.
            result.InitWizardStep();

            return result;
        }

        public void StartWizard()
        {
            RaiseUpdateContentEvent();
        }

        public void StopWizard()
        {
            System.Runtime.Serialization.XmlObjectSerializer formatter = new System.Runtime.Serialization.DataContractSerializer(typeof(WizardSettings));
            // FileMode.Create replaces any earlier settings file with the current state.
            Stream stream = new FileStream(this.settingsFileName, FileMode.Create, FileAccess.Write, FileShare.None);
            formatter.WriteObject(stream, this.wizardSettings);
            stream.Close();
        }

        public event ExitApplicationHandler OnExitApplication;
    }
}
