using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Controls
{
	/// <summary>
	/// Interaction logic for WizardControl.xaml
	/// </summary>
	public partial class WizardControl : UserControl, INotifyPropertyChanged
	{
		/// <summary>
		/// Displays the view inside a wizard in a new window.
		/// </summary>
		/// <param name="view">The view shown as the wizard's content.</param>
		/// <param name="header">The wizard's header text.</param>
		public static UserControlWrapperWindow Show(IView view, string header)
		{
			// The initializer runs after the constructor and overrides ResetState, so the window
			// opens with Next, Previous and Cancel disabled.
			return UserControlWrapperWindow.Show(
				new WizardControl {
					View = view,
					NextEnabled = false,
					PreviousEnabled = false, 
					CancelEnabled = false, 
					Header = header
			  });
		}


		public WizardControl()
		{
			// Set before InitializeComponent so the XAML bindings resolve against this control's
			// own properties. ResetState runs while PropertyChanged has no subscribers, so its
			// notifications reach no one.
			DataContext = this;
			ResetState();

			InitializeComponent();
		}

		private void nextButton_Click(object sender, RoutedEventArgs e)
		{
			if (NextClicked != null) NextClicked(this);
		}

		private void prevButton_Click(object sender, RoutedEventArgs e)
		{
			if (PreviousClicked != null) PreviousClicked(this);
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			// The Cancel button raises CloseClicked. There is no separate cancel event.
			if (CloseClicked != null) CloseClicked(this);
		}

		private void AltNextButton_Click(object sender, RoutedEventArgs e)
		{
			if (AltNextClicked != null) AltNextClicked(this);
		}

		/// <summary>
		/// Re-enables the buttons and restores the default texts and an empty header. The AltNext
		/// flags, step counters and View keep their values.
		/// </summary>
		public void ResetState()
		{
			NextEnabled = true;
			PreviousEnabled = true;
			CancelEnabled = true;
			NextText = "Next";
			PreviousText = "Previous";
			CancelText = "Cancel";
			HelpText = "Help";
			Header = "";
		}

		bool nextEnabled;
		public bool NextEnabled { get { return nextEnabled; }  set { nextEnabled = value; Changed("NextEnabled"); } }
		bool previousEnabled;
		public bool PreviousEnabled { get { return previousEnabled; } set { previousEnabled = value; Changed("PreviousEnabled"); } }
		bool cancelEnabled;
		public bool CancelEnabled { get { return cancelEnabled; } set { cancelEnabled = value; Changed("CancelEnabled"); } }
		bool altNextEnabled;
		public bool AltNextEnabled { get { return altNextEnabled; } set { altNextEnabled = value; Changed("AltNextEnabled"); } }
		string nextText = "Next";
		public string NextText { get { return nextText; } set { nextText = value; Changed("NextText"); } }
		string previousText = "Previous";
		public string PreviousText { get { return previousText; } set { previousText = value; Changed("PreviousText"); } }
		string cancelText = "Cancel";
		public string CancelText { get { return cancelText; } set { cancelText = value; Changed("CancelText"); } }
		string helpText = "Help";
		public string HelpText { get { return helpText; } set { helpText = value; Changed("HelpText"); } }
		string header = "";
		/// <summary>
		/// Also announces WindowTitle, so anything bound under that name refreshes along with the
		/// header.
		/// </summary>
		public string Header { get { return header; } set { header = value;  Changed("Header"); Changed("WindowTitle"); } }
		int numSteps;
		public int NumSteps { get { return numSteps; } set { numSteps = value; Changed("NumSteps"); } }
		int currentStep;
		public int CurrentStep { get { return currentStep; } set { currentStep = value; Changed("CurrentStep"); } }
		bool altNextVisible;
		public bool AltNextVisible { get { return altNextVisible; } set { altNextVisible = value; Changed("AltNextVisible"); } }

		/// <summary>
		/// Usable only after InitializeComponent has created wizardContent. The setter throws
		/// InvalidCastException for a view that is not a UIElement.
		/// </summary>
		public IView View 
		{ 
			get { return (IView)wizardContent.Child; } 
			set 
			{ 
				wizardContent.Child = (UIElement)value;
				Changed("View");
			}
		}

		public delegate void WizardEventDelegate(WizardControl wizard);
		// This event is raised when the user pressed the alternative Next button        
		public event WizardEventDelegate AltNextClicked;
		// This event is raised when the user pressed the Next button        
		public event WizardEventDelegate NextClicked;
		
		// This event is raised when the user pressed the Previous button        
		public event WizardEventDelegate PreviousClicked;

		// This event is raised when the user pressed the Close button        
		public event WizardEventDelegate CloseClicked;
		
		/// <summary>
		/// PropertyChanged event of the INotifyPropertyChanged interface.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Fires the PropertyChanged event with the property name.
		/// </summary>
		/// <param name="property">The name of the changed property.</param>
		private void Changed(string property)
		{
			// The local copy makes the null check and the call use the same delegate even if a
			// handler unsubscribes in between.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler == null) return;
			handler(this, new PropertyChangedEventArgs(property));
		}
	}
}
