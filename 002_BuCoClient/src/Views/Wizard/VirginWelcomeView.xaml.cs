/*
 * The first wizard page, which only shows a header taken from its text catalog. It offers the same
 * Visible and Dispatch members as the other wizard pages.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using I18n;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
	/// <summary>
	/// Interaction logic for VirginWelcomeView.xaml
	/// </summary>
	public partial class VirginWelcomeView : UserControl, IVirginWelcomeView
	{
		TextCatalog Catalog;
		public string Header => Catalog["Header"].Text;

		public VirginWelcomeView()
		{
			Catalog=(TextCatalog)App.Current.Resources["VirginWelcomeCatalog"];
			// The catalog is handed to TranslationWindow before the UI is built.
			TranslationWindow.ShowIfTranslating( Catalog);
			// DataContext is set to this page so the XAML can bind to Header.
			DataContext=this;

			InitializeComponent();
		}

		#region IVirginWelcomeView Members
		public bool Visible
		{
			get { return Visibility == System.Windows.Visibility.Visible; }
			set
			{
				// Setting false hides the page but keeps its layout space.
				if (value)
					Visibility = System.Windows.Visibility.Visible;
				else Visibility = System.Windows.Visibility.Hidden;
			}
		}

		/// <summary>
		/// Runs at once on the UI thread; otherwise Invoke blocks the caller until it is done.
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
	}

}
