/*
 * Spins an object left or right and resets it; SpinDirection names both ways.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public enum SpinDirection
    {
        Left,
        Right
    }
    
    public interface ISpinnable
    {
        void SpinLeft();
        void SpinRight();
        void Reset();
    }
}
