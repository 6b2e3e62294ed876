/*
 * Raises ProtectedKeysPressed, with no arguments, when protected keys are pressed.
 */
using System;

namespace Lanvania.Mercury
{
    public interface IAdminPasswordMenuTrigger
    {
        event Action ProtectedKeysPressed;
    }
}
