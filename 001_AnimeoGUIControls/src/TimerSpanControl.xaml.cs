/*
 * Shows a start–stop time window within one day as coloured spans on a three-column grid, and lets
 * the user drag span edges to change it. Times are hours held as doubles from 0 to 23.99. When
 * StartTime is not after StopTime, one span covers Start..Stop. Otherwise the window wraps past
 * midnight and two spans cover 0..Stop and Start..23.99. Changing either time runs UpdateSizeGrid,
 * which places the spans, sets the column star widths and raises PropertyChanged for ValueString,
 * the text that the XAML bindings show.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Globalization;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for TimerSpanControl.xaml
    /// </summary>
    public partial class TimerSpanControl : UserControl, INotifyPropertyChanged
    {
        #region areas
        /// <summary>
        /// The four role groups (temp, right, center, left) are aliases onto just two borders from
        /// the XAML, LeftArea and RightArea. tempArea is the border hidden when a single span is
        /// shown.
        /// </summary>
        private Border tempArea;
        private Thumb tempAreaLeftThumb;
        private Thumb tempAreaRightThumb;

        /// <summary>
        /// Span drawn in column 2 from Start to the end of the day in wrap-around mode.
        /// </summary>
        private Border rightArea;
        private Thumb rightAreaLeftThumb;
        private Thumb rightAreaRightThumb;

        /// <summary>
        /// Span drawn in column 1 from Start to Stop when the interval does not wrap.
        /// </summary>
        private Border centerArea;
        private Thumb centerAreaLeftThumb;
        private Thumb centerAreaRightThumb;

        /// <summary>
        /// Span drawn in column 0 from midnight to Stop in wrap-around mode.
        /// </summary>
        private Border leftArea;
        private Thumb leftAreaLeftThumb;
        private Thumb leftAreaRightThumb;
        #endregion
        #region constructor
        public TimerSpanControl()
        {
            // Must run first, because the named elements assigned below are created here.
            InitializeComponent();
            // At first RightArea plays both the center and right roles and LeftArea both the temp
            // and left roles. The drag handlers later reassign these aliases.
            centerArea = RightArea;
            centerAreaLeftThumb = RightAreaLeftThumb;
            centerAreaRightThumb = RightAreaRightThumb;

            tempArea = LeftArea;
            tempAreaLeftThumb = LeftAreaLeftThumb;
            tempAreaRightThumb = LeftAreaRightThumb;

            rightArea = RightArea;
            rightAreaLeftThumb = RightAreaLeftThumb;
            rightAreaRightThumb = RightAreaRightThumb;

            leftArea = LeftArea;
            leftAreaLeftThumb = LeftAreaLeftThumb;
            leftAreaRightThumb = LeftAreaRightThumb;
            
            // Bindings in the XAML resolve against this control, so PropertyChanged raised by
            // Changed reaches them.
            LayoutRoot.DataContext = this;
            // Lays out the default 0 to 23.99 window before any property changes.
            UpdateSizeGrid();
        }
        #endregion
        #region AM/PM
        /// <summary>
        /// Computed from Show12Hour with no notification of its own; Show12Hour_Changed raises its
        /// PropertyChanged.
        /// </summary>
        public System.Windows.Visibility AMPMVisible
        {
            get
            {
                return Show12Hour ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }
        public bool Show12Hour
        {
            get
            {
                // True whenever the current culture defines a PM designator, so it follows the
                // thread culture rather than a stored setting.
                return !String.IsNullOrEmpty(DateTimeFormatInfo.CurrentInfo.PMDesignator);
            }
        }
        #endregion
        #region startTime
        /// <summary>
        /// The change callback passes EventArgs.Empty, so StartTime_Changed never sees the old or
        /// new value.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register("StartTime", typeof(double), typeof(TimerSpanControl), new UIPropertyMetadata((double)0, (d, e) => ((TimerSpanControl)d).StartTime_Changed(d, EventArgs.Empty)));

        private DateTime Start
        {
            // Builds a DateTime with the hours as ticks on the minimum date, so only the time of
            // day matters for the "t" format. For example, 8.5 gives 08:30.
            get { return new DateTime(TimeSpan.FromHours(StartTime).Ticks); }
        }

        private void StartTime_Changed(object sender, EventArgs e)
        {
            UpdateSizeGrid();
        }

        public double StartTime
        {
            get { return (double)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }
        #endregion
        #region stopTime
        /// <summary>
        /// The default 23.99 stands for the end of the day; 0.99 h is 59.4 minutes, shown as 23:59.
        /// </summary>
        public static readonly DependencyProperty StopTimeProperty = DependencyProperty.Register("StopTime", typeof(double), typeof(TimerSpanControl), new UIPropertyMetadata(23.99, (d, e) => ((TimerSpanControl)d).StopTime_Changed(d, EventArgs.Empty)));

        private DateTime Stop
        {
            get { return new DateTime(TimeSpan.FromHours(StopTime).Ticks); }
        }

        private void StopTime_Changed(object sender, EventArgs e)
        {
            UpdateSizeGrid();
        }

        public double StopTime
        {
            get { return (double)GetValue(StopTimeProperty); }
            set { SetValue(StopTimeProperty, value); }
        }
        #endregion
        #region IsCollided
        public static readonly DependencyProperty IsCollidedProperty = DependencyProperty.Register("IsCollided", typeof(bool), typeof(TimerSpanControl), new UIPropertyMetadata(false, (d, e) => ((TimerSpanControl)d).IsCollided_Changed(d, EventArgs.Empty)));

        public bool IsCollided
        {
            get { return (bool)GetValue(IsCollidedProperty); }
            set { SetValue(IsCollidedProperty, value); }
        }

        /// <summary>
        /// The Current brushes are plain computed properties, so bindings only refresh them when
        /// these notifications are raised.
        /// </summary>
        private void IsCollided_Changed(object sender, EventArgs e)
        {
            Changed("CurrentSpanBackgroundBrush");
            Changed("CurrentSpanBorderBrush");
        }

        /// <summary>
        /// Raises AMPMVisible, then rewrites the hour text of RootGrid TextBlocks tagged "PM". In
        /// 24-hour mode "03" becomes "15"; in 12-hour mode "15" becomes "03". Text that does not
        /// parse as an integer is left as it is.
        /// </summary>
        private void Show12Hour_Changed(object sender, EventArgs e)
        {
                Changed("AMPMVisible");
                foreach (object o in RootGrid.Children)
                {
                    TextBlock t = o as TextBlock;
                    if (t == null || t.Tag == null || t.Tag.ToString() != "PM")
                        continue;
                    else
                    {
                        int hour;
                        if (Int32.TryParse(t.Text, out hour))
                        {
                            if (!Show12Hour)
                            {
                                if (hour < 12)
                                    hour += 12;
                            }
                            else
                            {
                                if (hour > 12)
                                    hour -= 12;
                            }
                            t.Text = hour.ToString().PadLeft(2, '0');
                        }

                    }
                }
        }
        #endregion
        #region changing of the size of areas
        /// <summary>
        /// Turns StartTime and StopTime into l and r, the boundaries in hours of the middle column.
        /// For Start 8 and Stop 17, the columns get star widths 8, 9 and 6.99. For Start 20 and
        /// Stop 6, the left span is 6 wide, the gap is 14 wide and the right span is 3.99 wide.
        /// </summary>
        private void UpdateSizeGrid()
        {
            double l, r;
            if (IsContainedInterval)
            {
                tempArea.Visibility = Visibility.Hidden;

                centerArea.SetValue(Grid.ColumnProperty, 1);
                centerAreaLeftThumb.IsEnabled = true;
                centerAreaRightThumb.IsEnabled = true;
                centerArea.Visibility = Visibility.Visible;
                l = StartTime;
                r = StopTime;
            }
            else
            {
                // In wrap-around mode the outer edge thumbs are disabled, because midnight and
                // day's end are fixed edges.
                leftArea.SetValue(Grid.ColumnProperty, 0);
                leftAreaLeftThumb.IsEnabled = false;
                leftAreaRightThumb.IsEnabled = true;
                leftArea.Visibility = Visibility.Visible;
                
                rightArea.SetValue(Grid.ColumnProperty, 2);
                rightAreaLeftThumb.IsEnabled = true;
                rightAreaRightThumb.IsEnabled = false;
                rightArea.Visibility = Visibility.Visible;

                l = StopTime;
                r = StartTime;
            }
            // Widens a zero-length window so that it stays visible. With Step 0.25, l = r = 10
            // becomes 9.875..10.125, and l = r = 0 becomes 0..0.25.
            if (l == r)
            {
                if (l > Step)
                {
                    l -= Step / 2;
                    r += Step / 2;
                }   
                else
                    if (r > Step)
                    {
                        l += Step / 2;
                        r -= Step / 2;
                    }
                    else
                    {
                        r += Step;
                    }
            }
            if (IsContainedInterval)
            {
                // Shifts l back so a widened span ending past 23.99 keeps its width.
                if (r > 23.99)
                {
                    l -= r - 23.99;
                    r = 23.99;
                }
            }
            else
            {
                // In wrap mode l and r are the outer spans' inner edges. Keeping them one Step
                // from either end gives each outer span a visible width.
                if (l <= 0)
                    l = Step;
                if (r >= 23.99)
                    r = 23.99 - Step;
            }
            // Moves a window that starts below zero right so it starts at 0, keeping its width.
            if (l <= 0)
            {
                r += 0 - l;
                l = 0;
            }
            else
                if (r > 23.99)
                {
                    l -= 23.99 - l;
                    l = 0;
                }
            // The three star widths always add up to 23.99, so each column's share of the grid is
            // proportional to hours.
            LeftColumnDef.Width = new GridLength(l, GridUnitType.Star);
            CenterColumnDef.Width = new GridLength(r - l, GridUnitType.Star);
            RightColumnDef.Width = new GridLength(23.99 - r, GridUnitType.Star);

            Changed("ValueString");
        }
        #endregion
        #region brushes
        public static readonly DependencyProperty SpanBackroundBrushProperty = DependencyProperty.Register("SpanBackroundBrush", typeof(System.Windows.Media.Brush), typeof(TimerSpanControl), new UIPropertyMetadata(System.Windows.Media.Brushes.LightGreen));
        public static readonly DependencyProperty SpanBorderBrushProperty = DependencyProperty.Register("SpanBorderBrush", typeof(System.Windows.Media.Brush), typeof(TimerSpanControl), new UIPropertyMetadata(System.Windows.Media.Brushes.Lime));
        public static readonly DependencyProperty SpanCollidedBackgroundBrushProperty = DependencyProperty.Register("SpanCollidedBackgroundBrush", typeof(System.Windows.Media.Brush), typeof(TimerSpanControl), new UIPropertyMetadata(System.Windows.Media.Brushes.Red));
        public static readonly DependencyProperty SpanCollidedBorderBrushProperty = DependencyProperty.Register("SpanCollidedBorderBrush", typeof(System.Windows.Media.Brush), typeof(TimerSpanControl), new UIPropertyMetadata(System.Windows.Media.Brushes.Pink));
        public System.Windows.Media.Brush SpanBackroundBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(SpanBackroundBrushProperty); }
            set { SetValue(SpanBackroundBrushProperty, value); }
        }
        public System.Windows.Media.Brush SpanBorderBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(SpanBorderBrushProperty); }
            set { SetValue(SpanBorderBrushProperty, value); }
        }
        public System.Windows.Media.Brush SpanCollidedBackgroundBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(SpanCollidedBackgroundBrushProperty); }
            set { SetValue(SpanCollidedBackgroundBrushProperty, value); }
        }
        public System.Windows.Media.Brush SpanCollidedBorderBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(SpanCollidedBorderBrushProperty); }
            set { SetValue(SpanCollidedBorderBrushProperty, value); }
        }
        public System.Windows.Media.Brush CurrentSpanBackgroundBrush
        {
            get
            {
                if (!IsCollided)
                    return SpanBackroundBrush;
                else
                    return SpanCollidedBackgroundBrush;
            }
        }
        public System.Windows.Media.Brush CurrentSpanBorderBrush
        {
            get
            {
                if (!IsCollided)
                    return SpanBorderBrush;
                else
                    return SpanCollidedBorderBrush;
            }
        }
        #endregion
        #region Step
        /// <summary>
        /// Drag granularity in hours; the default 0.25 is 15 minutes. It has no change callback, so
        /// a new Step takes effect on the next drag or layout.
        /// </summary>
        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(double), typeof(TimerSpanControl), new UIPropertyMetadata(0.25));
        #endregion
        #region HalfHourLines
        public System.Windows.Visibility HalfHourLinesVisibility
        {
            get { return (System.Windows.Visibility)GetValue(HalfHourLinesVisibilityProperty); }
            set { SetValue(HalfHourLinesVisibilityProperty, value); }
        }

        public static readonly DependencyProperty HalfHourLinesVisibilityProperty = DependencyProperty.Register("HalfHourLinesVisibility", typeof(System.Windows.Visibility), typeof(TimerSpanControl), new UIPropertyMetadata(System.Windows.Visibility.Visible));
        #endregion
        #region helper properties
        public string ValueString
        {
            get
            {
                // Reading this property writes back any time above 23.99, which runs the change
                // callbacks and UpdateSizeGrid again.
                if (StartTime > 23.99)
                    StartTime = 23.99;
                if (StopTime > 23.99)
                    StopTime = 23.99;
                int startHour = (int)Math.Truncate(StartTime);
                // The fraction of an hour becomes truncated minutes, e.g. 8.75 gives hour 8 and
                // minute 45.
                int startMinute = (int)Math.Truncate((StartTime - startHour) * 60);
                int stopHour = (int)Math.Truncate(StopTime);
                int stopMinute = (int)Math.Truncate((StopTime - stopHour) * 60);
                // Equal hour and minute, after truncation, count as a single moment, so 8.5 and
                // 8.51 both read "at" 08:30.
                if ((startHour == stopHour) && (startMinute == stopMinute))
                    return String.Format("at {0:t}", Start);
                else if (IsContainedInterval)
                    return String.Format("{0:t} - {1:t}", Start, Stop);
                else
                    return String.Format("00:00 - {0:t} {1:t} - 23:59", Stop, Start);
            }
        }
        public bool IsContainedInterval
        {
            get
            {
                return StartTime <= StopTime;
            }
        }
        #endregion
        #region dragging
        /// <summary>
        /// Before moving Start, re-points the role aliases so the border holding this thumb takes
        /// the role it needs if the window wraps. While contained, the center border becomes the
        /// right span. While wrapped, the right span becomes the center.
        /// </summary>
        private void LeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            TooltipBorder.Visibility = Visibility.Visible;
            if (IsContainedInterval)
            {
                rightArea = centerArea;
                rightAreaLeftThumb = centerAreaLeftThumb;
                rightAreaRightThumb = centerAreaRightThumb;

                leftArea = tempArea;
                leftAreaLeftThumb = tempAreaLeftThumb;
                leftAreaRightThumb = tempAreaRightThumb;
            }
            else
            {
                centerArea = rightArea;
                centerAreaLeftThumb = rightAreaLeftThumb;
                centerAreaRightThumb = rightAreaRightThumb;

                tempArea = leftArea;
                tempAreaLeftThumb = leftAreaLeftThumb;
                tempAreaRightThumb = leftAreaRightThumb;
            }
            double value = StartTime;
            // Converts pixels to hours across the grid width. At 959.6 px wide, one hour is 40 px
            // and one 0.25 step is 10 px.
            value += e.HorizontalChange / SizeGrid.ActualWidth * 23.99;
            value = value <= 23.99 ? value : 23.99;
            value = value >= 0 ? value : 0;
            // StartTime changes only when the rounded step index changes. From 8 (index 32), +6 px
            // gives 8.15 (index 33), which snaps to 8.25. A delta within the same step leaves it
            // unchanged.
            int stepsCount = (int)Math.Round(StartTime / Step);
            int resultStepsCount = (int)Math.Round(value / Step);
            if (stepsCount != resultStepsCount)
            {
                value = resultStepsCount * Step;
                // Snapping can overshoot the day. For 23.99, index 96 times 0.25 gives 24, which
                // is clamped back to 23.99.
                StartTime = value <= 23.99 ? value : 23.99;
            }
        }

        /// <summary>
        /// Mirror of LeftThumb_DragDelta for Stop. While contained, the center border becomes the
        /// left span; while wrapped, the left span becomes the center.
        /// </summary>
        private void RightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            TooltipBorder.Visibility = Visibility.Visible;
            if (IsContainedInterval)
            {
                rightArea = tempArea;
                rightAreaLeftThumb = tempAreaLeftThumb;
                rightAreaRightThumb = tempAreaRightThumb;

                leftArea = centerArea;
                leftAreaLeftThumb = centerAreaLeftThumb;
                leftAreaRightThumb = centerAreaRightThumb;
            }
            else
            {
                centerArea = leftArea;
                centerAreaLeftThumb = leftAreaLeftThumb;
                centerAreaRightThumb = leftAreaRightThumb;

                tempArea = rightArea;
                tempAreaLeftThumb = rightAreaLeftThumb;
                tempAreaRightThumb = rightAreaRightThumb;
            }
            double value = StopTime;
            value += e.HorizontalChange / SizeGrid.ActualWidth * 23.99;
            value = value <= 23.99 ? value : 23.99;
            value = value >= 0 ? value : 0;
            int stepsCount = (int)Math.Round(StopTime / Step);
            int resultStepsCount = (int)Math.Round(value / Step);
            if (stepsCount != resultStepsCount)
            {
                value = resultStepsCount * Step;
                StopTime = value <= 23.99 ? value : 23.99;
            }
        }

        /// <summary>
        /// Hides the tooltip that the drag handlers make visible.
        /// </summary>
        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            TooltipBorder.Visibility = Visibility.Collapsed;
        }
        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copies the handler to a local first, so a subscriber removed between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        private void Changed(String property)
        {
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null)
                h(this, new PropertyChangedEventArgs(property));
        }
    }
}
