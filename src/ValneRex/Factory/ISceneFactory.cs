using ValneRex.Media;

namespace ValneRex.Factory
{
    public interface ISceneFactory
    {
        /// <summary>
        /// Builds a scene from one named item in the media set.
        /// </summary>
        IScene Create(IMediaSet mediaSet, string mediaName);
    }
}
