/*
 * Lets a user edit a location name, longitude, latitude and time zone in a dialog view, copying
 * the edits back to the caller only on confirmation; the view's location list comes from a
 * container-resolved manager that loads city data if not yet loaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Unity;
using BuCoClient.Views.Interfaces;
using Utilities.Locations;

namespace BuCoClient.Presenters
{
    public class CoordinatesPresenter : PresenterBase<ICoordinatesView>
    {
        public CoordinatesPresenter(ICoordinatesView view)
            : base(view)
        {
            // Reading the property here resolves the manager and loads its data before the view
            // first needs it.
            View.Locations = LocationManager;
        }

        public bool ShowDialog(IView owner, ref string location, ref float longitude, ref float latitude, ref string timeZone)
        {
            View.SelectedLocation = location;
            View.Longitude = longitude;
            View.Latitude = latitude;
            View.TimeZone = timeZone;
            bool result = View.ShowDialog(owner);
            // On cancel the ref arguments keep their incoming values.
            if (result)
            {
                location = View.SelectedLocation;
                longitude = View.Longitude;
                latitude = View.Latitude;
                timeZone = View.TimeZone;
            }
            return result;
        }

        public LocationManager LocationManager
        {
            get
            {
                var manager = App.Container.Resolve<LocationManager>();
                if (!manager.IsLoaded)
                {
                    manager.Load(App.GetCitiesConnectionString());
                }
                return manager;
            }
        }
    }
}
