/*
 * A WPF combo box that shows one fixed "all facades" entry ahead of a bound collection of Facade
 * objects and exposes the chosen facade as SelectedFacade. Assigning Facades rebuilds a
 * CompositeCollection from the default entry and the facades, raises PropertyChanged for
 * CombinedCollection so bindings to it refresh, and selects the first entry. Each selection change
 * copies SelectedItem into SelectedFacade.
 */
using ZalnoTo.DomainModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace AnimeoGUIControls
{
    public partial class FacadeCombo : ComboBox, INotifyPropertyChanged
    {
        /// <summary>
        /// The callback runs when a new collection is assigned, not when items inside the same
        /// collection change, and it rebuilds the combined list through Facades_Changed.
        /// </summary>
        public static readonly DependencyProperty FacadesProperty = DependencyProperty.Register("Facades", typeof(ICollection<Facade>), typeof(FacadeCombo), new UIPropertyMetadata(null, (d, e) => ((FacadeCombo)d).Facades_Changed(d, EventArgs.Empty)));
        /// <summary>
        /// Has no change callback, so setting SelectedFacade from outside does not move the combo
        /// box selection.
        /// </summary>
        public static readonly DependencyProperty SelectedFacadeProperty = DependencyProperty.Register("SelectedFacade", typeof(Facade), typeof(FacadeCombo), new UIPropertyMetadata(null));

        CompositeCollection combinedCollection;
        public ICollection<Facade> Facades
        {
            get { return (ICollection<Facade>)GetValue(FacadesProperty); }
            set { SetValue(FacadesProperty, value); }
        }

        public ObservableCollection<String> DefaultItems { get; private set; }
        public Facade SelectedFacade
        {
            get { return (Facade)GetValue(SelectedFacadeProperty); }
            set { SetValue(SelectedFacadeProperty, value); }
        }

        public CompositeCollection CombinedCollection { get { return combinedCollection; } }

        public FacadeCombo()
        {
            DefaultItems = new ObservableCollection<string>();
            DefaultItems.Add("-- All facades --");
            InitializeComponent();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // Updates SelectedFacade before the base class raises SelectionChanged, so handlers of
            // that event already see the new value.
            SelectedItem_Changed(this, e);
            base.OnSelectionChanged(e);
        }

        void Facades_Changed(object sender, EventArgs e)
        {
            // A new CompositeCollection is built each time instead of being edited, so the Changed
            // notification is the only way bindings learn of it.
            combinedCollection = new CompositeCollection();
            combinedCollection.Add(new CollectionContainer() { Collection = DefaultItems });
            combinedCollection.Add(new CollectionContainer() { Collection = Facades });
            Changed("CombinedCollection");

            // Index 0 is the default string entry, so selecting it leaves SelectedFacade null.
            this.SelectedIndex = 0;
        }

        void SelectedItem_Changed(object sender, EventArgs e)
        {
            // The "as" cast yields null when the default string entry is selected.
            this.SelectedFacade = this.SelectedItem as Facade;
        }

        #region INotifyPropertyChanged Members

        private PropertyChangedEventHandler bp;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler, comparand;

                // Lock-free update that retries whenever another thread replaced bp between the
                // read and the CompareExchange.
                do
                {
                    handler = bp;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(handler, value);

                    comparand = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref bp, value2, handler);
                } while (comparand != handler);
            }
            remove
            {
                PropertyChangedEventHandler handler, comparand;

                do
                {
                    handler = bp;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(handler, value);

                    comparand = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref bp, value2, handler);
                } while (comparand != handler);
            }
        }

        void Changed(string property)
        {
            // Reading bp into a local once means a concurrent remove cannot null it between the
            // check and the call.
            PropertyChangedEventHandler handler = bp;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
