/*
 * Two-valued enum; Elliptical is zero and so its default value.
 */
namespace AnimeoGUIControls.CustomControls {
	public enum Highlight {
		Elliptical,
		Diffuse
	}
}
