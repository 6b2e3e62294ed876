/*
 * Shows a full-screen overlay picture and gives a per-frame tick and a one-shot timer. The first
 * SetOverlayScreen builds a screen-sized plane, and each call swaps in a newly loaded material.
 * Showing and hiding only switch the renderer, so Update keeps firing UpdateTick and counting down
 * any Wait in the background. When the countdown runs out, WaitTimeReached is raised once.
 */
using System;
using QuaviTix.Extensions;
using Assets.Plugins.Uniject.Primitives;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// The overlay screen's picture is a plane the size of the screen on the overlay game object.
    /// The object stays active while hidden, so the tick and the wait keep running.
    /// </summary>
    public class UnityOverlayScreenController : ComponentBase, IOverlayScreenController
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ITime _time;
        private bool _planeAdded;
        private bool _waiting;
        private float _waitLeft;

        public UnityOverlayScreenController(GameObjectBase gameObject, IResourceLoader resourceLoader, ITime time)
            : base(gameObject)
        {
            _resourceLoader = resourceLoader;
            _time = time;
            // Hides only the renderer. If no renderer exists yet, the setter does nothing.
            Visible = false;
        }

        public event Action UpdateTick;
        public event EventHandler WaitTimeReached;

        public bool Visible
        {
            set
            {
                var renderer = ((GameObject)GameObject.GameObjectImpl).GetComponent<Renderer>();

                if (renderer != null)
                {
                    renderer.enabled = value;
                }
            }
        }

        public void SetOverlayScreen(string materialPath)
        {
            // The plane is added only once, using the screen size at that first call; later calls
            // only swap materials.
            if (!_planeAdded)
            {
                GameObject.GetUtilities().AddSimplePlane(Screen.width, Screen.height);
                _planeAdded = true;
            }

            var renderer = GameObject.Component<IMeshRenderer>();
            var oldMaterial = renderer.Material;
            renderer.Material = _resourceLoader.LoadMaterial(materialPath);

            // The old material is disposed only after the new one is assigned, so the renderer
            // always has a material.
            if (oldMaterial != null)
            {
                oldMaterial.Dispose();
            }
        }

        /// <summary>
        /// A new wait replaces the one running.
        /// </summary>
        public void Wait(int milliseconds)
        {
            _waiting = true;
            // Milliseconds become seconds for the countdown, for example 1500 becomes 1.5.
            _waitLeft = milliseconds / 1000f;
        }

        public void StopWaiting()
        {
            _waiting = false;
        }

        protected override void Update()
        {
            if (UpdateTick != null)
            {
                UpdateTick();
            }

            // UpdateTick fires every frame whether or not a wait is running.
            if (!_waiting)
            {
                return;
            }

            _waitLeft -= _time.DeltaTime;

            // For example, 1.5 seconds with a DeltaTime of 0.5 reaches 0 on the third frame. The
            // flag is cleared before the event is raised, so a handler can start a new Wait.
            if (_waitLeft <= 0)
            {
                _waiting = false;
                WaitTimeReached.RaiseEvent(this, EventArgs.Empty);
            }
        }
    }
}
