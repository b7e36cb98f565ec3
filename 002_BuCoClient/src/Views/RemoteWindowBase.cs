/*
 * Frame styling for remote windows. It looks for a ComponentResourceKey style in two places: first
 * in the application resources under the concrete type, then in its own resources under
 * RemoteWindowBase. If neither is found, it falls back to WindowBase's implementation.
 */
using System.Windows;
using AnimeoGUIControls;

namespace BuCoClient.Views
{
	public class RemoteWindowBase : WindowBase
	{
	    protected override bool ApplyFrameStyle(string strStyleId)
	    {
		    Style windowStyle = (Style)Application.Current.TryFindResource(new ComponentResourceKey(GetType(), strStyleId));
		    if (windowStyle == null)
		    {
			    windowStyle = (Style)TryFindResource(new ComponentResourceKey(typeof(RemoteWindowBase), strStyleId));
		    }

		    if (windowStyle != null)
		    {
			    _customFrame.Style = windowStyle;
		    }
		    else
		    {
			    return base.ApplyFrameStyle(strStyleId);
		    }


		    return true;
	    }
	}
}
