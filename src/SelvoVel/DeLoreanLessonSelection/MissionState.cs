/*
 * Three states a mission can be in: selectable, locked or satisfied.
 */
namespace SelvoVel.DeLoreanLessonSelection
{
	public enum MissionState { Selectable, Locked, Satisfied }
}
