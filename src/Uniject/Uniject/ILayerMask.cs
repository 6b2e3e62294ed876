namespace Uniject
{
    /// <summary>
    /// Looks up rendering layers by name.
    /// </summary>
    public interface ILayerMask
    {
        int NameToLayer(string layerName);
    }
}
