/*
 * Runs the inherited similar-sounds discovery test for Haitian Creole; the class only supplies
 * attributes and a forwarding constructor.
 */
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Primitives;
using UnityEngine;

namespace SelvoVel.Test_DiscoverSimilarSounds__HaitianCreole
{
	/// <summary>
	/// Apart from this language value, the attributes match the other language variants.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.Standard, QuaviTix.Language.HaitianCreole, true)]
	class Test_DiscoverSimilarSounds__HaitianCreole
		: Test_DiscoverSimilarSounds.Test_DiscoverSimilarSounds
	{
		/// <summary>
		/// Nothing is stored here; the base test keeps the dependencies.
		/// </summary>
		public Test_DiscoverSimilarSounds__HaitianCreole(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
			: base(dependencies, auto, dateTime)
		{}
	}
}
