/*
 * A wizard page that shows the sensors of one sensor box and lets its name be edited. Each
 * property raises PropertyChanged through Changed, so XAML bindings under LayoutRoot pick up
 * values a caller sets, and Dispatch lets callers on other threads do this on the UI thread.
 * Header builds its title from the text catalog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using I18n;
using ZalnoTo.DomainModel;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views.Wizard
{
	/// <summary>
	/// Interaction logic for SensorsSelectView.xaml
	/// </summary>
	public partial class SensorsSelectView : UserControl , ISensorsSelectView, INotifyPropertyChanged
	{
		TextCatalog Catalog;
		bool editSensorboxName = false;
		string sensorboxName;
		string ipioName;
		HardwareType sensorboxType;
		IEnumerable<Sensor> sensors = null;

		public SensorsSelectView()
		{
			Catalog = (TextCatalog)App.Current.Resources["SensorsSelectCatalog"];
			this.InitializeComponent();

			// Only LayoutRoot gets this view as its DataContext, so bindings inside the layout
			// resolve against these properties.
			LayoutRoot.DataContext = this;
		}

		#region ISensorsSelectView Members

		/// <summary>
		/// Catalog["Header"] is the format string: {0} is the catalog text whose key is the
		/// hardware type's enum name, and {1} is IPIOName.
		/// </summary>
		public string Header => String.Format(Catalog["Header"].Text, Catalog[SensorboxType.ToString()].Text, IPIOName);

		public bool EditSensorboxName
		{
			get { return editSensorboxName; }
			set
			{
				editSensorboxName = value;
				Changed("EditSensorboxName");
			}

		}
		public string SensorboxName
		{
			get { return sensorboxName; }
			set
			{
				sensorboxName = value;
				Changed("SensorboxName");
			}
		}

		public string IPIOName
		{
			get { return ipioName; }
			set
			{
				ipioName = value;
				Changed("IPIOName");
			}
		}

		public HardwareType SensorboxType
		{
			get { return sensorboxType; }
			set
			{
				sensorboxType = value;
				Changed("SensorboxType");
			}
		}

		public IEnumerable<Sensor> Sensors
		{
			get { return sensors; }
			set
			{
				sensors = value;
				Changed("Sensors");
			}
		}

		public bool Visible
		{
			// Setting false uses Hidden, not Collapsed, so the control keeps its layout space.
			get { return Visibility == System.Windows.Visibility.Visible; }
			set
			{
				if (value)
					Visibility = System.Windows.Visibility.Visible;
				else Visibility = System.Windows.Visibility.Hidden;
			}
		}

		/// <summary>
		/// On the UI thread the action runs at once; otherwise Invoke blocks the caller until the
		/// UI thread has run it.
		/// </summary>
		public void Dispatch(Action act)
		{
			if (Dispatcher.CheckAccess())
				act();
			else Dispatcher.Invoke(act);
		}
		#endregion

		#region INotifyPropertyChanged Members
		public new event PropertyChangedEventHandler PropertyChanged;
		#endregion

		/// <summary>
		/// The name passed must match the property name exactly, or bindings will not refresh.
		/// </summary>
		void Changed(string property)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(property));
		}

		/// <summary>
		/// Whenever the list's binding target updates, the first item is selected and scrolled into
		/// view; an empty list leaves the selection as it was.
		/// </summary>
		private void LV_TargetUpdated(object sender, DataTransferEventArgs e)
		{
			if( LV.HasItems)
			{
				LV.SelectedItem = LV.Items.GetItemAt(0);
				
				LV.ScrollIntoView(LV.SelectedItem);
			}
		}
	}


}
