/*
 * Wizard page for naming a facade and choosing its compass direction, with the whole control bound
 * to itself. Directions supplies localized labels in GroupDirection order, and DirectionIndex maps
 * a selected position to Direction and back. When the text catalog reports an update, Directions
 * is announced again so displayed labels refresh. Setters raise PropertyChanged, and Dispatch runs
 * work on the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using I18n;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    public partial class ConfigureFacadeView : UserControl, IConfigureFacadeView
    {
        private TextCatalog Catalog;

        /// <summary>
        /// Builds a new array on every read by looking up each GroupDirection name in the catalog;
        /// names come back sorted by enum value, so position i holds the label of the i-th value.
        /// </summary>
        public string[] Directions
        {
            get
            {
                string[] result = new string[Enum.GetNames(typeof(GroupDirection)).Count()];
                int i = 0;
                foreach (string s in Enum.GetNames(typeof(GroupDirection)))
                    result[i++] = Catalog[s].Text;

                return result;
            }
        }

        /// <summary>
        /// A new page faces North until Direction is set.
        /// </summary>
        private GroupDirection direction = GroupDirection.North;

        private string facadeName;

        private bool isNewFacade;

        public ConfigureFacadeView()
        {
            Catalog = (TextCatalog)App.Current.Resources["ConfigureFacadeCatalog"];
            // Set before the XAML loads so bindings resolve against this view from the start.
            DataContext = this;
            InitializeComponent();

            // The shared catalog now holds a reference to this view through the handler for as
            // long as the subscription lasts.
            Catalog.CatalogUpdated += CatalogUpdated;
        }

        void CatalogUpdated(TextCatalog catalog)
        {
            // Only the labels depend on the catalog, so only Directions is re-announced.
            Changed("Directions");
        }

        #region IConfigureFacadeView

        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        public string FacadeName
        {
            get { return facadeName; }
            set
            {
                facadeName = value;
                Changed("FacadeName");
            }
        }

        public GroupDirection Direction
        {
            get { return direction; }
            set
            {
                direction = value;
                Changed("Direction");
                // DirectionIndex is derived from Direction, so its bindings are told as well.
                Changed("DirectionIndex");
            }
        }

        public int DirectionIndex
        {
            // The index lines up with a position in Directions when the enum values run from zero
            // without gaps; picking the first label sets index 0, which casts to the
            // GroupDirection whose value is 0.
            get { return (int)Direction; }
            set
            {
                Direction = (GroupDirection)value;
                Changed("Direction");
                Changed("DirectionIndex");
            }
        }

        public bool IsNewFacade
        {
            get { return isNewFacade; }
            set
            {
                isNewFacade = value;
                Changed("IsNewFacade");
            }
        }

        public bool Visible
        {
            get { return Visibility == Visibility.Visible; }
            set
            {
                if (value)
                    Visibility = Visibility.Visible;
                else
                    Visibility = Visibility.Collapsed;
            }
        }

        public void Dispatch(Action act)
        {
            if (Dispatcher.CheckAccess())
            {
                act();
            }
            else
            {
                // Blocks the calling thread until the UI thread has run the action.
                Dispatcher.Invoke(act, null);
            }
        }
        #endregion

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void Changed(string property)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
        }
        #endregion
    }
}
