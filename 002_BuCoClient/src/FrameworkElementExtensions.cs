using System.Windows;

namespace BuCoClient
{
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// The text of the key, from the element's resources or else the client's string resources, formatted with
        /// the arguments.
        /// </summary>
        public static string GetString(this FrameworkElement element, string key, params object[] args)
        {
            var text = element.TryFindResource(key) as string ?? Properties.Resources.ResourceManager.GetString(key, Properties.Resources.Culture);
            return string.Format(text, args);
        }
    }
}
