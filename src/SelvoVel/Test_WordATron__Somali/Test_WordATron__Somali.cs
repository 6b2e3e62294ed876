/*
 * Runs the inherited Test_WordATron test for Somali, adding no members of its own.
 */
namespace SelvoVel.Test_WordATron__Somali
{
    using SelvoVel.Test_WordATron;
    using Lanvania.Automation;
    using Lanvania.Automation.Interface;
    using QuaviTix;
    using ValneRex.Attributes;
    using ValneRex.Primitives;

    /// <summary>
    /// Marks the class as an automation activity test under TestModes.All with Language.Somali.
    /// </summary>
    [AutomationActivityTest, AutomationMode(TestModes.All, Language.Somali, false)]
    public class Test_WordATron__Somali : Test_WordATron
    {
        /// <summary>
        /// Passes all four dependencies unchanged to the base constructor.
        /// </summary>
        public Test_WordATron__Somali(
            ActivityDependencies dependencies,
            IAutomation auto,
            IDateTime dateTime,
            IAutomationDetector automationDetector)
            : base(dependencies, auto, dateTime, automationDetector)
        {
        }
    }
}
