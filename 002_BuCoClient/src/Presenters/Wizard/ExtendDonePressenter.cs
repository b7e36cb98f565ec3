using System;
using System.Collections.Generic;
using System.Linq;
using AnimeoGUIControls;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;
using log4net;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Last wizard page: finalizes the configuration, stores a local copy and uploads it to the
    /// controller.
    /// </summary>
    class ExtendDonePressenter : WizardPagePresenterBase<IExtendDoneView>
    {
        public int TotalNumberOfActuatorsToConfigure { get; set; }
        public ConfigurationType ConfigurationType { get; set; }
        public bool SkipSensorboxConfig { get; set; }

        private int NumberOfUsedActuators
        {
            get
            {
                if (Configuration == null)
                {
                    return 0;
                }
                // Released actuators are not counted, so this is the number of motors still in
                // use.
                return Configuration.BuCo.Actuators.Where((a) => !a.IsReleased).Count();
            }
        }

        public ExtendDonePressenter(IExtendDoneView view)
            : base(view)
        {
            View.SaveConfiguration += new EventHandler(View_SaveConfiguration);
            View.UploadConfiguration += new ExtendDoneAction(View_UploadConfiguration);
        }

        void View_UploadConfiguration(IExtendDoneView sender)
        {
            View.Uploading();

            try
            {
                // Facade positions and security/comfort groups are only filled in when
                // commissioning.
                if (Configuration.Type == ConfigurationType.Commissioning)
                {
                    FinalizeConfigurationFacade(Configuration.BuCo);
                }

                // remove any actuator marked as released
                foreach (Actuator actToRemove in Configuration.BuCo.Actuators.Where((a) => a.IsReleased).ToList())
                {
                    Configuration.BuCo.Actuators.Remove(actToRemove);
                    Configuration.Controller.MakeActuatorVirgin(actToRemove);
                }

                Configuration.ConfigurationTool = "BuCoClient";
                Configuration.ConfigurationToolVersion = 1;
                // Set from the page property, so the uploaded configuration carries the type the
                // wizard chose, whatever it was loaded as.
                Configuration.Type = ConfigurationType;

                // Mark unused sensorbox sensors as not used
                foreach (Hardware sensorbox in Configuration.BuCo.Sensorboxes)
                {
                    if (!sensorbox.Use)
                    {
                        foreach (Sensor sensor in sensorbox.Sensors)
                        {
                            sensor.Use = false;
                        }
                    }
                }

                // Example: 10 motors to configure with 7 in use stores "3"; zero or a negative
                // result stores nothing.
                int actLeft = TotalNumberOfActuatorsToConfigure - NumberOfUsedActuators;
                if (actLeft > 0)
                {
                    Configuration.BuCo.SetParameter("Wizard.ActuatorsLeft", actLeft.ToString());
                }

                // The local copy is written before the upload, so it exists even if the upload
                // fails.
                App.MainPresenter.SaveLocalCopy(Configuration, "Commissioning");
                bool uploaded = App.MainPresenter.UploadConfiguration(View, Configuration, false, true, true, false);
                if (uploaded)
                {
                    View.UploadSuccessful();
                    // Once uploaded, Next becomes Finish and Previous is disabled, so the user
                    // cannot step back into an uploaded setup.
                    Wizard.NextEnabled = true;
                    Wizard.NextText = Properties.Resources.strBtnFinish;
                    Wizard.PreviousEnabled = false;
                }
                else
                {
                    View.UploadFailed();
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(GetType()).Error("Failed to upload configuration", ex);
                View.UploadFailed();
            }
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            this.Wizard.View = this.View;
            this.Wizard.Header = View.Header;
            // Next stays disabled until an upload succeeds.
            this.Wizard.NextEnabled = false;
        }

        /// <summary>
        /// Staggers facades with no position diagonally: the first goes to (140,80), the next to
        /// (160,100), and so on.
        /// </summary>
        private void FinalizeConfigurationFacade(BuCo configuration)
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

        void View_SaveConfiguration(object sender, EventArgs e)
        {
            var path = Views.Wizard.VirginWizardDoneView.GetLocalSavePath();
            if (path != null)
            {
                ProgressIndicator.Show();
                Configuration.Save(path);
                ProgressIndicator.Hide();
            }
        }
    }
}
