/*
 * Base class for named, selectable, expandable tree items whose setters store a value and then
 * raise PropertyChanged with that property's name. IDataErrorInfo checks Name, and CanRename
 * checks a proposed name, against the sibling items supplied by the overridable collection
 * property. The base collection is null, so CanRename and Name validation throw
 * ArgumentNullException from Any until a derived class returns a sibling set. Disposal follows the
 * standard pattern of a finalizer plus a virtual Dispose(bool).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace ZalnoTo.DomainModel
{
    public abstract class ModelObject : IModelObject, INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        public const int MaxIDNameLength = 50;

        private string id;
        private string name;
        private bool isRenaming;
        private bool isSelected;
        private bool isExpanded;

        static ModelObject()
        {
        }

        protected ModelObject()
        {
        }

        /// <summary>
        /// Runs only if Dispose() was never called, and passes false so that overrides leave
        /// managed objects alone.
        /// </summary>
        ~ModelObject()
        {
            Dispose(false);
        }

        public virtual string ID
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
                Changed("ID");
            }
        }

        public virtual string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
                Changed("Name");
            }
        }

        public bool IsRenaming
        {
            get
            {
                return isRenaming;
            }
            set
            {
                isRenaming = value;
                Changed("IsRenaming");
            }
        }

        /// <summary>
        /// Excludes this item itself, so a change of case such as "Box" to "box" is allowed, while
        /// a name held by a sibling in any case is rejected.
        /// </summary>
        public bool CanRename(string newName)
        {
            bool result = !collection.Any(
                a => a != this && string.Equals(a.Name, newName, StringComparison.CurrentCultureIgnoreCase));

            return result;
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                Changed("IsSelected");
            }
        }

        public bool IsExpanded
        {
            get
            {
                return isExpanded;
            }
            set
            {
                isExpanded = value;
                Changed("IsExpanded");
            }
        }

        /// <summary>
        /// The sibling set that names must be unique within, ignoring case under the current
        /// culture.
        /// </summary>
        protected virtual IEnumerable<IModelObject> collection
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Object-level error is always null, and problems are reported per column by the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return null;
            }
        }

        public virtual string this[string columnName]
        {
            get
            {
                string result = null;

                // Only "Name" is validated, and any other column yields null, meaning no error.
                if( columnName == "Name" )
                {
                    if( string.IsNullOrEmpty(Name) )
                    {
                        result = "Cannot be empty";
                    }

                    // Tested after the empty check, so a duplicate message replaces the empty
                    // message when both apply, e.g. two siblings both named "".
                    if(
                        collection.Any(
                            a => a != this && string.Equals(a.Name, Name, StringComparison.CurrentCultureIgnoreCase)) )
                    {
                        result = string.Format("{0} already exist", Name);
                    }
                }

                return result;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void Changed(string property)
        {
            var pc = PropertyChanged;
            if( pc != null )
            {
                pc(this, new PropertyChangedEventArgs(property));
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from later running Dispose(false) on an object already cleaned
            // up.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Override point for derived classes, and the base has nothing to release.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
