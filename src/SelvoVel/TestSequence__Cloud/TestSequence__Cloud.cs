/*
 * Registers a second automated sequence-test activity whose behaviour is inherited unchanged from
 * TestSequence. Its constructor only forwards every dependency to the base, so states 1, 2 and
 * 100, the engine switching and the result posting all run exactly as they do there.
 */
using Automation = Lanvania.Automation;
using ValneRex.Attributes;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Event;
using ValneRex.Enum;

namespace SelvoVel.TestSequence__Cloud

{
    [AutomationActivityTest]
    [ProductFeature(Product.Cornerstone)]
    public class TestSequence__Cloud: Activities.TestSequence.TestSequence

    {
        public TestSequence__Cloud(ActivityDependencies dependencies, Automation.IAutomation auto, IDateTime dateTime, IPreferences preferences, Lanvania.Framework.ServerCommunication.IServerCommunication serverCommunication, global::IActivityLoader activityLoader) : 
                base(dependencies, auto, dateTime, preferences, serverCommunication, activityLoader)
        {
			
        }
        

    }
}
