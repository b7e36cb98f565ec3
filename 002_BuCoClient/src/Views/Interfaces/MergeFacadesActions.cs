/*
 * Callback that a facades view raises to merge one facade into another with a given
 * MergeAlignment.
 */
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces
{
    public delegate void MergeFacadesAction(IFacadesView sender, Facade facade, Facade intoFacade, MergeAlignment alignment);
}
