/*
 * Runs the WaterfallCity scene as a non-sequenced activity, with the 2D camera and its audio
 * listener switched off. Interaction 0 creates the scene and disables the nav bar, interaction 1
 * unloads the scene bundle, and any later interaction repeats.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Media;

namespace SelvoVel.WaterfallCity
{
	[ActivityVisibility(ReleaseLevel.GreenLight, ReleaseVisibility.CreateOnly)]
	public class WaterfallCity : Activity
	{
		private IScene _scene; 
		public bool LevelCompleted;

		public WaterfallCity(ActivityDependencies dependencies, ICameras cameras)
			: base(dependencies)
		{
			cameras.Camera2D.DisableAudioListener();
			cameras.Camera2D.Enabled = false;
		}

		[State(1)]
		public void Intro_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_nonSequencedActivity = true;
					_scene = InitializeScene("WaterfallCity");
					NavBar.Disable();
					break;
				case 1:
					_scene.UnloadBundle();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
	}
}
