using System;
using System.Collections.Generic;
using ValneRex.Attributes;

namespace SelvoVel.Tests
{
    /// <summary>
    /// A test activity with two states: each step is logged as "state:interaction", then the
    /// test's action for that state runs.
    /// </summary>
    public class TwoStates : Activity
    {
        public readonly List<string> Steps = new List<string>();
        public Action<TwoStates> One;
        public Action<TwoStates> Two;

        public TwoStates(ActivityDependencies dependencies) : base(dependencies)
        {
        }

        [State(1)]
        public void State1()
        {
            Steps.Add("1:" + StateManager.Interaction);
            if (One != null) One(this);
        }

        [State(2)]
        public void State2()
        {
            Steps.Add("2:" + StateManager.Interaction);
            if (Two != null) Two(this);
        }
    }
}
