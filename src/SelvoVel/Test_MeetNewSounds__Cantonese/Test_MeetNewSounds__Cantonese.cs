/*
 * Runs the inherited Test_MeetNewSounds automation test under a Cantonese first-playthrough mode;
 * only the Language argument differs from its Arabic sibling.
 */
namespace SelvoVel.Test_MeetNewSounds__Cantonese
{
    using Lanvania.Automation;
    using ValneRex.Attributes;
    using ValneRex.Primitives;
    using QuaviTix;

    [AutomationActivityTest]
    [AutomationModeAttribute(TestModes.FirstPlaythroughS4R, Language.Cantonese, true)]
    internal class Test_MeetNewSounds__Cantonese : Test_MeetNewSounds.Test_MeetNewSounds
    {
        /// <summary>
        /// Forwards dependencies unchanged to the base constructor.
        /// </summary>
        public Test_MeetNewSounds__Cantonese(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime) : base(dependencies, auto, dateTime)
        {
        }
    }
}
