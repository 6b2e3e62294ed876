/*
 * Runs the inherited similar-sounds discovery test in Japanese mode, with all logic left to the
 * base class.
 */
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Primitives;
using UnityEngine;

namespace SelvoVel.Test_DiscoverSimilarSounds__Japanese
{
	/// <summary>
	/// Only the language argument differs from the sibling variants.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.Standard, QuaviTix.Language.Japanese, true)]
	class Test_DiscoverSimilarSounds__Japanese
		: Test_DiscoverSimilarSounds.Test_DiscoverSimilarSounds
	{
		/// <summary>
		/// Dependencies flow directly into the base constructor.
		/// </summary>
		public Test_DiscoverSimilarSounds__Japanese(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
			: base(dependencies, auto, dateTime)
		{}
	}
}
