using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Unity;
using Utilities;

namespace BuCoClient.Controls
{
	/// <summary>
	/// Interaction logic for WizardHomeServices.xaml
	/// </summary>
	public partial class WizardHomeServices : UserControl, INotifyPropertyChanged
	{
		public WizardHomeServices()
		{
			InitializeComponent();

			// This is set on LayoutRoot, not on the control, so a License binding placed on this
			// control still resolves against the parent's DataContext.
			LayoutRoot.DataContext = this;
		}

		public Utilities.License License
		{
			get { return (Utilities.License)GetValue(LicenseProperty); }
			set { 
				SetValue(LicenseProperty, value);
				Changed("License");
			}
		}

		/// <summary>
		/// Bindings set the value without calling the CLR setter, so this callback raises
		/// PropertyChanged. A direct assignment raises it twice.
		/// </summary>
		public static readonly DependencyProperty LicenseProperty =
			DependencyProperty.Register("License", typeof(Utilities.License), typeof(WizardHomeServices),
			new UIPropertyMetadata((d, e) => { (d as WizardHomeServices).Changed(e.Property.Name); }));

		private void ButtonClicked(object sender, RoutedEventArgs e)
		{
			var licensePresenter = App.Container.Resolve<BuCoClient.Presenters.LicensePresenter>();
			if (licensePresenter != null)
				licensePresenter.ShowDialog(App.MainPresenter.View);
		}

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
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler == null) return;
			handler(this, new PropertyChangedEventArgs(property));
		}
	}
}
