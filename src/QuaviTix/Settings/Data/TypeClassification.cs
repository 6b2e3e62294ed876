namespace QuaviTix.Settings.Data
{
    /// <summary>
    /// How a setting member's type is stored: a simple value, a nested setting object, or a list.
    /// </summary>
    public enum TypeClassification
    {
        Simple,
        Object,
        List
    }
}
