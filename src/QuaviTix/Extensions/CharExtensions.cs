namespace QuaviTix.Extensions
{
    public static class CharExtensions
    {
        /// <summary>
        /// The key that types the character: a letter in either case gives its letter key, ' '
        /// the space key, '\b' backspace and '\n' or '\r' return; any other character gives None.
        /// </summary>
        public static KeyCode ToLanvaniaKeyCode(this char character)
        {
            var lower = char.ToLowerInvariant(character);
            if (lower >= 'a' && lower <= 'z')
            {
                return (KeyCode)((int)KeyCode.A + (lower - 'a'));
            }

            switch (character)
            {
                case ' ':
                    return KeyCode.Space;
                case '\b':
                    return KeyCode.Backspace;
                case '\n':
                case '\r':
                    return KeyCode.Return;
                default:
                    return KeyCode.None;
            }
        }
    }
}
