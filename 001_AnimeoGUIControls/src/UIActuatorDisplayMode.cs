/*
 * Three display modes; None is zero, so it is the default.
 */
namespace AnimeoGUIControls {
	public enum UIActuatorDisplayMode {
		None,
		Assingment,
		State,
	}
}
