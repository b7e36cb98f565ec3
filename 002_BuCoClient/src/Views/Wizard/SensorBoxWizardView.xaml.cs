/*
 * Window code-behind for a sensor-box wizard that takes its texts from an application resource
 * catalog. When WarnOnClose is set, closing asks for confirmation. Every completed close then
 * raises the cancel trigger. ShowDialog attaches the window to its owning view before it opens
 * modally.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BuCoClient.Controls;
using BuCoClient.Data;
using BuCoClient.Views.Wizard.Interfaces;
using I18n;
using System.ServiceModel;

namespace BuCoClient.Views.Wizard
{
	[Obsolete]
	public partial class SensorBoxWizardView : WizardBase, ISensorBoxWizardView
	{
		TextCatalog Catalog;

		protected override WizardControl WizardCtrl
		{
			get
			{
				return Wizard;
			}
		}

		public SensorBoxWizardView()
		{
			Catalog = (TextCatalog)App.Current.Resources["SensorBoxWizardCatalog"];
			InitializeComponent();
			InitializeWizardBase();
			Closed += SensorBoxWizardView_Closed;
			Closing += SensorBoxWizardView_Closing;
		}

		private void SensorBoxWizardView_Closed(object sender, EventArgs e)
		{
			// Closed fires after every close that was not vetoed, so finishing also raises the
			// cancel trigger.
			TriggerCancelClicked();
		}

		private void SensorBoxWizardView_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (WarnOnClose)
			{
				// The default button is No, so pressing Enter keeps the wizard open. Then Closed
				// does not fire.
				if (MessageBox.Show(Catalog["WarnCancelMessage"].Text, Catalog["WarnCancelHeader"].Text, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) == MessageBoxResult.No)
				{
					e.Cancel = true;
				}
			}
		}

		public override void ShowDialog(BuCoClient.Views.Interfaces.IView owner)
		{
			// The cast throws InvalidCastException when owner is not a Window.
			this.Owner = (Window)owner;
			base.ShowDialog();
		}
	}
}
