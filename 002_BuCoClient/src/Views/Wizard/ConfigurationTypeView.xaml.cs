/*
 * Lets the wizard user choose between a facade-based and a group-based configuration through two
 * radio buttons, keeping the buttons and ConfigType in step in both directions. Checking a radio
 * sets ConfigType. Setting ConfigType checks the matching radio and raises PropertyChanged. Mouse
 * handlers on the accompanying elements only check their radio, which then flows through the same
 * path.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;
using System.ComponentModel;

namespace BuCoClient.Views.Wizard
{
	public partial class ConfigurationTypeView : UserControl, IConfigurationTypeView
	{
	    public ConfigurationTypeView()
	    {
	        InitializeComponent();
	        this.LayoutRoot.DataContext = this;
	    }

	    private void FacadeRadio_Checked(object sender, RoutedEventArgs e)
	    {
	        // The setter called here checks FacadeRadio again; since it is already checked, no
	        // second Checked event fires, so the exchange stops after one round.
	        ConfigType = ConfigurationType.FacadeBased;
	    }

	    private void ZoneRadio_Checked(object sender, RoutedEventArgs e)
	    {
	        ConfigType = ConfigurationType.GroupBased;
	    }

        private void btnFacadeBased_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // This only checks the radio; ConfigType is then set by FacadeRadio_Checked, not here.
            FacadeRadio.IsChecked = true;
        }

        private void btnZoneBased_Click(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            ZoneRadio.IsChecked = true;
        }

        #region IConfigurationTypeView interface

        #region IView interface

	    public string Header
	    {
	        get { return "Configuration Type"; }
	    }

	    public bool Visible
	    {
	        get { return Visibility == Visibility.Visible; }
	        set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
	    }

	    public void Dispatch(Action act)
	    {
	        if (Dispatcher.CheckAccess()) act();
	        else Dispatcher.Invoke(act);
	    }

	    #endregion

		#region INotifyPropertyChanged interface

	    public event PropertyChangedEventHandler PropertyChanged;
	    private void Changed(string property)
	    {
	        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
	    }

		#endregion

	    private ConfigurationType configType;
	    public ConfigurationType ConfigType
	    {
	        get { return configType; }
	        set
	        {
	            configType = value;

	            // Any value other than FacadeBased selects the zone radio, so GroupBased and any
	            // other enum value both land there.
	            if (configType == ConfigurationType.FacadeBased)
	            {
	                FacadeRadio.IsChecked = true;
	            }
	            else
	            {
	                ZoneRadio.IsChecked = true;
	            }
	            // Raised even when the value is unchanged; a programmatic change that flips the
	            // radios passes through this setter twice and so notifies twice.
	            Changed("ConfigType");
	        }
	    }


		#endregion
	}
}
