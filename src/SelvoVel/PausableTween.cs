/*
 * Base for tweens that run through a sprite controller and follow a pause manager. Each tween
 * registers with the PauseManager when constructed and unregisters on Dispose. The manager drives
 * it through the IPausable hooks, which start, stop, pause and resume the controller's tween of
 * this TweenType. Subclasses supply StartTween and extend GetParams, a flat list of alternating
 * option names and values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using ValneRex.Primitives;
using Lanvania.Framework;

namespace SelvoVel
{
	using Enum = System.Enum;
    using UnityEngine;
    using ValneRex.Framework;

    public abstract class PausableTween : IDisposable, IPausable
    {
        public string TweenType;
        public ISpriteController SpriteController;
        private readonly PauseManager _pauseManager;

        public string Name = null;
        public float? Time = null;
        public float? Delay = null;
        public Interface.Enum.EaseType EaseType;
        public LoopType LoopType;

        private bool _disposed;

        int IPausable.PauseCount { get; set; }
        bool IPausable.HasStartBeenCalled { get; set; }
        bool IPausable.HasOnStartedBeenCalled { get; set; }

        /// <summary>
        /// Completion is judged by tween type only, so another running tween of the same type on
        /// the same controller keeps this one from reading as completed.
        /// </summary>
        public virtual bool IsCompleted => !SpriteController.IsTweening(TweenType);
        /// <summary>
        /// The tween is paused whenever the pause count is above zero. It is playing only once
        /// start has been called and no pause is outstanding.
        /// </summary>
        bool IPausable.IsPaused => ((IPausable)this).PauseCount > 0;
        bool IPausable.IsPlaying => ((IPausable)this).HasStartBeenCalled && !((IPausable)this).IsPaused;

        protected PausableTween(ISpriteController spriteController, PauseManager pauseManager)
        {
            SpriteController = spriteController;
            _pauseManager = pauseManager;
            _pauseManager.Add(this);
        }

        void IPausable.OnStart()
        {
            StartTween();
        }
        protected abstract void StartTween();

        void IPausable.OnStop()
        {
            SpriteController.StopTween(TweenType);
        }

        void IPausable.OnPause()
        {
            SpriteController.PauseTween(TweenType);
        }

        void IPausable.OnResume()
        {
            SpriteController.ResumeTween(TweenType);
        }

        /// <summary>
        /// Name, time and delay are added only when set. Ease and loop types are always added, as
        /// lowercase enum names; for example, a value named EaseInOut is sent as "easeinout".
        /// </summary>
        protected virtual object[] GetParams()
        {
            var list = new ArrayList();

            if (Name != null)
            {
                list.Add("name");
                list.Add(Name);
            }

            if (Time != null)
            {
                list.Add("time");
                list.Add(Time);
            }

            if (Delay != null)
            {
                list.Add("delay");
                list.Add(Delay);
            }

            list.Add("easeType");
            list.Add(Enum.GetName(EaseType.GetType(), EaseType).ToLower());

            list.Add("loopType");
            list.Add(Enum.GetName(LoopType.GetType(), this.LoopType).ToLower());

            return list.ToArray();
        }

        /// <summary>
        /// Starting goes through the IPausable start path instead of calling StartTween here;
        /// StartTween runs from OnStart.
        /// </summary>
        public void Begin()
        {
            
			((IPausable)this)._internal_Start();
        }

        public PausableTweenWaitEvent BeginAndWait()
        {
            var waitEvent = new PausableTweenWaitEvent(this);
            Begin();
            return waitEvent;
        }

        public static PausableTweenWaitEvent BeginMultipleAndWait(IEnumerable<PausableTween> tweens)
        {
            // The sequence is materialized once, so the wait event and the start loop see the same
            // tweens.
            var list = tweens.ToList();
            var waitEvent = new PausableTweenWaitEvent(list);
            list.ForEach(tween => tween.Begin());
            return waitEvent;
        }

        public virtual void Interrupt()
        {
            SpriteController.StopTween(TweenType);
        }

        /// <summary>
        /// Returns the parameters with the value after the "time" key replaced by the given time
        /// and any delay value set to 0. If no time was set, no time entry is added.
        /// </summary>
        protected object[] SetTimeParameter(float time)
        {
            var parameters = GetParams();

	        var indexOfTime = parameters.ToList().IndexOf("time");
            if (indexOfTime >= 0)
            {
                parameters[indexOfTime + 1] = time;
            }

            var indexOfDelay = parameters.ToList().IndexOf("delay");
            if (indexOfDelay >= 0)
            {
                parameters[indexOfDelay + 1] = 0;
            }

            return parameters;
        }

        /// <summary>
        /// The flag ensures repeated calls unregister from the pause manager only once.
        /// </summary>
        public virtual void Dispose()
        {
            if (!_disposed)
            {
                _pauseManager.Remove(this);
                _disposed = true;
            }
        }
    }
}
