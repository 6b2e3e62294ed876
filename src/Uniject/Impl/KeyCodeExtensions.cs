/*
 * Converts key codes between Unity's enum and QuaviTix's enum by member name. A name that exists
 * in only one of the two enums makes Enum.Parse throw.
 */
using System;
using UnityEngine;

namespace Uniject.Impl
{
    public static class KeyCodeExtensions
    {
        public static KeyCode ToUnityKeyCode(this QuaviTix.KeyCode lanvaniaKeyCode)
        {
            return (KeyCode) (int) Enum.Parse(typeof (KeyCode), lanvaniaKeyCode.ToString());
        }

        public static QuaviTix.KeyCode ToLanvaniaKeyCode(this KeyCode unityKeyCode)
        {
            return (QuaviTix.KeyCode) (int) Enum.Parse(typeof (QuaviTix.KeyCode), unityKeyCode.ToString());
        }
    }
}
