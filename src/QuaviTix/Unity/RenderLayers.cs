namespace QuaviTix.Unity
{
    /// <summary>
    /// Render layers of the program's sprites; Ideal is the default one.
    /// </summary>
    public enum RenderLayers
    {
        Ideal
    }
}
