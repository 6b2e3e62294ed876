/*
 * Password menu with a Submit call and separate events for a correct password, an incorrect one,
 * and closing.
 */
using System;

namespace Lanvania.Mercury
{
    public interface IAdminPasswordMenu
    {
        event Action AdminPasswordIncorrect;
        event Action AdminPasswordCorrect;
        event Action AdminPasswordMenuCloseTriggered;

        void Submit();
    }
}
