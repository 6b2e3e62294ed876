/*
 * Runs a single-state activity driven by StateManager.Interaction, which moves through
 * interactions 0 to 3. Interaction 0 creates the video, 1 shows and plays it and loads the
 * instruction audio, 2 plays that audio and sets up the microphone button, and 3 enables user
 * input.
 */
using SelvoVel.SilabasMusicales;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Sprites;
using ValneRex.Event;
using ValneRex.Framework;
using QuaviTix;

namespace SelvoVel.SilabasMusicales {
	[ActivitySequenceName("SílabasMusicales")]
	[ProductFeature(Product.PXP)]
	[ActivityVisibility(ReleaseLevel.Beta)]
	public class SilabasMusicales : Activity
	{
		#region Declarations

        IVideo _video;

        IAudio _letsGoAudio;
        

		// state names
		protected const int ActivityState = 1;

		#endregion

		#region Constructors
		public SilabasMusicales (ActivityDependencies dependencies) : base(dependencies)
		{
		}
		#endregion

		#region Methods

        protected IVideo test_video => _video;

		#endregion

		#region State Methods

		/********************* ACTIVITY ********************/
		[State(ActivityState)]
		public void Activity_State()
		{
			switch (StateManager.Interaction)
			{
				// state setup
				case 0:

                    _video = InitializeVideo("video", null, true);
					break;
				// introduction/starting the activity
				case 1:
                    _video.Location = new Point(0,0);
                    _video.Visible = true;

                    // The result of Play is handed to WaitFor, which gates when the next
                    // interaction runs.
                    StateManager.WaitFor(_video.Play());



                    // Loaded here, one interaction before it is used, so interaction 2 can play
                    // it.
                    _letsGoAudio = InitializeAudio("marisol_letsgo_esp",AudioType.Sfx,AudioRequirement.Mandatory,true);

					break;
				case 2:

					// The microphone button is disabled but made to flash while the instruction
					// plays.
					AudioManager.PlayInstruction(_letsGoAudio);
						NavBar.EnableButton(NavBarButton.MicrophoneButton,false);
                        NavBar.StartFlashing(NavBarButton.MicrophoneButton);
						NavBar.LegacyShow(false, false);
					
					break;

				case 3:
					EnableUserInput(15000);
					break;

					

				default:
					// Interactions past 3 repeat the current one instead of advancing.
					StateManager.RepeatInteraction();
					break;
			}
		}



		#endregion
	}


}
