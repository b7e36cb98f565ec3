using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Expression.Blend.SampleData.SampleDataSourceComfortZones
{
    // To significantly reduce the sample data footprint in your production application, you can set
    // the DISABLE_SAMPLE_DATA conditional compilation constant and disable sample data at runtime.
    #if DISABLE_SAMPLE_DATA
    internal class SampleDataSourceComfortZones { }
    #else

    public class SampleDataSourceComfortZones : INotifyPropertyChanged
    {
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        
        public SampleDataSourceComfortZones()
        {
            try
            {
                Uri resourceUri = new Uri("/AnimeoGUIControls;component/SampleData/SampleDataSourceComfortZones/SampleDataSourceComfortZones.xaml", UriKind.Relative);
                if (Application.GetResourceStream(resourceUri) != null)
                {
                    Application.LoadComponent(this, resourceUri);
                }
            }
            catch (Exception)
            {
            }
        }

        private ComfortZones _ComfortZones = new ComfortZones();

        public ComfortZones ComfortZones
        {
            get
            {
                return this._ComfortZones;
            }
        }

        private SecurityZones _SecurityZones = new SecurityZones();

        public SecurityZones SecurityZones
        {
            get
            {
                return this._SecurityZones;
            }
        }

        private LocalZones _LocalZones = new LocalZones();

        public LocalZones LocalZones
        {
            get
            {
                return this._LocalZones;
            }
        }

        private Motors _Motors = new Motors();

        public Motors Motors
        {
            get
            {
                return this._Motors;
            }
        }
    }

    public class ComfortZonesItem : INotifyPropertyChanged
    {
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        
        private string _Name = string.Empty;

        public string Name
        {
            get
            {
                return this._Name;
            }

            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        private string _Active_function = string.Empty;

        public string Active_function
        {
            get
            {
                return this._Active_function;
            }

            set
            {
                if (this._Active_function != value)
                {
                    this._Active_function = value;
                    this.OnPropertyChanged("Active_function");
                }
            }
        }

        private string _Position = string.Empty;

        public string Position
        {
            get
            {
                return this._Position;
            }

            set
            {
                if (this._Position != value)
                {
                    this._Position = value;
                    this.OnPropertyChanged("Position");
                }
            }
        }

        private string _Info = string.Empty;

        public string Info
        {
            get
            {
                return this._Info;
            }

            set
            {
                if (this._Info != value)
                {
                    this._Info = value;
                    this.OnPropertyChanged("Info");
                }
            }
        }
    }

    public class ComfortZones : ObservableCollection<ComfortZonesItem>
    {
    }

    public class SecurityZonesItem : INotifyPropertyChanged
    {
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        
        private string _Name = string.Empty;

        public string Name
        {
            get
            {
                return this._Name;
            }

            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        private string _WeatherDir = string.Empty;

        public string WeatherDir
        {
            get
            {
                return this._WeatherDir;
            }

            set
            {
                if (this._WeatherDir != value)
                {
                    this._WeatherDir = value;
                    this.OnPropertyChanged("WeatherDir");
                }
            }
        }

        private string _Active_function = string.Empty;

        public string Active_function
        {
            get
            {
                return this._Active_function;
            }

            set
            {
                if (this._Active_function != value)
                {
                    this._Active_function = value;
                    this.OnPropertyChanged("Active_function");
                }
            }
        }

        private string _Position = string.Empty;

        public string Position
        {
            get
            {
                return this._Position;
            }

            set
            {
                if (this._Position != value)
                {
                    this._Position = value;
                    this.OnPropertyChanged("Position");
                }
            }
        }

        private string _Floor = string.Empty;

        public string Floor
        {
            get
            {
                return this._Floor;
            }

            set
            {
                if (this._Floor != value)
                {
                    this._Floor = value;
                    this.OnPropertyChanged("Floor");
                }
            }
        }
    }

    public class SecurityZones : ObservableCollection<SecurityZonesItem>
    {
    }

    public class LocalZonesItem : INotifyPropertyChanged
    {
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        
        private string _RemoteName = string.Empty;

        public string RemoteName
        {
            get
            {
                return this._RemoteName;
            }

            set
            {
                if (this._RemoteName != value)
                {
                    this._RemoteName = value;
                    this.OnPropertyChanged("RemoteName");
                }
            }
        }

        private string _Position = string.Empty;

        public string Position
        {
            get
            {
                return this._Position;
            }

            set
            {
                if (this._Position != value)
                {
                    this._Position = value;
                    this.OnPropertyChanged("Position");
                }
            }
        }

        private string _Status = string.Empty;

        public string Status
        {
            get
            {
                return this._Status;
            }

            set
            {
                if (this._Status != value)
                {
                    this._Status = value;
                    this.OnPropertyChanged("Status");
                }
            }
        }

        private string _Info = string.Empty;

        public string Info
        {
            get
            {
                return this._Info;
            }

            set
            {
                if (this._Info != value)
                {
                    this._Info = value;
                    this.OnPropertyChanged("Info");
                }
            }
        }
    }

    public class LocalZones : ObservableCollection<LocalZonesItem>
    {
    }

    public class MotorsItem : INotifyPropertyChanged
    {
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        
        private string _ID = string.Empty;

        public string ID
        {
            get
            {
                return this._ID;
            }

            set
            {
                if (this._ID != value)
                {
                    this._ID = value;
                    this.OnPropertyChanged("ID");
                }
            }
        }

        private string _Name = string.Empty;

        public string Name
        {
            get
            {
                return this._Name;
            }

            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        private string _Position = string.Empty;

        public string Position
        {
            get
            {
                return this._Position;
            }

            set
            {
                if (this._Position != value)
                {
                    this._Position = value;
                    this.OnPropertyChanged("Position");
                }
            }
        }

        private string _Active_function = string.Empty;

        public string Active_function
        {
            get
            {
                return this._Active_function;
            }

            set
            {
                if (this._Active_function != value)
                {
                    this._Active_function = value;
                    this.OnPropertyChanged("Active_function");
                }
            }
        }

        private string _Info = string.Empty;

        public string Info
        {
            get
            {
                return this._Info;
            }

            set
            {
                if (this._Info != value)
                {
                    this._Info = value;
                    this.OnPropertyChanged("Info");
                }
            }
        }
    }

    public class Motors : ObservableCollection<MotorsItem>
    {
    }
    #endif
}
