/*
 * Picks the character asset names for a comic from a named character set, three names per call.
 * Most sets return a fixed trio, while the question, pointing and neutral sets draw one random
 * index from each of three index ranges with the injected IRandomFactory. The neutral set records
 * its first draw in the public fields. Later neutral calls remove those three names and pick from
 * the rest, so they never repeat a name from the first trio.
 */
using System.Collections.Generic;
using System.Linq;
using ValneRex.Factory;

namespace SelvoVel.CreateAComic
{
	public class Characters
	{
		IRandomFactory factory;
		/// <summary>
		/// The value -1 marks that no neutral draw has happened yet, and ThreeNeutralChars replaces
		/// these with the indexes of its first pick.
		/// </summary>
		public int first;
		public int second;
		public int third;

		public Characters(IRandomFactory factory)
		{
			first = -1;
			second = -1;
			third = -1;
			this.factory = factory;
		}

		/// <summary>
		/// An unknown or null set name falls back to the neutral set.
		/// </summary>
		public List<string> GetCharsForDataSet(string charSet)
		{
			switch (charSet)
			{
				case "neutral_set":
					return ThreeNeutralChars();
				case "question_set":
					return ThreeQuestionChars();
				case "with_map_miniset":
					return ThreeMapChars();
				case "on_cell_miniset":
					return ThreeCellChars();
				case "on_cell_winter_miniset":
					return ThreeCellWinterChars();
				case "blueyellow_marker_miniset":
					return BlueYellowChars();
				case "with_dad_photo_miniset":
					return WithDadChars();
				case "with_small_miniset":
					return WithSmallChars();
				case "sad_miniset":
					return SadChars();
				case "pointing_prop_set":
					return ThreePointingChars();
				default:
					return ThreeNeutralChars();
			}
		}

		private List<string> ThreePointingChars()
		{
			var list = new List<string>();
			list.Add("pointing_prop_set_f1");
			list.Add("pointing_prop_set_f2");
			list.Add("pointing_prop_set_f3");
			list.Add("pointing_prop_set_m1");
			list.Add("pointing_prop_set_m2");
			list.Add("pointing_prop_set_m3");
			list.Add("pointing_prop_set_s1");
			list.Add("pointing_prop_set_s2");
			list.Add("pointing_prop_set_s3");

			// The three ranges line up with the f, m and s blocks of the list, one draw for each
			// block.
			var first = factory.Next(0, 3);
			var second = factory.Next(3, 6);
			var third = factory.Next(6, 9);

			return new List<string> { list.ElementAt(first), list.ElementAt(second), list.ElementAt(third) };
		}

		private List<string> ThreeCellChars()
		{
			// Fixed sets return the same three names on every call, with no random draw.
			return new List<string> { "on_cell_miniset_f", "on_cell_miniset_m", "on_cell_miniset_s" };
		}

		private List<string> ThreeCellWinterChars()
		{
			return new List<string> { "on_cell_winter_miniset_f", "on_cell_winter_miniset_m", "on_cell_winter_miniset_s" };
		}

		private List<string> BlueYellowChars()
		{
			return new List<string> { "blueyellow_marker_miniset_f", "blueyellow_marker_miniset_m", "blueyellow_marker_miniset_s" };
		}

		private List<string> WithDadChars()
		{
			return new List<string> { "with_dad_photo_miniset_f", "with_dad_photo_miniset_m", "with_dad_photo_miniset_s" };
		}

		private List<string> WithSmallChars()
		{
			return new List<string> { "with_smallhat_miniset_f", "with_smallhat_miniset_m", "with_smallhat_miniset_s" };
		}

		private List<string> ThreeMapChars()
		{
			return new List<string> { "with_map_miniset_f", "with_map_miniset_m", "with_map_miniset_s" };
		}

		private List<string> SadChars()
		{
			return new List<string> { "sad_miniset_f", "sad_miniset_m", "sad_miniset_s" };
		}

		private List<string> ThreeQuestionChars()
		{
			var list = new List<string>();
			list.Add("question_set_f1");
			list.Add("question_set_f2");
			list.Add("question_set_f3");
			list.Add("question_set_m1");
			list.Add("question_set_m2");
			list.Add("question_set_m3");
			list.Add("question_set_s1");
			list.Add("question_set_s2");
			list.Add("question_set_s3");

			// This uses the same block-wise draw as ThreePointingChars.
			var first = factory.Next(0, 3);
			var second = factory.Next(3, 6);
			var third = factory.Next(6, 9);

			return new List<string> { list.ElementAt(first), list.ElementAt(second), list.ElementAt(third) };
		}

		private List<string> ThreeNeutralChars()
		{
			// On the first neutral call, draw the indexes and remember them.
			if (this.first == -1)
			{
				var list = new List<string>();
				list.Add("neutral_set_f1");
				list.Add("neutral_set_f2");
				list.Add("neutral_set_f3");
				list.Add("neutral_set_m1");
				list.Add("neutral_set_m2");
				list.Add("neutral_set_m3");
				list.Add("neutral_set_s1");
				list.Add("neutral_set_s2");
				list.Add("neutral_set_s3");
				list.Add("neutral_set_s4");
				list.Add("neutral_set_s5");
				list.Add("neutral_set_s6");
				list.Add("neutral_set_s7");
				list.Add("neutral_set_s8");
				list.Add("neutral_set_s9");
				list.Add("neutral_set_s10");
				list.Add("neutral_set_s11");
				list.Add("neutral_set_s12");
				list.Add("neutral_set_s13");
				list.Add("neutral_set_s14");

				// The ranges split the 20 names into blocks that start at 0, 7 and 14.
				var first = factory.Next(0, 7);
				var second = factory.Next(7, 14);
				var third = factory.Next(14, 20);

				// These are stored so later neutral calls can exclude this trio.
				this.first = first;
				this.second = second;
				this.third = third;

				return new List<string> { list.ElementAt(first), list.ElementAt(second), list.ElementAt(third) };
			}
			else
			{
				var list = new List<string>();
				list.Add("neutral_set_f1");
				list.Add("neutral_set_f2");
				list.Add("neutral_set_f3");
				list.Add("neutral_set_m1");
				list.Add("neutral_set_m2");
				list.Add("neutral_set_m3");
				list.Add("neutral_set_s1");
				list.Add("neutral_set_s2");
				list.Add("neutral_set_s3");
				list.Add("neutral_set_s4");
				list.Add("neutral_set_s5");
				list.Add("neutral_set_s6");
				list.Add("neutral_set_s7");
				list.Add("neutral_set_s8");
				list.Add("neutral_set_s9");
				list.Add("neutral_set_s10");
				list.Add("neutral_set_s11");
				list.Add("neutral_set_s12");
				list.Add("neutral_set_s13");
				list.Add("neutral_set_s14");

				// Removing from the highest index down keeps the lower stored indexes pointing at
				// the same names. For example, stored 2, 9 and 15 remove s10, then s4, then f3,
				// which leaves 17 names.
				list.RemoveAt(this.third);
				list.RemoveAt(this.second);
				list.RemoveAt(this.first);

				// The shorter list gives new block starts of 0, 6 and 12. The stored fields are
				// not updated here, so every later neutral call excludes only the first trio.
				var first = factory.Next(0, 6);
				var second = factory.Next(6, 12);
				var third = factory.Next(12, 17);

				return new List<string> { list.ElementAt(first), list.ElementAt(second), list.ElementAt(third) };
			}
		}
	}
}
