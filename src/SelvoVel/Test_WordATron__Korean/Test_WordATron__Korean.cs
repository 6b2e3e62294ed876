/*
 * Runs the inherited Test_WordATron test for Korean; every test step comes from the base class.
 */
namespace SelvoVel.Test_WordATron__Korean
{
    using SelvoVel.Test_WordATron;
    using Lanvania.Automation;
    using Lanvania.Automation.Interface;
    using QuaviTix;
    using ValneRex.Attributes;
    using ValneRex.Primitives;

    /// <summary>
    /// The attributes register this as an automation activity test for TestModes.All and
    /// Language.Korean.
    /// </summary>
    [AutomationActivityTest, AutomationMode(TestModes.All, Language.Korean, false)]
    public class Test_WordATron__Korean : Test_WordATron
    {
        /// <summary>
        /// Forwards each dependency unchanged to the base constructor.
        /// </summary>
        public Test_WordATron__Korean(
            ActivityDependencies dependencies,
            IAutomation auto,
            IDateTime dateTime,
            IAutomationDetector automationDetector)
            : base(dependencies, auto, dateTime, automationDetector)
        {
        }
    }
}
