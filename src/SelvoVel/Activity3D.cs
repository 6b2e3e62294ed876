using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Media;
using ValneRex.Sprites;
using UnityEngine;

namespace SelvoVel
{
	/// <summary>
	/// Base for activities whose content is a 3D scene; it waits in its own state until every
	/// registered IReady reports ready, then announces the scene.
	/// </summary>
	public abstract class Activity3D : Activity
	{
		protected const int WAIT_FOR_SCENE_READY_STATE = 32164;

		public event Action OnSceneReady;

		protected IScene Scene;
		protected IGraphic SplashScreen;
		private float _secondsWaitedFor;
		private readonly List<IReady> _thingsToWaitFor = new List<IReady>();

		protected Activity3D(ActivityDependencies dependencies)
			: base(dependencies)
		{
		}

		// subclasses must implement this method to load the Unity scene
		public abstract void LoadScene();

		// by default, unload the Unity scene as well
		protected virtual void UnloadBundle()
		{
			if (Scene != null)
				Scene.UnloadBundle();
		}

		protected void RaiseOnSceneReady()
		{
			OnSceneReady.RaiseAction();
		}

		// You can add an IReady instance here to make the activity wait for it's IsReady property before 
		// emitting the OnSceneReady event.
		public void RegisterIReady(IReady ready)
		{
			_thingsToWaitFor.Add(ready);
		}

		/// <summary>
		/// Subclasses jump here with GoToState after loading their scene; the odd number keeps it
		/// clear of their own state numbers.
		/// </summary>
		[State(WAIT_FOR_SCENE_READY_STATE)]
		public void Intro_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Wait for other things, normally the 3D scene
					var ready = true;

					if (_thingsToWaitFor.Count > 0)
					{
						for (int i = 0; i < _thingsToWaitFor.Count; i++)
						{
							ready &= _thingsToWaitFor[i].IsReady;
						}
					}
					else
					{
						// With nothing registered, readiness is never true, so the state only
						// leaves after the 10 second timeout.
						ready = false;
						// Time is counted only on this path, so registered parts that never become
						// ready keep the state repeating with no limit.
						_secondsWaitedFor += Time.deltaTime;
					}

					// Repeating holds interaction 0 until ready or the timeout passes; then it
					// moves on to 1.
					if (!ready && _secondsWaitedFor <= 10.0f)
						StateManager.RepeatInteraction();
					break;
				case 1:
					RaiseOnSceneReady();
					// Moves the splash off screen instead of removing it.
					SplashScreen.Location = new Point(-1000, -1000);
					UnloadBundle();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
	}
}
