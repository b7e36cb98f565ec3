/*
 * Holds a list of colour-and-caption entries for a legend and exposes it as Items with change
 * notification, so XAML bindings can follow it. Items starts as an empty collection. Replacing the
 * whole collection raises PropertyChanged for Items, while adding to it relies on the collection's
 * own notifications.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using ZalnoTo.DomainModel;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using Utilities.DnD;
using Microsoft.Win32;
using System.Windows.Resources;

namespace AnimeoGUIControls
{
    public partial class LegendControl : UserControl , INotifyPropertyChanged
    {
        public LegendControl()
        {
            InitializeComponent();
        }

        public class Item
        {
            public Brush Colour { get; set; }
            public string Caption { get; set; }
        }
        public ObservableCollection<Item> Items
        {
            set
            {
                items = value;
                Changed("Items");
            }
            get
            {
                return items;
            }
        }
        ObservableCollection<Item> items = new ObservableCollection<Item>();


        public event PropertyChangedEventHandler PropertyChanged;
        void Changed(string property)
        {
            // The handler is copied to a local first, so a subscriber that removes itself between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
