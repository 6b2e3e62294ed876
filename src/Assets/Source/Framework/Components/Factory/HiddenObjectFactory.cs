/*
 * Creates hidden objects of three kinds, a sprite, an animation or a text, and hands each one the
 * audio manager given at construction along with the caller's optional area and sound.
 */
using QuaviTix;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Factory
{
    
    public class HiddenObjectFactory : IHiddenObjectFactory
    {
        private IRectangleFactory _rectangleFactory;
        private SelvoVel.IAudioManager _audioManager;

        public HiddenObjectFactory(IRectangleFactory rectangleFactory, SelvoVel.IAudioManager audioManager)
        {
            _rectangleFactory = rectangleFactory;
            _audioManager = audioManager;
        }

        /// <summary>
        /// The area and sound default to null and go to the object's constructor unchanged, so that
        /// constructor decides how a missing area or sound is handled.
        /// </summary>
        public IHiddenObject CreateHiddenObject(ISprite hiddenGraphic, Rect? rect = null, IAudio objectAudio=null)
        {
            return new Implementation.HiddenObject(_audioManager, hiddenGraphic, rect, objectAudio);
        }

        public IHiddenObject CreateHiddenAnimatedObject(IAnimation hiddenAnimation, Rect? rect = null, IAudio objectAudio=null)
        {
            return new Implementation.HiddenObjectsComponent.HiddenAnimatedObject(_audioManager, hiddenAnimation, rect, objectAudio);
        }

        public IHiddenObject CreateHiddenTextObject(IText hiddenText, Rect? rect = null, IAudio objectAudio=null)
        {
            return new Implementation.HiddenObjectsComponent.HiddenTextObject(_audioManager, hiddenText, rect, objectAudio);
        }
    }
}
