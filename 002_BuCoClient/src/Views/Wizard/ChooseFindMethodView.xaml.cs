/*
 * Wizard page where the user picks how an actuator is to be found: Outside, Inside or Skip, via
 * radio buttons and clickable areas beside them. The radios' Checked handlers write Method, and
 * the Method setter writes back to the radios, so the selection and the property stay in step
 * whichever side changes first. Dispatch lets callers on other threads run work on the UI thread.
 */
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace BuCoClient.Views.Wizard
{

    public partial class ChooseFindMethodView : UserControl, IChooseFindMethodView
    {
        /// <summary>
        /// Direct cast from application resources, so a missing or differently typed resource fails
        /// here in the constructor.
        /// </summary>
        private TextCatalog Catalog;
        /// <summary>
        /// Backing field for Method; it holds the enum's default value until a radio is checked or
        /// Method is set.
        /// </summary>
        FindActuatorMethod method;
        public ChooseFindMethodView()
        {
            Catalog = (TextCatalog)App.Current.Resources["ChooseFindMethodCatalog"];
            InitializeComponent();
            // Only the layout root, not the control itself, gets this view as its data context.
            LayoutRoot.DataContext = this;
        }

        private void OutsideRadio_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Method = FindActuatorMethod.Outside;
        }

        private void InsideRadio_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Method = FindActuatorMethod.Inside;
        }

        private void SkipRadio_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            Method = FindActuatorMethod.Skip;
        }

        #region IChooseFindMethodView
        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        public FindActuatorMethod Method
        {
            get
            {
                return method;
            }
            set
            {
                method = value;
                // Any value other than Outside or Inside checks the Skip radio. Checking a radio
                // that is already checked raises no new Checked event, so the trip from a Checked
                // handler back into this setter ends after one pass.
                switch (method)
                {
                    case FindActuatorMethod.Outside:
                        OutsideRadio.IsChecked = true;
                        break;
                    case FindActuatorMethod.Inside:
                        InsideRadio.IsChecked = true;
                        break;
                    default:
                        SkipRadio.IsChecked = true;
                        break;
                }
                // Raised on every set, even when the value is unchanged.
                Changed("Method");
            }
        }

        public bool Visible
        {
            get { return Visibility == System.Windows.Visibility.Visible; }
            set
            {
                if (value)
                    Visibility = System.Windows.Visibility.Visible;
                else
                    Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        public void Dispatch(Action act)
        {
            // On the UI thread the action runs at once; from another thread Invoke blocks the
            // caller until the dispatcher has run it.
            if (Dispatcher.CheckAccess())
            {
                act();
            }
            else
            {
                Dispatcher.Invoke(act, null);
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void Changed(string property)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
        #endregion

        /// <summary>
        /// Only checks the radio; its Checked handler then updates Method.
        /// </summary>
        private void btnInside_Click(object sender, MouseButtonEventArgs e)
        {
            InsideRadio.IsChecked = true;
        }

        private void btnOutside_Click(object sender, MouseButtonEventArgs e)
        {
            OutsideRadio.IsChecked = true;
        }


    }
}
