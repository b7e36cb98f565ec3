/*
 * Loads its XAML content and exposes three static routed commands, which all instances share,
 * through read-only instance properties that XAML bindings can reach.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Generic MenuMultiControl.
    /// Attach in XAML with commands AddCommand, RemoveCommand, ReplaceCommand
    /// </summary>
    public partial class MenuSubGenericControl : UserControl
    {
        public MenuSubGenericControl()
        {
            this.InitializeComponent();
        }

        public static RoutedCommand Add = new RoutedCommand("Add", typeof(MenuSubGenericControl));
        public static RoutedCommand Replace = new RoutedCommand("Replace", typeof(MenuSubGenericControl));
        public static RoutedCommand Delete = new RoutedCommand("Delete", typeof(MenuSubGenericControl));

        public ICommand AddCommand { get { return Add; } }
        /// <summary>
        /// RemoveCommand returns the Delete command; no command is named Remove.
        /// </summary>
        public ICommand RemoveCommand { get { return Delete; } }
        public ICommand ReplaceCommand { get { return Replace; } }
    }
}
