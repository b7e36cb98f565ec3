/*
 * Delegate type for events carrying a sender and a RenamingArgs.
 */
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls {
	public delegate void RenamingHandler(object sender, RenamingArgs args);
}
