using System;
using log4net;

namespace BuCoClient.Views.Interfaces
{
    /// <summary>
    /// A wrapper for headered views in the main view
    /// </summary>
    public class MainViewContainer
    {
        /// <summary>
        /// Hides the constructor
        /// </summary>
        /// <param name="header">The header for the view</param>
        /// <param name="view">The view</param>
		/// <param name="controlPanelView">The view to be shown on the right in the side panel</param>
        private MainViewContainer(Object header, IHeaderedView view, IView controlPanelView, VisibleDelegate visible)
        {
            Header = header;
            Content = view;
            visibleDelegate = visible;
            SideView = controlPanelView;
        }

        /// <summary>
        /// Initialize with Content's header
        /// </summary>
        /// <param name="view"></param>
        public MainViewContainer(IHeaderedView view) : this(view.Header, view, null, null) { }

        /// <summary>
        /// Initialize with Content's header and side view
        /// </summary>
        /// <param name="view"></param>
        /// <param name="sideView"></param>
        public MainViewContainer(IHeaderedView view, IView sideView) : this(view.Header, view, sideView, null) { }

        public MainViewContainer(IHeaderedView view, VisibleDelegate visible) : this(view.Header, view, null, visible) { }

        /// <summary>
        /// When a visibility callback is given, it overrides the stored Visible value.
        /// </summary>
        public delegate bool VisibleDelegate();
        private VisibleDelegate visibleDelegate;
		
        private bool visible = true;

        public Object Header { get; set; }

		/// <summary>
        /// Content on the left in the main view
        /// </summary>
        public IHeaderedView Content { get; set; }

		/// <summary>
        /// View to be shown on the right in the side panel
        /// </summary>
        public IView SideView { get; set; }

        public IView ReadOnlySideView { get; set; }

        /// <summary>
        /// When a callback is set, the setter still stores the value, but the getter ignores it.
        /// </summary>
        public bool Visible { get { if (visibleDelegate != null) return visibleDelegate(); return visible; } set { visible = value; } }

        /// <summary>
        /// A string matches the header, a view matches the content, and another container matches
        /// by header. This lets lists be searched by name or by view.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is String)
            {
                return Header.Equals(obj);
            }
            else if (obj is IView)
            {
                return Content.Equals(obj);
            }
            else if (obj is MainViewContainer)
            {
                return Object.Equals(Header, ((MainViewContainer)obj).Header);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Hash stays reference-based, so two containers that are equal by header may hash
        /// differently and should not be used as dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
