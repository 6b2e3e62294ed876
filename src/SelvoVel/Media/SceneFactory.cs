using System.Collections.Generic;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;

namespace SelvoVel.Media
{
    /// <summary>
    /// Builds streamed scenes from the asset bundles of a media set, and keeps them to dispose
    /// them together.
    /// </summary>
    public class SceneFactory : ISceneFactory, IStreamedSceneDisposer
    {
        private readonly MediaElementLoaderFactory _mediaElementLoaderFactory;
        private readonly IStateManager _stateManager;
        private readonly ILogger _logger;
        private readonly List<StreamedScene> _scenes = new List<StreamedScene>();

        public SceneFactory(MediaElementLoaderFactory mediaElementLoaderFactory, IStateManager stateManager, ILogger logger)
        {
            _mediaElementLoaderFactory = mediaElementLoaderFactory;
            _stateManager = stateManager;
            _logger = logger;
        }

        public IScene Create(IMediaSet mediaSet, string mediaName)
        {
            // A bundle the media set has no record of has nothing to download: its level then loads
            // at once, and empty.
            var assetBundle = mediaSet.LookupAssetBundle(mediaName) ?? new AssetBundleRecord(0, mediaName, string.Empty, 0) { IsStubbed = true };
            return new StreamedScene(mediaName, _mediaElementLoaderFactory.Create(assetBundle), _stateManager, _logger, this);
        }

        public void SceneToDispose(StreamedScene scene)
        {
            _scenes.Add(scene);
        }

        /// <summary>
        /// Disposes the scenes made so far.
        /// </summary>
        public void DisposeScenes()
        {
            _scenes.ForEach(scene => scene.Dispose());
            _scenes.Clear();
        }
    }
}
