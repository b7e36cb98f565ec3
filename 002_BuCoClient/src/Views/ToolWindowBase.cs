/*
 * Base for tool-style windows: each sets IsToolWindow and binds the Escape key to the Close
 * command.
 */
using System.Windows;
using System.Windows.Input;

namespace BuCoClient.Views
{
    public abstract class ToolWindowBase : WindowBase
    {
        public ToolWindowBase()
        {
            IsToolWindow = true;
            InputBindings.Add(new InputBinding(ApplicationCommands.Close, new KeyGesture(Key.Escape)));
        }
    }
}
