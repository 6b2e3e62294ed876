using ValneRex.Media;
using ValneRex.Primitives;

namespace SelvoVel.Media
{
    /// <summary>
    /// A loaded asset bundle, such as a streamed scene's.
    /// </summary>
    public class AssetBundleElement : MediaElement
    {
        public AssetBundleElement(IAssetBundle bundle)
        {
            Bundle = bundle;
        }

        public IAssetBundle Bundle { get; private set; }

        /// <summary>
        /// Lets go of the bundle once its scene no longer needs it.
        /// </summary>
        public void UnloadBundle()
        {
            Bundle = null;
        }

        protected override void Dispose(bool disposing)
        {
            UnloadBundle();
        }
    }
}
