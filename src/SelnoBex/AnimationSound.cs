namespace SelnoBex
{
    /// <summary>
    /// A sound of an animation and the frame it starts at.
    /// </summary>
    public class AnimationSound
    {
        public string Path { get; set; }

        public int StartFrame { get; set; }
    }
}
