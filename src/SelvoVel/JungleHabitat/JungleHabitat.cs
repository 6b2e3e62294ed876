/*
 * Loads the JungleHabitat scene through the Activity3D LoadScene override and unloads its bundle
 * on the next interaction, with the 2D camera and its audio listener off. Unlike
 * AvatarCustomization, it never enters the scene-ready wait state.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;

namespace SelvoVel.JungleHabitat
{
	[ActivityVisibility(ReleaseLevel.QualityAssurance, ReleaseVisibility.CreateOnly)]
	public class JungleHabitat : Activity3D
	{
		private ICameras _cameras;
		
		public JungleHabitat(ActivityDependencies dependencies, ICameras cameras)
			: base(dependencies)
		{
			_cameras = cameras;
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
					// Resetting the tag to Unity's default means lookups by the camera object's
					// earlier tag no longer find it.
					_cameras.Camera2D.GameObject.tag = "Untagged";

					UnloadBundle();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		public override void LoadScene()
		{
			Scene = InitializeScene("JungleHabitat");
		}
	}
}
