/*
 * Shows one floor's drawing, stored as PNG bytes in a FloorPlanDrawing, together with the items of
 * a shared list that belong to that floor. The constructor decodes the stored bytes, fills the
 * canvas's item list from the shared list, and refills it each time the control is loaded. Import
 * reads a picture or CAD file, re-encodes it as PNG, and stores it with its settings only when
 * every step succeeds. In design mode, dropping a drawing location writes the drop point and floor
 * name onto the item and adds it to the canvas.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CadImport;
using Utilities.DnD;
using ZalnoTo.DomainModel;

namespace Sydera.Milania.FloorPlans
{
    /// <summary>
    /// One floor's drawing with the items placed on that floor (IDrawingLocation with OnFloorPlan
    /// set and FloorPlan equal to FloorName) on a FloorPlanCanvas above it, inside a ScrollViewer.
    /// In design mode items dropped from elsewhere are placed on the floor where they are dropped.
    /// </summary>
    public partial class FloorPlan : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty ZoomLevelProperty =
            DependencyProperty.Register("ZoomLevel", typeof(int), typeof(FloorPlan), new UIPropertyMetadata(100));

        /// <summary>
        /// IsDesignModeChanged passes changes on to the canvas, so the canvas's own drag handling
        /// follows this control's mode.
        /// </summary>
        public static readonly DependencyProperty IsDesignModeProperty =
            DependencyProperty.Register("IsDesignMode", typeof(bool), typeof(FloorPlan),
            new UIPropertyMetadata(false, new PropertyChangedCallback(IsDesignModeChanged)));

        private readonly FloorPlanDrawing data;
        private readonly IEnumerable<IDrawingLocation> allItems;
        /// <summary>
        /// The subset of allItems shown on the canvas; it is the canvas's ItemsSource, and
        /// RefreshItems keeps it in step with the shared list.
        /// </summary>
        private readonly ObservableCollection<IDrawingLocation> items = new ObservableCollection<IDrawingLocation>();

        internal FloorPlan(FloorPlanDrawing data, IEnumerable<IDrawingLocation> allItems)
        {
            InitializeComponent();
            this.data = data;
            this.allItems = allItems;
            canvas.ItemsSource = items;
            // A drawing without stored bytes gives a null bitmap, which ShowPicture turns into an
            // empty picture with automatic size.
            ShowPicture(LoadPicture(data.Picture));
            RefreshItems();
            // Items may have been moved to another floor while this one was not shown.
            this.Loaded += (s, e) => RefreshItems();

            // Drags this control declines are marked unhandled, so they reach the canvas, which
            // moves its own selected items.
            var dropTarget = new DropTarget(this);
            dropTarget.Accepts = DnDAccepts;
            dropTarget.Drop = DnDDrop;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal FloorPlanDrawing Drawing
        {
            get { return data; }
        }

        public int ZoomLevel
        {
            get { return (int)GetValue(ZoomLevelProperty); }
            set { SetValue(ZoomLevelProperty, value); }
        }

        public bool IsDesignMode
        {
            get { return (bool)GetValue(IsDesignModeProperty); }
            set { SetValue(IsDesignModeProperty, value); }
        }

        internal bool ReadOnly
        {
            get { return canvas.ReadOnly; }
            set { canvas.ReadOnly = value; }
        }

        /// <summary>
        /// Renaming the floor takes the items on it along.
        /// </summary>
        public string FloorName
        {
            get { return data.Name; }
            set
            {
                // Items get the new floor name before the floor does, so the next RefreshItems,
                // which matches on FloorName, still finds them; only items currently shown are
                // renamed.
                foreach (var item in items)
                {
                    item.FloorPlan = value;
                }
                data.Name = value;
                Changed("FloorName");
            }
        }

        public double ScaleFactor
        {
            get { return data.ScaleFactor; }
        }

        public string OriginalFile
        {
            get { return data.OriginalFile; }
        }

        public bool IsBlackAndWhite
        {
            get { return data.IsBlackAndWhite; }
        }

        public void ClearDrawing()
        {
            // Only the picture is removed; the original file, scale and black-and-white settings
            // stay as they were.
            data.Picture = null;
            ShowPicture(null);
        }

        /// <summary>
        /// Imports the drawing of a picture file (or an AutoCAD file), scaled by the factor and
        /// turned black and white if asked. Returns false when the file could not be read.
        /// </summary>
        public bool Import(string file, double scale, bool blackAndWhite)
        {
            BitmapSource source;
            byte[] png;
            // Everything that can fail happens before data is touched, so a failed import returns
            // false and leaves the previous drawing and settings in place.
            try
            {
                source = ReadPicture(file, scale, blackAndWhite);
                if (source == null)
                {
                    return false;
                }
                // Re-encoding as PNG means the stored bytes are PNG whatever the source format,
                // which is the form LoadPicture decodes.
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                using (MemoryStream stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    png = stream.ToArray();
                }
            }
            catch (Exception)
            {
                return false;
            }

            data.Picture = png;
            data.OriginalFile = file;
            data.ScaleFactor = scale;
            data.IsBlackAndWhite = blackAndWhite;
            ShowPicture(source);
            return true;
        }

        public override string ToString()
        {
            return FloorName;
        }

        private static BitmapSource ReadPicture(string file, double scale, bool blackAndWhite)
        {
            BitmapSource source;
            // CAD files are rendered at the requested scale by the renderer itself; a null render
            // makes Import return false.
            if (CadDrawing.IsCadFile(file))
            {
                source = CadDrawing.Render(file, scale);
                if (source == null)
                {
                    return null;
                }
            }
            else
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    // OnLoad decodes the pixels now, so the bitmap stays usable after the using
                    // block closes the file.
                    source = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                }
                // A scale of 1 skips the transform; a scale of 0.5 turns a 2000 by 1000 pixel
                // image into 1000 by 500.
                if (scale != 1)
                {
                    source = new TransformedBitmap(source, new ScaleTransform(scale, scale));
                }
            }
            if (blackAndWhite)
            {
                source = new FormatConvertedBitmap(source, PixelFormats.BlackWhite, null, 0);
            }
            // Freezing makes the bitmap unchangeable and usable from any thread.
            source.Freeze();
            return source;
        }

        private static BitmapSource LoadPicture(byte[] png)
        {
            if (png == null)
            {
                return null;
            }
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // With OnLoad the PNG is decoded during EndInit, so the memory stream is not read
            // afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(png);
            image.EndInit();
            image.Freeze();
            return image;
        }

        /// <summary>
        /// The drawing is shown at its pixel size, whatever resolution the file gives.
        /// </summary>
        private void ShowPicture(BitmapSource source)
        {
            picture.Source = source;
            // NaN restores automatic size when there is no picture; otherwise a 1000 pixel wide
            // image saved at 300 DPI is still 1000 units wide, not 320.
            picture.Width = source != null ? source.PixelWidth : double.NaN;
            picture.Height = source != null ? source.PixelHeight : double.NaN;
        }

        private void RefreshItems()
        {
            // Removing only stale items and adding only missing ones leaves items already shown,
            // and their containers, in place; ToList snapshots each difference before the
            // collection is changed.
            var onFloor = allItems.Where(i => i.OnFloorPlan && i.FloorPlan == FloorName).ToList();
            foreach (var item in items.Except(onFloor).ToList())
            {
                items.Remove(item);
            }
            foreach (var item in onFloor.Except(items).ToList())
            {
                items.Add(item);
            }
        }

        private static void IsDesignModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FloorPlan)d).canvas.IsDesignMode = (bool)e.NewValue;
        }

        /// <summary>
        /// In design mode an item dragged in (e.g. from the tool box) may be dropped on the floor;
        /// other drags go on to the canvas, which moves its own items.
        /// </summary>
        private DragDropEffects DnDAccepts(DropEventArgs e)
        {
            // A declined drop sets Handled to false so the drag goes on to the canvas; a payload
            // that is not an IDrawingLocation is always declined.
            if (!IsDesignMode || ReadOnly || !(e.Obj.Object is IDrawingLocation))
            {
                e.Handled = false;
                return DragDropEffects.None;
            }
            return FloorPlanCanvas.DropEffect(e.Effects);
        }

        private DragDropEffects DnDDrop(DropEventArgs e)
        {
            // The drop repeats the accept check, so an item is placed only under the same
            // conditions under which the drag was accepted.
            DragDropEffects effect = DnDAccepts(e);
            if (effect != DragDropEffects.None)
            {
                IDrawingLocation loc = (IDrawingLocation)e.Obj.Object;
                // The point is taken relative to the canvas, the same coordinates
                // PrepareContainerForItemOverride reads back from X and Y.
                Point p = e.GetPosition(canvas);
                loc.X = p.X;
                loc.Y = p.Y;
                loc.FloorPlan = FloorName;
                loc.OnFloorPlan = true;
                // An item already shown on this floor has a container and is just moved; an item
                // from elsewhere is added to items, and the canvas places it from its new X and Y.
                FloorPlanItem container = canvas.ItemContainerGenerator.ContainerFromItem(loc) as FloorPlanItem;
                if (container != null)
                {
                    Canvas.SetLeft(container, p.X);
                    Canvas.SetTop(container, p.Y);
                }
                else if (!items.Contains(loc))
                {
                    items.Add(loc);
                }
            }
            return effect;
        }

        private void Changed(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
