/*
 * Hosts the remote wizard window on WizardBase, handing it the Wizard control. The window title
 * follows the RemoteWizardCatalog: each catalog update re-announces WindowTitle until the window
 * closes. When WarnOnClose is set, closing may ask for confirmation, and every close that goes
 * ahead is reported as a cancel through TriggerCancelClicked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using BuCoClient.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
	public partial class RemoteWizardView : WizardBase, IRemoteWizardView
	{
		private TextCatalog Catalog;
		private Remote remote;

		protected override WizardControl WizardCtrl
		{
			get { return Wizard; }
		}

		public RemoteWizardView()
		{
			Catalog = (TextCatalog)App.Current.Resources["RemoteWizardCatalog"];
			InitializeComponent();
			DataContext = this;
			// Runs after InitializeComponent, since the Wizard control returned by WizardCtrl
			// exists only from then on.
			InitializeWizardBase();
			Catalog.CatalogUpdated += CatalogUpdated;
			Closed += RemoteWizardView_Closed;
			Closing += RemoteWizardView_Closing;
		}

		private void CatalogUpdated(TextCatalog catalog)
		{
			Changed("WindowTitle");
		}

		public string WindowTitle
		{
			get { return Catalog["Title"].Text; }
		}

		/// <summary>
		/// The remote found by the wizard, null until one is found.
		/// </summary>
		public Remote Remote
		{
			get { return remote; }
			set { remote = value; Changed("Remote"); }
		}

		private void RemoteWizardView_Closed(object sender, EventArgs e)
		{
			// The catalog is an application resource that outlives the window, so the handler is
			// detached here.
			Catalog.CatalogUpdated -= CatalogUpdated;
			TriggerCancelClicked();
		}

		private void RemoteWizardView_Closing(object sender, CancelEventArgs e)
		{
			if (WarnOnClose)
			{
				// Only Yes lets the close go ahead; No is the default.
				if (MessageBox.Show(Catalog["WarnCancelMessage"].Text, Catalog["WarnCancelHeader"].Text, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.No)
				{
					e.Cancel = true;
				}
			}
		}
	}
}
