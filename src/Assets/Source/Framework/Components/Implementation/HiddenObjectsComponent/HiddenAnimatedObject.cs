/*
 * A hidden object backed by an animation, which plays that animation on reveal instead of the base
 * class's sound.
 */
using SelvoVel;
using QuaviTix;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.HiddenObjectsComponent
{
    public class HiddenAnimatedObject : HiddenObject
    {
        public HiddenAnimatedObject(IAudioManager audioManager, IAnimation hiddenAnimation, Rect? detectionBox = null, IAudio objectAudio = null) : base(audioManager, hiddenAnimation, detectionBox, objectAudio) { }

        /// <summary>
        /// ObjectSprite is set only in the constructor, so this returns the animation passed there.
        /// </summary>
        public IAnimation HiddenAnimation { get { return ObjectSprite as IAnimation; } }

        /// <summary>
        /// Replaces the base reveal entirely, so ObjectAudio is not played on reveal.
        /// </summary>
        protected override void RevealObject()
        {
            HiddenAnimation.Play();
        }
    }
}
