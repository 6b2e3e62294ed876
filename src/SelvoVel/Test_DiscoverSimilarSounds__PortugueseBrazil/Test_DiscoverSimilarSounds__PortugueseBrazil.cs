/*
 * Reruns the inherited similar-sounds test for Brazilian Portuguese in small mode with
 * isStupidMode set, configured only through the attributes.
 */
using ValneRex.Attributes;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Primitives;


namespace SelvoVel.Test_DiscoverSimilarSounds__PortugueseBrazil
{
  [AutomationActivityTest]
  [AutomationMode(mode: TestModes.Small, lang: Language.PortugueseBrazil, isStupidMode: true)]
  class Test_DiscoverSimilarSounds__PortugueseBrazil : Test_DiscoverSimilarSounds.Test_DiscoverSimilarSounds
  {
    /// <summary>
    /// Passes all three dependencies unchanged to the base constructor, so behaviour changes belong
    /// there.
    /// </summary>
    public Test_DiscoverSimilarSounds__PortugueseBrazil(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime)
      : base(dependencies, auto, dateTime)
    {}
  }
}
