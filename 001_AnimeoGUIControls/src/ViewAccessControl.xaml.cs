/*
 * User control that shows a lock state and text, and raises UnlockClick when its unlock button is
 * pressed. IsLocked is a dependency property, and IsLockVisible is derived from it. A change to
 * IsLocked is therefore announced as a PropertyChanged for IsLockVisible, so bindings to the
 * derived value refresh.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

namespace AnimeoGUIControls
{
    public partial class ViewAccessControl : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty IsLockedProperty =
            DependencyProperty.Register("IsLocked", typeof(bool), typeof(ViewAccessControl),
                new UIPropertyMetadata(true, IsLocked_Changed));
        public event EventHandler UnlockClick = null;

        /// <summary>
        /// Collapsed when unlocked, so the lock frees its layout space instead of only being
        /// hidden.
        /// </summary>
        public Visibility IsLockVisible
        {
            get
            {
                if (!IsLocked)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        private static void IsLocked_Changed(DependencyObject d,
                                         DependencyPropertyChangedEventArgs e)
        {
            ViewAccessControl cntrl = d as ViewAccessControl;
            // Returns without acting when the callback is raised for an object of another type.
            if (cntrl == null) return;

            cntrl.Changed("IsLockVisible");
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ViewAccessControl),
                new UIPropertyMetadata(null));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public ViewAccessControl()
        {
            InitializeComponent();
            // Set on LayoutRoot rather than on the control itself, so the control's own
            // DataContext still comes from its parent for bindings placed by whoever uses it.
            LayoutRoot.DataContext = this;
        }

        private void UnlockButton_Click(object sender, RoutedEventArgs e)
        {
            // The button's routed event args are passed on, but the sender is this control.
            if (UnlockClick != null)
                UnlockClick(this, e);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null) return;

            handler(this, new PropertyChangedEventArgs(property));
        }
    }
}
