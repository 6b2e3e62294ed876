/*
 * Sets up the avatar customization activity: it shows a splash graphic, loads the 3D scene and
 * then hands control to the scene-ready wait state inherited from Activity3D. The 2D camera is not
 * disabled here. It is switched to depth-only with its audio listener off.
 */
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;

namespace SelvoVel.AvatarCustomization
{
	[ActivityVisibility(ReleaseLevel.QualityAssurance, ReleaseVisibility.CreateOnly)]
	public class AvatarCustomization : Activity3D
	{
		public AvatarCustomization(ActivityDependencies dependencies, ICameras cameras)
			: base(dependencies)
		{
			cameras.Camera2D.SwitchToDepthOnly();
			cameras.Camera2D.DisableAudioListener();
		}

		[State(1)]
		public void Intro_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Display splash
					SplashScreen = InitializeGraphic("SplashScreen", null, false, true);
					_nonSequencedActivity = true;
					NavBar.Disable();
					break;
				case 1:
					SplashScreen.Resize(800, 600);
					SplashScreen.Location = Point.Origin;
					// Load Scene
					LoadScene();
					// Wait for Scene Ready
					StateManager.GoToState(WAIT_FOR_SCENE_READY_STATE);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		public override void LoadScene()
		{
			Scene = InitializeScene("AvatarCustomization");
		}
	}
}
