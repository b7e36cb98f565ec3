/*
 * A combo box that lists a fixed "all sensor-boxes" entry ahead of the Hardware items in
 * SensorBoxes. It exposes the picked box as SelectedSensorBox, which is null when the placeholder
 * is chosen. Each time SensorBoxes changes, a new CompositeCollection is built from DefaultItems
 * and the boxes, CombinedCollection is announced, and the selection resets to index 0. Changes to
 * ComboBox.SelectedItem are followed through a property descriptor and copied into
 * SelectedSensorBox as Hardware or null.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ZalnoTo.DomainModel;
using System.Collections.Generic;

namespace AnimeoGUIControls
{
    public partial class SensorBoxCombo : ComboBox, INotifyPropertyChanged
    {
        public static readonly DependencyProperty SensorBoxesProperty = DependencyProperty.Register(
                                                                                                    "SensorBoxes",
                                                                                                    typeof(ICollection<Hardware>),
                                                                                                    typeof(SensorBoxCombo),
                                                                                                    new UIPropertyMetadata(null));

        public ICollection<Hardware> SensorBoxes
        {
            get
            {
                return (ICollection<Hardware>)GetValue(SensorBoxesProperty);
            }
            set
            {
                SetValue(SensorBoxesProperty, value);
            }
        }

        /// <summary>
        /// Holds the single placeholder string shown first. It is a string, so selecting it maps to
        /// a null SelectedSensorBox.
        /// </summary>
        public ObservableCollection<string> DefaultItems { get; private set; }

        /// <summary>
        /// Set only by SelectedItem_Changed in this class. A value set from outside doesn't move
        /// the combo's selection.
        /// </summary>
        public static readonly DependencyProperty SelectedSensorBoxProperty = DependencyProperty.Register(
                                                                                            "SelectedSensorBox",
                                                                                            typeof(Hardware),
                                                                                            typeof(SensorBoxCombo),
                                                                                            new UIPropertyMetadata(null));

        public Hardware SelectedSensorBox
        {
            get
            {
                return (Hardware)GetValue(SelectedSensorBoxProperty);
            }
            set
            {
                SetValue(SelectedSensorBoxProperty, value);
            }
        }

        private CompositeCollection combinedCollection;
        /// <summary>
        /// Null until SensorBoxes is first set, because it is only built in SensorBoxes_Changed.
        /// </summary>
        public CompositeCollection CombinedCollection
        {
            get
            {
                return combinedCollection;
            }
        }

        public SensorBoxCombo()
        {
            // Created before InitializeComponent, so the placeholder already exists when the first
            // CombinedCollection is built.
            DefaultItems = new ObservableCollection<string>();
            DefaultItems.Add("-- All sensor-boxes --");

            InitializeComponent();

            // The descriptor hooks run for any change of these properties, including changes from
            // bindings, without overriding the ComboBox metadata.
            DependencyPropertyDescriptor sensorBoxesProp = DependencyPropertyDescriptor.FromProperty(SensorBoxesProperty, typeof(SensorBoxCombo));
            sensorBoxesProp.AddValueChanged(this, SensorBoxes_Changed);

            DependencyPropertyDescriptor selectedProp = DependencyPropertyDescriptor.FromProperty(ComboBox.SelectedItemProperty, typeof(SensorBoxCombo));
            selectedProp.AddValueChanged(this, SelectedItem_Changed);
        }

        void SensorBoxes_Changed(object sender, System.EventArgs e)
        {
            // A new composite each time, so listeners must rebind through the CombinedCollection
            // notification. Example: boxes A and B give items placeholder, A, B.
            combinedCollection = new CompositeCollection();
            combinedCollection.Add(new CollectionContainer { Collection = DefaultItems });
            combinedCollection.Add(new CollectionContainer { Collection = SensorBoxes });

            Changed("CombinedCollection");
            // Index 0 is the placeholder, so every new box list starts at "all". Through
            // SelectedItem_Changed this sets SelectedSensorBox to null.
            this.SelectedIndex = 0;
        }

        void SelectedItem_Changed(object sender, System.EventArgs e)
        {
            // The "as" cast turns the placeholder, or no selection at all, into null.
            this.SelectedSensorBox = SelectedItem as Hardware;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void Changed(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(property));
        }
    }
}
