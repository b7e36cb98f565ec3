/*
 * Four time units, smallest first; Seconds is zero, the default.
 */
namespace AnimeoGUIControls {
	public enum TimeSpanType {
		Seconds,
		Minutes,
		Hours,
		Days
	}
}
