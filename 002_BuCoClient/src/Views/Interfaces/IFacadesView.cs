/*
 * Contract for the list of facades. It raises events when a facade is clicked or deleted, passing
 * that facade, and a merge event when facades are combined.
 */
using System.Collections;
using System.Collections.Generic;
using BuCoClient.EventHandlers;
using BuCoClient.Properties;
using ZalnoTo;
using ZalnoTo.DomainModel;

namespace BuCoClient.Views.Interfaces {
    public delegate void FacadesViewAction(IFacadesView sender);
	/// <summary>
	/// Carries the sending view and the facade acted on.
	/// </summary>
	public delegate void FacadesViewFacadeAction(IFacadesView sender, Facade facade);

	public interface IFacadesView : IHeaderedView {
        IEnumerable<Facade> Facades { get; set; }
        event FacadesViewFacadeAction FacadeClicked;
        event MergeFacadesAction MergeFacades;
        event FacadesViewFacadeAction FacadeDeleted;
        /// <summary>
        /// Controller is set from outside alongside Facades.
        /// </summary>
        IBuCoController Controller { get; set; }
    }
}
