/*
 * Plays one video and then asks the learner to finish, all inside a single [State] method that
 * StateManager re-enters once per interaction. FirstInteraction loads the video; later
 * interactions place and show it, wait for it to play, stop it and load the closing prompt, and
 * finally flash Let's Go and enable input.
 */
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.NotitasEducativas
{
	[ActivityVisibility(ReleaseLevel.Final, ReleaseVisibility.Public)]
	[ProductFeature(Product.LetsGoSpanish)]
	public class NotitasEducativas : Activity
	{
		protected const int ActivityState = 1;
		private IVideo _video;
		private IAudio _letsGoAudio;

		public NotitasEducativas(ActivityDependencies dependencies) : base(dependencies)
		{
		}

		/// <summary>
		/// Returns the loaded video, which is null until the first interaction of Activity_State.
		/// </summary>
		protected IVideo test_video { get { return _video; } }

		[State(ActivityState)]
		public void Activity_State()
		{
			switch (StateManager.Interaction)
			{
				case FirstInteraction:
					_video = base.InitializeVideo("video", null, true);
					break;

				case 1:
					// The video is placed at the origin before it becomes visible.
					_video.Location = Common.Point.Origin;
					_video.Visible = true;
					break;

				case 2:
					StateManager.WaitFor(_video.Play());
					break;
				
				case 3:
					_video.Stop();
					_letsGoAudio = InitializeAudio("NE_lets_go", AudioType.Instruction);
					break;

				case 4:
					// The prompt is not waited on, so Let's Go is enabled and flashing while the audio
					// plays.
					AudioManager.PlayInstruction(_letsGoAudio);
					NavBar.EnableButton(NavBarButton.LetsGo, false);
					NavBar.StartFlashing(NavBarButton.LetsGo);
					NavBar.LegacyShow(false);
					EnableUserInput();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
	}
}
