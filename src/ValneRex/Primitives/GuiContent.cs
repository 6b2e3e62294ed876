namespace ValneRex.Primitives
{
    /// <summary>
    /// Class to store values for tooltips. This is helpful becaus eyou can set different tooltips fo
    /// rthe same button.
    /// </summary>
    public class GuiContent
    {
        /// <summary>
        /// This is the displayed text. An example would be a Textbox.
        /// </summary>
        public string Text;
        /// <summary>
        /// The text for the toolip.
        /// </summary>
        public string Tooltip;
    }
}
