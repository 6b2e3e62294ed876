using ValneRex.Primitives;

namespace Assets.Plugins.Uniject.Primitives
{
    /// <summary>
    /// The component that draws a game object's mesh with a material.
    /// </summary>
    public interface IMeshRenderer : IRenderer
    {
        new IMaterial Material { get; set; }
    }
}
