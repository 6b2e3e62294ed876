namespace ValneRex.Sprites
{
    /// <summary>
    /// Region of a text sprite that responds to presses.
    /// </summary>
    public enum TextPressEventRegionType
    {
        Sprite,
        FullRegion
    }
}
