namespace ValneRex.Primitives
{
    /// <summary>
    /// The kind of text a text input takes, which picks the on-screen keyboard.
    /// </summary>
    public enum KeyboardType
    {
        Default,
        Text,
        Url,
        UnformattedPassword
    }
}
