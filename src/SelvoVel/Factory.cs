/*
 * Gathers twenty element factories that the dependency container supplies into one object, so
 * activity code can reach any of them through the single IFactory interface. The constructor
 * stores each argument unchanged in its matching property, and Dispose later drops those
 * references. No factory is created or wrapped here, so every property returns whatever instance
 * the container resolved for that parameter.
 */
using SelvoVel.Media;
using SelvoVel.Sprites;
using ValneRex.Factory;
using ValneRex.Primitives;
using System;

namespace SelvoVel
{
    /// <summary>
    /// Groups the element factories an activity uses behind a single IFactory. Most are injected as
    /// concrete classes and exposed through their interfaces.
    /// </summary>
    public class Factory : IDisposable, IFactory
    {
        /// <summary>
        /// Setters are private, so only the constructor and Dispose change these properties.
        /// </summary>
        public IGraphicFactory GraphicFactory { get; private set; }
        public IRectangleFactory RectangleFactory { get; private set; }
        public ITextFactory TextFactory { get; private set; }
        public IButtonFactory ButtonFactory { get; private set; }
        public IAnimationFactory AnimationFactory { get; private set; }
        public IVideoFactory VideoFactory { get; private set; }
        public IFontFactory FontFactory { get; private set; }
        public ISoundChannelFactory SoundChannelFactory { get; private set; }
        /// <summary>
        /// Typed as the interface, so it holds whatever IActivityTimerFactory binding the container
        /// resolves, such as ActivityTimerFactory, whose timers all share one clock, state manager
        /// and pause manager.
        /// </summary>
        public IActivityTimerFactory ActivityTimerFactory { get; private set; }
        public IParticleSystemFactory ParticleSystemFactory { get; private set; }
        public IResourceLoaderFactory ResourceLoaderFactory { get; private set; }
        public IMicVisualizerFactory MicVisualizerFactory { get; private set; }
        public IAudioFactory AudioFactory { get; private set; }
        public ITextInputFactory TextInputFactory { get; private set; }
        public ITextAreaFactory TextAreaFactory { get; private set; }
        public IKeyboardFactory KeyboardFactory { get; private set; }
        public IBoosterFactory BoosterFactory { get; private set; }
        public IAssetManagerFactory AssetManagerFactory { get; private set; }
        public ISceneFactory SceneFactory { get; private set; }
        public INetworkMonitorFactory NetworkMonitorFactory { get; private set; }

        /// <summary>
        /// Only the font, sound channel, activity timer and resource loader factories are taken as
        /// interfaces. Every other parameter is a concrete class, so the container must be able to
        /// resolve each of those concrete types for this constructor to succeed.
        /// </summary>
        public Factory(GraphicFactory graphicFactory, RectangleFactory rectangleFactory, TextFactory textFactory,
                       ButtonFactory buttonFactory, AnimationFactory animationFactory, VideoFactory videoFactory,
                       IFontFactory fontFactory, ISoundChannelFactory soundChannelFactory, IActivityTimerFactory activityTimerFactory,
                       ParticleSystemFactory particleSystemFactory,
                       IResourceLoaderFactory resourceLoaderFactory, MicVisualizerFactory micVisualizerFactory,
                       AudioFactory audioFactory, TextInputFactory textInputFactory, TextAreaFactory textAreaFactory,
                       KeyboardFactory keyboardFactory, BoosterFactory boosterFactory, AssetManagerFactory assetManagerFactory,
                       SceneFactory sceneFactory, NetworkMonitorFactory networkMonitorFactory)
        {
            // The arguments are not checked for null, so a missing factory is stored as null and
            // only shows up when that property is read.
            GraphicFactory = graphicFactory;
            RectangleFactory = rectangleFactory;
            TextFactory = textFactory;
            ButtonFactory = buttonFactory;
            AnimationFactory = animationFactory;
            VideoFactory = videoFactory;
            FontFactory = fontFactory;
            SoundChannelFactory = soundChannelFactory;
            ActivityTimerFactory = activityTimerFactory;
            ParticleSystemFactory = particleSystemFactory;
            ResourceLoaderFactory = resourceLoaderFactory;
            MicVisualizerFactory = micVisualizerFactory;
            AudioFactory = audioFactory;
            TextInputFactory = textInputFactory;
            TextAreaFactory = textAreaFactory;
            KeyboardFactory = keyboardFactory;
            BoosterFactory = boosterFactory;
            AssetManagerFactory = assetManagerFactory;
            SceneFactory = sceneFactory;
            NetworkMonitorFactory = networkMonitorFactory;
        }

        #region IDisposable
        /// <summary>
        /// Dispose clears references only; it does not dispose the factories themselves. After this
        /// call the cleared properties return null, so the object must not be used to create
        /// elements afterward.
        /// </summary>
        public void Dispose()
        {
            // Dispose only assigns null through the private setters, so a second call does nothing
            // more.
            GraphicFactory = null;
            RectangleFactory = null;
            TextFactory = null;
            ButtonFactory = null;
            AnimationFactory = null;
            VideoFactory = null;
            FontFactory = null;
            SoundChannelFactory = null;
            ActivityTimerFactory = null;
            ParticleSystemFactory = null;
            ResourceLoaderFactory = null;
            MicVisualizerFactory = null;
            AudioFactory = null;
            TextInputFactory = null;
            TextAreaFactory = null;
            KeyboardFactory = null;
            SceneFactory = null;
            NetworkMonitorFactory = null;
        }
        #endregion
    }
}
