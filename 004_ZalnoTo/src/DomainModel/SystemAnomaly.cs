/*
 * Records one detected problem. Its type, severity, component and parameter are fixed when it is
 * created, while the subtype, the time of last detection and the active flag can change, and each
 * change raises PropertyChanged so bound views update.
 */
using System;
using System.ComponentModel;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A problem the state monitor detected in the system. It is renewed on every check that still
    /// finds it; LastDetectedByClient and IsStillActive tell how fresh it is.
    /// </summary>
    public class SystemAnomaly : INotifyPropertyChanged
    {
        private string subType;
        private DateTime lastDetectedByClient;
        private bool isStillActive;

        public AnomalyType Type { get; private set; }
        public AnomalySeverity Severity { get; private set; }
        public IModelObject Component { get; private set; }
        public string Parameter { get; private set; }

        public string SubType
        {
            get { return subType; }
            set { subType = value; Changed("SubType"); }
        }

        public DateTime LastDetectedByClient
        {
            get { return lastDetectedByClient; }
            set { lastDetectedByClient = value; Changed("LastDetectedByClient"); }
        }

        public bool IsStillActive
        {
            get { return isStillActive; }
            set { isStillActive = value; Changed("IsStillActive"); }
        }

        public SystemAnomaly(AnomalyType type, string subType, AnomalySeverity severity, IModelObject component, string parameter)
        {
            Type = type;
            // Assigning the fields rather than the properties raises no change events during
            // construction.
            this.subType = subType;
            Severity = severity;
            Component = component;
            Parameter = parameter;
            // DateTime.Now is local time; creation counts as the first detection, and a new
            // anomaly starts active.
            lastDetectedByClient = DateTime.Now;
            isStillActive = true;
        }

        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            // Copied to a local so a handler removed after the null check is not called as null.
            var pc = PropertyChanged;
            if (pc != null)
            {
                pc(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
