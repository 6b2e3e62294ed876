namespace ValneRex.Sprites
{
    /// <summary>
    /// Z indices of the screen's layers: the background at the back, the heads-up elements (clue
    /// and target words, icons) in front of the content.
    /// </summary>
    public static class DrawOrder
    {
        public const int Background = 0;
        public const int HUDPrimary = 100;
    }
}
