/*
 * Modal picker over a dictionary of named objects. The static Show fills a new dialog and shows
 * it, then copies the chosen pair back through the ref argument only when the dialog result is
 * true. Selected raises change events for both itself and HasSelected, so bindings can follow
 * whether a key is chosen.
 */
using AnimeoGUIControls.CustomControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for SelectDialog.xaml
    /// </summary>
    public partial class SelectDialog : CustomWindow, INotifyPropertyChanged
    {

        Dictionary<string, object> items;
        KeyValuePair<string, object> selected;

        public static bool Show(Window owner, string header, string message, Dictionary<string, object> items, ref KeyValuePair<string, object> selected)
        {
            var dlg = new SelectDialog();
            dlg.Owner = owner;
            dlg.Title = header;
            dlg.InfoText.Text = message;
            // Items must be assigned before Selected, because the Items setter resets the
            // selection to an empty pair and would discard the caller's initial choice.
            dlg.Items = items;
            dlg.Selected = selected;
            if (dlg.ShowDialog() == true)
            {
                selected = dlg.Selected;
                return true;
            }
            else
            {
                return false;
            }
        }


        public Dictionary<string, object> Items
        {
            get
            {
                return items;
            }
            set
            {
                this.items = value;
                this.Selected = new KeyValuePair<string, object>(null, null);
                this.Changed("Items");
            }
        }

        public KeyValuePair<string, object> Selected
        {
            get
            {
                return selected;
            }
            set
            {
                this.selected = value;
                this.Changed("Selected");
                this.Changed("HasSelected");
            }
        }

        public bool HasSelected
        {
            get
            {
                // A pair with a null key, such as the default value, counts as no selection.
                return this.Selected.Key != null;
            }
        }


        public SelectDialog()
        {
            InitializeComponent();

            LayoutRoot.DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal dialog and makes ShowDialog return true.
            this.DialogResult = true;
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(property));
        }    
    }
}
