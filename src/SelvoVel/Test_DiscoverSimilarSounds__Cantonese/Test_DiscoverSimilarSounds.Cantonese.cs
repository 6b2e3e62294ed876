/*
 * Binds the shared similar-sounds discovery test to Cantonese; every step of the test itself lives
 * in the base class.
 */
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Primitives;
using UnityEngine;

namespace SelvoVel.Test_DiscoverSimilarSounds__Cantonese
{
	/// <summary>
	/// Registration and language choice come entirely from these two attributes.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.Standard, QuaviTix.Language.Cantonese, true)]
	class Test_DiscoverSimilarSounds__Cantonese
		: Test_DiscoverSimilarSounds.Test_DiscoverSimilarSounds
	{
		/// <summary>
		/// The base constructor receives the dependencies as given.
		/// </summary>
		public Test_DiscoverSimilarSounds__Cantonese(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
			: base(dependencies, auto, dateTime)
		{}
	}
}
