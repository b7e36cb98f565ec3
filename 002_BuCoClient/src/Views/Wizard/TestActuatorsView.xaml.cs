/*
 * A wizard page where the user runs an actuator test and then answers Yes, No or continue-anyway
 * with radio buttons. Button and radio clicks are forwarded as TestActuatorsAction events. The
 * code that handles them sets TestRunning, TestErrors and TestHasBeenRun back on the view.
 * ContinueChoiceEnabled depends on two of these flags, so a change notice for it goes out whenever
 * either flag is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using I18n;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
	public partial class TestActuatorsView : UserControl, ITestActuatorsView
	{
		TextCatalog Catalog;
		bool testRunning = false;
		bool testHasBeenRun = false;
		/// <summary>
		/// True only once a test has finished and no other test is running.
		/// </summary>
		public bool ContinueChoiceEnabled => TestHasBeenRun && !TestRunning;
		IEnumerable<Actuator> runningActuators=null;

		public TestActuatorsView()
		{
			Catalog=(TextCatalog)App.Current.Resources["TestActuatorsCatalog"];
			DataContext=this;

			InitializeComponent();
			// The not-moved hint stays collapsed until the user picks No.
			NotMovedLabel.Visibility=Visibility.Collapsed;
		}

        /// <summary>
        /// Each radio handler raises its event first and then updates the hint; only No shows it.
        /// </summary>
        private void Yes_Checked(object sender, RoutedEventArgs e)
        {
            this.YesChecked?.Invoke(this);
			NotMovedLabel.Visibility=Visibility.Collapsed;
        }

        private void No_Checked(object sender, RoutedEventArgs e)
        {
            this.NoChecked?.Invoke(this);
			NotMovedLabel.Visibility=Visibility.Visible;
        }

        private void NoContinue_Checked(object sender, RoutedEventArgs e)
        {
            this.NoContinueChecked?.Invoke(this);
			NotMovedLabel.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// One button both starts and aborts. If a test is running, or nothing handles TestClicked,
        /// AbortTestClicked is raised instead.
        /// </summary>
        private void Test_Click(object sender, RoutedEventArgs e)
        {
            if (!this.TestRunning && this.TestClicked != null)
            {
                this.TestClicked(this);
            }
            else
            {
                this.AbortTestClicked?.Invoke(this);
            }
        }

        #region ITestActuatorsView Members

        public string Header => Catalog["Header"].Text;

		public bool TestRunning
		{
			get { return testRunning;  }
			set
			{
				testRunning = value;

				// The captions are literal strings, not catalog texts.
				TestButton.Content = value ? "Skip" : "Test";

				Cursor= value ? Cursors.AppStarting : Cursors.Arrow;

                // Starting a run clears all three answers, so an answer from an earlier run is not
                // carried over.
                if ( value)
                {
                    YesRadio.IsChecked = false;
                    NoRadio.IsChecked = false;
                    ContinueRadio.IsChecked = false;
                }
                Changed("TestRunning");
				Changed("ContinueChoiceEnabled");
			}

		}

        public bool TestHasBeenRun
        {
            get { return testHasBeenRun; }
            set
            {
                testHasBeenRun = value;

                // TestErrors must be set before this. If it is true, No is checked, which fires
                // No_Checked and so raises NoChecked and shows the hint. If it is false, No is
                // unchecked.
                if (value)
					NoRadio.IsChecked = TestErrors;
                
                Changed("TestHasBeenRun");
				Changed("ContinueChoiceEnabled");
			}
        }

        /// <summary>
        /// A plain auto-property with no change notice; it is read only when TestHasBeenRun becomes
        /// true.
        /// </summary>
        public bool TestErrors { get; set; }

        public IEnumerable<Actuator> RunningActuators
        {
            get { return runningActuators; }
            set
            {
				runningActuators = value;
				Changed("RunningActuators");
			}
        }

        public bool Visible
        {
            get { return Visibility == System.Windows.Visibility.Visible; }
            set
            {
                // Setting false uses Hidden, so the page keeps its layout space.
                if (value)
                    Visibility = System.Windows.Visibility.Visible;
                else Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Runs at once on the UI thread; otherwise Invoke blocks until the UI thread has run the
        /// action.
        /// </summary>
        public void Dispatch(Action act)
        {
            if (this.Dispatcher.CheckAccess())
                act();
            else this.Dispatcher.Invoke(act);
        }
        #endregion

        #region INotifyPropertyChanged Members
        public new event PropertyChangedEventHandler PropertyChanged;
        #endregion

        void Changed(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        public event TestActuatorsAction YesChecked;

        public event TestActuatorsAction NoChecked;

        public event TestActuatorsAction NoContinueChecked;

        public event TestActuatorsAction TestClicked;

        public event TestActuatorsAction AbortTestClicked;

        /// <summary>
        /// Opens the help topic for failed motor tests.
        /// </summary>
        private void ShowTestFailHelpButton_Click(object sender, RoutedEventArgs e)
        {
            App.Help.ShowTopic(HelpTopic.TestMotorsFailed);
        }
    }


}
