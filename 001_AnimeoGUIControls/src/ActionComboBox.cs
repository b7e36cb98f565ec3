/*
 * ComboBox subclass that carries an extra list of FrameworkElement items in the ActionItems
 * dependency property, and looks up its default style under its own type key rather than under
 * ComboBox's.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
namespace AnimeoGUIControls
{
    public class ActionComboBox : ComboBox
    {
        static ActionComboBox()
        {
            ActionItemsProperty = DependencyProperty.Register("ActionItems", typeof(List<FrameworkElement>), typeof(ActionComboBox), new UIPropertyMetadata());
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ActionComboBox), new FrameworkPropertyMetadata(typeof(ActionComboBox)));
        }


        public List<FrameworkElement> ActionItems
        {
            get { return (List<FrameworkElement>)GetValue(ActionItemsProperty); }
            set { SetValue(ActionItemsProperty, value); }
        }

        public static readonly DependencyProperty ActionItemsProperty;
        public ActionComboBox()
        {
            // The registered metadata gives no default, so ActionItems would start out null; here
            // each instance gets a list of its own.
            ActionItems = new List<FrameworkElement>();
            
        }
        

    }
}
