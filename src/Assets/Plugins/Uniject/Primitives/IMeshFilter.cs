namespace Assets.Plugins.Uniject.Primitives
{
    /// <summary>
    /// The component that holds the mesh a game object draws.
    /// </summary>
    public interface IMeshFilter
    {
        IMesh Mesh { get; set; }
    }
}
