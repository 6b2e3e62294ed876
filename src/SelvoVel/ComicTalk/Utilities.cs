namespace SelvoVel.ComicTalk
{
    /// <summary>
    /// The two places a character of the comic can stand in.
    /// </summary>
    public static class Utilities
    {
        public enum CharacterLocation
        {
            Left,
            Right
        }

        public static bool IsLeft(CharacterLocation side)
        {
            return side == CharacterLocation.Left;
        }
    }
}
