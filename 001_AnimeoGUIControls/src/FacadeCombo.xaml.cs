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
        public static readonly DependencyProperty FacadesProperty = DependencyProperty.Register("Facades", typeof(ICollection<Facade>), typeof(FacadeCombo), new UIPropertyMetadata(null));
        public static readonly DependencyProperty SelectedFacadeProperty = DependencyProperty.Register("SelectedFacade", typeof(Facade), typeof(FacadeCombo), new UIPropertyMetadata(null));

        CompositeCollection combinedCollection;
        bool listening;
        ICollection<Facade> detachedFacades;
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

        /// <summary>
        /// Null until Facades is first set; each change replaces it with a new collection rather
        /// than editing it.
        /// </summary>
        public CompositeCollection CombinedCollection { get { return combinedCollection; } }

        public FacadeCombo()
        {
            DefaultItems = new ObservableCollection<string>();
            DefaultItems.Add("-- All facades --");
            InitializeComponent();

            System.ComponentModel.DependencyPropertyDescriptor prop = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(FacadesProperty, typeof(FacadeCombo));
            prop.AddValueChanged(this, Facades_Changed);

            DependencyPropertyDescriptor prop2 = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, typeof(FacadeCombo));
            prop2.AddValueChanged(this, SelectedItem_Changed);
            listening = true;

            Loaded += (s, e) => AttachListeners();
            Unloaded += (s, e) => DetachListeners();
        }

        private void AttachListeners()
        {
            if (listening)
                return;
            DependencyPropertyDescriptor.FromProperty(FacadesProperty, typeof(FacadeCombo)).AddValueChanged(this, Facades_Changed);
            DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, typeof(FacadeCombo)).AddValueChanged(this, SelectedItem_Changed);
            listening = true;
            if (Facades != detachedFacades)
                Facades_Changed(this, EventArgs.Empty);
            SelectedItem_Changed(this, EventArgs.Empty);
        }

        private void DetachListeners()
        {
            if (!listening)
                return;
            DependencyPropertyDescriptor.FromProperty(FacadesProperty, typeof(FacadeCombo)).RemoveValueChanged(this, Facades_Changed);
            DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, typeof(FacadeCombo)).RemoveValueChanged(this, SelectedItem_Changed);
            listening = false;
            detachedFacades = Facades;
        }

        void Facades_Changed(object sender, EventArgs e)
        {
            // DefaultItems must be added first to keep the "all" entry at index 0.
            combinedCollection = new CompositeCollection();
            combinedCollection.Add(new CollectionContainer() { Collection = DefaultItems });
            combinedCollection.Add(new CollectionContainer() { Collection = Facades });
            Changed("CombinedCollection");

            // Index 0 is always the "all facades" entry because DefaultItems is added first; the
            // resulting selection change sets SelectedFacade to null.
            this.SelectedIndex = 0;
        }

        void SelectedItem_Changed(object sender, EventArgs e)
        {
            // The "all facades" entry is a string, so the cast yields null; a null SelectedFacade
            // therefore means all facades.
            this.SelectedFacade = this.SelectedItem as Facade;
        }

        #region INotifyPropertyChanged Members

        private PropertyChangedEventHandler bp;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler, comparand;

                do
                {
                    handler = bp;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(handler, value);

                    // Lock-free add: the swap only takes effect if bp still holds the delegate
                    // read above; otherwise another thread changed it and the loop retries.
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

                    // Same retry rule as in add.
                    comparand = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref bp, value2, handler);
                } while (comparand != handler);
            }
        }

        void Changed(string property)
        {
            // Reads bp once so that a concurrent remove between the null check and the call cannot
            // leave a null delegate.
            PropertyChangedEventHandler handler = bp;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }
}
