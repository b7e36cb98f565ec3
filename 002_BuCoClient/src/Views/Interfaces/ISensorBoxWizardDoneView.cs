/*
 * Obsolete view contract that exposes only a header; the attribute makes the compiler warn
 * wherever it is used.
 */
using System;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces {
    [Obsolete]
    public interface ISensorBoxWizardDoneView:IView {
        string Header { get; }
    }
}
