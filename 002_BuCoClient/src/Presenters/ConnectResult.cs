/*
 * Lists the outcomes a connection attempt can report, meaning either success or the stage at which
 * the attempt stopped.
 */
using System.ServiceModel;
using BuCoClient.AnimeoServiceReference;
using BuCoClient.EventHandlers;
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;
using ZalnoTo;
using ZalnoTo.DomainModel;
using Sydera.Milania.FloorPlans;
using Utilities;
using Ionic.Zip;
using System.Windows;
using System.Data.SqlClient;
using System.Media;
using System.Windows.Media.Animation;

namespace BuCoClient.Presenters {
    /// <summary>
    /// Each failure value has a like-named Show method on IConnectView, such as ShowLoginFailed or
    /// ShowModelNotSupported.
    /// </summary>
    public enum ConnectResult { Success, ConnectFailed, LoginFailed, ProtocolNotSupported, ProtocolRequiresBuCoUpdate, ModelNotSupported };
}
