using System.Windows;

namespace AnimeoGUIControls.CustomControls {
	/// <summary>
	/// Window whose template wraps the content in a frame element (template part PART_Frame). The
	/// frame's look is a Style keyed by ComponentResourceKey(typeof(CustomWindow), id), where id is
	/// "WindowFrame" or, for tool windows, "ToolWindowFrame".
	/// </summary>
	public class CustomWindow : Window {
		public const string WindowFrameStyleId = "WindowFrame";
		public const string ToolWindowFrameStyleId = "ToolWindowFrame";

		protected FrameworkElement _customFrame;
		bool isToolWindow;

		static CustomWindow() {
			DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomWindow), new FrameworkPropertyMetadata(typeof(CustomWindow)));
		}

		/// <summary>
		/// A tool window gets the tool window border and the tool window frame style.
		/// </summary>
		public bool IsToolWindow {
			get { return isToolWindow; }
			set {
				isToolWindow = value;
				WindowStyle = value ? WindowStyle.ToolWindow : WindowStyle.SingleBorderWindow;
				if (_customFrame != null)
					ApplyFrameStyle(FrameStyleId);
			}
		}

		string FrameStyleId {
			get { return isToolWindow ? ToolWindowFrameStyleId : WindowFrameStyleId; }
		}

		public override void OnApplyTemplate() {
			base.OnApplyTemplate();
			_customFrame = GetTemplateChild("PART_Frame") as FrameworkElement;
			if (_customFrame != null)
				ApplyFrameStyle(FrameStyleId);
		}

		/// <summary>
		/// Styles the frame with the resource keyed by this id. Returns false, leaving the frame as
		/// it is, when no such style is found.
		/// </summary>
		protected virtual bool ApplyFrameStyle(string strStyleId) {
			Style frameStyle = TryFindResource(new ComponentResourceKey(typeof(CustomWindow), strStyleId)) as Style;
			if (frameStyle == null || _customFrame == null)
				return false;
			_customFrame.Style = frameStyle;
			return true;
		}
	}
}
