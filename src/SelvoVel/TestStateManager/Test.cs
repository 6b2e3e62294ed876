/*
 * Plain data for one test: its name, start state, index, and whether it ran and passed.
 */
using UnityEngine;

using ValneRex;

namespace SelvoVel.TestStateManager {
	public class Test {
		public string name;
		public int startState;
		public int index;
		public bool executed  = false;
		public bool passed = false;
	}

}
