/*
 * A modal location-picker window that forwards the location list, the selected location, the
 * coordinates and the time zone to an embedded location control, raising a change notification for
 * each property it sets. ShowDialog blocks until the window closes and returns true only when the
 * Select button closed it.
 */
using System;
using BuCoClient;
using ZalnoTo.DomainModel;
using BuCoClient.Presenters;
using System.Windows;
using BuCoClient.Views.Interfaces;

namespace BuCoClient.Views
{
    public partial class CoordinatesView : WindowBase, ICoordinatesView
    {
        /// <summary>
        /// Records whether Select closed the window; ShowDialog resets it on every call.
        /// </summary>
        bool ok = false;

        public override bool IsReadOnly
        {
            get
            {
                // Constant false here, so Select always sets ok to true.
                return false;
            }
        }
        
        public CoordinatesView()
        {
            InitializeComponent();
            // Bindings under LayoutRoot resolve against this window's properties.
            LayoutRoot.DataContext = this;
        }

        private void SelectButton_Click(object sender, RoutedEventArgs e)
        {
            ok = !IsReadOnly;
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        #region IView
        public Utilities.Locations.LocationManager Locations
        {
            get
            {
                return this.locationControl.Locations;
            }
            set
            {
                this.locationControl.Locations = value;
                Changed("Locations");
            }
        }

        public string SelectedLocation
        {
            get
            {
                return this.locationControl.SelectedLocation;
            }
            set
            {
                this.locationControl.SelectedLocation = value;
                Changed("SelectedLocation");
            }
        }
        
        public float Longitude
        {
            get
            {
                return this.locationControl.Longitude;
            }
            set
            {
                this.locationControl.Longitude = value;
                Changed("Longitude");
            }
        }

        public float Latitude
        {
            get
            {
                return locationControl.Latitude;
            }
            set
            {
                locationControl.Latitude = value;
                Changed("Latitude");
            }
        }

        public string TimeZone
        {
            get
            {
                return locationControl.TimeZone;
            }
            set
            {
                locationControl.TimeZone = value;
                Changed("TimeZone");
            }
        }

        public bool ShowDialog(BuCoClient.Views.Interfaces.IView owner)
        {
            ok = false;
            // The owner is cast to Window, so the owner passed in must be a WPF window.
            this.Owner = (Window)owner;
            // Blocks until the window closes, by which time the button handlers have set ok.
            this.ShowDialog();
            return ok;
        }

        public override bool Visible
        {
            get
            {
                return this.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                // Setting true calls Show, while false only hides the window, so it can be shown
                // again later.
                if (value == true)
                    this.Show();
                else
                    this.Visibility = System.Windows.Visibility.Hidden;
            }
        }


        #endregion
    }
}
