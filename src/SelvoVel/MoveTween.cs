/*
 * Moves a float value from StartPosition to EndPosition through the sprite controller's MoveTo,
 * adding movement options to the shared tween parameters. GetParams appends its keys after the
 * base list. Each optional value is added only when it is set, so the controller's own behaviour
 * applies otherwise. Interrupt stops the tween, then reports the end value to the callback so
 * listeners finish on the final position.
 */
using System;
using System.Collections;

using UnityEngine;

namespace SelvoVel
{
    public class MoveTween : PausableTween
    {
        /// <summary>
        /// Optional here, unlike in the opacity and resize tweens; when it is null, no "onupdate"
        /// entry is added and Interrupt skips the final report.
        /// </summary>
        private readonly Action<object> _updatedCallback;
        public double StartPosition;
        public double EndPosition;
        public bool IgnoreZ;
        public Vector3[] Path;
        public bool OrientToPath;
        public Vector3? LookTarget;
        public float? LookTime;
        public float? LookAhead;
        public string Axis;
        public bool IsLocal;
        public float? Speed;

        public MoveTween(Interface.Primitives.ISpriteController spriteController, PauseManager pauseManager, Action<object> updatedCallback = null) : 
            base(spriteController, pauseManager)
        {
            _updatedCallback = updatedCallback;
            TweenType = "valuefloat";
        }

        protected override object[] GetParams()
        {
            var parameters = base.GetParams();
            var list = new ArrayList(parameters);

            list.Add("from");
            // Positions are stored as double but always sent as float.
            list.Add((float)StartPosition);

            list.Add("to");
            list.Add((float)EndPosition);

            // Boolean options are added only when true, so false is never sent explicitly.
            if (IgnoreZ)
            {
                list.Add("ignorez");
                list.Add(IgnoreZ);
            }

            if (Path != null)
            {
                list.Add("path");
                list.Add(Path);
            }

            if (OrientToPath)
            {
                list.Add("orienttopath");
                list.Add(OrientToPath);
            }

            if (LookAhead.HasValue)
            {
                list.Add("lookahead");
                // Boxing a nullable that has a value stores the plain float, so the controller
                // receives a float rather than a nullable.
                list.Add(LookAhead);
            }

            if (LookTarget.HasValue)
            {
                list.Add("looktarget");
                list.Add(LookTarget);
            }

            if (LookTime.HasValue)
            {
                list.Add("looktime");
                list.Add(LookTime);
            }

            if (Axis != null)
            {
                list.Add("axis");
                list.Add(Axis);
            }

            if (IsLocal)
            {
                list.Add("islocal");
                list.Add(IsLocal);
            }

            if (Speed.HasValue)
            {
                list.Add("speed");
                list.Add(Speed);
            }

            if (_updatedCallback != null)
            {
                list.Add("onupdate");
                list.Add(_updatedCallback);
            }

            return list.ToArray();
        }

        protected override void StartTween()
        {
            SpriteController.MoveTo(GetParams());
        }

        public override void Interrupt()
        {
            base.Interrupt();
            if (_updatedCallback != null)
            {
                // Example: interrupting a move from 0 to 10 partway through still calls the
                // callback with 10f.
                _updatedCallback((float)EndPosition);
            }
        }
    }
}
