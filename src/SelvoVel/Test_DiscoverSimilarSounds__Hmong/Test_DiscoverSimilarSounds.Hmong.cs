/*
 * Applies the shared similar-sounds discovery test to Hmong without overriding any of its steps.
 */
using Lanvania.Automation;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Primitives;
using UnityEngine;

namespace SelvoVel.Test_DiscoverSimilarSounds__Hmong
{
	/// <summary>
	/// Mode, language and flag are fixed here rather than in code.
	/// </summary>
	[AutomationActivityTest]
	[AutomationMode(TestModes.Standard, QuaviTix.Language.Hmong, true)]
	class Test_DiscoverSimilarSounds__Hmong
		: Test_DiscoverSimilarSounds.Test_DiscoverSimilarSounds
	{
		/// <summary>
		/// Passes its three arguments through to the base test.
		/// </summary>
		public Test_DiscoverSimilarSounds__Hmong(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
			: base(dependencies, auto, dateTime)
		{}
	}
}
