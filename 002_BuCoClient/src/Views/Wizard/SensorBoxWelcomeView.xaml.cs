/*
 * Welcome page of the sensor box part of the wizard, where the user chooses to continue or skip,
 * using radio buttons and bordered areas that check them. The Skip state lives in the radios
 * themselves, and the radios' Checked handlers and the Skip setter feed each other. NumSensorBoxes
 * drives the derived HaveSensorBoxes flag, and ShowSkip is a plain notifying property. Dispatch
 * runs work on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using I18n;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    public partial class SensorBoxWelcomeView : UserControl, ISensorBoxWelcomeView
    {
        private TextCatalog Catalog;
        public SensorBoxWelcomeView()
        {
            // The catalog is handed to TranslationWindow.ShowIfTranslating before the XAML is
            // built, and the layout root then binds to this view.
            Catalog = (TextCatalog)App.Current.Resources["SensorBoxWelcomeCatalog"];
            TranslationWindow.ShowIfTranslating(Catalog);
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        /// <summary>
        /// Both Checked handlers write Skip, so a user click and a programmatic set take the same
        /// path.
        /// </summary>
        private void ContinueRadio_Checked(object sender, RoutedEventArgs e)
        {
            Skip = false;
        }

        private void SkipRadio_Checked(object sender, RoutedEventArgs e)
        {
            Skip = true;
        }

        /// <summary>
        /// Clicking a bordered area only checks its radio; the Checked handler does the rest.
        /// </summary>
        private void BorderSkip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SkipRadio.IsChecked = true;
        }

        private void BorderContinue_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ContinueRadio.IsChecked = true;
        }

        #region ISensorBoxWelcomeView
        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        bool showSkip;
        public bool ShowSkip
        {
            get { return showSkip; }
            set
            {
                showSkip = value;
                Changed("ShowSkip");
            }
        }

        public bool Skip
        {
            // No backing field: the radio is the state. IsChecked is a nullable bool, so a null
            // value reads as not skipping.
            get { return SkipRadio.IsChecked == true; } 
            set
            {
                // Setting true on an unchecked Skip radio fires SkipRadio_Checked, which sets Skip
                // again; that inner call finds the radio already checked, raises no new event and
                // notifies once, then this call notifies again.
                if (value)
                    SkipRadio.IsChecked = true;
                else
                    ContinueRadio.IsChecked = true;
                Changed("Skip");
            }
        }

        int numSensorBoxes;
        public int NumSensorBoxes
        {
            get { return numSensorBoxes; }
            set
            {
                numSensorBoxes = value;
                Changed("NumSensorBoxes");
                // HaveSensorBoxes is computed from the count, so its bindings must be told
                // whenever the count changes.
                Changed("HaveSensorBoxes");
            }
        }

        public bool HaveSensorBoxes
        {
            // A count of 3 gives true; 0 or any negative count gives false.
            get { return NumSensorBoxes > 0; }
        }
        #endregion

        #region IView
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
            // Runs the action directly on the UI thread; from another thread it blocks until the
            // dispatcher has run it.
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
            // Without subscribers the event is skipped.
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
