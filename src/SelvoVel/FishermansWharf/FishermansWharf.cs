/*
 * Runs the FishermansWharf scene as a non-sequenced activity with a background music track. The
 * constructor switches off the 2D camera and its audio listener and keeps the dynamic data and
 * previous-activity providers. Interaction 0 loads the track and the scene and disables the nav
 * bar, and interaction 1 plays the track and unloads the bundle.
 */
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.FishermansWharf
{
	[ActivityVisibility(ReleaseLevel.GreenLight, ReleaseVisibility.CreateOnly)]
	public class FishermansWharf : Activity
	{
		private readonly IDynamicDataProvider _dynamicDataProvider;
		private readonly IPreviousActivityData _previousActivityData;
		private IScene _scene;
		private IAudio _backgroundMusic;

		public FishermansWharf(ActivityDependencies dependencies,
			ICameras cameras, IDynamicDataProvider dynamicDataProvider,
			IPreviousActivityData previousActivityData)
			: base(dependencies)
		{
			cameras.Camera2D.DisableAudioListener();
			cameras.Camera2D.Enabled = false;
			_dynamicDataProvider = dynamicDataProvider;
			_previousActivityData = previousActivityData;
		}

		[State(1)]
		public void Intro_State()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					_nonSequencedActivity = true;
					_backgroundMusic = InitializeAudio("Wharf_Song", AudioType.Music, AudioRequirement.Optional, true);
					_scene = InitializeScene("FishermansWharf");
					NavBar.Disable();
					break;
				case 1:
					// The track loaded in interaction 0 starts only here, just before the scene
					// bundle is unloaded.
					AudioManager.PlaySfx(_backgroundMusic, 0.5f, true, false);
					_scene.UnloadBundle();
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
	}
}
