/*
 * Four-valued enum whose zero, and so default, value is Unspecified.
 */
namespace AnimeoGUIControls {
	public enum ConfigSaveAction {
		Unspecified,
		Upload,
		Save,
		Throw,
	}
}
