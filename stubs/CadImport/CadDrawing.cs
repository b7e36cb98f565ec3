// Stand-in for an AutoCAD drawing reader (DXF, DWG files), which no served package provides. It
// reads no drawing: Render always returns null, so a floor plan import of such a file fails
// (FloorPlan.Import returns false) while picture files are imported for real.
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace CadImport
{
    public static class CadDrawing
    {
        /// <summary>
        /// True for the file types an AutoCAD reader takes (.dxf, .dwg).
        /// </summary>
        public static bool IsCadFile(string file)
        {
            string ext = Path.GetExtension(file);
            return string.Equals(ext, ".dxf", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(ext, ".dwg", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Would render the drawing as a picture, scaled by the factor; the stand-in has no
        /// reader and returns null.
        /// </summary>
        public static BitmapSource Render(string file, double scale)
        {
            return null;
        }
    }
}
