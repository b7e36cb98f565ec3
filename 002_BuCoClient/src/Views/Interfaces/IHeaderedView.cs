/*
 * Adds an icon and a header to a view; the header may be any object.
 */
using System.Windows.Media;

namespace BuCoClient.Views.Interfaces {
    public interface IHeaderedView : IView {

        ImageSource Icon { get; set; }
        object Header { get; set; }
    }
}
