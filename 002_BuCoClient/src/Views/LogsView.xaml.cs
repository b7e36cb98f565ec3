using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using AmCharts.Windows.Stock;
using AnimeoGUIControls;
using BuCoClient.Data;
using BuCo = ZalnoTo.DomainModel.BuCo;
using SensorLog = BuCoClient.Data.SensorLog;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using I18n;
using Utilities;

namespace BuCoClient.Views
{
    /// <summary>
    /// Interaction logic for LogsView.xaml
    /// </summary>
    public partial class LogsView : WindowBase, ILogsView, IView, INotifyPropertyChanged
    {
        #region Templates
        private TextCatalog Catalog;
        #endregion

        #region Other
        /// <summary>
        /// Currently selected log line to work with. Clicking the menu items acts on this property's content.
        /// </summary>
        private AppLogLine selectedLogLine;

        /// <summary>
        /// Bindable property: provides format string for displaying sensor values.
        /// </summary>
        public string SensorValueFormat
        {
            get 
            {
                Unit u = ( SensorLogRow == null ? null : SensorLogRow.Unit );
                if ( u != null )
                {
                    // With an abbreviation of "V", the value 3.14159 is shown as "3.14 V" and 2 is
                    // shown as "2 V".
                    return ( string.Format( "0.## {0}", string.Concat( ( u.Abbreviation ?? "" ).Select( c => "\\" + c ) ) ) );
                }
                else
                {
                    return ( "0.##" );
                }
            }
        }

        /// <summary>
        /// Fixed value: minimum value to allow the chart to display. Used to prevent adding points outside of what is shown.
        /// </summary>
        public int? sensorLogMinRange = null;
        /// <summary>
        /// Fixed value: maximum value to allow the chart to display.
        /// </summary>
        public int? sensorLogMaxRange = null;
		
        /// <summary>
        /// Provides a boolean bindable property: true, if SpecifyDates is selected as TimeFilterType. Useful for setting visibility at GUI level.
        /// </summary>
        public bool IsSpecificDateFilter
        {
            get
            {
                return ( (TimeFilterType == LogViewTimeFilterType.SpecifyDates) );
            }
        }

