using System;
using QuaviTix.Extensions;
using ValneRex.Primitives;
using UnityEngine;
using InputArgs = QuaviTix.InputArgs;

namespace Uniject.Impl
{
    /// <summary>
    /// Checks every key each frame while enabled and raises KeyDown and KeyUp for the keys pressed
    /// and released in that frame.
    /// </summary>
    public class UnityGameKeyboard : ComponentBase, IGameKeyboard
    {
        private static readonly KeyCode[] Keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

        public UnityGameKeyboard(GameObjectBase gameObject)
            : base(gameObject)
        {
            gameObject.Name = "GameKeyboard";
        }

        public event EventHandler<InputArgs> KeyUp;
        public event EventHandler<InputArgs> KeyDown;

        public void Enable()
        {
            Enabled = true;
        }

        public void Disable()
        {
            Enabled = false;
        }

        protected override void Update()
        {
            foreach (var key in Keys)
            {
                // Only keys the program has a key code for are reported.
                if (!Enum.IsDefined(typeof(QuaviTix.KeyCode), key.ToString()))
                {
                    continue;
                }

                if (Input.GetKeyDown(key))
                {
                    KeyDown.RaiseEvent(this, new InputArgs(Input.inputString, key.ToLanvaniaKeyCode()));
                }

                if (Input.GetKeyUp(key))
                {
                    KeyUp.RaiseEvent(this, new InputArgs(Input.inputString, key.ToLanvaniaKeyCode()));
                }
            }
        }
    }
}
