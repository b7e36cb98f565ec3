/*
 * Shows a wizard step with the fixed header "Nothing to configure". It has no events or state
 * methods.
 */
using System.Windows.Controls;
using BuCoClient.Views.Wizard.Interfaces;
using System.Windows;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaktionslogik für ExtendNothingFoundView.xaml
    /// </summary>
    public partial class ExtendNothingFoundView : ViewBase, IExtendNothingFoundView
    {
        public string Header
        {
            get
            {
                return "Nothing to configure";
            }
        }

        public ExtendNothingFoundView()
        {
            // Assigned before InitializeComponent so that XAML bindings resolve against this view.
            DataContext = this;
            InitializeComponent();
        }
    }
}