        /// <summary>
        /// Int value that reflects to which numeric value does the currently selected LogViewTimeFilterType item correspond to.
        /// </summary>
        public int TimeFilterTypeIndex
        {
            get
            {
                // The index is the enum's number, so the order of the list items must follow the
                // order of the LogViewTimeFilterType values.
                return ( (int)TimeFilterType );
            }
            set
            {
                TimeFilterType = (LogViewTimeFilterType)value;
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// bindable: Currently selected log line in the Applicationlogs list.
        /// </summary>
        public AppLogLine SelectedLogLine
        {
            get { return ( selectedLogLine ); }
            set
            {
                selectedLogLine = value;
                Changed( "SelectedLogLine" );
            }
        }
        #endregion
        /// <summary>
        /// Holds sensor entries for autofocus.
        /// </summary>
        private ObservableCollection<SensorLogEntry> focusPoints = new ObservableCollection<SensorLogEntry>();

        /// <summary>
        /// Gets which points should be focused to when displaying a localized log.
        /// </summary>
        public ObservableCollection<SensorLogEntry> FocusPoints
        {
            get
            {
                return ( focusPoints );
            }
        }

        /// <summary>
        /// Bindable property: Provides minimum value to allow the chart to display. Used to prevent adding points outside of what is shown.
        /// </summary>
        public int SensorLogMinRange
        {
            get
            {
                // With no sensor log, the getter returns the full int range and caches nothing.
                if ( SensorLog == null )
                {
                    return ( int.MinValue );
                }
                else
                {
                    if ( sensorLogMinRange.HasValue )
                    {
                        return ( sensorLogMinRange.Value );
                    }
                    GetSensorLogRanges();
                    return ( sensorLogMinRange.Value );
                }
            }
        }

        /// <summary>
        /// Bindable property: Provides maximum value to allow the chart to display.
        /// </summary>        
        public int SensorLogMaxRange
        {
            get
            {
                if ( SensorLog == null )
                {
                    return ( int.MaxValue );
                }
                else
                {
                    if ( sensorLogMaxRange.HasValue )
                    {
                        return ( sensorLogMaxRange.Value );
                    }
                    GetSensorLogRanges();
                    return ( sensorLogMaxRange.Value );
                }
            }
        }

        /// <summary>
        /// Initializes the scaling range used for chart scaling.
        /// </summary>
        private void GetSensorLogRanges()
        {
            this.sensorLogMinRange = Int32.MaxValue;
            this.sensorLogMaxRange = Int32.MinValue;
            if ( this.SensorLog == null )
            {
                return;
            }
        }

        /// <summary>
        /// Provides a boolean bindable value: True if neither a group nor a function is selected as filter.
        /// </summary>
        public bool IsNoGroupFilter
        {
            get
            {
                return ( ( SelectedGroup == null ) && ( SelectedFunction == null ) );
            }
            set
            {
                // Setting true clears both filters. Setting false selects the first facade group,
                // or the first security group when there are no facades.
                if ( value == true )
                {
                    if ( SelectedGroup != null )
                    {
                        SelectedGroup = null;
                    }
                    if ( SelectedFunction != null )
                    {
                        SelectedFunction = null;
                    }
                }
                else
                {
                    Group grp = BuCo.Facades.FirstOrDefault();
                    if ( grp == null )
                    {
                        grp = BuCo.SecurityGroups.FirstOrDefault();
                    }
                    // When BuCo has no groups of either kind, grp stays null and the getter still
                    // returns true.
                    SelectedGroup = grp;
                }
                // The change is raised even when nothing was changed, so the checkbox goes back to
                // the real state.
                Changed( "IsNoGroupFilter" );
            }
        }

        public LogsView()
        {
            this.InitializeComponent();
            // The catalog must be in the application resources before GetClientLogFormat runs,
            // because that method reads it without a null check.
            Catalog = (TextCatalog)Application.Current.Resources[ "LogsCatalog" ];
            // The DataContext is set on LayoutRoot, so the bindings in the window resolve against
            // this view.
            this.LayoutRoot.DataContext = this;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double change = e.VerticalChange;

            // Dragging the splitter up gives a negative VerticalChange, which grows the info row
            // and shrinks the list. The change is clamped so the list keeps at least 60 px. For
            // example, with the list at 100 px and a drag of -50, the change becomes -40 and the
            // list ends at 60 px.
            if ( LogsViewList.ActualHeight + change < 60 )
                change = 60 - LogsViewList.ActualHeight;
            double height = this.InfoColumn.ActualHeight - change;
            // The info row never drops below 20 px, however far the splitter is dragged down.
            if ( height < 20 )
                height = 20;
            this.InfoColumn.Height = new GridLength( height,GridUnitType.Pixel );
        }

        private void GroupTree_SelectedItemChanged( object sender, GenericEventArgs<IModelObject> e )
        {
            // Both fields are assigned on every selection, so choosing a function clears the group
            // and choosing a group clears the function. An item of any other type clears both.
            this.SelectedFunction = e.Object as Function;
            this.SelectedGroup    = e.Object as Group;
        }

        private void DatePicker_SelectedDateChanged( object sender, SelectionChangedEventArgs e )
        {
            // AddedItems is empty when the date is cleared, so SelectedDate.Value is read only
            // when a date was actually picked.
            if ( e.AddedItems.Count > 0 )
            {
                DatePicker dp = sender as DatePicker;

                if ( dp != null )
                {
                    // The picker is told apart by its name. Any picker other than FromDatePicker
                    // sets ToTime.
                    if ( dp.Name == "FromDatePicker" )
                    {
                        FromTime = dp.SelectedDate.Value;
                    }
                    else
                    {
                        ToTime = dp.SelectedDate.Value;
                    }
                }
            }
        }

        private void FunctionSensorClick_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement pnl = sender as FrameworkElement;
            if ( pnl == null )
            {
                return;
            }
            Sensor s = pnl.DataContext as Sensor;
            if ( s == null )
            {
                return;
            }
            if ( ViewLogLineSensor != null )
            {
                // The event carries the selected log line, with the clicked sensor added to it.
                // The sensor is taken from the data context of the clicked button.
                ViewLogLineSensor( this, new LogLineEventArgs( SelectedLogLine ) { Sensor = s } );
            }
        }

        private void FunctionConfigButton_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement pnl = sender as FrameworkElement;
            if ( pnl == null )
            {
                return;
            }
            AppLogLine ll = pnl.DataContext as AppLogLine;
            if ( ll == null )
            {
                return;
            }
            // Rows with no function raise no event.
            Function f = ll.Function;
            if ( f == null )
            {
                return;
            }
            if ( ViewLogLineFunction != null )
            {
                // The function comes from the clicked row, while the event args are built from
                // SelectedLogLine.
                ViewLogLineFunction( this, new LogLineEventArgs( SelectedLogLine ) { Function = f } );
            }
        }

