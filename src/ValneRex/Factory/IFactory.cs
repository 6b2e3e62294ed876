/*
 * Exposes one read-only factory for each kind of object: graphics, rectangles, text, buttons,
 * animation, video, fonts, sound channels, timers, particles, resource loaders, mic visualizers,
 * audio, text input, text areas, keyboards, boosters, asset managers, scenes and network monitors.
 * IBoosterFactory.Create takes it as one parameter instead of each factory.
 */
using ValneRex.Primitives;

namespace ValneRex.Factory
{
    /// <summary>
    /// Used for creating and providing sprite factories
    /// </summary>
    public interface IFactory
    {
        IGraphicFactory GraphicFactory { get; }

        IRectangleFactory RectangleFactory { get; }

        ITextFactory TextFactory { get; }

        IButtonFactory ButtonFactory { get; }

        IAnimationFactory AnimationFactory { get; }

        IVideoFactory VideoFactory { get; }

        IFontFactory FontFactory { get; }

        ISoundChannelFactory SoundChannelFactory { get; }

        IActivityTimerFactory ActivityTimerFactory { get; }

        IParticleSystemFactory ParticleSystemFactory { get; }

        IResourceLoaderFactory ResourceLoaderFactory { get; }

        IMicVisualizerFactory MicVisualizerFactory { get; }

        IAudioFactory AudioFactory { get; }

        ITextInputFactory TextInputFactory { get; }

        ITextAreaFactory TextAreaFactory { get; }

        IKeyboardFactory KeyboardFactory { get;}

        IBoosterFactory BoosterFactory { get; }

        IAssetManagerFactory AssetManagerFactory { get; }

        ISceneFactory SceneFactory { get; }

        INetworkMonitorFactory NetworkMonitorFactory { get; }
    }
}
