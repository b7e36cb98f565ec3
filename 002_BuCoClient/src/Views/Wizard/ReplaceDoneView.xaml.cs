/*
 * Backs the final page of a replacement. The caller sets Type and the old and new device of that
 * type, which Summary turns into one sentence, and later drives the upload state through
 * IsUploading, HasUploaded and UploadSuccessful. ShowUpload, CanUpload and UploadResult are
 * derived from those flags, so each input setter also announces the derived properties that read
 * it. The upload button only raises UploadClick; the view changes no upload flag itself.
 */
using System;
using System.Windows;
using BuCoClient.Views.Wizard.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// Interaction logic for ReplaceDoneView.xaml
    /// </summary>
    public partial class ReplaceDoneView : ViewBase, IReplaceDoneView
    {
        private ReplaceType type;
        private Actuator newActuator;
        private Actuator oldActuator;
        private Remote newRemote;
        private Remote oldRemote;
        private IPIO newIPIO;
        private IPIO oldIPIO;
        private bool isUploading;
        private bool hasUploaded;
        private bool uploadSuccessful;
        private bool skipUpload;

        public ReplaceDoneView()
        {
            InitializeComponent();
            LayoutRoot.DataContext = this;
        }

        public string Header
        {
            get { return "Done"; }
        }

        /// <summary>
        /// The old and new device of Type, e.g. "Motor M1 is replaced by motor M7.".
        /// </summary>
        public string Summary
        {
            get
            {
                // Only the pair matching Type is used, and any other Type gives an empty summary.
                // Example: Type Remote with OldRemote named R1 and NewRemote null gives "Remote R1
                // is replaced by remote .".
                switch (Type)
                {
                    case ReplaceType.Actuator:
                        return String.Format("Motor {0} is replaced by motor {1}.", DisplayName(oldActuator), DisplayName(newActuator));
                    case ReplaceType.Remote:
                        return String.Format("Remote {0} is replaced by remote {1}.", DisplayName(oldRemote), DisplayName(newRemote));
                    case ReplaceType.IPIO:
                        // SubCos show NameOrID rather than Name.
                        return String.Format("SubCo {0} is replaced by SubCo {1}.",
                            oldIPIO == null ? "" : oldIPIO.NameOrID, newIPIO == null ? "" : newIPIO.NameOrID);
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// A missing device shows as an empty name instead of throwing.
        /// </summary>
        private static string DisplayName(ModelObject obj)
        {
            return obj == null ? "" : obj.Name;
        }

        public bool ShowUpload
        {
            get { return !SkipUpload; }
        }

        /// <summary>
        /// No second upload while one runs or after one succeeded.
        /// </summary>
        public bool CanUpload
        {
            // While uploading, the result is false, and after a successful upload it is false.
            // Before any upload it is true, and after a failed upload it is true, so the upload
            // can be retried.
            get { return !IsUploading && !(HasUploaded && UploadSuccessful); }
        }

        public string UploadResult
        {
            get
            {
                // Empty before the first upload and while one runs, so an old result is hidden
                // during a retry.
                if (!HasUploaded || IsUploading)
                    return "";
                return UploadSuccessful ? "The configuration was uploaded successfully." : "The upload of the configuration failed.";
            }
        }

        public ReplaceType Type
        {
            get { return type; }
            // Summary reads Type, so it is announced too; the same holds for every device setter
            // below.
            set { type = value; Changed("Type"); Changed("Summary"); }
        }

        public Actuator NewActuator
        {
            get { return newActuator; }
            set { newActuator = value; Changed("NewActuator"); Changed("Summary"); }
        }

        public Actuator OldActuator
        {
            get { return oldActuator; }
            set { oldActuator = value; Changed("OldActuator"); Changed("Summary"); }
        }

        public Remote NewRemote
        {
            get { return newRemote; }
            set { newRemote = value; Changed("NewRemote"); Changed("Summary"); }
        }

        public Remote OldRemote
        {
            get { return oldRemote; }
            set { oldRemote = value; Changed("OldRemote"); Changed("Summary"); }
        }

        public IPIO NewIPIO
        {
            get { return newIPIO; }
            set { newIPIO = value; Changed("NewIPIO"); Changed("Summary"); }
        }

        public IPIO OldIPIO
        {
            get { return oldIPIO; }
            set { oldIPIO = value; Changed("OldIPIO"); Changed("Summary"); }
        }

        public bool IsUploading
        {
            get { return isUploading; }
            // Each upload flag feeds both CanUpload and UploadResult, so all three flag setters
            // announce both.
            set { isUploading = value; Changed("IsUploading"); Changed("CanUpload"); Changed("UploadResult"); }
        }

        public bool HasUploaded
        {
            get { return hasUploaded; }
            set { hasUploaded = value; Changed("HasUploaded"); Changed("CanUpload"); Changed("UploadResult"); }
        }

        public bool UploadSuccessful
        {
            get { return uploadSuccessful; }
            set { uploadSuccessful = value; Changed("UploadSuccessful"); Changed("CanUpload"); Changed("UploadResult"); }
        }

        public bool SkipUpload
        {
            get { return skipUpload; }
            set { skipUpload = value; Changed("SkipUpload"); Changed("ShowUpload"); }
        }

        public event EventHandler UploadClick;

        private void UploadButton_Click(object sender, RoutedEventArgs e)
        {
            // Raised only when a handler is attached, with this view as the sender.
            if (UploadClick != null)
                UploadClick(this, EventArgs.Empty);
        }
    }
}
