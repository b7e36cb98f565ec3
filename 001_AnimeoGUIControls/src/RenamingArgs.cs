using System.Windows;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Carries the proposed name. Handlers set Cancel to keep the old one.
    /// </summary>
    public class RenamingArgs : RoutedEventArgs
    {
        public string NewName { get; set; }
        public bool Cancel { get; set; }

        public RenamingArgs(RoutedEvent routedEvent, string newName)
        {
            this.RoutedEvent = routedEvent;
            this.NewName = newName;
        }
    }
}
