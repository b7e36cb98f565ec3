/*
 * Holds one piece of content together with an integer slice width and a measured actual width and
 * height.
 */
using System;

namespace AnimeoGUIControls
{
    public class Cell
    {
        public Cell(int sliceWidth, object content)
        {
            Content = content;
            SliceWidth = sliceWidth;
            // ActualWidth starts equal to the slice width, and ActualHeight stays 0 until it is
            // set.
            ActualWidth = sliceWidth;
        }

        public object Content { get; private set; }

        public int SliceWidth { get; set; }

        public Double ActualWidth { get; set; }
        public Double ActualHeight { get; set; }

        public override string ToString()
        {
            return "Cell {" + (Content != null ? Content.ToString() : "null") + "}";
        }
    }
}
