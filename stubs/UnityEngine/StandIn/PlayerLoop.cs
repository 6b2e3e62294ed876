// Stand-in for Unity 5's player loop (UnityEngine.StandIn.PlayerLoop): the host runs the scene one frame at a time, sets the launch URL and the mouse state and typed text that Input reports, and sees when the program asks to quit.
namespace UnityEngine.StandIn
{
    public static class PlayerLoop
    {
        /// <summary>
        /// Runs one frame of deltaTime seconds: advances Time and Input, sends Start to behaviours
        /// that have not had it, Update to active enabled ones, steps coroutines and invokes, then
        /// destroys what is due.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.NextFrame();
            var behaviours = SceneTree.ActiveBehaviours();
            foreach (var behaviour in behaviours)
            {
                if (!behaviour._started && !behaviour._destroyed && behaviour.isActiveAndEnabled)
                {
                    behaviour.SendStart();
                }
            }
            foreach (var behaviour in behaviours)
            {
                if (behaviour._started && !behaviour._destroyed && behaviour.isActiveAndEnabled)
                {
                    Messages.Send(behaviour, "Update", null);
                }
            }
            foreach (var behaviour in SceneTree.ActiveBehaviours())
            {
                behaviour.RunCoroutinesAndInvokes();
            }
            SceneTree.ProcessDestroys();
        }

        /// <summary>
        /// Sets Application.absoluteURL, the URL the player was launched with.
        /// </summary>
        public static void SetAbsoluteUrl(string url)
        {
            Application.absoluteURL = url;
        }

        /// <summary>
        /// True once the program has called Application.Quit.
        /// </summary>
        public static bool QuitRequested
        {
            get { return Application._quitRequested; }
        }

        /// <summary>
        /// Sets Input.mousePosition (screen pixels, origin at the bottom left).
        /// </summary>
        public static void SetMousePosition(Vector3 position)
        {
            Input.mousePosition = position;
        }

        /// <summary>
        /// Holds (true) or releases (false) a mouse button (0 left, 1 right, 2 middle); the next
        /// frame reports it as down or up. A click is: hold, run a frame, release, run a frame.
        /// </summary>
        public static void SetMouseButton(int button, bool held)
        {
            Input._held[button] = held;
        }

        /// <summary>
        /// Types the text: the next frame reports it as Input.inputString ('\n' is Enter).
        /// </summary>
        public static void TypeText(string text)
        {
            Input._typed = text;
        }
    }
}
