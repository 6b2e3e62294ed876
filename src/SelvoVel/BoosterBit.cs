using System;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel
{
    /// <summary>
    /// One booster bit an activity awarded, as the reward screen shows it: its graphic, hidden until
    /// it appears, flashes while it waits to be collected, and a press on it (once collection is
    /// enabled) or Collect collects it, once. A bit with a collection colour shows that colour's
    /// graphic in its place when collected.
    /// </summary>
    public class BoosterBit : IBoosterBit
    {
        private readonly IGraphic _graphic;
        private IGraphic _collectionGraphic;
        private bool _collected;

        public BoosterBit(IGraphic graphic, BoosterBitColor color, int value)
        {
            _graphic = graphic;
            Color = color;
            CollectionColor = color;
            Value = value;
        }

        public event EventHandler Appeared;

        public event EventHandler<BoosterBitCollectedEventArgs> Collected;

        public int Value { get; private set; }

        public BoosterBitColor Color { get; private set; }

        public BoosterBitColor CollectionColor { get; private set; }

        public ISprite Sprite
        {
            get { return _graphic; }
        }

        public void ChangeValue(int newValue)
        {
            Value = newValue;
        }

        public void SetCollectionColor(BoosterBitColor color, IGraphic graphic)
        {
            CollectionColor = color;
            _collectionGraphic = graphic;
            _collectionGraphic.ElementVisible = false;
        }

        /// <summary>
        /// Hidden and not pressable until it appears.
        /// </summary>
        public void PrepForDisplay()
        {
            _graphic.ElementVisible = false;
            _graphic.Disable();
        }

        public void Appear()
        {
            _graphic.ElementVisible = true;
            Appeared.RaiseEvent(this, EventArgs.Empty);
        }

        public void Flash()
        {
            _graphic.StartFlashing();
        }

        public void EnableCollection()
        {
            _graphic.Pressed += GraphicPressed;
            _graphic.Enable();
        }

        public void Collect()
        {
            if (_collected)
            {
                return;
            }

            _collected = true;
            _graphic.StopFlashing();
            _graphic.Disable();
            _graphic.ElementVisible = false;
            if (_collectionGraphic != null)
            {
                _collectionGraphic.ChangeParentTo(_graphic.ParentSprite);
                _collectionGraphic.Location = _graphic.Location;
                _collectionGraphic.Resize(_graphic.Width, _graphic.Height);
                _collectionGraphic.ElementVisible = true;
            }

            Collected.RaiseEvent(this, new BoosterBitCollectedEventArgs(this));
        }

        private void GraphicPressed(object sender, PressEventArgs e)
        {
            Collect();
        }

        public void Dispose()
        {
            _graphic.Pressed -= GraphicPressed;
            _graphic.Dispose();
            if (_collectionGraphic != null)
            {
                _collectionGraphic.Dispose();
            }
        }
    }
}
