/*
 * Runs the inherited Test_WordATron test for Russian; every test step comes from the base class.
 */
namespace SelvoVel.Test_WordATron__Russian
{
    using SelvoVel.Test_WordATron;
    using Lanvania.Automation;
    using Lanvania.Automation.Interface;
    using QuaviTix;
    using ValneRex.Attributes;
    using ValneRex.Primitives;

    /// <summary>
    /// The attributes register this as an automation activity test for TestModes.All and
    /// Language.Russian.
    /// </summary>
    [AutomationActivityTest, AutomationMode(TestModes.All, Language.Russian, false)]
    public class Test_WordATron__Russian : Test_WordATron
    {
        /// <summary>
        /// Forwards each dependency unchanged to the base constructor.
        /// </summary>
        public Test_WordATron__Russian(
            ActivityDependencies dependencies,
            IAutomation auto,
            IDateTime dateTime,
            IAutomationDetector automationDetector)
            : base(dependencies, auto, dateTime, automationDetector)
        {
        }
    }
}
