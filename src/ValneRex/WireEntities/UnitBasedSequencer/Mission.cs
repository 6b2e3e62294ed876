namespace ValneRex.WireEntities.UnitBasedSequencer
{
    /// <summary>
    /// One mission the sequencer offers; the lesson selection reads it back from JSON.
    /// </summary>
    public class Mission
    {
        public string Identifier { get; set; }

        /// <summary>
        /// The mission's state by name: Selectable, Locked or Satisfied.
        /// </summary>
        public string State { get; set; }

        /// <summary>
        /// A JSON document of its own, naming the zone and the mission's graphics.
        /// </summary>
        public string UiMetadata { get; set; }
    }
}
