/*
 * Obsolete view contract that exposes only a header; the attribute makes the compiler warn
 * wherever it is used.
 */
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces {
    [System.Obsolete]
    public interface ISensorBoxConfigView:IView {
        string Header { get; }
    }
}
