/*
 * Resizes a float value from StartSize to EndSize through the sprite controller's ResizeTo,
 * sending each step to the update callback. Interrupt stops the tween and passes EndSize to the
 * callback so the observer ends at the target size.
 */
using System;
using System.Collections;

using UnityEngine;

namespace SelvoVel
{
    public class ResizeTween : PausableTween
    {
        private readonly Action<object> _updatedCallback;

        public double StartSize;
        public double EndSize;
        public bool IgnoreZ;

        public ResizeTween(Interface.Primitives.ISpriteController spriteController, PauseManager pauseManager, Action<object> updatedCallback) :
            base(spriteController, pauseManager)
        {
            _updatedCallback = updatedCallback;

            // hashTable entry for "type" to call custom valuefloat function
            TweenType = "valuefloat";
        }

        protected override object[] GetParams()
        {
            var parameters = base.GetParams();
            var list = new ArrayList(parameters);

            list.Add("from");
            list.Add((float)StartSize);

            list.Add("to");
            list.Add((float)EndSize);

            // Added only when true, so false is never sent explicitly.
            if (IgnoreZ)
            {
                list.Add("ignorez");
                list.Add(IgnoreZ);
            }

            list.Add("onupdate");
            // Always added; Interrupt also calls the callback directly, so it needs to be
            // non-null.
            list.Add(_updatedCallback);

            return list.ToArray();
        }

        protected override void StartTween()
        {
            SpriteController.ResizeTo(GetParams());
        }

        public override void Interrupt()
        {
            base.Interrupt();
            _updatedCallback((float)EndSize);
        }
    }
}
