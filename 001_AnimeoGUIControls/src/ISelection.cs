/*
 * Exposes a read-only sequence of selected domain objects; ZonesControl implements it.
 */
using System.Collections.Generic;
using ZalnoTo.DomainModel;
namespace AnimeoGUIControls {
	public interface ISelection {
		IEnumerable<IModelObject> SelectedItems { get; }
	}
}
