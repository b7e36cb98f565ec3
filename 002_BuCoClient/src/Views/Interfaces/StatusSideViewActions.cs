/*
 * Callback types for the status side view and the facade-config side view.
 */
using System;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces
{
    /// <summary>
    /// Only this callback takes IStatusSideView as sender; the three group callbacks take
    /// IFacadeConfigSideView.
    /// </summary>
    public delegate void StatusSideViewInfoAction(IStatusSideView sender, String header, String value);
    public delegate void StatusSideViewGroupAction(IFacadeConfigSideView sender, Group group);
    public delegate void StatusSideViewGroupFunctionAction(IFacadeConfigSideView sender, Group group, Function function);
    /// <summary>
    /// Moves function relative to referenceFunction; above selects which side of it the function
    /// goes to.
    /// </summary>
    public delegate void StatusSideViewGroupFunctionMoveAction(IFacadeConfigSideView sender, Function function, Function referenceFunction, Boolean above);
}
