/*
 * Works as a controller backed by a configuration file instead of a device. The running
 * configuration is loaded from the file on first read and cached. Uploads to the temporary
 * database and script uploads go to an in-memory staging BuCo. Only CommitConfig or CommitScripts
 * write that copy to the file and make it the running one.
 */
using System;
using System.Linq;
using ZalnoTo.DomainModel;
using System.Xml.Linq;

namespace ZalnoTo
{
    public class LocalController : MockedBuCoController
    {
        /// <summary>
        /// Cache of the loaded file; null means RunningConfig reloads from filename on its next
        /// read.
        /// </summary>
        private BuCo currentConfig = null;
        /// <summary>
        /// Staging configuration. It stays null until UploadConfig or UploadScript fills it, and
        /// becomes null again after ClearConfig on the temporary database.
        /// </summary>
        private BuCo temporary = null;
        private string filename;

        public string Filename
        {
            get { return filename; }
            // Setting a new file drops the cache but keeps any staged configuration, which the
            // next commit writes to the new file.
            set
            {
                filename = value;
                currentConfig = null; // Force read
            }
        }

        public LocalController(string filename)
        {
            this.filename = filename;
        }

        #region IBuCoController Members

        public override BuCo RunningConfig
        {
            get
            {
                if (currentConfig == null)
                {
                    currentConfig = BuCo.LoadConfig(filename);
                }
                return currentConfig;
            }
        }

        public override bool Local
        {
            get { return true; }
        }

        #region IBuCoController Configs Members

        /// <summary>
        /// Fills the caller's object by generating text from the source and parsing that text into
        /// buCo. Temporary with nothing staged returns false. Any other database value returns true
        /// and leaves buCo unchanged.
        /// </summary>
        public override bool DownloadConfig(ref BuCo buCo, ConfigDatabase db)
        {
            if (db == ConfigDatabase.Running)
            {
                buCo.Parse(RunningConfig.Generate());
            }
            else if (db == ConfigDatabase.Temporary)
            {
                if (temporary == null)
                    return false;
                buCo.Parse(temporary.Generate());
            }
            return true;
        }

        public override int ModelVersion
        {
            get
            {
                BuCo run = RunningConfig;
                return run != null ? run.ModelVersion : -1;
            }
        }

        /// <summary>
        /// Running only replaces the cache and leaves the file as it was. Temporary also stamps the
        /// staged copy with the current model version. The last two flags are ignored.
        /// </summary>
        public override bool UploadConfig(BuCo buCo, ConfigDatabase db, bool uploadConfigScript, bool clearFloorplans = true)
        {
            if (db == ConfigDatabase.Temporary)
            {
                temporary = buCo.Clone();
                temporary.ModelVersion = BuCo.CurrentModelVersion;
            }
            else if (db == ConfigDatabase.Running)
            {
                currentConfig = buCo.Clone();
            }
            return true;
        }

        public override bool ClearConfig(ConfigDatabase db, bool clearFloorplans)
        {
            if (db == ConfigDatabase.Temporary)
            {
                temporary = null;
            }
            return true;
        }

        /// <summary>
        /// Saves the staged configuration to the file, or a new empty BuCo if nothing was staged,
        /// then makes it the running one. Other database values do nothing and still return true.
        /// </summary>
        public override bool CommitConfig(ConfigDatabase db, bool includeFloorplans)
        {
            if (db == ConfigDatabase.Temporary)
            {
                if (temporary == null)
                    temporary = new BuCo(null);
                BuCo.SaveConfig(temporary, filename);
                currentConfig = temporary.Clone();
            }
            return true;
        }

        #endregion

        #region IBuCoController Scripts Members

        /// <summary>
        /// Replaces the text of a script with the same Name, or adds the script. With no temporary
        /// config uploaded, an empty one is started, as CommitConfig does. The file changes only on
        /// CommitScripts.
        /// </summary>
        public override bool UploadScript(Script script)
        {
            if (temporary == null)
                temporary = new BuCo(null);
            Script curScript = temporary.Scripts.FirstOrDefault(s => s.Name == script.Name);

            if (curScript == null)
                temporary.Scripts.Add(script);
            else
                curScript.Text = script.Text;
            return true;
        }

        /// <summary>
        /// With nothing staged, temporary is null and the lookup throws. The catch then shows the
        /// message in a box and the method returns false.
        /// </summary>
        public override bool DownloadScript(string name, out Script script)
        {
            Script s = null;
            try
            {
                s = temporary.Scripts.FirstOrDefault(a => a.Name == name);
                script = s;
            }
            catch (Exception e)
            {
                script = null;
                System.Windows.MessageBox.Show(e.Message);
            }

            return s != null;
        }

        public override bool CommitScripts()
        {
            return CommitConfig(ConfigDatabase.Temporary, false);
        }

        #endregion

        #region IBuCoConntroller Floorplan member

        /// <summary>
        /// Reads the file itself, not the cache, so uncommitted uploads do not show. Returns the
        /// first direct child named Floorplans, or null.
        /// </summary>
        public override System.Xml.Linq.XElement DownloadFloorplans()
        {
            var doc = XElement.Load(filename);
            var child = doc.Elements().FirstOrDefault(e => e.Name == "Floorplans");
            if (child != null) return child;
            return null;
        }

        #endregion

        #endregion
    }
}
