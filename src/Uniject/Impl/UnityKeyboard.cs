using System;
using QuaviTix.Extensions;
using ValneRex.Primitives;
using UnityEngine;
using InputArgs = QuaviTix.InputArgs;

namespace Uniject.Impl
{
    /// <summary>
    /// The physical keyboard as a source of key input. While enabled it checks every key each
    /// frame and reports each key pressed in that frame: Return completes the input, any other key
    /// changes it. The program's key codes have no Tab, so it never asks for the next input. It
    /// starts disabled.
    /// </summary>
    public class UnityKeyboard : ComponentBase, IKeyboard
    {
        private static readonly KeyCode[] Keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

        public UnityKeyboard(GameObjectBase gameObject)
            : base(gameObject)
        {
            gameObject.Name = "Keyboard";
            Enabled = false;
        }

        public event EventHandler<InputArgs> InputChanged;
        public event EventHandler<InputArgs> InputComplete;
        public event EventHandler<InputArgs> NextInput;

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
                if (!Input.GetKeyDown(key) || !Enum.IsDefined(typeof(QuaviTix.KeyCode), key.ToString()))
                {
                    continue;
                }

                var args = new InputArgs(Input.inputString, key.ToLanvaniaKeyCode());
                if (key == KeyCode.Return)
                {
                    InputComplete.RaiseEvent(this, args);
                }
                else
                {
                    InputChanged.RaiseEvent(this, args);
                }
            }
        }
    }
}
