/*
 * Shows a message box naming the requested help topic, in place of opening any help content.
 */
using System.Windows;

namespace BuCoClient
{
    public class HelpManager
    {
        public void ShowTopic(HelpTopic topic)
        {
            System.Windows.MessageBox.Show("Show topic \"" + topic.ToString() + "\"", "Help system not yet implemented", MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }
}
