/*
 * Splits a WPF Rect at its centre: right and bottom pieces start at CenterX or CenterY, and each
 * piece halves the split side, so the halves and quadrants tile the original. Every method returns
 * a new value.
 */
using System.Windows;

namespace Utilities
{
    /// <summary>
    /// Centre, halves and quadrants of a Rect.
    /// </summary>
    public static class RectExtensions
    {
        public static double CenterX(this Rect r)
        {
            // For X 10 and Width 100 this gives 10 + 50 = 60.
            return r.X + r.Width / 2;
        }

        public static double CenterY(this Rect r)
        {
            return r.Y + r.Height / 2;
        }

        public static Point CenterPoint(this Rect r)
        {
            return new Point(r.CenterX(), r.CenterY());
        }

        public static Rect LeftHalf(this Rect r)
        {
            return new Rect(r.X, r.Y, r.Width / 2, r.Height);
        }

        public static Rect RightHalf(this Rect r)
        {
            // Starts where LeftHalf ends: for X 10, Width 100 it spans 60 to 110.
            return new Rect(r.CenterX(), r.Y, r.Width / 2, r.Height);
        }

        public static Rect TopHalf(this Rect r)
        {
            return new Rect(r.X, r.Y, r.Width, r.Height / 2);
        }

        public static Rect BottomHalf(this Rect r)
        {
            return new Rect(r.X, r.CenterY(), r.Width, r.Height / 2);
        }

        public static Rect TopLeftQuadrant(this Rect r)
        {
            return new Rect(r.X, r.Y, r.Width / 2, r.Height / 2);
        }

        public static Rect TopRightQuadrant(this Rect r)
        {
            return new Rect(r.CenterX(), r.Y, r.Width / 2, r.Height / 2);
        }

        public static Rect BottomLeftQuadrant(this Rect r)
        {
            return new Rect(r.X, r.CenterY(), r.Width / 2, r.Height / 2);
        }

        public static Rect BottomRightQuadrant(this Rect r)
        {
            // For Rect(10, 20, 100, 50) this gives (60, 45, 50, 25), which ends at the original
            // bottom-right corner.
            return new Rect(r.CenterX(), r.CenterY(), r.Width / 2, r.Height / 2);
        }
    }
}
