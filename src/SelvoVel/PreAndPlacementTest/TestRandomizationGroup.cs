/*
 * Plain data holder pairing a format type and subsection string with a list of test questions.
 */
using SelvoVel.PreAndPlacementTest;
using ValneRex.WireEntities;
using System.Collections.Generic;

namespace SelvoVel.PreAndPlacementTest
{
    public class TestRandomizationGroup
    {
        public ClientTestFormatType Type { get; set; }
        public string Subsection { get; set; }
        /// <summary>
        /// Has no initializer, so Questions stays null until a caller assigns a list.
        /// </summary>
        public List<TestQuestion> Questions { get; set; }
    }
}
