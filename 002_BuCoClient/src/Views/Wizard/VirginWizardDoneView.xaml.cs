/*
 * Final wizard page in WPF, where the user uploads a configuration or saves it to a file. A button
 * click and a Save command raise UploadConfiguration and SaveConfiguration, passing the view
 * itself. Uploading, UploadFailed and UploadSuccessful switch which labels and buttons show.
 * Dispatch runs work on the view's UI thread, and GetLocalSavePath asks for a target file.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using Microsoft.Win32;

namespace BuCoClient.Views.Wizard
{
	/// <summary>
	/// Interaction logic for VirginWizardDoneView.xaml
	/// </summary>
	public partial class VirginWizardDoneView : IVirginWizardDoneView
	{
		/// <summary>
		/// Looked up in the application resources each time a view is created; Header reads its
		/// text from it.
		/// </summary>
		TextCatalog Catalog = (TextCatalog)App.Current.Resources["VirginWizardDoneCatalog"];

		public VirginWizardDoneView()
		{
			InitializeComponent();
		}

		private void UploadButton_Click(object sender, RoutedEventArgs e)
		{
			// Raised only when a handler is attached; the view passes itself so the handler can
			// call back into its state methods.
			if (UploadConfiguration != null)
				UploadConfiguration(this);
		}

		private void Save_Executed(object sender, ExecutedRoutedEventArgs e)
		{
			if (SaveConfiguration != null)
				SaveConfiguration(this);
		}

		#region IVirginWizardDoneView Members

		public bool Visible
		{
			get { return this.Visibility == Visibility.Visible; }
			set
			{
				// False maps to Hidden, not Collapsed, so the page keeps its layout space.
				if (value)
					this.Visibility = Visibility.Visible;
				else
					this.Visibility = Visibility.Hidden;
			}
		}

		public void Dispatch(Action act)
		{
			// Runs inline on the UI thread; otherwise Invoke blocks the caller until the action
			// has run there.
			if (this.Dispatcher.CheckAccess())
				act();
			else
				this.Dispatcher.Invoke(act);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		void Changed(string property)
		{
			// The local copy keeps the null check and the call on the same delegate.
			var ev = PropertyChanged;
			if (ev != null)
				ev(this, new PropertyChangedEventArgs(property));
		}

		public string Header
		{
			get { return Catalog["Header"].Text; }
		}

		public event VirginWizardDoneAction UploadConfiguration;
		public event VirginWizardDoneAction SaveConfiguration;

		public void Uploading()
		{
			UploadFailedLabel.Visibility = Visibility.Hidden;
			UploadSuccessfulLabel.Visibility = Visibility.Hidden;
			UploadSuccessfulPath.Visibility = Visibility.Hidden;
			UploadSuccessfulStack.Visibility = Visibility.Hidden;

			// Both actions stay disabled while an upload runs, so neither can start twice.
			UploadButton.IsEnabled = false;
			SaveConfigButton.IsEnabled = false;
		}

		public void UploadFailed()
		{
			UploadFailedLabel.Visibility = Visibility.Visible;
			SaveConfigButton.Visibility = Visibility.Visible;
			UploadSuccessfulLabel.Visibility = Visibility.Hidden;
			UploadSuccessfulPath.Visibility = Visibility.Hidden;
			UploadSuccessfulStack.Visibility = Visibility.Hidden;

			// Both are enabled again so the user can retry or save locally instead.
			UploadButton.IsEnabled = true;
			SaveConfigButton.IsEnabled = true;
		}

		public void UploadSuccessful()
		{
			UploadFailedLabel.Visibility = Visibility.Hidden;
			SaveConfigButton.Visibility = Visibility.Hidden;
			UploadSuccessfulLabel.Visibility = Visibility.Visible;
			UploadSuccessfulPath.Visibility = Visibility.Visible;
			UploadSuccessfulStack.Visibility = Visibility.Visible;
			UploadSuccessfulLabel.Focus();

			// Upload stays disabled after success; the save button is hidden rather than disabled.
			UploadButton.IsEnabled = false;
		}

		public string GetSavePath()
		{
			return GetLocalSavePath();
		}

		public static string GetLocalSavePath()
		{
			var dlg = new SaveFileDialog();
			dlg.FileName = "Configuration";
			dlg.DefaultExt = ".buco";
			dlg.Filter = "BuCo configuration files (.buco)|*.buco";

			var result = dlg.ShowDialog();
			// ShowDialog returns a nullable bool, so a cancel (false) and null both yield a null
			// path.
			if (result == true)
			{
				return dlg.FileName;
			}
			return null;
		}

		#endregion

	}
}
