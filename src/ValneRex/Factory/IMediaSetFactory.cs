using QuaviTix.Tasks;
using ValneRex.Media;

namespace ValneRex.Factory
{
    public interface IMediaSetFactory
    {
        /// <summary>
        /// Looks up media by activity name and data set number; the activity type is looked up too
        /// unless told not to.
        /// </summary>
        Task<IMediaSet> LookupMedia(string activityName, int dataSet, bool lookupActivityType = true);
        /// <summary>
        /// Looks up a media set that is not an activity's, such as "MediaSetGlobal", with all its
        /// data sets.
        /// </summary>
        Task<IMediaSet> LookupMedia(string mediaSetName, HostProduct hostProduct = HostProduct.EL1);
        /// <summary>
        /// Builds a media set from a named preview file, not from a lookup.
        /// </summary>
        Task<IMediaSet> CreateMediaSetFromPreviewIml(string imlName, string mediaSetName, int dataSet);
    }
}