        private void ExportBtn_Click( object sender, RoutedEventArgs e )
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = string.Format( "{0} (*.csv)|*.csv|{1} (*.*)|*.*", AnimeoGUIControls.Properties.Resources.strCommaSeparatedFileFilter, AnimeoGUIControls.Properties.Resources.strAllFilesFilter );
            sfd.FilterIndex = 0;
            if ( sfd.ShowDialog(this) == true )
            {
                try
                {
                    using ( StreamWriter writer = new StreamWriter( sfd.OpenFile() ) )
                    {
                        // Tab index 0 is the sensor log and every other index is the application
                        // log, so the export follows the tab that is showing.
                        if ( this.LogTabs.SelectedIndex == 0 )
                        {
                            writer.WriteLine( "Time(UTC);SensorID;Max;Average;Min" );
                            foreach(SensorLogLine i in this.SensorLog )
                            {
                                // Fields are separated by semicolons and times are written in the
                                // "u" universal sortable format after conversion to UTC.
                                writer.WriteLine( "{0:u};{1};{2};{3};{4}", i.Time.ToUniversalTime(), i.SensorLog.SensorID, i.MaxUnitValue, i.AverageUnitValue, i.MinUnitValue );
                            }
                        }
                        else
                        {
                            writer.WriteLine( "Time(UTC);Type;Message;ID;Parameters" );
                            foreach ( AppLogLine i in this.ApplicationLog )
                            {
                                // Parameters are wrapped in quotes so that semicolons inside them
                                // stay in one field.
                                writer.WriteLine( "{0:u};{1};{2};{3};\"{4}\"", i.Time.ToUniversalTime(), i.Type, i.ClientMessage, i.ID, i.Parameters );
                            }
                        }
                    }
                }
                catch ( IOException ex )
                {
                    MessageBox.Show( ex.Message );
                }
            }
        }

        #region Interface methods
        /// <summary>
        /// Shows the form as a non-modal child of the owner form.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="ShowSystemTab"></param>
        public void Show( IView owner, bool ShowSystemTab )
        {
            // The cast requires the owner to be a Window and throws otherwise.
            this.Owner = (Window)owner;
            // Index 1 is the application log tab and index 0 is the sensor log tab.
            if ( ShowSystemTab )
            {
                this.LogTabs.SelectedIndex = 1;
            }
            else
            {
                this.LogTabs.SelectedIndex = 0;
            }
            this.Show();
        }

