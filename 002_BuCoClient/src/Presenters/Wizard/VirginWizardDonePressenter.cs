using System;
using System.Linq;
using AnimeoGUIControls;
using BuCoClient.Views.Interfaces;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;
using log4net;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Last page of the new-configuration wizard: finalizes the configuration, stores a local copy
    /// and uploads it to the controller, or saves it to a file. The extend wizard's last page
    /// finalizes and uploads through the same static methods.
    /// </summary>
    public class VirginWizardDonePressenter : WizardPagePresenterBase<IVirginWizardDoneView>
    {
        public int TotalNumberOfActuatorsToConfigure { get; set; }
        public ConfigurationType ConfigurationType { get; set; }
        public bool SkipSensorboxConfig { get; set; }

        /// <summary>
        /// Motors still in use, so released ones are not counted.
        /// </summary>
        public int NumberOfUsedActuators
        {
            get { return CountUsedActuators(Configuration); }
        }

        public VirginWizardDonePressenter(IVirginWizardDoneView view)
            : base(view)
        {
            View.UploadConfiguration += new VirginWizardDoneAction(View_UploadConfiguration);
            View.SaveConfiguration += new VirginWizardDoneAction(View_SaveConfiguration);
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;
            // Next stays disabled until an upload succeeds.
            Wizard.NextEnabled = false;
        }

        void View_UploadConfiguration(IVirginWizardDoneView sender)
        {
            Upload(View, Wizard, View.Uploading, View.UploadFailed, View.UploadSuccessful,
                Configuration, SkipSensorboxConfig, TotalNumberOfActuatorsToConfigure, ConfigurationType);
        }

        void View_SaveConfiguration(IVirginWizardDoneView sender)
        {
            var path = View.GetSavePath();
            if (path != null)
            {
                ProgressIndicator.Show();
                Configuration.Save(path);
                ProgressIndicator.Hide();
            }
        }

        internal static int CountUsedActuators(Configuration config)
        {
            if (config == null)
                return 0;

            return config.BuCo.Actuators.Count(a => !a.IsReleased);
        }

        /// <summary>
        /// The upload of a wizard's last page: finalizes the configuration, writes the local
        /// "Commissioning" copy (before the upload, so it exists even if the upload fails) and
        /// uploads it, telling the page's view how it went.
        /// </summary>
        internal static void Upload(IView page, IWizardView wizard, Action uploading, Action uploadFailed, Action uploadSuccessful,
            Configuration config, bool skipSensorboxConfig, int totalNumberOfActuatorsToConfigure, ConfigurationType type)
        {
            Upload(page, wizard, uploading, uploadFailed, uploadSuccessful, config, delegate
            {
                PrepareConfiguration(config, false, skipSensorboxConfig, totalNumberOfActuatorsToConfigure, CountUsedActuators(config), type);
                App.MainPresenter.SaveLocalCopy(config, "Commissioning");
            });
        }

        /// <summary>
        /// The upload of a wizard's last page after the page's own changes (prepare), telling the
        /// page's view how it went; the replace wizard's last page uses it too.
        /// </summary>
        internal static void Upload(IView page, IWizardView wizard, Action uploading, Action uploadFailed, Action uploadSuccessful,
            Configuration config, Action prepare)
        {
            uploading();

            try
            {
                prepare();

                bool uploaded = App.MainPresenter.UploadConfiguration(page, config, false, true, true, false);
                if (uploaded)
                {
                    uploadSuccessful();
                    // Once uploaded, Next becomes Finish and Previous is disabled, so the user
                    // cannot step back into an uploaded setup.
                    wizard.NextEnabled = true;
                    wizard.NextText = Properties.Resources.strBtnFinish;
                    wizard.PreviousEnabled = false;
                }
                else
                {
                    uploadFailed();
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(typeof(VirginWizardDonePressenter)).Error("Failed to upload configuration", ex);
                uploadFailed();
            }
        }

        /// <summary>
        /// Makes a wizard's configuration complete: facades get positions and every motor a
        /// security and comfort zone (facade-based only), released motors are removed, the tool and
        /// type are stamped, the sensors of unused sensor boxes are switched off (unless the
        /// sensor box pages were skipped, so nobody chose), and the motors still to be configured
        /// are stored as "Wizard.ActuatorsLeft". With controllerLost (the controller rebooted and is
        /// being recovered), released motors are only removed here, not reset on the controller.
        /// </summary>
        public static void PrepareConfiguration(Configuration config, bool controllerLost, bool skipSensorboxConfig,
            int totalNumberOfActuatorsToConfigure, int numberOfUsedActuators, ConfigurationType type)
        {
            if (type == ConfigurationType.FacadeBased)
            {
                FinalizeConfigurationFacade(config.BuCo);
            }

            // remove any actuator marked as released
            foreach (Actuator actToRemove in config.BuCo.Actuators.Where((a) => a.IsReleased).ToList())
            {
                config.BuCo.Actuators.Remove(actToRemove);
                if (!controllerLost)
                    config.Controller.MakeActuatorVirgin(actToRemove);
            }

            config.ConfigurationTool = "BuCoClient";
            config.ConfigurationToolVersion = 1;
            // Set from the page property, so the uploaded configuration carries the type the
            // wizard chose, whatever it was loaded as.
            config.Type = type;

            if (!skipSensorboxConfig)
            {
                // Mark unused sensorbox sensors as not used
                foreach (Hardware sensorbox in config.BuCo.Sensorboxes)
                {
                    if (!sensorbox.Use)
                    {
                        foreach (Sensor sensor in sensorbox.Sensors)
                        {
                            sensor.Use = false;
                        }
                    }
                }
            }

            // Example: 10 motors to configure with 7 in use stores "3"; zero or a negative result
            // stores nothing.
            int actLeft = totalNumberOfActuatorsToConfigure - numberOfUsedActuators;
            if (actLeft > 0)
            {
                config.BuCo.SetParameter("Wizard.ActuatorsLeft", actLeft.ToString());
            }
        }

        /// <summary>
        /// Staggers facades with no position diagonally: the first goes to (140,80), the next to
        /// (160,100), and so on.
        /// </summary>
        private static void FinalizeConfigurationFacade(BuCo configuration)
        {
            int dx = 20;
            int dy = 20;
            int x = 140;
            int y = 80;

            foreach (var facade in configuration.Facades)
            {
                facade.EnsureAllActuatorsAreInSecurityComfortGroups();

                // It's possible this has been set by the floorplan editor
                if (Double.IsNaN(facade.X) || facade.X == 0)
                {
                    facade.X = x;
                    facade.Y = y;

                    x += dx;
                    y += dy;
                }
            }
        }
    }
}
