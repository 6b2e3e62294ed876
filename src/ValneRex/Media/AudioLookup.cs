/*
 * Key for finding audio by name and an optional language, with value equality so lookups can match
 * in hashed collections and through == and !=.
 */
using System;
using QuaviTix;

namespace ValneRex.Media
{
	public class AudioLookup : IEquatable<AudioLookup>
	{
		public string Name;
		public Language? Language;
		
		public AudioLookup(string name, Language? firstLanguage = null)
		{
			Name = name;
			Language = firstLanguage;
		}

		public bool Equals(AudioLookup other)
		{
			if (ReferenceEquals(other, null))
				return false;

			 // if our first language is null we want to check the name and ignore the second item.
			if (!Language.HasValue)
				return (Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) && 
				        other.Language == null);

			// Names match ignoring case, so ("Intro", null) equals ("INTRO", null) but not a
			// lookup for "intro" with a language set.
			return (Name.Equals(other.Name, StringComparison.OrdinalIgnoreCase) && 
			        Language.Equals(other.Language));
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return base.Equals(obj);

			if (!(obj is AudioLookup))
				throw new InvalidCastException("The 'UnityGameObject' argument is not a AudioLookup object.");
			return Equals(obj as AudioLookup);
		}

		public override int GetHashCode()
		{
			// The name is lowered before hashing so that names differing only in case hash alike,
			// in line with Equals.
			return Name.ToLower().GetHashCode() + (Language.HasValue ? Language.GetHashCode() : 0);
		}

		public static bool operator ==(AudioLookup audioLookup1, AudioLookup audioLookup2)
		{
			// Two null operands count as equal, while exactly one null does not.
			if (ReferenceEquals(audioLookup1, null))
				return ReferenceEquals(audioLookup2, null);
			return audioLookup1.Equals(audioLookup2);
		}

		public static bool operator !=(AudioLookup audioLookup1, AudioLookup audioLookup2)
		{
			return !(audioLookup1 == audioLookup2);
		}
	}
}
