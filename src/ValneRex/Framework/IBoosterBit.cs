/*
 * A disposable collectible with a value, a color, a collection color and a sprite. It raises
 * Appeared and Collected events.
 */
using System;
using ValneRex.Enum;
using ValneRex.Sprites;
using Color = UnityEngine.Color;

namespace ValneRex.Framework
{
    public interface IBoosterBit : IDisposable
    {
        int Value { get; }
        BoosterBitColor Color { get; }
        BoosterBitColor CollectionColor { get; }
        ISprite Sprite { get; }

        void Flash();
        void SetCollectionColor(BoosterBitColor color, IGraphic graphic);
        void EnableCollection();
        void Collect();
        /// <summary>
        /// Value has no setter, so ChangeValue is the only member declared here for giving it a new
        /// value.
        /// </summary>
        void ChangeValue(int newValue);

        event EventHandler Appeared;
        event EventHandler<BoosterBitCollectedEventArgs> Collected;

        void Appear();
        void PrepForDisplay();
    }
}