        /// <summary>
        /// Shows the form as a modal child of the owner form.
        /// </summary>
        /// <param name="owner"></param>
        public void ShowDialog( IView owner )
        {
            this.Owner = (Window)owner;
            this.ShowDialog();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Bindable property: which sensors should be selectable from. Actually changes when user selects a different FunctionBlock or Facade group.
        /// </summary>
        public IEnumerable<Sensor> Sensors
        {
            get { return ( sensors ); }
            set
            {
                sensors = value;
                this.Changed( "Sensors" );
            }
        }

        /// <summary>
        /// Bindable property: which sensor was selected from the Sensors list.
        /// </summary>
        public Sensor SelectedSensor
        {
            get { return ( selectedSensor ); }
            set
            {
                selectedSensor = value;
                this.Changed( "SelectedSensor" );
            }
        }

        /// <summary>
        /// Bindable property: starting time of the sensor log displaying.
        /// </summary>
        public DateTime SensorLogFrom
        {
            get { return ( sensorLogFrom ); }
            set
            {
                sensorLogFrom = value;
                this.Changed( "SensorLogFrom" );
                // A new start date clears the cached chart ranges, so they are worked out again on
                // the next read.
                this.sensorLogMinRange = null;
                this.sensorLogMaxRange = null;
            }
        }

        /// <summary>
        /// Bindable property: Timestamp (end date) for limiting the sensor log displayed.
        /// </summary>
        public DateTime SensorLogTo
        {
            get { return ( sensorLogTo ); }
            set
            {
                sensorLogTo = value;
                this.Changed( "SensorLogTo" );
                // A new end date clears the cached ranges, the same as a new start date.
                this.sensorLogMinRange = null;
                this.sensorLogMaxRange = null;
            }
        }

        /// <summary>
        /// Bindable property: amount of seconds between sensor log values. Can be used to restrict what data is shown.
        /// </summary>
        public uint SensorLogStep
        {
            get { return ( sensorLogStep ); }
            set
            {
                sensorLogStep = value;
                this.Changed( "SensorLogStep" );
            }
        }

        /// <summary>
        /// Bindable property: Denotes if the Presenter is downloading cached sensor log data from the server. Useful for displaying a busy indicator.
        /// </summary>
        public bool IsDownloadingCache
        {
            get { return ( isDownloadingCache ); }
            set 
            {
                isDownloadingCache = value;
                this.Changed( "IsDownloadingCache" );
            }
        }

        /// <summary>
        /// Bindable property: the selectable (and selected) sensor log entries. These are bound to the rows right of the chart.
        /// </summary>
        public IEnumerable<SensorLogLine> SensorLog
        {
            get
            {
                return ( sensorLog );
            }
            set
            {
                // The handler is removed from the old collection before it is replaced, so a
                // collection that is no longer shown cannot scroll the chart.
                var ncc = sensorLog as INotifyCollectionChanged;
                if ( ncc != null )
                {
                    ncc.CollectionChanged -= SensorLog_CollectionChanged;
                }
                sensorLog = value;
                // Clearing the cached ranges makes the range getters work them out again for the
                // new data. Their change notices go out before SensorLog's.
                this.sensorLogMinRange = null;
                this.sensorLogMaxRange = null;
                this.Changed( "SensorLogMinRange" );
                this.Changed( "SensorLogMaxRange" );
                this.Changed( "SensorLog" );
                ncc = value as INotifyCollectionChanged;
                if ( ncc != null )
                {
                    ncc.CollectionChanged += SensorLog_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Bindable property: Currently selected sensorlog line.
        /// </summary>
        public SensorLog SensorLogRow
        {
            get { return ( sensorLogRow ); }
            set
            {
                sensorLogRow = value;
                // SensorValueFormat depends on the unit of this row, so bindings that use it are
                // told to refresh.
                this.Changed( "SensorValueFormat" );
                this.Changed( "SensorValueFormatLong" );
                this.Changed( "SensorLogRow" );
            }
        }

        /// <summary>
        /// When the stock chart data collection changes, the view should scroll to right.
        /// </summary>
        private void SensorLog_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Handle a case where EndDate was set to MaxValue - no scrolling
            if ( SensorChart.EndDate == DateTime.MaxValue )
            {
                return;
            }

            // Scroll only if close to the end.
            if ( SensorChart.EndDate.AddMinutes( 5 ) >= DateTime.Now )
            {
                // Read the clock once so that EndDate and the shift applied to StartDate match
                // exactly.
                var now = DateTime.Now;
                var scrollamount = now - SensorChart.EndDate;
                SensorChart.EndDate = now;
                SensorChart.StartDate += scrollamount;
            }
        }

        /// <summary>
        /// Bindable property: application logs to display in a list.
        /// </summary>
        public IEnumerable<AppLogLine> ApplicationLog
        {
            get { return ( applicationLog ); }
            set
            {
                applicationLog = value;
                this.Changed( "ApplicationLog" );
            }
        }

        /// <summary>
        /// Bindable property: The BuCo object used for extracting Facade groups and security groups.
        /// </summary>
        public BuCo BuCo
        {
            get { return ( buCo ); }
            set
            {
                // Assigning the same BuCo again does nothing. The tree view level is chosen from
                // the configuration type only when the object changes.
                if ( buCo != value )
                {
                    buCo = value;
                    this.GroupTree.View = ( ( App.MainPresenter.Configuration.Type == ConfigurationType.GroupBased ) ? FacadesTreeControl.ViewLevel.Group : FacadesTreeControl.ViewLevel.Facade );
                    this.Changed( "BuCo" );
                }
            }
        }

        /// <summary>
        /// Bindable property: Which group the Groups tree control currently has selected.
        /// </summary>
        public Group SelectedGroup
        {
            get { return ( selectedGroup ); }
            set
            {
                // Notices go out only on a real change. IsNoGroupFilter depends on this value, so
                // it is raised as well.
                if ( selectedGroup != value )
                {
                    selectedGroup = value;
                    this.Changed( "SelectedGroup" );
                    this.Changed( "IsNoGroupFilter" );
                }
            }
        }

        /// <summary>
        /// Bindable property: Which function the Groups tree control currently has selected.
        /// </summary>
        public Function SelectedFunction
        {
            get { return ( selectedFunction ); }
            set
            {
                // As with SelectedGroup, an IsNoGroupFilter notice is raised here, because the
                // getter reads this value.
                if ( selectedFunction != value )
                {
                    selectedFunction = value;
                    this.Changed( "SelectedFunction" );
                    this.Changed( "IsNoGroupFilter" );
                }
            }
        }

        /// <summary>
        /// Helper method: searches for Client translate-formatted strings based on identifier and variant.
        /// </summary>
        /// <param name="id">log line identifier</param>
        /// <param name="variant">log line variant</param>
        /// <param name="parameters">List of parameters to insert to the template before showing.</param>
        /// <returns></returns>
        public string GetClientLogFormat( string id, string variant, out List<string> parameters )
        {
            TextProperty pr;
            string key = id.ToUpper();
            // The upper-cased id alone is tried first, then id plus "_" plus the upper-cased
            // variant. For example, "abc" with variant "x" tries "ABC" and then "ABC_X".
            pr = Catalog.Properties.FirstOrDefault( pr2 => ( pr2.Key == key ) );
            if ( pr != null )
            {
                parameters = pr.FormatParameters;
                return ( pr.Text );
            }
            // With a null or empty variant the key stays the same, so the second lookup repeats
            // the first.
            if ( ( variant != null ) && ( variant != "" ) )
            {
                key = key + '_' + variant.ToUpper();
            }
            pr = Catalog.Properties.FirstOrDefault( pr2 => ( pr2.Key == key ) );
            if ( pr != null )
            {
                parameters = pr.FormatParameters;
                return ( pr.Text );
            }
            // Null is returned, with null parameters, when neither key is in the catalog.
            parameters = null;
            return ( null );
        }

        /// <summary>
        /// bindable: Flag showing if the user wants to see systemlogs.
        /// </summary>
        public bool ShowSystemLogs
        {
            get { return ( showSystemLogs ); }
            set
            {
                showSystemLogs = value;
                this.Changed( "ShowSystemLogs" );
            }
        }

        /// <summary>
        /// bindable: Flag showing if the user wants to see errorlogs.
        /// </summary>
        public bool ShowErrorLogs
        {
            get { return ( showErrorLogs ); }
            set
            {
                showErrorLogs = value;
                this.Changed( "ShowErrorLogs" );
            }
        }

        /// <summary>
        /// bindable: Flag showing if the user wants to see AmMessageLogs.
        /// </summary>
        public bool ShowFunctionLogs
        {
            get { return ( showFunctionLogs ); }
            set
            {
                showFunctionLogs = value;
                this.Changed( "ShowFunctionLogs" );
            }
        }

        /// <summary>
        /// bindable: Flag showing if the user wants to see actuator logs.
        /// </summary>
        public bool ShowActuatorLogs
        {
            get { return ( showActuatorLogs ); }
            set
            {
                showActuatorLogs = value;
                this.Changed( "ShowActuatorLogs" );
            }
        }

        /// <summary>
        /// bindable: Defines how the log lines are visible: from the beginning of the server log, from a specific access, or from the specified time.
        /// </summary>
        public LogViewTimeFilterType TimeFilterType
        {
            get { return ( timeFilterType ); }
            set
            {
                // The derived IsSpecificDateFilter and TimeFilterTypeIndex are raised along with
                // TimeFilterType so that their bindings refresh.
                if ( this.timeFilterType != value )
                {
                    this.timeFilterType = value;
                    this.Changed( "TimeFilterType" );
                    this.Changed( "IsSpecificDateFilter" );
                    this.Changed( "TimeFilterTypeIndex" );
                }
            }
        }

        /// <summary>
        /// bindable: what will be the start date for accepting the log lines (inclusive).
        /// </summary>
        public DateTime FromTime
        {
            get { return ( fromTime ); }
            set
            {
                // The time of day is cut off, so the range starts at midnight. For example, 14:30
                // on the 5th becomes 00:00 on the 5th.
                DateTime newValue = new DateTime( value.Year, value.Month, value.Day, 0, 0, 0 );
                // Writing SelectedDate below raises DatePicker_SelectedDateChanged, which sets
                // this property again. This equality check ends that round trip.
                if ( newValue != fromTime )
                {
                    this.fromTime = newValue;
                    if ( ( FromDatePicker.SelectedDate == null ) || ( FromDatePicker.SelectedDate.Value != newValue ) )
                    {
                        FromDatePicker.SelectedDate = newValue;
                    }
                    if ( FromDatePicker.DisplayDate != newValue )
                    {
                        FromDatePicker.DisplayDate = newValue;
                    }
                    this.Changed( "FromTime" );
                }
            }
        }

        /// <summary>
        /// bindable: what will be the ending date for accepting the log lines (inclusive).
        /// </summary>
        public DateTime ToTime
        {
            get { return ( toTime ); }
            set
            {
                // The end is pushed to 23:59:59 of the chosen day, so the whole day is inside the
                // inclusive range.
                DateTime newValue = new DateTime( value.Year, value.Month, value.Day, 23, 59, 59 );
                if ( newValue != toTime )
                {
                    this.toTime = newValue;
                    if ( ( ToDatePicker.SelectedDate == null ) || ( ToDatePicker.SelectedDate.Value != newValue ) )
                    {
                        ToDatePicker.SelectedDate = newValue;
                    }
                    if ( ToDatePicker.DisplayDate != newValue )
                    {
                        ToDatePicker.DisplayDate = newValue;
                    }
                    this.Changed( "ToTime" );
                }
            }
        }

        /// <summary>
        /// bindable: if application logs from all the groups under the groups tree's selected group should be shown.
        /// </summary>
        public bool IsRecursiveGroupFilter
        {
            get { return ( isRecursiveGroupFilter ); }
            set
            {
                isRecursiveGroupFilter = value;
                this.Changed( "IsRecursiveGroupFilter" );
            }
        }

        #endregion

        #region Fields
        /// <summary>
        /// Control this view controls: which sensors can be added to a sensor log list.
        /// </summary>
        private IEnumerable<Sensor> sensors;

        /// <summary>
        /// Control this view controls: the sensor which is currently being shown in the chart.
        /// </summary>
        private Sensor selectedSensor;

        /// <summary>
        /// Control this view controls: from which point in time will sensor data be requested.
        /// </summary>
        private DateTime sensorLogFrom;

        /// <summary>
        /// Control this view controls: to which point in time will sensor data be requested.
        /// </summary>
        private DateTime sensorLogTo;

        /// <summary>
        /// Control this view controls: the step used in requesting the sensor data.
        /// </summary>
        private uint sensorLogStep;

        /// <summary>
        /// Control this view controls: if the presenter is downloading cached data for sensor.
        /// </summary>
        private bool isDownloadingCache;

        /// <summary>
        /// Control that holds which sensorlog data should be shown.
        /// </summary>
        private IEnumerable<SensorLogLine> sensorLog;

        /// <summary>
        /// Control that holds which row is currently selected in the sensorlog list.
        /// </summary>
        private SensorLog sensorLogRow;

        /// <summary>
        /// Control that holds which application logs should be shown.
        /// </summary>
        private IEnumerable<AppLogLine> applicationLog;

        /// <summary>
        /// Control that holds which Buco object the groups tree is referring.
        /// </summary>
        private BuCo buCo;

        /// <summary>
        /// Control that dictates which groups sensorlog will be shown from.
        /// </summary>
        private Group selectedGroup;

        /// <summary>
        /// Control that dictates which function sensorlog will be shown from.
        /// </summary>
        private Function selectedFunction;

        /// <summary>
        /// Control that determines if system logs should be shown.
        /// </summary>
        private bool showSystemLogs;

        /// <summary>
        /// Control that determines if error logs should be shown.
        /// </summary>
        private bool showErrorLogs;

        /// <summary>
        /// Control that determines if AmMessageLogs should be shown.
        /// </summary>
        private bool showFunctionLogs;

        /// <summary>
        /// Control that determines if actuatorlogs should be shown.
        /// </summary>
        private bool showActuatorLogs;

        /// <summary>
        /// Control that determines how to extract log lines based on time.
        /// </summary>
        private LogViewTimeFilterType timeFilterType;

        /// <summary>
        /// Control that holds the starting date for accepting the log lines from.
        /// </summary>
        private DateTime fromTime;

        /// <summary>
        /// Control that holds the ending date for accepting the log lines from.
        /// </summary>
        private DateTime toTime;

        /// <summary>
        /// Control that determines if application logs from all the groups under the groups tree's selected group should be shown.
        /// </summary>
        public bool isRecursiveGroupFilter;
        #endregion

        #region Events
        /// <summary>
        /// Event that indicates the user has selected a sensor of a line in the application log.
        /// </summary>
        public event EventHandler<LogLineEventArgs> ViewLogLineSensor;

        /// <summary>
        /// Event that indicates the user has selected the function of a line in the application log.
        /// </summary>
        public event EventHandler<LogLineEventArgs> ViewLogLineFunction;

        /// <summary>
        /// Raised when the view has been closed.
        /// </summary>
        event EventHandler ILogsView.Closed
        {
            // The interface event forwards to Window.Closed, so subscribers are attached to the
            // window itself.
            add { ( (Window)this ).Closed += value; }
            remove { ( (Window)this ).Closed -= value; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Sets the sensor log entry the chart should focus on.
        /// </summary>
        /// <param name="log"></param>
        public void FocusOnLine( SensorLogEntry log )
        {
            // Only one focus point is kept at a time. Each call replaces the previous point.
            focusPoints.Clear();
            focusPoints.Add( log );
        }

        /// <summary>
        /// Activates the sensor log display tab.
        /// </summary>
        public void ShowSensorLogTab()
        {
            this.LogTabs.SelectedIndex = 0;
        }

        /// <summary>
        /// Activates the application log display tab.
        /// </summary>
        public void ShowSystemLogTab()
        {
            this.LogTabs.SelectedIndex = 1;
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Disposes the view when it is closed.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed( EventArgs e )
        {
            // The base call comes first, so Closed subscribers run before the view is disposed.
            // Focus then goes back to the main window.
            base.OnClosed( e );
            this.Dispose();
            Application.Current.MainWindow.Focus();
        }
        #endregion
    }
}
