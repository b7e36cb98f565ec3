/*
 * Holds the motor list the installer types or pastes as one text in Data, together with two flags
 * the presenter sets: whether ILT2 motors are present and whether Data could not be parsed.
 * HasData is derived from Data, so the Data setter announces both names.
 */
using System;
using BuCoClient.Views.Wizard.Interfaces;

namespace BuCoClient.Views.Wizard
{
    /// <summary>
    /// A Wizard page: the motors a discover does not find, typed or pasted by the installer.
    /// </summary>
    public partial class DiscoverActuatorsView : ViewBase, IDiscoverActuatorsView
    {
        private bool hasILT2Motors, dataParseError;
        private string data;

        public DiscoverActuatorsView()
        {
            this.DataContext = this;

            InitializeComponent();
        }

        #region IDiscoverActuatorsView implementation
        public string Header
        {
            get { return "Motors - Motors that are not discovered"; }
        }

        public bool HasILT2Motors
        {
            get { return hasILT2Motors; }
            set { hasILT2Motors = value; Changed("HasILT2Motors"); }
        }

        public bool HasData
        {
            // False for null, empty or whitespace-only text; for example, a Data value of just
            // spaces and line breaks counts as no data.
            get { return !String.IsNullOrWhiteSpace(data); }
        }

        public string Data
        {
            get { return data; }
            set { data = value; Changed("Data"); Changed("HasData"); }
        }

        public bool DataParseError
        {
            get { return dataParseError; }
            set { dataParseError = value; Changed("DataParseError"); }
        }
        #endregion
    }
}
