/*
 * Tracks the status of one hardware item inside a BuCo: which hardware it refers to, whether its
 * port and hardware have been initiated, its busy times and an error state. Every setter raises
 * PropertyChanged so bound views can update. Setters also raise events for the properties computed
 * from them. Changing Hardware also announces HardwareID, and changing Status also announces
 * HasError. Equality depends only on which Hardware the status refers to.
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Windows;

namespace ZalnoTo.DomainModel
{
    public class HardwareStatus : System.ComponentModel.INotifyPropertyChanged, IEquatable<HardwareStatus>
    {
        public enum Error { Ok, Error, Unknown, IPIOUnknown, IPIONoResult };

        public BuCo BuCo { get; private set; }

        private Hardware hardware;
        public Hardware Hardware {
            get { return hardware; }
            set { hardware = value; Changed("Hardware"); Changed("HardwareID"); }
        }

        public string HardwareID
        {
            get { return hardware == null ? "" : hardware.ID; }
            // Looks the ID up among the owning BuCo's hardware and keeps the first match. If no ID
            // matches, hardware becomes null and HardwareID then reads back as "".
            set { hardware = BuCo.Hardware.FirstOrDefault(h => h.ID == value); Changed("Hardware"); Changed("HardwareID"); }
        }

        private bool portInitiated;
        public bool PortInitiated
        {
            get { return portInitiated; }
            set { portInitiated = value; Changed("PortInitiated"); }
        }

        private bool hardwareInitiated;
        public bool HardwareInitiated
        {
            get { return hardwareInitiated; }
            set { hardwareInitiated = value; Changed("HardwareInitiated"); }
        }

        private int busyTime;
        public int BusyTime
        {
            get { return busyTime; }
            set { busyTime = value; Changed("BusyTime"); }
        }

        private int expectedBusyTime;
        public int ExpectedBusyTime
        {
            get { return expectedBusyTime; }
            set { expectedBusyTime = value; Changed("ExpectedBusyTime"); }
        }

        private Error status;
        public Error Status {
            get { return status; }
            // HasError is computed from Status and has no setter of its own, so its change is
            // raised here.
            set { status = value; Changed("Status"); Changed("HasError");  }
        }

        public bool HasError { get { return Status != Error.Ok; } }

        /// <summary>
        /// The BuCo is fixed here and never replaced. The HardwareID setter dereferences it, so it
        /// needs a non-null BuCo.
        /// </summary>
        public HardwareStatus(BuCo buCo)
        {
            this.BuCo       = buCo;
        }

        public override string ToString()
        {
            return HardwareID + ": " + Status;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as HardwareStatus);
        }

        public bool Equals(HardwareStatus obj)
        {
            if (Object.ReferenceEquals(this, obj)) return true;
            if (Object.ReferenceEquals(obj, null)) return false;
            // Two statuses are equal when their Hardware compares equal with ==. The other fields
            // are ignored.
            return Hardware == obj.Hardware;

        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            // Copying the handler to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            var rl = PropertyChanged;
            if (rl != null)
                rl(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
    }
}
