using System.Collections.Generic;
using System.Linq;

namespace ZalnoTo.DomainModel
{
    /// <summary>
    /// A script the BuCo runs, e.g. the generated configuration script or a remote's script. It is
    /// kept in the metadata, where its Text is stored as the "Text" attribute.
    /// </summary>
    public class Script : ModelObject
    {
        private ScriptType scriptType;
        private int version;
        private string text;
        private string include;

        /// <summary>
        /// Back reference to root object
        /// </summary>
        public BuCo BuCo { get; private set; }

        public ScriptType ScriptType { get { return scriptType; } set { scriptType = value; Changed("ScriptType"); } }
        public int Version { get { return version; } set { version = value; Changed("Version"); } }
        public string Text { get { return text; } set { text = value; Changed("Text"); Changed("TextXML"); } }
        public string Include { get { return include; } set { include = value; Changed("Include"); } }

        /// <summary>
        /// The Text as the metadata's "Text" attribute holds it.
        /// </summary>
        public string TextXML { get { return Text; } set { Text = value; } }

        public Script(BuCo buCo)
        {
            BuCo = buCo;
        }

        protected override IEnumerable<IModelObject> collection { get { return BuCo.Scripts.Cast<IModelObject>(); } }
    }
}
