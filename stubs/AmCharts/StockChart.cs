// Stand-in for the AmCharts stock chart (AmCharts.Windows.Stock.StockChart), which no served package provides:
// only the members the client's logs view uses. It draws the items it is given (ItemsSource; the time and value
// read from the properties DateMemberPath and ValueMemberPath name) as one line between StartDate and EndDate,
// and redraws when the collection or the range changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Media;

namespace AmCharts.Windows.Stock
{
    public class StockChart : FrameworkElement
    {
        public static readonly DependencyProperty StartDateProperty = DependencyProperty.Register( "StartDate",
            typeof( DateTime ), typeof( StockChart ), new FrameworkPropertyMetadata( DateTime.MinValue, FrameworkPropertyMetadataOptions.AffectsRender ) );
        public static readonly DependencyProperty EndDateProperty = DependencyProperty.Register( "EndDate",
            typeof( DateTime ), typeof( StockChart ), new FrameworkPropertyMetadata( DateTime.MaxValue, FrameworkPropertyMetadataOptions.AffectsRender ) );
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register( "ItemsSource",
            typeof( IEnumerable ), typeof( StockChart ), new FrameworkPropertyMetadata( null, FrameworkPropertyMetadataOptions.AffectsRender, ItemsSourceChanged ) );

        public DateTime StartDate
        {
            get { return (DateTime)GetValue( StartDateProperty ); }
            set { SetValue( StartDateProperty, value ); }
        }

        public DateTime EndDate
        {
            get { return (DateTime)GetValue( EndDateProperty ); }
            set { SetValue( EndDateProperty, value ); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue( ItemsSourceProperty ); }
            set { SetValue( ItemsSourceProperty, value ); }
        }

        public string DateMemberPath { get; set; }
        public string ValueMemberPath { get; set; }

        private static void ItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (StockChart)d;
            var oldItems = e.OldValue as INotifyCollectionChanged;
            if ( oldItems != null )
                oldItems.CollectionChanged -= chart.Items_CollectionChanged;
            var newItems = e.NewValue as INotifyCollectionChanged;
            if ( newItems != null )
                newItems.CollectionChanged += chart.Items_CollectionChanged;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidateVisual();
        }

        private static object Read(object item, string path)
        {
            var property = item.GetType().GetProperty( path );
            return property == null ? null : property.GetValue( item, null );
        }

        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle( Brushes.White, new Pen( Brushes.Gray, 1 ), new Rect( 0, 0, ActualWidth, ActualHeight ) );
            if ( ItemsSource == null || DateMemberPath == null || ValueMemberPath == null )
                return;

            // The points inside the range; items without a time or a value are gaps in the log.
            var points = new List<KeyValuePair<DateTime, double>>();
            foreach ( object item in ItemsSource )
            {
                object time = Read( item, DateMemberPath );
                object value = Read( item, ValueMemberPath );
                if ( !( time is DateTime ) || value == null )
                    continue;
                var t = (DateTime)time;
                if ( t >= StartDate && t <= EndDate )
                    points.Add( new KeyValuePair<DateTime, double>( t, Convert.ToDouble( value ) ) );
            }
            if ( points.Count == 0 )
                return;
            points.Sort( (a, b) => a.Key.CompareTo( b.Key ) );

            DateTime first = StartDate == DateTime.MinValue ? points[0].Key : StartDate;
            DateTime last = EndDate == DateTime.MaxValue ? points[points.Count - 1].Key : EndDate;
            double min = double.MaxValue, max = double.MinValue;
            foreach ( var p in points )
            {
                min = Math.Min( min, p.Value );
                max = Math.Max( max, p.Value );
            }
            double span = Math.Max( ( last - first ).TotalSeconds, 1 );
            double height = Math.Max( max - min, 1e-9 );

            var geometry = new StreamGeometry();
            using ( var ctx = geometry.Open() )
            {
                for ( int i = 0; i < points.Count; i++ )
                {
                    var at = new Point( ( points[i].Key - first ).TotalSeconds / span * ActualWidth,
                        ActualHeight - ( points[i].Value - min ) / height * ActualHeight );
                    if ( i == 0 )
                        ctx.BeginFigure( at, false, false );
                    else
                        ctx.LineTo( at, true, false );
                }
            }
            dc.DrawGeometry( null, new Pen( Brushes.SteelBlue, 1.5 ), geometry );
            var text = new FormattedText( string.Format( "{0:g}", max ), System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface( "Segoe UI" ), 10, Brushes.Black );
            dc.DrawText( text, new Point( 2, 2 ) );
            text = new FormattedText( string.Format( "{0:g}", min ), System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight, new Typeface( "Segoe UI" ), 10, Brushes.Black );
            dc.DrawText( text, new Point( 2, ActualHeight - text.Height - 2 ) );
        }
    }
}
