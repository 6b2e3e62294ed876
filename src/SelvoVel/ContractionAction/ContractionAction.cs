/*
 * Runs as a single state across successive interactions. It first creates the video and the spoken
 * instruction, then plays the video from the origin. Next it ties the speaker button's flashing to
 * the instruction audio, then plays that audio and turns on user input. Any later interaction
 * repeats.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.ContractionAction
{
    [ProductFeature(Product.All)]
    [ActivityVisibility(ReleaseLevel.Committed, ReleaseVisibility.All)]
    public class ContractionAction : Activity
    {
		protected const int PlayVid = 1;
		
		private IVideo _contractVid;
		private IAudio _letsGo;
		
        public ContractionAction(ActivityDependencies dependencies) : base(dependencies)
        {
		}
		
		protected IVideo test_video
		{
			get {return _contractVid;}
		}
		

		/// <summary>
		/// Binds this method to the PlayVid state value.
		/// </summary>
		[State(PlayVid)]
		public void PlayVid_State1()
		{
			// Later cases use the assets created in case 0, so the interactions must run in order.
			switch (StateManager.Interaction)
			{
				// First interaction
				case 0:
				{
					// Initialize assets
					_contractVid = InitializeVideo("Contraction_Vid", null, true);
					_letsGo = InitializeAudio("lets_go", AudioType.InstructionsLong,AudioRequirement.Mandatory, true);
				}
                break;
				
				// Second
				case 1:
				{
					_contractVid.Location =Point.Origin;
					StateManager.WaitFor(_contractVid.Play());
				}
				break;
				case 2:
				{
					NavBar.EnableButton(NavBarButton.SpeakerButton, false);
					// These handlers are attached before case 3 plays the audio, so the button
					// flashes for the whole instruction.
					_letsGo.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.SpeakerButton);
      				_letsGo.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.SpeakerButton);
				}
				break;
				case 3:
				{
					NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo, false));
					
                    EnableUserInput(15000, false);
				}
				break;
				default:
					// Interactions past 3 repeat.
					StateManager.RepeatInteraction();
					break;
			}
		}
		}
		

}
