/*
 * Declares two internal enums, three values each, implicitly numbered from zero.
 */
namespace SelvoVel.Test_VocabularioDeLecturaPractica
{
	internal enum MoveDirection
	{
		Left,
		Right,
		Up
	}

	internal enum RunningLane
	{
		Left,
		Middle,
		Right
	}
}
