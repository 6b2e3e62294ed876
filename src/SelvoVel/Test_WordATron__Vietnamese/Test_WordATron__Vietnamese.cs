/*
 * Runs the inherited Test_WordATron test for Vietnamese; every test step comes from the base
 * class.
 */
namespace SelvoVel.Test_WordATron__Vietnamese
{
    using SelvoVel.Test_WordATron;
    using Lanvania.Automation;
    using Lanvania.Automation.Interface;
    using QuaviTix;
    using ValneRex.Attributes;
    using ValneRex.Primitives;

    /// <summary>
    /// The attributes register this as an automation activity test for TestModes.All and
    /// Language.Vietnamese.
    /// </summary>
    [AutomationActivityTest, AutomationMode(TestModes.All, Language.Vietnamese, false)]
    public class Test_WordATron__Vietnamese : Test_WordATron
    {
        /// <summary>
        /// Forwards each dependency unchanged to the base constructor.
        /// </summary>
        public Test_WordATron__Vietnamese(
            ActivityDependencies dependencies,
            IAutomation auto,
            IDateTime dateTime,
            IAutomationDetector automationDetector)
            : base(dependencies, auto, dateTime, automationDetector)
        {
        }
    }
}
