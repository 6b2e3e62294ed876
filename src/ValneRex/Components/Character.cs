using ValneRex.Sprites;

namespace ValneRex.Components
{
    /// <summary>
    /// One character of a split word, shown as its own text sprite.
    /// </summary>
    public class Character
    {
        public IText Text { get; set; }
    }
}
