/*
 * Connects the facade configuration side view to the domain model and to other presenters. The
 * constructor subscribes handlers to the view's events, and each handler either changes the model
 * directly or opens another presenter's dialog or screen. Removing a function removes it from its
 * group, and removing a facade deletes it. Moving a function renumbers the ordinals of its peers
 * and then asks the group to resort. On each configuration change the view gets the configuration,
 * the unassigned actuators and a new drop handler.
 */
using System.Linq;
using System.Windows;
using BuCoClient.Views;
using BuCoClient.Views.Interfaces;
using ZalnoTo.DomainModel;
using Unity;
using BuCoClient.EventHandlers;

namespace BuCoClient.Presenters
{
    public class FacadeConfigSidePresenter : PresenterBase<IFacadeConfigSideView>
    {
        private FunctionLibrary Library { get; set; }

        private BuCo buCo
        {
            get { return Configuration.BuCo; }
        }
        private SelectionEvents events;
        public FacadeConfigSidePresenter(IFacadeConfigSideView view, SelectionEvents events)
            : base(view)
        {

            this.events = events;
            View.FunctionActivated+=View_FunctionActivated;
            View.GroupActivated += View_GroupActivated;
            View.FunctionRemoved += View_FunctionRemoved;
            // RemoteAssociation is assigned as a delegate, not subscribed with +=, so any handler
            // the view held before is replaced.
            View.RemoteAssociation = RemoteAssociated;
            View.MoveMultiFunction += View_MoveMultiFunction;
            view.FacadeRemoved += view_FacadeRemoved;
        }
        /// <summary>
        /// Hands the association to the main remotes presenter and then shows that presenter with
        /// the remote, whether or not the association succeeded; the remotes presenter's result is
        /// passed back to the view.
        /// </summary>
        public bool RemoteAssociated(Remote remote, IModelObject actuatororgroup, bool justMerge)
        {
            RemotesConfigPresenter remotePresenter = App.MainPresenter.RemotesPresenter;
            var result = remotePresenter.RemoteAssociated(remote, actuatororgroup, justMerge);
            remotePresenter.Show(App.MainPresenter.View, remote);
            return result;
        }

        void View_FunctionRemoved(IFacadeConfigSideView sender, Group group, Function function)
        {
            group.RemoveFunction(function);
        }

        void View_GroupActivated(IFacadeConfigSideView sender, Group group, Function function)
        {
            // A group that is a facade opens the main facade configuration, and any other group
            // opens the edit-functions dialog for the whole group.
            var facade = group as Facade;
            if (facade != null)
            {
                App.MainPresenter.ConfigureFacade(facade);

            }
            else
            {
                FunctionSettingsPresenter p = App.Container.Resolve<FunctionSettingsPresenter>();
                p.ShowEditFunctionsDialog(App.MainPresenter.View, group);
            }
        }

        void View_FunctionActivated(IFacadeConfigSideView sender, Group group, Function function)
        {
            FunctionSettingsPresenter p = App.Container.Resolve<FunctionSettingsPresenter>();
            p.ShowEditFunctionDialog(App.MainPresenter.View, group, function);

        }

        private void View_MoveMultiFunction(IFacadeConfigSideView sender, Function function, Function referenceFunction, bool above)
        {
            // Reordering only applies when both functions exist, belong to the same group and have
            // the same name; otherwise nothing changes.
            if (function == null || referenceFunction == null || function.OwnerGroup != referenceFunction.OwnerGroup || function.Name != referenceFunction.Name)
            {
                return;
            }

            // When above is false the handler makes no change.
            if (above)
            {
                // Only functions with the moved function's priority are renumbered. Example: A=1,
                // B=2, C=3, move C above A; removing C gives [A,B], A is at index 0, inserting
                // gives [C,A,B], and the ordinals become C=1, A=2, B=3.
                var funcs = function.OwnerGroup.ConfigurableFunctions.Where(f => f.Priority == function.Priority).OrderBy(k => k.Ordinal).ToList();
                funcs.Remove(function);
                var index = funcs.IndexOf(referenceFunction);
                if (index < 0)
                {
                    return;
                }
                funcs.Insert(index, function);

                int newOrdinal = 1;

                foreach (var fu in funcs)
                {
                    fu.Ordinal = newOrdinal++;
                }
                // The group resorts its functions only after every ordinal has been rewritten.
                function.OwnerGroup.ResortFunctions();
            }
        }

        private void view_FacadeRemoved(IFacadeConfigSideView sender, Group group)
        {
            var facade = group as Facade;
            if (facade != null)
            {
                facade.Delete();
            }
        }

        public override void OnConfigurationChanged(Configuration conf)
        {
            base.OnConfigurationChanged(conf);
            View.Configuration = Configuration;
            // Null when the configuration has no BuCo.
            View.UnbindedActuators = Configuration.BuCo != null ? Configuration.BuCo.UnassingedGroup.Actuators : null;
            View.DropHandler = new ModelObjectDropHandler() { Configuration = conf };
        }
    }
}
