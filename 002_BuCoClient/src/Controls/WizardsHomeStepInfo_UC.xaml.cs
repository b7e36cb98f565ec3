/*
 * Shows one status page at a time inside a WPF user control, choosing from a fixed set of page
 * elements named in the XAML and driven by eleven boolean dependency properties. The constructor
 * hooks a value-changed handler onto every property, so any change runs Update. Update rebuilds
 * the list of eligible pages and keeps the current page if it is still in that list, otherwise it
 * falls back to the first one. It then shows only that page and enables Prev/Next by its position.
 * The Prev/Next buttons step through the same list without wrapping. The action buttons on the
 * pages re-raise matching public events with this control as sender.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

#endregion


namespace BuCoClient.Controls
{
    /// <summary>
    ///     Interaction logic for WizardsHomeStepInfo_UC.xaml
    /// </summary>
    public partial class WizardsHomeStepInfo_UC : UserControl
    {
        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsLocalProperty = DependencyProperty.Register(
            "IsLocal", typeof(bool), typeof(WizardsHomeStepInfo_UC),
            new UIPropertyMetadata(false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsNotConnectedProperty = DependencyProperty.Register(
            "IsNotConnected", typeof(bool), typeof(WizardsHomeStepInfo_UC),
            new UIPropertyMetadata(false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsVirginProperty = DependencyProperty.Register(
            "IsVirgin", typeof(bool), typeof(WizardsHomeStepInfo_UC), new UIPropertyMetadata(false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsServiceExpireProperty = DependencyProperty.Register(
            "IsServiceExpire", typeof(bool), typeof(WizardsHomeStepInfo_UC),
            new UIPropertyMetadata(false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsServiceAlreadyExpiredProperty = DependencyProperty.Register(
            "IsServiceAlreadyExpired", typeof(bool), typeof(WizardsHomeStepInfo_UC),
            new UIPropertyMetadata(false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsErrorsProperty = DependencyProperty.Register("IsErrors", typeof(bool),
                                                                                                 typeof(
                                                                                                     WizardsHomeStepInfo_UC
                                                                                                     ),
                                                                                                 new UIPropertyMetadata(
                                                                                                     false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsNoSensorsProperty = DependencyProperty.Register(
            "IsNoSensors", typeof(bool), typeof(WizardsHomeStepInfo_UC), new UIPropertyMetadata(false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsUnassignedMotorsProperty = DependencyProperty.Register(
            "IsUnassignedMotors", typeof(bool), typeof(WizardsHomeStepInfo_UC),
            new UIPropertyMetadata(false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsUnassignedMotorsGroupBasedProperty = DependencyProperty.Register(
            "IsUnassignedMotorsGroupBased", typeof(bool), typeof(WizardsHomeStepInfo_UC),
            new UIPropertyMetadata(false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsNoGroupsProperty = DependencyProperty.Register(
            "IsNoGroups", typeof(bool), typeof(WizardsHomeStepInfo_UC), new UIPropertyMetadata(false));

        /// <summary>
        /// </summary>
        public static readonly DependencyProperty IsNoRemotesProperty = DependencyProperty.Register(
            "IsNoRemotes", typeof(bool), typeof(WizardsHomeStepInfo_UC), new UIPropertyMetadata(false));

        /// <summary>
        /// The page now shown; it is null until the constructor's Update runs. It can point to a
        /// page that is no longer eligible after a property change, and Update, PrevButton_Click
        /// and NextButton_Click then replace it with the first eligible page.
        /// </summary>
        private FrameworkElement currentPage;

        /// <summary>
        /// </summary>
        public event EventHandler NotConnectedActionPressed;
        /// <summary>
        /// </summary>
        public event EventHandler VirginActionPressed;
        /// <summary>
        /// </summary>
        public event EventHandler ServiceExpireActionPressed;
        /// <summary>
        /// </summary>
        public event EventHandler ErrorsActionPressed;
        /// <summary>
        /// </summary>
        public event EventHandler NoSensorsActionPressed;
        /// <summary>
        /// </summary>
        public event EventHandler UnassignedMotorsActionPressed;
        /// <summary>
        /// </summary>
        public event EventHandler UnassignedMotorsGroupBasedActionPressed;
        /// <summary>
        /// </summary>
        public event EventHandler NoGroupsGroupBasedActionPressed;
        /// <summary>
        /// </summary>
        public event EventHandler NoRemotesActionPressed;

        /// <summary>
        /// </summary>
        public bool IsLocal
        {
            // The wrapper only forwards to GetValue/SetValue. Values set through bindings, styles
            // or XAML skip this setter but still reach IsProp_Changed, because the hook is
            // registered on the dependency property itself.
            get {
                return (bool) GetValue(IsLocalProperty);
            }
            set {
                SetValue(IsLocalProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsNotConnected
        {
            get {
                return (bool) GetValue(IsNotConnectedProperty);
            }
            set {
                SetValue(IsNotConnectedProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsVirgin
        {
            get {
                return (bool) GetValue(IsVirginProperty);
            }
            set {
                SetValue(IsVirginProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsServiceExpire
        {
            get {
                return (bool) GetValue(IsServiceExpireProperty);
            }
            set {
                SetValue(IsServiceExpireProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsServiceAlreadyExpired
        {
            get {
                return (bool) GetValue(IsServiceAlreadyExpiredProperty);
            }
            set {
                SetValue(IsServiceAlreadyExpiredProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsErrors
        {
            get {
                return (bool) GetValue(IsErrorsProperty);
            }
            set {
                SetValue(IsErrorsProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsNoSensors
        {
            get {
                return (bool) GetValue(IsNoSensorsProperty);
            }
            set {
                SetValue(IsNoSensorsProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsUnassignedMotors
        {
            get {
                return (bool) GetValue(IsUnassignedMotorsProperty);
            }
            set {
                SetValue(IsUnassignedMotorsProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsUnassignedMotorsGroupBased
        {
            get {
                return (bool) GetValue(IsUnassignedMotorsGroupBasedProperty);
            }
            set {
                SetValue(IsUnassignedMotorsGroupBasedProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsNoGroups
        {
            get {
                return (bool) GetValue(IsNoGroupsProperty);
            }
            set {
                SetValue(IsNoGroupsProperty, value);
            }
        }

        /// <summary>
        /// </summary>
        public bool IsNoRemotes
        {
            get {
                return (bool) GetValue(IsNoRemotesProperty);
            }
            set {
                SetValue(IsNoRemotesProperty, value);
            }
        }

        /// <summary>
        /// Builds a new list on every read, so callers must take one snapshot and reuse it within a
        /// single operation. NotConnected is added on its own terms. IsVirgin being true suppresses
        /// every other page after it. For example, IsNotConnected, IsVirgin and IsErrors all true
        /// gives [NotConnected, Virgin], and Errors is left out.
        /// </summary>
        private List<FrameworkElement> AvailablePages
        {
            get {
                List<FrameworkElement> els = new List<FrameworkElement>();

                if (IsNotConnected) {
                    els.Add(NotConnected);
                }

                if (IsVirgin) {
                    els.Add(Virgin);
                } else {
                    // These checks run only when IsVirgin is false. Their order here sets the
                    // order in which Prev/Next move through the pages.
                    if (IsServiceExpire) {
                        els.Add(ServiceExpire);
                    }
                    if (IsServiceAlreadyExpired) {
                        els.Add(ServiceAlreadyExpired);
                    }
                    if (IsErrors) {
                        els.Add(Errors);
                    }
                    if (IsNoSensors) {
                        els.Add(NoSensors);
                    }
                    if (IsUnassignedMotors) {
                        els.Add(UnassignedMotors);
                    }
                    // IsNoGroups selects the NoGroupsGroupBased element and is checked before
                    // IsUnassignedMotorsGroupBased. The declaration order of the properties is
                    // therefore not the page order.
                    if (IsNoGroups) {
                        els.Add(NoGroupsGroupBased);
                    }
                    if (IsUnassignedMotorsGroupBased) {
                        els.Add(UnassignedMotorsGroupBased);
                    }
                    if (IsNoRemotes) {
                        els.Add(NoRemotes);
                    }
                }

                // With every flag false the list would be empty, so DefaultPage is added. The list
                // thus always has at least one element, and the First() calls in the callers
                // cannot throw.
                if (els.Count <= 0) {
                    els.Add(DefaultPage);
                }

                return els;
            }
        }

        /// <summary>
        /// Every page element, DefaultPage included; it is used only to hide the pages that are not
        /// current. A new page element must be listed both here and in AvailablePages, or its
        /// visibility will not be managed.
        /// </summary>
        private IEnumerable<FrameworkElement> AllPages
        {
            get {
                return new FrameworkElement[] {
                    NotConnected, Virgin, ServiceExpire, ServiceAlreadyExpired, Errors, NoSensors, UnassignedMotors,
                    NoGroupsGroupBased, UnassignedMotorsGroupBased, NoRemotes, DefaultPage

                };
            }
        }


        /// <summary>
        /// </summary>
        public WizardsHomeStepInfo_UC()
        {
            // Must run before anything below, because LayoutRoot, the page elements and the
            // Prev/Next buttons are created from the XAML here.
            InitializeComponent();

            // Bindings under LayoutRoot that name no source then resolve against this control's
            // own properties.
            LayoutRoot.DataContext = this;

            // One registration per property, each with the same handler. Because a change to any
            // flag can alter the eligible list, each one needs a refresh.
            DependencyPropertyDescriptor.FromProperty(IsLocalProperty, typeof(WizardsHomeStepInfo_UC))
                .AddValueChanged(
                    this, IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsNotConnectedProperty, typeof(WizardsHomeStepInfo_UC))
                .AddValueChanged(
                    this, IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsVirginProperty, typeof(WizardsHomeStepInfo_UC)).AddValueChanged(
                this,
                IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsServiceExpireProperty, typeof(WizardsHomeStepInfo_UC))
                .AddValueChanged(
                    this, IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsServiceAlreadyExpiredProperty, typeof(WizardsHomeStepInfo_UC))
                .AddValueChanged(this,
                                 IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsErrorsProperty, typeof(WizardsHomeStepInfo_UC)).AddValueChanged(
                this,
                IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsNoSensorsProperty, typeof(WizardsHomeStepInfo_UC))
                .AddValueChanged(
                    this, IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsUnassignedMotorsProperty, typeof(WizardsHomeStepInfo_UC))
                .AddValueChanged(this,
                                 IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsUnassignedMotorsGroupBasedProperty,
                                                      typeof(WizardsHomeStepInfo_UC))
                .AddValueChanged(this, IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsNoGroupsProperty, typeof(WizardsHomeStepInfo_UC)).AddValueChanged(
                this,
                IsProp_Changed);
            DependencyPropertyDescriptor.FromProperty(IsNoRemotesProperty, typeof(WizardsHomeStepInfo_UC))
                .AddValueChanged(
                    this, IsProp_Changed);

            // Sets the first page and the button states before any property changes. With all
            // defaults false this shows DefaultPage with both Prev and Next disabled.
            Update();
        }

        /// <summary>
        /// Ignores which property changed; Update always recomputes everything from the current
        /// flag values.
        /// </summary>
        private void IsProp_Changed(object sender, EventArgs e)
        {
            Update();
        }

        /// <summary>
        /// Each action handler re-raises its event with this control as sender and passes the
        /// click's RoutedEventArgs on unchanged. When nobody has subscribed, the click does
        /// nothing.
        /// </summary>
        private void BtnToConView_Click(object sender, RoutedEventArgs e)
        {
            if (NotConnectedActionPressed != null)
                NotConnectedActionPressed(this, e);
        }

        private void BtnStartVirgin_Click(object sender, RoutedEventArgs e)
        {
            if (VirginActionPressed != null)
                VirginActionPressed(this, e);
        }

        private void BtnStartService_Click(object sender, RoutedEventArgs e)
        {
            if (ServiceExpireActionPressed != null)
                ServiceExpireActionPressed(this, e);
        }

        private void BtnErrors_Click(object sender, RoutedEventArgs e)
        {
            if (ErrorsActionPressed != null)
                ErrorsActionPressed(this, e);
        }

        private void BtnNoSensors_Click(object sender, RoutedEventArgs e)
        {
            if (NoSensorsActionPressed != null)
                NoSensorsActionPressed(this, e);
        }

        private void BtnUnassignedMotors_Click(object sender, RoutedEventArgs e)
        {
            if (UnassignedMotorsActionPressed != null)
                UnassignedMotorsActionPressed(this, e);
        }

        private void BtnUnassignedMotorsGroupBased_Click(object sender, RoutedEventArgs e)
        {
            if (UnassignedMotorsGroupBasedActionPressed != null)
                UnassignedMotorsGroupBasedActionPressed(this, e);
        }

        /// <summary>
        /// This button sits on the NoGroupsGroupBased page, which is selected by IsNoGroups.
        /// </summary>
        private void BtnNoGroupsGroupBased_Click(object sender, RoutedEventArgs e)
        {
            if (NoGroupsGroupBasedActionPressed != null)
                NoGroupsGroupBasedActionPressed(this, e);
        }

        private void BtnNoRemotes_Click(object sender, RoutedEventArgs e)
        {
            if (NoRemotesActionPressed != null)
                NoRemotesActionPressed(this, e);
        }

        /// <summary>
        /// Moves one page back within the eligible list. If the current page is missing or no
        /// longer eligible, it jumps to the first page instead. Example: with pages [Errors,
        /// NoSensors, NoRemotes] and NoSensors current, the index goes from 1 to 0, so Errors is
        /// shown.
        /// </summary>
        private void PrevButton_Click(object sender, RoutedEventArgs e)
        {
            List<FrameworkElement> pages = AvailablePages;

            if (currentPage == null || !pages.Contains(currentPage)) {
                currentPage = pages.First();
            } else {
                int idx = pages.IndexOf(currentPage) - 1;
                // On the first page idx is -1, so the page stays put. Update also disables the
                // button there.
                if (idx >= 0)
                    currentPage = pages[idx];
            }
            Update();
        }

        /// <summary>
        /// Mirror of PrevButton_Click going forward, with the same fallback to the first page when
        /// the current one is gone.
        /// </summary>
        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            List<FrameworkElement> pages = AvailablePages;

            if (currentPage == null || !pages.Contains(currentPage)) {
                currentPage = pages.First();
            } else {
                int idx = pages.IndexOf(currentPage) + 1;
                // On the last page idx equals Count, so nothing changes and there is no wrap to
                // the start.
                if (idx < pages.Count)
                    currentPage = pages[idx];
            }
            Update();
        }

        /// <summary>
        /// Brings the control's visible state into line with the flags; it is called after every
        /// property change and every Prev/Next click.
        /// </summary>
        private void Update()
        {
            List<FrameworkElement> pages = AvailablePages;
            IEnumerable<FrameworkElement> allPages = AllPages;

            // Keeps the user's position when the page is still eligible. Otherwise it falls back
            // to the first page, for example from NoSensors to Errors when IsNoSensors turns
            // false.
            if (currentPage == null || !pages.Contains(currentPage)) {
                currentPage = pages.First();
            }



            // Visibility is written only when it must change. The current page becomes Visible,
            // and other pages that are Visible become Collapsed. A non-current page that is
            // already Hidden stays Hidden.
            foreach (FrameworkElement page in allPages) {
                if (page == currentPage && page.Visibility != Visibility.Visible)
                    page.Visibility = Visibility.Visible;
                else if (page != currentPage && page.Visibility == Visibility.Visible)
                    page.Visibility = Visibility.Collapsed;
            }

            // Example: with three pages and the current one at index 2, Prev is enabled (2 > 0)
            // and Next is disabled (2 < 2 is false). With only one page, both buttons are
            // disabled.
            PrevButton.IsEnabled = pages.IndexOf(currentPage) > 0;
            NextButton.IsEnabled = pages.IndexOf(currentPage) < pages.Count - 1;
        }
    }
}
