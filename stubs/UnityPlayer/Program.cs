// Stand-in for the Unity player: it makes the main scene's root objects ("2D Camera", "ActivityContainer", then "InjectionRoot" with
// ClientInstaller and CompositionRoot), which get Awake as they are added, then runs one frame after another (Start
// comes with the first) until the program calls Application.Quit or standard input ends. Its argument is the launch URL,
// Application.absoluteURL. Each line "x y" of standard input is a click of the left mouse button at that point of the
// 800 by 600 window, counted from its top left; a line "drag x1 y1 x2 y2" holds the button down at the first point, moves
// the mouse to the second over a few frames and lets it go there; a line "type <text>" types the text into the focused
// field and presses Enter.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;
using Zenject;

namespace UnityPlayer
{
    public static class Program
    {
        private const float FrameSeconds = 1f / 30f;

        /// <summary>
        /// The frames a drag takes to move the mouse from its first point to its second.
        /// </summary>
        private const int DragFrames = 30;

        /// <summary>
        /// Unity's longest frame: a slower one advances the game's time by this much only.
        /// </summary>
        private const float MaximumFrameSeconds = 1f / 3f;

        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static TimeSpan _lastFrame = TimeSpan.Zero;

        public static void Main(string[] args)
        {
            LoadScene(args.Length > 0 ? args[0] : null);

            // Input is read apart from the frames, so waiting for a line does not hold them up.
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            while (!PlayerLoop.QuitRequested && !lines.IsCompleted)
            {
                string line;
                if (lines.TryTake(out line))
                {
                    if (line.StartsWith("type ", StringComparison.Ordinal))
                    {
                        Type(line.Substring(5));
                    }
                    else if (line.StartsWith("drag ", StringComparison.Ordinal))
                    {
                        Drag(line.Substring(5));
                    }
                    else
                    {
                        Click(line);
                    }
                }
                else
                {
                    RunFrame();
                }
            }
        }

        /// <summary>
        /// Sets the launch URL, if there is one, and makes the main scene's root objects; returns
        /// "InjectionRoot".
        /// </summary>
        public static GameObject LoadScene(string absoluteUrl)
        {
            if (absoluteUrl != null)
            {
                PlayerLoop.SetAbsoluteUrl(absoluteUrl);
            }

            // The scene's 2D camera shows the 800 by 600 stage, one world unit a pixel.
            new GameObject("2D Camera").AddComponent<Camera>().orthographicSize = Screen.height / 2f;

            // CompositionRoot injects the scene's behaviours in its Awake, so ActivityContainer must
            // be there first, and ClientInstaller before CompositionRoot.
            new GameObject("ActivityContainer").AddComponent<ActivityContainer>();
            var injectionRoot = new GameObject("InjectionRoot");
            injectionRoot.AddComponent<ClientInstaller>();
            injectionRoot.AddComponent<CompositionRoot>();
            return injectionRoot;
        }

        /// <summary>
        /// Holds the button down for a frame at the point, then lets it go for a frame. A line that
        /// is not two numbers is ignored.
        /// </summary>
        public static void Click(string line)
        {
            var numbers = Numbers(line);
            if (numbers == null || numbers.Length != 2)
            {
                return;
            }

            MoveMouse(numbers[0], numbers[1]);
            PlayerLoop.SetMouseButton(0, true);
            RunFrame();
            PlayerLoop.SetMouseButton(0, false);
            RunFrame();
        }

        /// <summary>
        /// Holds the button down for a frame at the first point, moves the mouse to the second
        /// over a few frames with the button held, then lets it go there for a frame. A line that
        /// is not four numbers is ignored.
        /// </summary>
        public static void Drag(string line)
        {
            var numbers = Numbers(line);
            if (numbers == null || numbers.Length != 4)
            {
                return;
            }

            MoveMouse(numbers[0], numbers[1]);
            PlayerLoop.SetMouseButton(0, true);
            RunFrame();
            for (var frame = 1; frame <= DragFrames; frame++)
            {
                MoveMouse(numbers[0] + (numbers[2] - numbers[0]) * frame / DragFrames, numbers[1] + (numbers[3] - numbers[1]) * frame / DragFrames);
                RunFrame();
            }
            PlayerLoop.SetMouseButton(0, false);
            RunFrame();
        }

        /// <summary>
        /// The line's numbers, or null if one of its words is not a number.
        /// </summary>
        private static float[] Numbers(string line)
        {
            var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var numbers = new float[parts.Length];
            for (var i = 0; i < parts.Length; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
                {
                    return null;
                }
            }
            return numbers;
        }

        /// <summary>
        /// Puts the mouse at the point of the window, counted from its top left.
        /// </summary>
        private static void MoveMouse(float x, float y)
        {
            // Unity counts the mouse position from the bottom left.
            PlayerLoop.SetMousePosition(new Vector3(x, Screen.height - y, 0f));
        }

        /// <summary>
        /// Types the text and Enter in one frame.
        /// </summary>
        public static void Type(string text)
        {
            PlayerLoop.TypeText(text + "\n");
            RunFrame();
        }

        /// <summary>
        /// Runs a frame that advances the game's time by the real time since the last one, as
        /// Unity's frames do, then waits for the rest of a thirtieth of a second.
        /// </summary>
        public static void RunFrame()
        {
            var start = _clock.Elapsed;
            var frameSeconds = _lastFrame == TimeSpan.Zero ? FrameSeconds : (float)(start - _lastFrame).TotalSeconds;
            _lastFrame = start;
            PlayerLoop.RunFrame(Math.Min(frameSeconds, MaximumFrameSeconds));
            var rest = TimeSpan.FromSeconds(FrameSeconds) - (_clock.Elapsed - start);
            if (rest > TimeSpan.Zero)
            {
                Thread.Sleep(rest);
            }
        }
    }
}
