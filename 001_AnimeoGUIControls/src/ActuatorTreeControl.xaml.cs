/*
 * TreeView that fills ItemsSource from a BuCo object's facades, security groups or actuators,
 * depending on View. Changes to either BuCo or View go through OnViewChanged to SetDataSource;
 * setting View through its CLR setter also calls SetDataSource directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for ActuatorTreeControl.xaml
    /// </summary>

    public partial class ActuatorTreeControl : TreeView
    {
        public BuCo BuCo
        {
            get { return (BuCo)GetValue(BuCoProperty); }
            set { SetValue(BuCoProperty, value); }
        }
        public ViewLevel View
        {
            get { return (ViewLevel)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); SetDataSource(); }
        }
        public ActuatorTreeControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// With no BuCo, ItemsSource keeps whatever it held before.
        /// </summary>
        private void SetDataSource()
        {
            if (BuCo != null)
            {
                switch (View)
                {
                    case ViewLevel.Facade:
                        ItemsSource = BuCo.Facades;
                        break;
                    case ViewLevel.Group:
                        ItemsSource = BuCo.SecurityGroups;
                        break;
                    case ViewLevel.Actuator:
                        ItemsSource = BuCo.Actuators;
                        break;
                }
            }
        }

        /// <summary>
        /// Picks which BuCo collection becomes the tree's items; the default is Facade.
        /// </summary>
        public enum ViewLevel
        {
            Facade,
            Group,
            Actuator
        }

        public static readonly DependencyProperty BuCoProperty = DependencyProperty.Register("BuCo", typeof(BuCo), typeof(ActuatorTreeControl), new UIPropertyMetadata(null, OnViewChanged));
        /// <summary>
        /// The callback fires only when View changes value. BuCo uses the same callback to refill
        /// ItemsSource.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(ViewLevel), typeof(ActuatorTreeControl), new UIPropertyMetadata(ViewLevel.Facade, OnViewChanged));

        /// <summary>
        /// Static callback shared by both properties; it ignores which one changed and recomputes
        /// from both current values.
        /// </summary>
        private static void OnViewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ActuatorTreeControl ctrl = d as ActuatorTreeControl;
            if (ctrl != null)
                ctrl.SetDataSource();
        }
    }
}
