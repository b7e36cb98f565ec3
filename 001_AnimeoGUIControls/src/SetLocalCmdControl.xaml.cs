/*
 * Code-behind for a user control that acts as the data context of its own LayoutRoot, so markup
 * bindings resolve against the control's properties, and that reports property changes through
 * INotifyPropertyChanged.
 */
using System.ComponentModel;
using System.Windows;
using AnimeoGUIControls;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for SetLocalCmdControl.xaml
    /// </summary>
    public partial class SetLocalCmdControl : INotifyPropertyChanged
    {
        public SetLocalCmdControl()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            // Copying the handler first means it cannot turn null between the check and the call
            // if the last subscriber detaches.
            var property_changed = PropertyChanged;
            if (property_changed != null)
                property_changed(this, new PropertyChangedEventArgs(property));
        }
    }
}
