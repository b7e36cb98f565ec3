using System;
using System.Linq;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Presenters.Wizard
{
    /// <summary>
    /// Last page of the replace wizard: shows the old and new device of the chosen Type, applies
    /// the replacement to the wizard's configuration and uploads it, the same way the other
    /// wizards' last pages upload. Next stays disabled until the upload succeeds, unless SkipUpload
    /// says the caller applies the result itself.
    /// </summary>
    public class ReplaceDonePresenter : WizardPagePresenterBase<IReplaceDoneView>
    {
        public ReplaceType Type { get; set; }
        public Actuator OldActuator { get; set; }
        public Actuator NewActuator { get; set; }
        public Remote OldRemote { get; set; }
        public Remote NewRemote { get; set; }
        public IPIO OldIPIO { get; set; }
        public IPIO NewIPIO { get; set; }
        public bool SkipUpload { get; set; }

        /// <summary>
        /// The replacement is applied once; a failed upload is retried on the replaced
        /// configuration.
        /// </summary>
        private bool replaced;

        public ReplaceDonePresenter(IReplaceDoneView view)
            : base(view)
        {
            View.UploadClick += new EventHandler(View_UploadClick);
        }

        public override void Show(IWizardView wizard)
        {
            base.Show(wizard);
            Wizard.View = View;
            Wizard.Header = View.Header;

            View.Type = Type;
            View.OldActuator = OldActuator;
            View.NewActuator = NewActuator;
            View.OldRemote = OldRemote;
            View.NewRemote = NewRemote;
            View.OldIPIO = OldIPIO;
            View.NewIPIO = NewIPIO;
            View.SkipUpload = SkipUpload;
            Wizard.NextEnabled = SkipUpload || (View.HasUploaded && View.UploadSuccessful);
        }

        void View_UploadClick(object sender, EventArgs e)
        {
            VirginWizardDonePressenter.Upload(View, Wizard,
                delegate { View.IsUploading = true; },
                delegate { View.IsUploading = false; View.HasUploaded = true; View.UploadSuccessful = false; },
                delegate { View.IsUploading = false; View.HasUploaded = true; View.UploadSuccessful = true; },
                Configuration, delegate
                {
                    if (!replaced)
                        Replace();
                    replaced = true;
                });
        }

        /// <summary>
        /// Applies the replacement to the wizard's configuration. The old device may come from
        /// the caller's configuration, so it is looked up by ID.
        /// </summary>
        private void Replace()
        {
            BuCo buco = Configuration.BuCo;
            switch (Type)
            {
                case ReplaceType.Actuator:
                    Actuator oldActuator = buco.Actuators.First(a => a.ID == OldActuator.ID);
                    NewActuator = Actuator.Replace(oldActuator, NewActuator);
                    break;

                case ReplaceType.IPIO:
                    // IPIO.Replace needs the new IPIO in the old one's BuCo.
                    IPIO oldIPIO = buco.IPIOs.First(i => i.ID == OldIPIO.ID);
                    IPIO newIPIO = buco.IPIOs.FirstOrDefault(i => i.ID == NewIPIO.ID);
                    if (newIPIO == null)
                    {
                        newIPIO = NewIPIO.Copy(buco);
                        buco.IPIOs.Add(newIPIO);
                    }
                    IPIO.Replace(oldIPIO, newIPIO, Configuration.Controller);
                    NewIPIO = newIPIO;
                    break;

                case ReplaceType.Remote:
                    // The old remote keeps its settings and takes the new device's identity; a
                    // configured remote with that identity is overwritten (the wizard asked).
                    Remote oldRemote = buco.Remotes.First(r => r.ID == OldRemote.ID);
                    Remote existing = buco.Remotes.FirstOrDefault(r => r.ID == NewRemote.ID);
                    if (existing != null && existing != oldRemote)
                        buco.Remotes.Remove(existing);
                    // The web users' links follow the remote to its new identity.
                    foreach (UserRemote link in buco.UserRemotes.Where(u => u.RemoteID == oldRemote.ID).ToList())
                        link.RemoteID = NewRemote.ID;
                    oldRemote.ID = NewRemote.ID;
                    oldRemote.HardwareID = NewRemote.HardwareID;
                    oldRemote.RemoteType = NewRemote.RemoteType;
                    NewRemote = oldRemote;
                    break;
            }
        }
    }
}
