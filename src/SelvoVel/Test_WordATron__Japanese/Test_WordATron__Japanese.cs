/*
 * Runs the inherited Test_WordATron test for Japanese, adding no members of its own.
 */
namespace SelvoVel.Test_WordATron__Japanese
{
    using SelvoVel.Test_WordATron;
    using Lanvania.Automation;
    using Lanvania.Automation.Interface;
    using QuaviTix;
    using ValneRex.Attributes;
    using ValneRex.Primitives;

    /// <summary>
    /// Marks the class as an automation activity test under TestModes.All with Language.Japanese;
    /// the class is internal, so it is visible only within its assembly.
    /// </summary>
    [AutomationActivityTest, AutomationMode(TestModes.All, Language.Japanese, false)]
    internal class Test_WordATron__Japanese : Test_WordATron
    {
        /// <summary>
        /// Passes all four dependencies unchanged to the base constructor.
        /// </summary>
        public Test_WordATron__Japanese(
            ActivityDependencies dependencies,
            IAutomation auto,
            IDateTime dateTime,
            IAutomationDetector automationDetector)
            : base(dependencies, auto, dateTime, automationDetector)
        {
        }
    }
}
