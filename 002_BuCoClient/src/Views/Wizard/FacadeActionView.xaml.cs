/*
 * A wizard page where the user picks the next facade step with radio buttons: create, edit, set
 * metadata or finish. The host feeds in the existing facades and the count of unassigned motors,
 * and each setter raises change notifications for the derived flags and texts the XAML binds to.
 * Choices flow both ways: setting Action checks the matching radio, and checking a radio calls a
 * handler that sets Action only when its guard holds. The host reads Action and SelectedFacade to
 * decide what to do next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;
using Action = System.Action;

namespace BuCoClient.Views.Wizard {
    ///
    /// Interaction logic for FacadeActionView.xaml
    ///
    public partial class FacadeActionView : UserControl, IFacadeActionView
    {
        private FacadeConfigChoice action;
        private IEnumerable<Facade> existingFacades;
        private Facade selectedFacade;
        private int motorsLeftToConfigure;
        
        public bool HasMotorsLeftToConfigure { get { return MotorsLeftToConfigure > 0; } }
        /// <summary>
        /// Null and an empty sequence both count as no facades; Any is evaluated on each read, so a
        /// lazy sequence is enumerated again every time.
        /// </summary>
        public bool HasExistingFacades { get { return ExistingFacades == null ? false : ExistingFacades.Any(); } }
        /// <summary>
        /// Always true, so the Done radio is accepted regardless of state.
        /// </summary>
        public bool CanContinue { get { return true; } }

        public FacadeActionView() {
            InitializeComponent();
            // Must follow InitializeComponent, which creates LayoutRoot; only that element and its
            // children bind to this view.
            LayoutRoot.DataContext = this;
        }

        public string Header { get { return "Facade and Motor Configuration"; } }

        /// Current user choice displayed by radio buttons
        public FacadeConfigChoice Action {
            get { return action; }
            set {
                action = value;

                // Checking a radio fires its Checked handler, which sets Action again; the radio
                // is already checked by then, so no second Checked event fires and the recursion
                // stops. Values outside these four cases leave the radios untouched.
                switch (action) {
                    case FacadeConfigChoice.CreateNewFacade:
                        CreateNewRadio.IsChecked = true;
                        break;
                    
                    case FacadeConfigChoice.EditFacade:
                        EditRadio.IsChecked = true;
                        break;
                    
                    case FacadeConfigChoice.SetMetadata:
                        MetadataRadio.IsChecked = true;
                        break;
                    
                    case FacadeConfigChoice.Done:
                        DoneRadio.IsChecked = true;
                        break;
                }
                
                // When the handler's guard passes, this fires twice: once from the nested set and
                // once here.
                Changed("Action");
            }
        }

        /// All existing facades
        public IEnumerable<Facade> ExistingFacades {
            get { return existingFacades; }
            set {
                existingFacades = value;
                // DoneRadioMessage and DoneRadioDescription depend on HasExistingFacades, so they
                // are refreshed along with it.
                Changed("ExistingFacades");
                Changed("HasExistingFacades");
                Changed("DoneRadioMessage");
                Changed("DoneRadioDescription");
            }
        }

        /// The selected existing Facade
        public Facade SelectedFacade {
            get { return selectedFacade; }
            set {
                selectedFacade = value;
                Changed("SelectedFacade");
            }
        }

        public int MotorsLeftToConfigure {
            get { return motorsLeftToConfigure; }
            set {
                // Zero or negative both mean no motors left, which blocks the create and metadata
                // choices through HasMotorsLeftToConfigure.
                motorsLeftToConfigure = value;
                Changed("MotorsLeftToConfigure");
                Changed("MotorsLeftToAssign");
                Changed("ConfigureText");
                Changed("CanContinue");
                Changed("HasMotorsLeftToConfigure");
            }
        }

        public string DoneRadioMessage { 
            get { 
                return HasExistingFacades ? "Continue with the Make New Configuration Wizard" : "Skip the create facade steps"; 
            } 
        }

        public string MotorsLeftToAssign { 
            get { 
                // For example, 3 gives "There are 3 motors to be assigned...", while 0 gives the
                // all-configured text.
                return MotorsLeftToConfigure > 0 ? string.Format("There are {0} motors to be assigned. You can configure and/or assign them now if you wish.", MotorsLeftToConfigure) : string.Format("All motors have now been configured. You can now choose to continue the wizard or to edit a Facade."); 
            } 
        }

        public string DoneRadioDescription {
            get {
                return HasExistingFacades ? "All your Facades are created and you want to continue the Make New Configuration Wizard to configure sensors and switches/remotes." : 
                    "Leave the Facade and motor configuration and continue with the Make New Configuration Wizard to configure sensors and switches/remotes.";
            }
        }

        public string MotorsLeftToExclude {
            get {
                // Empty when no motors are left, so a bound text block shows nothing.
                return MotorsLeftToConfigure > 0 ? string.Format("Or remove the {0} unassigned motors from the configuration.", MotorsLeftToConfigure) : "";
            }
        }

        #region clickhandling

        // any of these event handlers can be called via the checked event of the respective radio buttons or 
        // when the user clicks anywhere on the small containing panel
        private void CreateNewRadio_Checked(object sender, RoutedEventArgs e) {
            // With no motors left the check is ignored and Action keeps its previous value.
            if (HasMotorsLeftToConfigure) {
                Action = FacadeConfigChoice.CreateNewFacade;
            }
        }

        private void EditRadio_Checked(object sender, RoutedEventArgs e) {
            // Editing needs at least one existing facade.
            if (HasExistingFacades) {
                Action = FacadeConfigChoice.EditFacade;
            }
        }

        private void MetadataRadio_Checked(object sender, RoutedEventArgs e) {
            if (HasMotorsLeftToConfigure) {
                Action = FacadeConfigChoice.SetMetadata;
            }
        }

        private void DoneRadio_Checked(object sender, RoutedEventArgs e) {
            if (CanContinue) {
                Action = FacadeConfigChoice.Done;
            }
        }
        #endregion

        public bool Visible {
            // Hidden counts as not visible; false collapses rather than hides.
            get { return Visibility == Visibility.Visible; }
            set {
                if (value) {
                    Visibility = Visibility.Visible;
                } else {
                    Visibility = Visibility.Collapsed;
                }
            }
        }

        public void Dispatch (Action act) {
            // Runs inline on the UI thread; from another thread, Invoke blocks until the action
            // completes.
            if (!Dispatcher.CheckAccess()) {
                Dispatcher.Invoke(act);
            } else {
                act();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
