/*
 * Shows two configuration scripts: one generated from the configuration's BuCo model by
 * ConfigScriptGenerator and one downloaded from the controller as "ConfigScript". Setting
 * Configuration regenerates and redownloads at once, and each property raises PropertyChanged for
 * the XAML bound through LayoutRoot. Either script can be saved as UTF-8 to a user-chosen .script
 * file, or both can be written to temp files and opened in an external diff program.
 */
using ZalnoTo;
using ZalnoTo.DomainModel;
using Microsoft.Win32;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for ScriptEditWindow.xaml
    /// </summary>
    public partial class ScriptEditWindow : Window, INotifyPropertyChanged
    {

        Configuration configuration;
        string generatedScript;
        string runningScript;

        /// <summary>
        /// The setter needs a Configuration with a Controller, because Regenerate and Redownload
        /// both read Configuration.Controller.
        /// </summary>
        public Configuration Configuration
        {
            get
            {
                return configuration;
            }
            set
            {
                this.configuration = value;
                Regenerate();
                Redownload();
                this.Changed("Configuration");
            }
        }

        public string GeneratedScript
        {
            get
            {
                return this.generatedScript;
            }
            set
            {
                this.generatedScript = value;
                Changed("GeneratedScript");
            }
        }

        public string RunningScript
        {
            get
            {
                return this.runningScript;
            }
            set
            {
                this.runningScript = value;
                Changed("RunningScript");
            }
        }

        /// <summary>
        /// Both scripts are loaded before InitializeComponent. Setting the DataContext afterwards
        /// lets the new bindings read the properties that are already filled.
        /// </summary>
        public ScriptEditWindow(Configuration configuration)
        {
            Configuration = configuration;
            InitializeComponent();

            LayoutRoot.DataContext = this;
        }

        private void SaveGeneratedButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "GeneratedConfigScript";
            dialog.DefaultExt = ".script";
            dialog.Filter = "BuCo scripts (.script)|*.script";
            if (dialog.ShowDialog() == true)
            {
                File.WriteAllText(dialog.FileName, GeneratedScript, Encoding.UTF8);
            }
        }

        private void SaveRunningButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "ConfigScript";
            dialog.DefaultExt = ".script";
            dialog.Filter = "BuCo scripts (.script)|*.script";
            if (dialog.ShowDialog() == true)
            {
                File.WriteAllText(dialog.FileName, RunningScript, Encoding.UTF8);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RegenerateButton_Click(object sender, RoutedEventArgs e)
        {
            Regenerate();
        }

        private void RedownloadButton_Click(object sender, RoutedEventArgs e)
        {
            Redownload();
        }

        public void Regenerate()
        {
            var state = new ConfigScriptGenerator();
            // The output depends on the controller's ProtocolVersion as well as on the BuCo model.
            GeneratedScript = state.GenerateScript(configuration.BuCo, this.Configuration.Controller.ProtocolVersion);
        }

        /// <summary>
        /// When the download yields null, RunningScript keeps its previous text.
        /// </summary>
        public void Redownload()
        {
            Script script;
            Configuration.Controller.DownloadScript("ConfigScript", out script);
            if (script != null)
            {
                RunningScript = script.Text;
            }
        }

    #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string property)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

    #endregion

        /// <summary>
        /// An empty DiffTool falls back to a command read from the local-machine registry, with a
        /// fixed executable path as the default value.
        /// </summary>
        private void ShowDiffButton_Click(object sender, RoutedEventArgs e)
        {
            string diff = this.DiffTool;
            if (string.IsNullOrEmpty(diff))
            {
                diff = Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\KDiff3\\diff-ext", "diffcommand", @"C:\Program Files\KDiff3\kdiff3.exe") as string;
            }

            var running = Path.Combine(Path.GetTempPath(), "running.script");
            var generated = Path.Combine(Path.GetTempPath(), "generated.script");

            // The temp files have fixed names, so each run replaces the previous pair; File.Delete
            // does nothing for a missing file.
            File.Delete(running);
            File.Delete(generated);

            // Written without the explicit Encoding.UTF8 that the save buttons use.
            File.WriteAllText(running, RunningScript);
            File.WriteAllText(generated, GeneratedScript);

            // Each path is quoted so that temp paths with spaces stay single arguments; the
            // running script comes first and the generated one second.
            Process.Start(diff, "\"" + running + "\" \"" + generated + "\"");
        }

        private string diffTool;
        public string DiffTool
        {
            get
            {
                return diffTool;
            }
            set
            {
                this.diffTool = value;
                this.Changed("DiffTool");
            }
        }
    }
}
