/*
 * Shows the end-of-session 3D scene, or ends the session directly when no scene was created. The
 * constructor keeps the cameras and the server, session, loader and pause services, and it
 * switches the 2D camera off. Intro_State loads the scene on interaction 0. On interaction 1 it
 * either calls ExitGracefully or pauses, untags the 2D camera object and unloads the bundle.
 */
using Lanvania.Framework.ServerCommunication;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;

namespace SelvoVel.EndOfSession
{
	[ActivityVisibility(ReleaseLevel.GreenLight, ReleaseVisibility.CreateOnly)]
	public class EndOfSession : Activity3D
	{
		private ICameras _cameras;
		private readonly IServerCommunication _serverCommunication;
		private readonly ISessionData _sessionData;
		private readonly IActivityLoader _activityLoader;
		private readonly IPauseManager _pauseManager;

		/// <summary>
		/// These protected getters expose the injected services to subclasses; the class itself
		/// reads the fields directly.
		/// </summary>
		protected IServerCommunication test_serverCommunication
		{
			get
			{
				return _serverCommunication;
			}
		}

		protected ISessionData test_sessionData
		{
			get
			{
				return _sessionData;
			}
		}

		protected IPauseManager test_pauseManager
		{
			get
			{
				return _pauseManager;
			}
		}

		public EndOfSession(ActivityDependencies dependencies, ICameras cameras, IServerCommunication serverCommunication,
			ISessionData sessionData, IActivityLoader activityLoader, IPauseManager pauseManager)
			: base(dependencies)
		{
			_cameras = cameras;
			_serverCommunication = serverCommunication;
			_sessionData = sessionData;
			_activityLoader = activityLoader;
			_pauseManager = pauseManager;
			_cameras.Camera2D.DisableAudioListener();
			_cameras.Camera2D.Enabled = false;
		}

		[State(1)]
		public void Intro_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_nonSequencedActivity = true;
					LoadScene();
					NavBar.Disable();
					break;
				case 1:
					// A null Scene skips the pause, the untagging and the unload, and it leaves
					// through ExitGracefully instead.
					if (Scene == null) // The end of session scene bundle is missing or did not load correctly
					{
						ExitGracefully();
					}
					else
					{
						_pauseManager.Pause();

						_cameras.Camera2D.GameObject.tag = "Untagged";

						UnloadBundle();
					}
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		private void ExitGracefully()
		{
			// Order matters: the server first gets the stored end reason, then a warning is
			// logged, and only then does the loader go to the "Initial" activity.
			_serverCommunication.TerminateSession(_sessionData.EndOfSessionInfo.EndReason);
			LoggingManager.Warning("Missing asset bundle. Failing gracefully");
			_activityLoader.GetNextActivity("Initial", 0, true);
		}

		public override void LoadScene()
		{
			Scene = InitializeScene("EndOfSession");
		}
	}
}
