/*
 * Renders a Facade into the CellGridCtrl grid and raises the tunnelling EnterFacade routed event
 * from its grid double-click and zoom-button handlers. The Facade and SeenFromOutside dependency
 * properties share FacadeChangedCallback, so changing either one redraws the grid through
 * ControlExtensions.SetFacade using the current value of the other. Fixed brushes and sizes are
 * passed unchanged on every redraw.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for FacadeObjectHighLightControl.xaml
    /// </summary>
    public partial class FacadeObjectHighLightControl : UserControl
    {

        #region event enterFacade
        /// <summary>
        /// With the Tunnel strategy the event travels from the root of the element tree down to
        /// this control, so handlers on ancestors run before any handler on the control itself.
        /// </summary>
        public static readonly RoutedEvent EnterFacadeEvent = EventManager.RegisterRoutedEvent(
            "EnterFacade", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(FacadeObjectHighLightControl));

        public event RoutedEventHandler EnterFacade
        {
            add { AddHandler(EnterFacadeEvent, value); }
            remove { RemoveHandler(EnterFacadeEvent, value); }
        }
        #endregion

        public CellGridControl gridCtrl
        {
            get { return CellGridCtrl; }
        }

        public static readonly DependencyProperty FacadeProperty = DependencyProperty.Register(
          "Facade", typeof(Facade), typeof(FacadeObjectHighLightControl), new UIPropertyMetadata(new PropertyChangedCallback(FacadeChangedCallback)));

        public Facade Facade
        {
            get { return (Facade)GetValue(FacadeProperty); }
            set { SetValue(FacadeProperty, value); }
        }

        /// <summary>
        /// The cast holds because this callback is registered only for properties owned by
        /// FacadeObjectHighLightControl. Both properties are read back from the control rather than
        /// from e, so the redraw always uses the pair as it stands after the change.
        /// </summary>
        public static void FacadeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FacadeObjectHighLightControl ctrl = (FacadeObjectHighLightControl)d;

            ControlExtensions.SetFacade(ctrl.gridCtrl, ctrl.Facade, 0, Brushes.Red, 0, Brushes.Green, 32, 32,
                                        64, 64, ctrl.SeenFromOutside);
        }

        /// <summary>
        /// Defaults to true. WPF does not invoke the change callback for a default value, so
        /// nothing is drawn until Facade or this property is actually set.
        /// </summary>
        public static readonly DependencyProperty SeenFromOutsideProperty = DependencyProperty.Register(
            "SeenFromOutside", typeof(bool), typeof(FacadeObjectHighLightControl), new UIPropertyMetadata(true, new PropertyChangedCallback(FacadeChangedCallback)));

        public Boolean SeenFromOutside
        {
            get { return (Boolean)GetValue(SeenFromOutsideProperty); }
            set { SetValue(SeenFromOutsideProperty, value); }
        }

        public delegate void ClickDelegate(FacadeObjectHighLightControl sender);

        public FacadeObjectHighLightControl()
        {
            InitializeComponent();
        }

        private void CellGridCtrl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only presses with a ClickCount of two or more raise EnterFacade.
            if (e.ClickCount > 1)
            {
                this.RaiseEvent(new RoutedEventArgs(EnterFacadeEvent));
            }
        }

        private void BtnZoomFacade_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new RoutedEventArgs(EnterFacadeEvent));
        }
    }
}
