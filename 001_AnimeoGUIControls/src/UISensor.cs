using System;
using ZalnoTo.DomainModel;
using System.ComponentModel;
using Utilities;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Wrapper class to UI-ify the Sensor domain class.
    /// </summary>
    public class UISensor : INotifyPropertyChanged
    {
        #region Data
        /// <summary>
        /// ChangeBuffer object that enables fast UI updates while buffering events.
        /// Used for changing sensor values.
        ///</summary>
        private ChangeBufferThread<int> changeBuff = null;

        /// <summary>
        /// Actual sensor backing object.
        ///</summary>
        private Sensor sensor = null;
        #endregion

        #region Properties

        /// <summary>
        /// Controller to delegate method invokations.
        /// </summary>
        public ZalnoTo.IBuCoController Controller { get; set; }

        /// <summary>
        /// Gets the Name of the encapsulated sensor.
        /// </summary>
        public string Name
        {
            get
            {
                if (sensor == null) { return ""; }
                return sensor.Name;
            }
        }

        /// <summary>
        /// Gets or sets the encapsulated sensor.
        /// </summary>
        public Sensor Sensor
        {
            get { return sensor; }
            set
            {
                // Update propertychange events
                if (sensor != null)
                {
                    sensor.PropertyChanged -= new PropertyChangedEventHandler(sensor_PropertyChanged);
                    // Handlers are detached from the old sensor and its Status before switching.
                    // The new sensor and its Status must not be null.
                    sensor.Status.PropertyChanged -= new PropertyChangedEventHandler(Status_PropertyChanged);
                }
                sensor = value;
                sensor.PropertyChanged += new PropertyChangedEventHandler(sensor_PropertyChanged);
                sensor.Status.PropertyChanged += new PropertyChangedEventHandler(Status_PropertyChanged);

                // Every derived property depends on the sensor, so all are raised.
                Changed("Sensor");
                Changed("Name");
                Changed("Value");
                WindDirChanged();
                Changed("Emulated");
                Changed("MinimumValue");
                Changed("MaximumValue");
                Changed("PositiveValue");
                Changed("PositiveMinimumValue");
                Changed("PositiveMaximumValue");
            }
        }

        /// <summary>
        /// Gets or sets the value of the encapsulated sensor.
        /// </summary>
        public int Value
        {
            get
            {
                if (Sensor == null || Sensor.Status.Value == null) { return 0; }
                return Sensor.Status.Value.Value;
            }
            set
            {
                // Only emulated sensors with a controller are written, and only when the value
                // differs. The getter reflects the change once the sensor's Status raises its
                // Value event.
                if (Controller != null && Sensor.Status.Value != value && Sensor.Emulated)
                {
                    // ChangeBuffer store and update
                    if (changeBuff == null || !changeBuff.Change(value))
                    {
                        // A new buffer is created and started only when none exists or Change
                        // returns false. Its Action forwards the buffered value to the controller.
                        changeBuff = new ChangeBufferThread<int>()
                        {
                            Action = (i) => { Controller.SetEmulatedSensorValue(sensor, i); },
                            MinInterval = TimeSpan.FromMilliseconds(400),
                            MaxInterval = TimeSpan.FromSeconds(5),
                            WaitTime = TimeSpan.FromMilliseconds(100)
                        };
                        changeBuff.Start();
                    }
                    // Passed again so a freshly started buffer also receives the value.
                    changeBuff.Change(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of the encapsulated sensor.
        /// Takes negative values into account.
        /// Always >=0.
        /// </summary>
        public int PositiveValue
        {
            // Shifts a range with a negative minimum to start at 0. For example, temperature
            // -128..124 becomes 0..252, so a reading of 20 becomes 148.
            get
            {
                if (MinimumValue >= 0)
                    return Value;
                else
                    return Value - MinimumValue;
            }
            // Inverse of the getter, e.g. 148 maps back to 20 for temperature.
            set
            {
                if (MinimumValue >= 0)
                    Value = value;
                Value = value + MinimumValue;
            }
        }

        /// <summary>
        /// Gets the minimum value of the encapsulated sensor.
        /// Takes negative values into account.
        /// Always >=0.
        /// </summary>
        public int PositiveMinimumValue
        {
            get
            {
                if (MinimumValue >= 0)
                    return MinimumValue;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Gets the maximum value of the encapsulated sensor.
        /// Takes negative values into account.
        /// Always >=0.
        /// </summary>
        public int PositiveMaximumValue
        {
            get
            {
                if (MinimumValue >= 0)
                    return MaximumValue;
                else
                    return MaximumValue - MinimumValue;
            }
        }

        /// <summary>
        /// Gets whether the encapsulated sensor is an emulated sensor.
        /// </summary>
        public bool Emulated
        {
            get
            {
                if (Sensor == null) { return false; }
                return Sensor.Emulated;
            }
        }

        /// <summary>
        /// Gets the minimum value of the sensor.
        /// </summary>
        public int MinimumValue
        {
            get
            {
                if (Sensor == null) { return 0; }
                // Only temperature has a negative minimum. A null sensor or unlisted type gives a
                // range of 0..0.
                switch (Sensor.Type)
                {
                    case SensorType.Humidity: // humidity
                        return 0;
                    case SensorType.Temp: // temperature
                        return -128;
                    case SensorType.Master: // master in/out
                        return 0;
                    case SensorType.Rain: // rain
                        return 0;
                    case SensorType.WindDir: // wind direction
                        return 0;
                    case SensorType.Twilight: // twilight
                        return 0;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets the maximum value of the sensor.
        /// </summary>
        public int MaximumValue
        {
            get
            {
                if (Sensor == null) { return 0; }
                switch (Sensor.Type)
                {
                    case SensorType.Humidity: // humidity
                        return 65500;
                    case SensorType.Temp: // temperature
                        return 124;
                    case SensorType.Master: // master in/out
                        return 1;
                    case SensorType.Rain: // rain
                        return 60;
                    case SensorType.WindDir: // wind direction
                        return 359;
                    case SensorType.Twilight: // twilight
                        return 1;
                }
                return 0;
            }
        }

        /// <summary>
        /// Gets whether the sensor's wind direction is set to North.
        /// </summary>
        public bool WindDirN
        {
            get
            {
                // Eight 45° sectors centred on their directions, with North wrapping around 0.
                // With integer values the half-degree bounds never tie, e.g. 22 is North and 23 is
                // North-East.
                return (Value < 22.5 || Value >= 337.5);
            }
            set
            {
                // False does nothing. True moves to the sector centre through Value, so it only
                // takes effect for emulated sensors.
                if (value)
                    Value = 0;
            }
        }

        /// <summary>
        /// Gets whether the sensor's wind direction is set to South.
        /// </summary>
        public bool WindDirS
        {
            get
            {
                return (Value > 157.5 && Value <= 202.5);
            }
            set
            {
                if (value)
                    Value = 180;
            }
        }

        /// <summary>
        /// Gets whether the sensor's wind direction is set to East.
        /// </summary>
        public bool WindDirE
        {
            get
            {
                return (Value > 67.5 && Value <= 112.5);
            }
            set
            {
                if (value)
                    Value = 90;
            }
        }

        /// <summary>
        /// Gets whether the sensor's wind direction is set to West.
        /// </summary>
        public bool WindDirW
        {
            get
            {
                return (Value > 247.5 && Value <= 292.5);
            }
            set
            {
                if (value)
                    Value = 270;
            }
        }

        /// <summary>
        /// Gets whether the sensor's wind direction is set to North-East.
        /// </summary>
        public bool WindDirNE
        {
            get
            {
                return (Value > 22.5 && Value <= 67.5);
            }
            set
            {
                if (value)
                    Value = 45;
            }
        }

        /// <summary>
        /// Gets whether the sensor's wind direction is set to North-West.
        /// </summary>
        public bool WindDirNW
        {
            get
            {
                return (Value > 292.5 && Value <= 337.5);
            }
            set
            {
                if (value)
                    Value = 315;
            }
        }

        /// <summary>
        /// Gets whether the sensor's wind direction is set to South-East.
        /// </summary>
        public bool WindDirSE
        {
            get
            {
                return (Value > 112.5 && Value <= 157.5);
            }
            set
            {
                if (value)
                    Value = 135;
            }
        }

        /// <summary>
        /// Gets whether the sensor's wind direction is set to South-West.
        /// </summary>
        public bool WindDirSW
        {
            get
            {
                return (Value > 202.5 && Value <= 247.5);
            }
            set
            {
                if (value)
                    Value = 225;
            }
        }

        /// <summary>
        /// Gets the sensor's wind direction as text.
        /// </summary>
        public string WindDirText
        {
            get
            {
                // The sectors do not overlap, so order is irrelevant. North takes every value below
                // 22.5 or from 337.5 up, so no whole number reaches "Unknown".
                if (WindDirN) return "North";
                if (WindDirS) return "South";
                if (WindDirE) return "East";
                if (WindDirW) return "West";
                if (WindDirNE) return "North-East";
                if (WindDirNW) return "North-West";
                if (WindDirSE) return "South-East";
                if (WindDirSW) return "South-West";
                return "Unknown";
            }
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Update info about the wind direction.
        /// </summary>
        private void WindDirChanged()
        {
            Changed("WindDirN");
            Changed("WindDirS");
            Changed("WindDirE");
            Changed("WindDirW");
            Changed("WindDirNE");
            Changed("WindDirNW");
            Changed("WindDirSE");
            Changed("WindDirSW");
            Changed("WindDirText");
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Update when sensor properties change.
        /// </summary>
        private void sensor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                case "Emulated":
                    Changed(e.PropertyName);
                    break;
                // Type determines the range, so the range properties are raised.
                case "Type":
                    Changed("PositiveMinimumValue");
                    Changed("PositiveMaximumValue");
                    Changed("MinimumValue");
                    Changed("MaximumValue");
                    break;
            }
        }

        /// <summary>
        /// Update when sensor's status changes.
        /// </summary>
        private void Status_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // PositiveValue and the wind-direction properties derive from Value, so they are
                // refreshed with it.
                case "Value":
                    Changed("Value");
                    Changed("PositiveValue");
                    WindDirChanged();
                    break;

            }
        }
        #endregion

        #region Implementation of INotifyPropertyChanged Interface
        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        #region Construction
        public UISensor() { }
        #endregion
    }
}
