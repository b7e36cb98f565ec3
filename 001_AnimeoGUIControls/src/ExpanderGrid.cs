/*
 * Resizes grid rows so that when an Expander placed directly in the grid collapses, its row
 * shrinks to Auto, and when it expands the row gets back its saved height. Row heights are
 * captured at initialization, and Expanded/Collapsed routed events from descendants are filtered
 * down to direct children.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AnimeoGUIControls
{
	public class ExpanderGrid : Grid
	{
		static ExpanderGrid()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpanderGrid),
				new FrameworkPropertyMetadata(typeof(ExpanderGrid)));
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// Captured after base initialization, once XAML has filled RowDefinitions; these are
			// the heights restored on expand.
			this.starHeight = (from rd in RowDefinitions select rd.Height).ToArray();

			this.AddHandler(Expander.ExpandedEvent, new RoutedEventHandler(ExpandedOrCollapsed));
			this.AddHandler(Expander.CollapsedEvent, new RoutedEventHandler(ExpandedOrCollapsed));
		}

		void ExpandedOrCollapsed(object sender, RoutedEventArgs e)
		{
			var expander = e.OriginalSource as Expander;
			// Expanders nested deeper inside a child are ignored, so only the row holding the
			// expander itself changes.
			if (expander == null || !this.Children.Contains(expander)) return;
			ExpandedOrCollapsed(expander);
		}
		void ExpandedOrCollapsed(Expander expander)
		{
			if (this.starHeight == null) return;

			int row = GetRow(expander);
			var rd = RowDefinitions[row];

			if (expander.IsExpanded)
			{
				rd.Height = this.starHeight[row];
				rd.MinHeight = 50;
			}
			else
			{
				// The current height is saved before switching to Auto, so a height changed while
				// expanded is the one restored.
				this.starHeight[row] = rd.Height;
				rd.Height = GridLength.Auto;
				// MinHeight is cleared so the Auto row can shrink below the 50 applied on expand.
				rd.MinHeight = 0;
			}
		}

		GridLength[] starHeight;
	}
}
