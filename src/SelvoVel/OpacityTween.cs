/*
 * Fades a float alpha from StartAlphaValue to EndAlphaValue through the sprite controller's
 * FadeTo, sending each step to the update callback. Interrupt stops the fade and then passes the
 * end alpha to the callback, so the observer ends on the target value even when the fade did not
 * finish.
 */
using System;
using System.Collections;

using UnityEngine;

namespace SelvoVel
{
    using Interface.Primitives;

    public class OpacityTween : PausableTween
    {
        private readonly Action<object> _updatedCallback;

        public double StartAlphaValue;
        public double EndAlphaValue;

        public OpacityTween(Interface.Primitives.ISpriteController spriteController, PauseManager pauseManager, Action<object> updatedCallback) : 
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
            list.Add((float)StartAlphaValue);

            list.Add("to");
            list.Add((float)EndAlphaValue);

            list.Add("onupdate");
            // The callback is always added, and Interrupt also calls it directly, so it needs to
            // be non-null.
            list.Add(_updatedCallback);

            return list.ToArray();
        }

        protected override void StartTween()
        {
            SpriteController.FadeTo(GetParams());
        }

        public override void Interrupt()
        {
            base.Interrupt();
            _updatedCallback((float)EndAlphaValue);
        }
    }
}
