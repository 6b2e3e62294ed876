/*
 * Declares a factory that creates a level bar sprite without parameters.
 */
using ValneRex.Sprites;

namespace ValneRex.Factory
{
    public interface ILevelBarFactory
    {
        ILevelBar Create();
    }
}
