using QuaviTix;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.FiccionYNoFiccionPrueba
{
    /// <summary>
    /// One of the labels the student drags onto the fiction or the nonfiction cart: its sprite, the
    /// spot it starts from, its spot on its cart, which cart it belongs on and its audio. Its text
    /// is the key its score is kept under. A label placed on its cart stays there.
    /// </summary>
    public class Label
    {
        private readonly Point _originalLocation;
        private readonly Point _cartLocation;

        public Label(IButtonSprite labelSprite, Point originalLocation, Point cartLocation, bool isFiction, IAudio labelAudio)
        {
            LabelSprite = labelSprite;
            _originalLocation = originalLocation;
            _cartLocation = cartLocation;
            IsFiction = isFiction;
            LabelAudio = labelAudio;
        }

        public IButtonSprite LabelSprite { get; private set; }

        public bool IsFiction { get; private set; }

        public IAudio LabelAudio { get; private set; }

        public string Text { get; private set; }

        public bool OnCart { get; private set; }

        public void SetText(string text)
        {
            Text = text;
        }

        public void SetToOriginalLoc()
        {
            LabelSprite.Location = _originalLocation;
            OnCart = false;
        }

        public void SetToCartLoc()
        {
            LabelSprite.Location = _cartLocation;
            OnCart = true;
        }

        public void EnableDragging()
        {
            if (!OnCart)
            {
                LabelSprite.Dragging.IsEnabled = true;
                LabelSprite.Enable();
            }
        }

        public void DisableDragging()
        {
            LabelSprite.Dragging.IsEnabled = false;
            LabelSprite.Disable();
        }
    }
}
