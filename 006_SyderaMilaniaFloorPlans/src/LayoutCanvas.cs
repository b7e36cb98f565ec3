/*
 * A Canvas that switches between free placement and an automatic square grid. With AutoLayout
 * false, children keep their Canvas.Left/Top positions and the measured size is the children's
 * extent scaled by 1.5. With it true, UpdateComputedValues sizes a grid from the visible child
 * count, MeasureOverride gives each child one cell, and ArrangeOverride centres the children in
 * consecutive cells and writes the resulting Left/Top back onto them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Utilities;

namespace Sydera.Milania.FloorPlans
{
    public class LayoutCanvas : Canvas
    {
        public static readonly DependencyProperty AutoLayoutProperty =
            DependencyProperty.Register("AutoLayout", typeof(bool), typeof(LayoutCanvas), new UIPropertyMetadata(false, OnAutoLayoutChanged));

        /// <summary>
        /// Grid dimensions, recomputed at the start of each measure and arrange in AutoLayout mode
        /// and always equal to each other.
        /// </summary>
        private Int32 _columns;
        private Int32 _rows;

        public LayoutCanvas()
        {
        }

        public bool AutoLayout
        {
            get { return (bool)GetValue(AutoLayoutProperty); }
            set { SetValue(AutoLayoutProperty, value); }
        }

        /// <summary>
        /// Invalidating measure also queues a new arrange, so toggling AutoLayout lays the children
        /// out again either way.
        /// </summary>
        private static void OnAutoLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LayoutCanvas)d).InvalidateMeasure();
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            if (this.AutoLayout && this.InternalChildren.Count > 0)
            {
                this.UpdateComputedValues();

                // Each cell is the arranged width and height split evenly, and the child is
                // centred in it. Its Canvas.Left/Top are set so it stays there once AutoLayout is
                // off. A collapsed child is still placed but does not advance the cell. A row
                // wraps when X comes within one unit of the width: at 300 wide with 3 columns,
                // cells sit at X 0, 100 and 200, and 300 wraps.
                Rect r = new Rect(0, 0, arrangeSize.Width / _columns, arrangeSize.Height / _rows);

                var w = r.Width;
                foreach (UIElement child in InternalChildren)
                {
                    if (child != null)
                    {
                        var p = r.CenterPoint();
                        var rect = new Rect(p, child.DesiredSize);
                        rect.Offset(-rect.Width / 2, -rect.Height / 2);
                        
                        SetLeft(child, rect.X);
                        SetTop(child, rect.Y);
                        child.Arrange(rect);

                        if (child.Visibility != Visibility.Collapsed)
                        {
                            r.X += w;
                            if (r.X >= (arrangeSize.Width - 1))
                            {
                                r.Y += r.Height;
                                r.X = 0;
                            }
                        }
                    }
                }
                return arrangeSize;
            }
            else
            {
                return base.ArrangeOverride(arrangeSize);
            }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            if (this.AutoLayout)
            {
                this.UpdateComputedValues();

                // Each child is measured against one cell, and the result is the largest child
                // size times the grid size, so 3 columns with a widest child of 80 ask for 240.
                Size infinity = new Size(constraint.Width / _columns, constraint.Height / _rows);

                double maxWidth = 0;
                double maxHeight = 0;
                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(infinity);
                    Size size = child.DesiredSize;
                    maxWidth = Math.Max(maxWidth, size.Width);
                    maxHeight = Math.Max(maxHeight, size.Height);
                }
                return new Size(maxWidth * _columns, maxHeight * _rows);
            }
            else
            {
                double x = 0d;
                double y = 0d;

                foreach (UIElement child in InternalChildren)
                {
                    child.Measure(constraint);
                    var size = child.DesiredSize;
                    var left = GetLeft(child);
                    var top = GetTop(child);
                    // An unset Left or Top (NaN) counts as 0, so the child contributes only its
                    // own size.
                    x = Math.Max(x, left.IsNaN() ? size.Width : left + size.Width);
                    y = Math.Max(y, top.IsNaN() ? size.Height : top + size.Height);
                }
                return new Size(x * 1.5, y * 1.5);
            }
        }

        private void UpdateComputedValues()
        {
            // Counts non-collapsed children, treats none as one, and takes the ceiling of the
            // square root. For 5 children the truncated root is 2, and 2×2 = 4 falls short of 5,
            // so the grid is 3 by 3.
            Int32 internalChildren = this.InternalChildren.OfType<UIElement>().Count(i => i.Visibility != Visibility.Collapsed);

            if (internalChildren == 0)
            {
                internalChildren = 1;
            }

            this._rows = ((Int32)Math.Sqrt(internalChildren));
            if (this._rows * this._rows < internalChildren)
            {
                this._rows += 1;
            }
            this._columns = this._rows;
        }
    }
}
