namespace ValneRex.Framework
{
    /// <summary>
    /// Fades a graphic to an opacity over a time
    /// </summary>
    public class FadeGraphic : InstructionAction
    {
        /// <summary>
        /// Defines the opacity the graphic ends at, from 0 (clear) to 1
        /// </summary>
        public float Opacity { get; set; }

        /// <summary>
        /// Defines the amount of time the fade takes
        /// </summary>
        public int Milliseconds { get; set; }

        /// <summary>
        /// Determines if we should pause further instruction execution until this instruction finishes
        /// </summary>
        public bool Wait { get; set; }
    }
}
