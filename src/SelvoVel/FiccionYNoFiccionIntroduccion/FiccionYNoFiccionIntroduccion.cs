/*
 * Runs a single-state intro sequence. A splash graphic is shown and held for a delay, then fades
 * while the video takes its place, and the video plays to completion before it is released. After
 * that, the navigation bar is hidden and a spoken instruction plays. The audio callbacks flash the
 * extended-help button while that instruction sounds.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Sprites;
using ValneRex.Event;
using SelvoVel.VocabDrop;

namespace SelvoVel.FiccionYNoFiccionIntroduccion
{
	/// <summary>
	/// This activity plays an introductory video about fiction and non-fiction.
	/// </summary>
	[ActivityVisibilityAttribute(ReleaseLevel.Internal, ReleaseVisibility.Hide),
	ProductFeatureAttribute(Product.LibroDos)]
	public class FiccionYNoFiccionIntroduccion : Activity
	{
		#region Constants
		protected const int ActivityState = 1;
		#endregion
		
		#region Members
		private IVideo _vid;
		private IAudio _instruct1;
		private IGraphic _splashScreen;
		#endregion

		#region Properties
		protected IVideo test_vid { get {return _vid;}}
		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		public FiccionYNoFiccionIntroduccion(ActivityDependencies dependencies) : base (dependencies) 
		{
		}

		[State(ActivityState)]
		public void State_PlayVideo()
		{
			// Each step moves on only after the previous step's WaitFor completes, and the
			// numbered cases follow Start in order. Any step past 4 calls RepeatInteraction.
			switch (StateManager.Interaction)
			{
				case (int)Interaction.Start:
					_vid = InitializeVideo("video", null, true);
					_instruct1 = InitializeAudio("letsGo", AudioType.Sfx, AudioRequirement.NotRequired, true);
					_splashScreen = InitializeGraphic("SplashScreen", null, false, true);
					break;
				case 1:
					_splashScreen.Location = Point.Origin;
					StateManager.WaitFor(Delay(2000, true));
					break;
				case 2:
					// The video is positioned before the splash fades, so it is already in place
					// as the splash disappears.
					_vid.Location = Point.Origin;
					_splashScreen.FadeOut(500, 0);
					break;
				case 3:
					StateManager.WaitFor(_vid.Play());
					break;
				case 4:
					_vid.Dispose();	// Free memory for additional activities.
					NavBar.EnableButton(NavBarButton.ExtendedHelp, false); //Disable after video, before narration.
					NavBar.LegacyShow(false, false);					
					EnableUserInput(15000, false);
					StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1, false));
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			var audioName = e.Audio.AudioName;

			// Matched by audio name, so only the letsGo instruction starts the flashing, and the
			// stop handler below ends it.
			if (audioName == "letsGo")
				NavBar.StartFlashing(NavBarButton.ExtendedHelp);					
		}
		
		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{
			var audioName = e.Audio.AudioName;
			
			if (audioName == "letsGo")
				NavBar.StopFlashing(NavBarButton.ExtendedHelp);
		}
	}
}
