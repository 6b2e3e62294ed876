/*
 * A hidden object backed by a text sprite, whose ObjectText reports the sprite's text instead of
 * the base empty string.
 */
using SelvoVel;
using QuaviTix;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.HiddenObjectsComponent
{
    public class HiddenTextObject : HiddenObject
    {
        public HiddenTextObject(IAudioManager audioManager, IText hiddenSprite, Rect? detectionBox = null, IAudio objectAudio = null) : base(audioManager, hiddenSprite, detectionBox, objectAudio) { }

        public IText HiddenText { get { return ObjectSprite as IText; } }
        public override string ObjectText
        {
            // Read from the sprite on every access, so text changes show at once.
            get { return HiddenText.GetText(); }
        }
    }
}
