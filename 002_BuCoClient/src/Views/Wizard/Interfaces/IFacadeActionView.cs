/*
 * Wizard page for choosing the next FacadeConfigChoice, showing the existing facades and a
 * selected facade.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Wizard.Interfaces
{
    public enum FacadeConfigChoice { CreateNewFacade, EditFacade, SetMetadata, Done }

    public interface IFacadeActionView : IView, INotifyPropertyChanged
    {
        string Header { get; }

        FacadeConfigChoice Action { get; set; }

        IEnumerable<Facade> ExistingFacades { get; set; }
        Facade SelectedFacade { get; set; }

        /// <summary>
        /// The caller sets this count of motors still to configure for the page.
        /// </summary>
        int MotorsLeftToConfigure { get; set; }
    }
}
