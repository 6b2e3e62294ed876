/*
 * Holds a name, an isAudio flag and two floats, all publicly settable.
 */
namespace SelvoVel.WordSurvivor
{
	public class RewardData
	{
		public string Name { get; set; }
		public bool isAudio { get; set; }
		public float X { get; set; }
		public float Y { get; set; }
	}
}
