/*
 * Runs a discover and reports its counts. The presenter sets the counts and flags, and the
 * Discover button raises DiscoverPressed. ResultText, CheckHeader, CheckMessage and NumbersDiffer
 * are computed from those counts using keys in the DiscoverCatalog text catalog. Every setter they
 * depend on goes through CountChanged, which re-announces them. Progress reaches the page through
 * the SetProgress overloads, which turn a DiscoverProgress value into catalog text by its name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using I18n;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page: runs a discover and shows what it found. Texts come from DiscoverCatalog, which holds the
    /// progress texts of DiscoverProgressCatalog as well.
    /// </summary>
    public partial class DiscoverView : ViewBase, IDiscoverView
    {
        /// <summary>
        /// Loaded from the application resources in the constructor; the cast throws if that
        /// resource is not a TextCatalog. Every text lookup below indexes it by key.
        /// </summary>
        private TextCatalog Catalog;

        private bool sdnInterfacesFound, ignoreWrongActuatorNum, showDiff, showSkip, showRedistributeAll, showGenerateNewIOKey,
            redistributeAll, skipDiscover, generateNewIOKey, skipConfirmActuators, hasResult;
        private int userNumActuators, numIPIOs, numSensors, numUnusedSensors, numNewSensors, numActuators, numNewActuators,
            numUnassignedActuators, numSensorBoxes, numNewSensorBoxes, numUnusedSensorBoxes;
        private Actuator oldActuator;
        private DiscoverViewStyle viewStyle;
        /// <summary>
        /// Changed only through SetProgress(string), which the other two overloads end in.
        /// </summary>
        private string progressText;

        public DiscoverView()
        {
            // The catalog is loaded before DataContext and InitializeComponent, so bindings to
            // Texts and Header find it when they first evaluate.
            Catalog = (TextCatalog)App.Current.Resources["DiscoverCatalog"];

            this.DataContext = this;

            InitializeComponent();
        }

        #region Count texts
        /// <summary>
        /// The texts below follow from the counts, so every count change raises them too.
        /// </summary>
        private void CountChanged(string property)
        {
            Changed(property);
            Changed("ResultText");
            Changed("NumbersDiffer");
            Changed("CheckHeader");
            Changed("CheckMessage");
            // AskNumActuators is included because ShowDiff and SkipConfirmActuators, which it
            // reads, also report through this method.
            Changed("AskNumActuators");
        }
        #endregion

        #region Bound by the page only
        public TextCatalog Texts { get { return Catalog; } }

        public string ProgressText { get { return progressText; } }

        /// <summary>
        /// Becomes true the first time NumActuators is set; no code in this class sets it back to
        /// false.
        /// </summary>
        public bool HasResult { get { return hasResult; } }

        public bool CanDiscover { get { return !skipDiscover; } }

        /// <summary>
        /// The found-versus-expected check is offered only outside diff mode and when confirmation
        /// is not skipped.
        /// </summary>
        public bool AskNumActuators { get { return !showDiff && !skipConfirmActuators; } }

        /// <summary>
        /// Example: once a result exists and the check is asked, 12 found against 14 expected gives
        /// true. Before NumActuators has been set it stays false whatever the counts are.
        /// </summary>
        public bool NumbersDiffer { get { return hasResult && AskNumActuators && numActuators != userNumActuators; } }

        public string ResultText
        {
            get
            {
                // In diff mode the format receives new actuators, unassigned actuators, new sensor
                // boxes and unused sensor boxes as {0} to {3}. Otherwise it receives actuators,
                // IPIOs and sensor boxes as {0} to {2}. The catalog texts must use matching
                // placeholders.
                if (showDiff)
                    return string.Format(Catalog["ActuatorsFoundDiff"].Text, numNewActuators, numUnassignedActuators, numNewSensorBoxes, numUnusedSensorBoxes);
                return string.Format(Catalog["ActuatorsFound"].Text, numActuators, numIPIOs, numSensorBoxes);
            }
        }

        public string CheckHeader
        {
            get
            {
                if (!AskNumActuators)
                    return null;
                if (numActuators == userNumActuators)
                    return Catalog["SuccessHeader"].Text;
                // Returns null when the check is not asked; equal counts give the success header.
                // Fewer found than expected, such as 10 against 12, picks
                // InconsistentNumbersHeader; more found picks the "More" header. hasResult is not
                // consulted here.
                return Catalog[numActuators < userNumActuators ? "InconsistentNumbersHeader" : "InconsistentNumbersMoreHeader"].Text;
            }
        }

        public string CheckMessage
        {
            get
            {
                if (!AskNumActuators)
                    return null;
                if (numActuators == userNumActuators)
                    return Catalog["SuccessMessage"].Text;
                // Makes the same three-way choice as CheckHeader, so the header and message always
                // belong together.
                return Catalog[numActuators < userNumActuators ? "InconsistentNumbersMessage" : "InconsistentNumbersMoreMessage"].Text;
            }
        }
        #endregion

        #region IDiscoverView implementation
        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        public bool SDNInterfacesFound { get { return sdnInterfacesFound; } set { sdnInterfacesFound = value; Changed("SDNInterfacesFound"); } }
        public bool IgnoreWrongActuatorNum { get { return ignoreWrongActuatorNum; } set { ignoreWrongActuatorNum = value; Changed("IgnoreWrongActuatorNum"); } }
        /// <summary>
        /// Goes through CountChanged because ResultText, AskNumActuators and the check texts all
        /// read showDiff.
        /// </summary>
        public bool ShowDiff { get { return showDiff; } set { showDiff = value; CountChanged("ShowDiff"); } }
        public int UserNumActuators { get { return userNumActuators; } set { userNumActuators = value; CountChanged("UserNumActuators"); } }
        public int NumIPIOs { get { return numIPIOs; } set { numIPIOs = value; CountChanged("NumIPIOs"); } }
        public int NumSensors { get { return numSensors; } set { numSensors = value; CountChanged("NumSensors"); } }
        public int NumUnusedSensors { get { return numUnusedSensors; } set { numUnusedSensors = value; CountChanged("NumUnusedSensors"); } }
        public int NumNewSensors { get { return numNewSensors; } set { numNewSensors = value; CountChanged("NumNewSensors"); } }
        public int NumNewActuators { get { return numNewActuators; } set { numNewActuators = value; CountChanged("NumNewActuators"); } }
        public int NumUnassignedActuators { get { return numUnassignedActuators; } set { numUnassignedActuators = value; CountChanged("NumUnassignedActuators"); } }
        public int NumSensorBoxes { get { return numSensorBoxes; } set { numSensorBoxes = value; CountChanged("NumSensorBoxes"); } }
        public int NumNewSensorBoxes { get { return numNewSensorBoxes; } set { numNewSensorBoxes = value; CountChanged("NumNewSensorBoxes"); } }
        public int NumUnusedSensorBoxes { get { return numUnusedSensorBoxes; } set { numUnusedSensorBoxes = value; CountChanged("NumUnusedSensorBoxes"); } }

        /// <summary>
        /// Set by the presenter when a discover has ended with a result, which also shows the result part.
        /// </summary>
        public int NumActuators
        {
            get { return numActuators; }
            // Any value, even 0, marks the discover as having a result.
            set { numActuators = value; hasResult = true; Changed("HasResult"); CountChanged("NumActuators"); }
        }

        public Actuator OldActuator { get { return oldActuator; } set { oldActuator = value; Changed("OldActuator"); } }
        public bool ShowSkip { get { return showSkip; } set { showSkip = value; Changed("ShowSkip"); } }
        public bool ShowRedistributeAll { get { return showRedistributeAll; } set { showRedistributeAll = value; Changed("ShowRedistributeAll"); } }
        public bool ShowGenerateNewIOKey { get { return showGenerateNewIOKey; } set { showGenerateNewIOKey = value; Changed("ShowGenerateNewIOKey"); } }
        public bool RedistributeAll { get { return redistributeAll; } set { redistributeAll = value; Changed("RedistributeAll"); } }
        /// <summary>
        /// CanDiscover is derived from skipDiscover, so it is announced as well.
        /// </summary>
        public bool SkipDiscover { get { return skipDiscover; } set { skipDiscover = value; Changed("SkipDiscover"); Changed("CanDiscover"); } }
        public bool GenerateNewIOKey { get { return generateNewIOKey; } set { generateNewIOKey = value; Changed("GenerateNewIOKey"); } }
        /// <summary>
        /// Goes through CountChanged because AskNumActuators, and with it both check texts and
        /// NumbersDiffer, read this flag.
        /// </summary>
        public bool SkipConfirmActuators { get { return skipConfirmActuators; } set { skipConfirmActuators = value; CountChanged("SkipConfirmActuators"); } }
        public DiscoverViewStyle ViewStyle { get { return viewStyle; } set { viewStyle = value; Changed("ViewStyle"); } }

        public event DiscoverAction DiscoverPressed;
        public event EventHandler OpenHardwareViewClicked;

        public void SetProgress(DiscoverProgress progress)
        {
            // The enum value's name is the catalog key, so each DiscoverProgress name needs an
            // entry in the catalog.
            SetProgress(Catalog[progress.ToString()].Text);
        }

        public void SetProgress(string progressMsg)
        {
            progressText = progressMsg;
            Changed("ProgressText");
        }

        public void SetProgress(DiscoverProgress progress, int step, int ofstep)
        {
            // For more than one step, StepOfStep receives the progress text, step and ofstep as
            // {0} to {2}, for example step 2 of 3. When ofstep is 0 or 1, only the plain progress
            // text is shown and step is ignored.
            if (ofstep > 1)
                SetProgress(string.Format(Catalog["StepOfStep"].Text, Catalog[progress.ToString()].Text, step, ofstep));
            else
                SetProgress(progress);
        }

        public void ShowNumActuatorsHighMessage()
        {
            MessageBox.Show(Catalog["InconsistentNumbersMoreMessage"].Text, Catalog["InconsistentNumbersMoreHeader"].Text,
                MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void ShowHardwareFullMessage(IEnumerable<Actuator> failed, int max)
        {
            // The text is the resource message with max in parentheses, followed by each failed
            // actuator's ID on its own line. For example, two failed actuators add two lines after
            // the first.
            MessageBox.Show(string.Format("{0} ({1})\n{2}", Properties.Resources.strNoRoomForMotorOnHardware, max, string.Join("\n", failed.Select(a => a.ID))),
                Properties.Resources.strDiscoverTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void ShowHardwareAssignFailed()
        {
            MessageBox.Show(Properties.Resources.strNoRoomForMotorOnHardware, Properties.Resources.strDiscoverTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        public void ShowUploadFailed()
        {
            MessageBox.Show(Properties.Resources.strFailedToCommitDiscoveredMotors, Properties.Resources.strDiscoverTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        public bool Ask2ContinueWithoutIPIO(IWizardView owner, string IPIOName)
        {
            // The owner must be a Window or the cast throws. The IPIO name goes on its own line,
            // and the result is true only when the user answers Yes.
            return MessageBox.Show((Window)owner, Properties.Resources.strAsk2ContWithoutSubCo + "\n" + IPIOName, Properties.Resources.strDiscoverTitle,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
        #endregion

        private void Discover_Click(object sender, RoutedEventArgs e)
        {
            if (DiscoverPressed != null)
                DiscoverPressed(this);
        }

        private void OpenHardwareView_Click(object sender, RoutedEventArgs e)
        {
            // The event carries no data; the sender is this view.
            if (OpenHardwareViewClicked != null)
                OpenHardwareViewClicked(this, EventArgs.Empty);
        }
    }
}
