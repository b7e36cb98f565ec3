using I18n;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page
    /// </summary>
    public partial class EndlimitsAreSetView : ViewBase, IEndlimitsAreSetView
    {
        private TextCatalog Catalog;

        private bool endlimitsSet;

        public EndlimitsAreSetView()
        {
            Catalog = (TextCatalog)App.Current.Resources["EndlimitsAreSetCatalog"];

            // Set before InitializeComponent so the XAML bindings resolve against this page from
            // the start.
            this.DataContext = this;

            InitializeComponent();
        }

        #region IEndlimitsAreSetView implementation
        public string Header
        {
            get { return Catalog["Header"].Text; }
        }

        public TextCatalog Texts
        {
            get { return Catalog; }
        }
        
        public bool EndlimitsSet 
        {
            get { return endlimitsSet; } 
            // Raises both Changed and EndlimitsSetChanged on every set, even when the value is
            // unchanged; the check box writes here through its two-way binding.
            set 
            { 
                endlimitsSet = value; 
                Changed("EndlimitsSet");
                if (EndlimitsSetChanged != null)
                    EndlimitsSetChanged(this);
            } 
        }

        public event EndlimitsAreSetAction EndlimitsSetChanged;
        #endregion
    }
}
