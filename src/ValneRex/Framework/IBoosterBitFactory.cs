/*
 * Creates booster bits by color, or orange with a given value, and sets a purple probability as a
 * float.
 */
using ValneRex.Enum;

namespace ValneRex.Framework
{
    public interface IBoosterBitFactory
    {
        IBoosterBit CreateOrangeBoosterBit(int value);
        IBoosterBit Create(BoosterBitColor color);
        void SetPurpleProbability(float probability);
    }
}
