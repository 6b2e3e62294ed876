/*
 * A UI element switched on with Activate and off with Deactivate.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IActivatableUIElement
    {
        void Activate();
        void Deactivate();
    }
}
