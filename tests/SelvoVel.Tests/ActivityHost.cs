using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using QuaviTix;
using UnityEngine;
using UnityEngine.StandIn;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The program as the player builds it: the "InjectionRoot" scene object with the
    /// ClientInstaller, the global media loaded, then activities made by ActivityFactory and run
    /// one Unity frame at a time. One host serves all the framework tests, as one scene serves the
    /// program; each test disposes its activity, as ActivityContainer does, and the host leaves an
    /// empty scene.
    /// </summary>
    public class ActivityHost : IDisposable
    {
        public const float FrameSeconds = 0.05f;

        private ActivityFactory _activityFactory;
        private DiContainer _container;

        public ActivityHost()
        {
            var root = new GameObject("InjectionRoot");
            root.AddComponent<ClientInstaller>();
            var container = root.AddComponent<CompositionRoot>().Container;
            // As in ActivityContainer: ActivityFactory takes the global media set when it is made,
            // so it is resolved once that media has loaded.
            container.Resolve<GlobalMediaContainer>().DownloadGlobalMediaAndPrepareStubs()
                .ContinueWith(task => _activityFactory = container.Resolve<ActivityFactory>());
            _container = container;
        }

        /// <summary>
        /// Creates the activity as ActivityContainer does and starts it as its orchestrator does.
        /// </summary>
        public Activity Start(string activityName, int dataSet = 0)
        {
            StopAudioLeftPlaying();
            Persistent.NextActivity = activityName;
            Persistent.DataSet = dataSet;
            var activity = _activityFactory.Create(activityName, dataSet).Result;
            activity.StartActivityProcessing();
            return activity;
        }

        /// <summary>
        /// Runs the test on the activity; then, as ActivityContainer does at an activity's end, the
        /// activity is disposed and the sprites made while it ran go with it.
        /// </summary>
        public void Run(string activityName, int dataSet, Action<Activity> test)
        {
            var layoutManager = _container.Resolve<ILayoutManager>();
            var spritesBefore = new HashSet<ISprite>(layoutManager.Sprites);
            using (var activity = Start(activityName, dataSet))
            {
                test(activity);
            }
            foreach (var sprite in layoutManager.Sprites.Where(sprite => sprite.ParentSprite == null && !spritesBefore.Contains(sprite)).ToList())
            {
                sprite.Dispose();
            }
        }

        /// <summary>
        /// A test activity, given the dependencies ActivityFactory builds for EndOfProduct.
        /// </summary>
        public T Start<T>(Func<ActivityDependencies, T> create) where T : Activity
        {
            StopAudioLeftPlaying();
            Persistent.NextActivity = "EndOfProduct";
            var made = _activityFactory.Create("EndOfProduct", 0).Result;
            var dependencies = (ActivityDependencies)typeof(Activity).GetField("_dependencies", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(made);
            var activity = create(dependencies);
            activity.StartActivityProcessing();
            return activity;
        }

        /// <summary>
        /// As the reward screen does between activities: an instruction an earlier test's activity
        /// left playing would hold the next activity's steps and input back.
        /// </summary>
        private void StopAudioLeftPlaying()
        {
            _container.Resolve<IAudioManager>().InterruptAllAudio();
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                PlayerLoop.RunFrame(FrameSeconds);
            }
        }

        /// <summary>
        /// Runs frames spread over real time (page turns, recordings and timers run on the clock)
        /// until the condition holds or the seconds have passed.
        /// </summary>
        public void RunUntil(Func<bool> condition, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Frames(1);
                Thread.Sleep(5);
            }
        }

        /// <summary>
        /// A left click at a stage point (800 by 600 from the top left) through the stand-in's mouse.
        /// </summary>
        public void Click(Point point)
        {
            MoveMouse(point);
            PlayerLoop.SetMouseButton(0, true);
            Frames(1);
            PlayerLoop.SetMouseButton(0, false);
            Frames(1);
        }

        /// <summary>
        /// Moves the stand-in's mouse to a stage point (800 by 600 from the top left).
        /// </summary>
        public void MoveMouse(Point point)
        {
            PlayerLoop.SetMousePosition(new Vector3((float)(point.X * Screen.width / 800), (float)(Screen.height - point.Y * Screen.height / 600), 0));
        }

        /// <summary>
        /// Leaves an empty scene: destroys every root object the program made.
        /// </summary>
        public void Dispose()
        {
            foreach (var transform in UnityEngine.Object.FindObjectsOfType<Transform>())
            {
                if (transform != null && transform.parent == null)
                {
                    UnityEngine.Object.DestroyImmediate(transform.gameObject);
                }
            }
        }
    }
}
