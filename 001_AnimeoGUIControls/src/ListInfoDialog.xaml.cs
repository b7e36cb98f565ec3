/*
 * Shows a modal dialog with a message and a list of items. LayoutRoot's DataContext is set to the
 * dialog itself, so its bindings read Items, and setting Items raises PropertyChanged so the list
 * refreshes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace AnimeoGUIControls {
    public partial class ListInfoDialog : INotifyPropertyChanged {

        IEnumerable<object> items;

        /// <summary>
        /// Items is set in the initializer after the constructor has set the DataContext, so the
        /// change notification reaches the bindings. Only a DialogResult of true, which the button
        /// sets, returns true. Closing the dialog any other way returns false.
        /// </summary>
        public static bool Show(Window owner, string header, string message, IEnumerable<object> items) {
            var dlg = new ListInfoDialog() {Owner = owner, Title = header, InfoText = {Text = message}, Items = items};
            var result = dlg.ShowDialog();
            if(result.HasValue && result.Value)
                return true;
            return false;
        }
        /// <summary>
        /// Items to display
        /// </summary>
        public IEnumerable<object> Items {
            get { return items; }
            set
            {
                items = value;
                Changed("Items");
            }
        }

        public ListInfoDialog() {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            DialogResult = true;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        void Changed(string property) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
