/*
 * Settings for TestRandomizer: per-layout functions that pick a subsection key for a question, and
 * the layouts whose question order is kept.
 */
using SelvoVel.PreAndPlacementTest;
using ValneRex.WireEntities;
using System;
using System.Collections.Generic;

namespace SelvoVel.PreAndPlacementTest
{
    public class TestRandomizationOptions
    {
        public IDictionary<ClientTestFormatType, Func<TestQuestion, string>> SubsectionsForType { get; set; }
        public IEnumerable<ClientTestFormatType> UnshufflableTypes { get; set; }
    }
}
