namespace ValneRex.Enum
{
    public enum ReleaseVisibility
    {
        /// <summary>
        /// Both, at zero, is the default value.
        /// </summary>
        Both = 0,
        Menu = 1,
        Sequence = 2,
        None = 3,
    }
}
