using System.Collections.Generic;

namespace ValneRex.Framework
{

	/// <summary>
	/// A collection class that holds the metadata for a collection of booster bits awarded for
	/// finishing an activity or making good progress in an application.
	/// </summary>
	public class BoosterBitAwardSet
	{
		/// <summary>
		/// The activity from which the booster bits are awarded.
		/// </summary>
		public string ActivityName;
		/// <summary>
		/// The booster bits awarded.
		/// </summary>
		public List<IBoosterBit> BoosterBits;
		/// <summary>
		/// True if the set of booster bits was awarded at the behest of the teacher, false if not.
		/// </summary>
		public bool IsTeacherAwarded;
	}
}
