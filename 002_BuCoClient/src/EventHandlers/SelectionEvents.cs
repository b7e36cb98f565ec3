/*
 * Acts as a shared hub through which presenters publish and receive selection, removal and setting
 * changes without referencing each other. Each Trigger method forwards its arguments to the
 * matching event's handlers and does nothing when none are attached. The unit triggers first store
 * the new unit, so the read-only unit properties return the last value published. ApplicationMode
 * and FirmwareUpgradeInProgress also raise PropertyChanged for data binding, while UserLevel
 * raises only its own event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using Utilities;
using ZalnoTo;

namespace BuCoClient.EventHandlers
{
    /// <summary>
    /// This object contains the events that the Presenters can subscribe to. By doing this, the different Presenters can communicate without knowing each other.
    /// </summary>
    public class SelectionEvents : INotifyPropertyChanged
    {
        public delegate void ConfigurationEvent(IView view, Configuration configuration);
        public event ConfigurationEvent ConfigurationSelected;
        /// <summary>
        /// Forwards the originating view unchanged alongside the configuration, so handlers receive
        /// both exactly as the caller passed them.
        /// </summary>
        public void TriggerConfigurationSelected(IView view, Configuration configuration)
        {
            if (ConfigurationSelected != null)
                ConfigurationSelected(view, configuration);
        }

        public delegate void FacadeEvent(IView view, IEnumerable<Facade> facade);
        public event FacadeEvent FacadeSelected;
        /// <summary>
        /// The facade sequence is handed on as given, so an empty sequence still reaches every
        /// handler.
        /// </summary>
        public void TriggerFacadeSelected(IView view, IEnumerable<Facade> facades)
        {
            if (FacadeSelected != null)
                FacadeSelected(view, facades);
        }

        public delegate void ActuatorEvent(IView view, IEnumerable<Actuator> actuator);
        public event ActuatorEvent ActuatorSelected;
        /// <summary>
        /// Shares the ActuatorEvent signature with ActuatorSelected but has separate handlers and
        /// is raised only by TriggerActuatorRemovedFromFloorPlan.
        /// </summary>
        public event ActuatorEvent ActuatorRemovedFromFloorPlan;

        public delegate void RemoteEvent(IView view, Remote remote);
        public event RemoteEvent RemoteSelected;

        public delegate void SensorEvent(IView view, Sensor sensor);
       
        public delegate void GroupEvent(IView view, IEnumerable<Group> group);
        public event GroupEvent GroupSelected;
        public void TriggerGroupSelected(IView view, IEnumerable<Group> groups)
        {
            if (GroupSelected != null)
                GroupSelected(view, groups);
        }

        public void TriggerActuatorRemovedFromFloorPlan(IView view, IEnumerable<Actuator> actuators)
        {
            if (ActuatorRemovedFromFloorPlan != null)
                ActuatorRemovedFromFloorPlan(view, actuators);
        }

        public void TriggerActuatorSelected(IView view, IEnumerable<Actuator> actuators)
        {
            if (ActuatorSelected != null)
                ActuatorSelected(view, actuators);
        }

        public void TriggerRemoteSelected(IView view, Remote remote)
        {
            if (RemoteSelected != null)
                RemoteSelected(view, remote);
        }

        public delegate void ApplicationModeEvent(ApplicationMode mode);
        public event ApplicationModeEvent ApplicationModeChanged;
        /// <summary>
        /// Backing field; assign it through the ApplicationMode property so that both notifications
        /// are raised.
        /// </summary>
        private ApplicationMode applicationMode;

        public delegate void UserLevelEvent(UserLevel level);
        public event UserLevelEvent UserLevelChanged;
        private UserLevel userLevel;

        public delegate void UnitEvent(IView view,Unit unit);
        public event UnitEvent TempratureUnitChanged;
        /// <summary>
        /// Written only by TriggerTempratureUnitChanged, so it holds the default Unit value until
        /// that method first runs.
        /// </summary>
        private Unit tempratureUnit;

        public event UnitEvent LightLevelUnitChanged;
        private Unit lightLevelUnit;

        public event UnitEvent SpeedUnitChanged;
        private Unit speedUnit;

        public event UnitEvent LengthUnitChanged;

        /// <summary>
        /// The unit is stored before the event is raised, so a handler that reads TempratureUnit
        /// already sees the new value.
        /// </summary>
        public void TriggerTempratureUnitChanged(IView view,Unit unit)
        {
            tempratureUnit = unit;
            if (TempratureUnitChanged != null)
            {
                TempratureUnitChanged(view,unit);
            }
        }

        public void TriggerSpeedUnitChanged(IView view, Unit unit)
        {
            // Same store-then-raise order as the temperature trigger, keeping SpeedUnit current
            // inside handlers.
            speedUnit = unit;
            if (SpeedUnitChanged != null)
            {
                SpeedUnitChanged(view,unit);
            }
        }

        public void TriggerLightLevelUnitChanged(IView view,Unit unit)
        {
            lightLevelUnit = unit;
            if (LightLevelUnitChanged != null)
            {
                LightLevelUnitChanged(view, unit);
            }
        }

        public void TriggerLengthUnitChanged(IView view,Unit unit)
        {
            // Writes the auto-property's private setter rather than a field, with the same
            // store-then-raise order as the other unit triggers.
            LengthUnit = unit;
            if (LengthUnitChanged != null)
            {
                LengthUnitChanged(view, unit);
            }
        }

       

        public ApplicationMode ApplicationMode
        {
            get { return applicationMode; }
            // Every assignment notifies, even one that repeats the current mode: first
            // PropertyChanged for ApplicationMode, then for the dependent IsConfigMode, then
            // ApplicationModeChanged with the new mode.
            set
            {
                applicationMode = value;
                Changed("ApplicationMode");
                Changed("IsConfigMode");
                if (ApplicationModeChanged != null)
                {
                    ApplicationModeChanged(applicationMode);
                }
            }
        }

        /// <summary>
        /// Has no setter of its own; its change notice comes from the ApplicationMode setter, which
        /// names it explicitly.
        /// </summary>
        public bool IsConfigMode
        {
            get 
            { 
                return (ApplicationMode == ApplicationMode.Configuration); 
            }
        }

        private bool firmwareUpgradeInProgress;
        /// <summary>
        /// Raises PropertyChanged on each set but has no dedicated event, unlike ApplicationMode.
        /// </summary>
        public bool FirmwareUpgradeInProgress
        {
            get { return firmwareUpgradeInProgress; }
            set
            {
                firmwareUpgradeInProgress = value;
                Changed("FirmwareUpgradeInProgress");
            }
        }
        

        public UserLevel UserLevel
        {
            get { return userLevel; }
            // Raises only UserLevelChanged and no PropertyChanged, so a binding on UserLevel is
            // not refreshed by this setter.
            set
            {
                userLevel = value;
                if (UserLevelChanged != null)
                {
                    UserLevelChanged(userLevel);
                }
            }
        }

        public Unit TempratureUnit
        {
            get { return tempratureUnit; }
        }

        public Unit LightLevelUnit
        {
            get { return lightLevelUnit; }
        }

        public Unit SpeedUnit
        {
            get { return speedUnit; }
        }

        public Unit LengthUnit { get; private set; }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property names are passed as string literals, so renaming a property means updating the
        /// strings passed here.
        /// </summary>
        protected void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion
    }
}
