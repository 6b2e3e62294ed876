/*
 * Builds changeable and static characters while keeping a running list of character names already
 * used. Each new character receives the list, and its own PossibleCharacterNames are merged in
 * afterwards, so later random picks skip names already used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Factory;
using ValneRex.Media;

namespace SelvoVel.ComicTalk
{
	public class CharacterFactory
	{
		/// <summary>
		/// This list is replaced with a new merged list after each character, never changed in
		/// place.
		/// </summary>
		private List<String> _takenCharacters;
		public CharacterFactory()
		{
			_takenCharacters = new List<string>();
		}

		public ChangeableCharacter MakeChangeableCharacter(Activity parentActivity, IRandomFactory random,
			string characterSet, Utilities.CharacterLocation side, Point location, IMediaSet set)
		{
			var changeableCharacter = new ChangeableCharacter(parentActivity, random, characterSet, side, location,
				_takenCharacters);
			// Union drops duplicates, so a name chosen by two characters is stored once.
			_takenCharacters = _takenCharacters.Union(changeableCharacter.PossibleCharacterNames).ToList();
			return changeableCharacter;
		}

		public StaticCharacter MakeStaticCharacter(Activity parentActivity, string characterSet, string type,
			Utilities.CharacterLocation side, Point location, IMediaSet set)
		{
			var staticCharacter = new StaticCharacter(parentActivity, characterSet, type, side, location, _takenCharacters);
			_takenCharacters = _takenCharacters.Union(staticCharacter.PossibleCharacterNames).ToList();
			return staticCharacter;
		}
	}
}
