/*
 * Last page of the wizard that extends a configuration, where the user can save the configuration
 * to a local file or upload it to the controller. The upload goes through the same static routine
 * as the new-configuration wizard's done page. It passes the actuator count and configuration type
 * that were set on this presenter beforehand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AnimeoGUIControls;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;
using log4net;

namespace BuCoClient.Presenters.Wizard
{
    class ExtendDonePressenter : WizardPagePresenterBase<IExtendDoneView>
    {
        public int TotalNumberOfActuatorsToConfigure { get; set; }
        public ConfigurationType ConfigurationType { get; set; }
        public bool SkipSensorboxConfig { get; set; }

        public ExtendDonePressenter(IExtendDoneView view)
            : base(view)
        {
            View.SaveConfiguration += new EventHandler(View_SaveConfiguration);
            View.UploadConfiguration += new ExtendDoneAction(View_UploadConfiguration);
        }

        void View_UploadConfiguration(IExtendDoneView sender)
        {
            // Finalized and uploaded the same way as the new-configuration wizard; the sensors of unused
            // sensor boxes are always switched off here.
            VirginWizardDonePressenter.Upload(View, Wizard, View.Uploading, View.UploadFailed, View.UploadSuccessful,
                Configuration, false, TotalNumberOfActuatorsToConfigure, ConfigurationType);
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            this.Wizard.View = this.View;
            this.Wizard.Header = View.Header;
            // There is no page after this one, so Next stays disabled.
            this.Wizard.NextEnabled = false;
        }

        void View_SaveConfiguration(object sender, EventArgs e)
        {
            var path = Views.Wizard.VirginWizardDoneView.GetLocalSavePath();
            // A null path leaves the configuration unsaved.
            if (path != null)
            {
                // The progress indicator is shown only while the save runs.
                ProgressIndicator.Show();
                Configuration.Save(path);
                ProgressIndicator.Hide();
            }
        }
    }
}
