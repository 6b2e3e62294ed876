namespace ValneRex.Primitives
{
    /// <summary>
    /// A downloaded bundle of assets.
    /// </summary>
    public interface IAssetBundle
    {
    }
}
