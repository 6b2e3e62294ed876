/*
 * Runs an interactive book activity as a state machine: StateManager re-enters each [State] method
 * once per interaction, and WaitFor holds the next interaction until the given operation finishes.
 * The constructor picks a BookMode from DataSet, and CreateBook builds the book through the
 * factory, then moves to either the record-mode instructions or ReadPage. In recording mode each
 * page is read without highlighting, then the learner records (RecordingStarted, ended by the Stop
 * button or the maximum timer), may replay the take (PlayRecording), and the take is stored when
 * the page turns or Let's Go is pressed. The counters _recordingAttempts and _recordingPlaybacks
 * decide which buttons come back on after each step.
 */
using System;
using SelvoVel.DecodableBooks;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.MisPrimerosLibritos
{
	[ProductFeature(Product.LetsGoSpanish)]
	[ActivityVisibility(ReleaseLevel.Final, ReleaseVisibility.Public)]
	public class MisPrimerosLibritos : Activity
	{
		/// <summary>
		/// State ids used by the [State] attributes and by every GoToState call in this class to
		/// move between the methods below.
		/// </summary>
		protected const int CreateBookState = 1;
		protected const int ReadPageState = 2;
		protected const int RecordModeInstructionsState = 3;
		protected const int EnableRecordingState = 4;
		protected const int RecordingStartedState = 5;
		protected const int RecordingFinishedState = 6;
		protected const int PlayRecordingState = 7;
		protected const int RecordInstructionState = 8;

		/// <summary>
		/// Passed to the book factory when the book is created.
		/// </summary>
		private const string DynamicDataPath = "MisPrimerosLibritos/MisPrimerosLibritos";
		private readonly IBookFactory _bookFactory;
		private IAudio _turnPageAudio;
		private IAudio _turnPageAudioShort;
		private IAudio _letsGo;
		private IAudio _gmpl1;
		private IAudio _gmpl2;
		private IAudio _gmpl3;
		private IAudio _gmpl4;
		private IAudio _gmpl5;
		private IAudio _gmpl6;
		private IAudio _gmpl7;
		private IAudio _gmpl8;
		private IAudio _gmpl9;
		private IAudio _gmpl10;
		private IGraphic _background;

		/// <summary>
		/// Assigned to Book.Location by SetupRecordMode.
		/// </summary>
		private readonly Point _bookLocationForRecordMode = new Point(22, 22);
		protected IBook Book;
		/// <summary>
		/// Fixed at construction; it chooses the prompt set, the book operations and the factory's
		/// float argument, and decides whether the recording states run at all.
		/// </summary>
		protected readonly BookMode BookMode;
		protected RecordButtonPanel ButtonPanel;
		/// <summary>
		/// Takes recorded on the current page: reset to 0 when EnableRecording turns Record on, and
		/// incremented by StopOnButtonClickEvent; Record is re-offered only while it is below 2.
		/// </summary>
		private int _recordingAttempts;
		/// <summary>
		/// Playbacks of the latest take: reset in RecordingStarted and incremented in
		/// PlayRecording; Play is re-offered only while it is below 2.
		/// </summary>
		private int _recordingPlaybacks;
		/// <summary>
		/// Created anew for each take in RecordingStarted, and stopped and disposed in
		/// StopOnButtonClickEvent.
		/// </summary>
		private IActivityTimer _maximumRecordingTimer;
		/// <summary>
		/// Prompt sequence built by RecordInstruction or PlayRecording and set back to null once it
		/// has been played.
		/// </summary>
		private AudioSequence _sequence;

		#region Create the Book

		public MisPrimerosLibritos(ActivityDependencies dependencies, IBookFactory bookFactory)
			: base(dependencies)
		{
			_bookFactory = bookFactory;
			// DataSet is read as a book number, so 28 gives Recording, while 22 or any unlisted
			// number gives Traditional.
			BookMode = GetBookMode(DataSet);
		}

		[State(CreateBookState)]
		public void CreateBook()
		{
			switch (StateManager.Interaction)
			{
				case FirstInteraction:
					InitializeMedia();
					break;

				case 1:
					// For example, a recording book on a touch screen gets NoAudioNavigation |
					// BlinkingPageTurnIndicatorOnLeft.
					BookOperations bookOperation = BookMode == BookMode.Recording ? BookOperations.NoAudioNavigation : BookOperations.All;
					bookOperation = IsTouchScreen ? bookOperation | BookOperations.BlinkingPageTurnIndicatorOnLeft : bookOperation;

					// The float argument is 0.8 only for Decodable mode and 1 otherwise.
					Book = _bookFactory.Create
					(
						DataSet,
						bookOperation,
						PageVisibilityOptions.ShowLeftRightBorders, // Always show borders for Spanish book MPL;
						BookSegment.All,
						true,
						DynamicDataPath,
						MediaSet,
						BookMode == BookMode.Decodable ? 0.8f : 1,
						null,
						0
					);

					// Subscribed before the book is created, so every page turn is routed to
					// BookOnPageTurned.
					Book.PageTurned += BookOnPageTurned;
					if(BookMode == BookMode.Recording)
					{
						// SetupRecordMode draws on Book.BookSprite, so it has to run after the
						// factory call.
						SetupRecordMode();
					}
					StateManager.WaitFor(Book.CreateBook());
					break;

				case 2:
					// Registered only after book creation has completed, in the interaction that
					// follows the wait.
					StateManager.RegisterInterruptible(Book);
					StateManager.GoToState(BookMode == BookMode.Recording ? RecordModeInstructionsState : ReadPageState);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

		#region Book Interactions

		[State(ReadPageState)]
		public void ReadPage()
		{
			switch (StateManager.Interaction)
			{
				case FirstInteraction:
					// Page 0 gets audio only, and recording mode overrides both cases with no
					// highlighting at all.
					AudioHighlightOption audioHighlightOption = AudioHighlightOption.HighlightTextAndSprites;
					if (Book.CurrentPage == 0)
					{
						audioHighlightOption = AudioHighlightOption.AudioOnly;
					}

					if (BookMode == BookMode.Recording)
					{
						audioHighlightOption = AudioHighlightOption.None;
					}

					StateManager.WaitFor(Book.ReadCurrentPage(audioHighlightOption));
					break;

				case 1:
					// On the last page of a read-aloud book the Let's Go button becomes the way to
					// finish.
					if (Book.CurrentPage == Book.HighestAvailablePage && BookMode != BookMode.Recording)
					{
						NavBar.EnableButton(NavBarButton.LetsGo, false);
						StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
					}
					else if (Book.CurrentPage == 0)
					{
						// On page 0 of any book the turn-page prompt plays.
						StateManager.WaitFor(AudioManager.PlayInstruction(_turnPageAudio));
					}
					break;

				case 2:
					// On page 0 a recording book waits for a page turn like a read-aloud book;
					// from page 1 onward it moves on to recording instead.
					if (BookMode == BookMode.Recording && Book.CurrentPage > 0)
						StateManager.GoToState(EnableRecordingState);
					else
						EnableUserInput();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion

		// For MPL, the way we were playing these instructions were two instructions, that are overlapping. 1st instruction first part, then the
		// 2nd instruction, then the rest of the 1st instruction.
		[State(RecordModeInstructionsState)]
		public void RecordModeInstructions()
		{
			// FirstInteraction loads GMPL_1 to GMPL_10, and each later interaction plays the next
			// prompt while it flashes the button that prompt goes with.
			switch (StateManager.Interaction)
			{
				case FirstInteraction:
					_gmpl1 = InitializeAudio("GMPL_1", AudioType.Instruction);
					_gmpl2 = InitializeAudio("GMPL_2", AudioType.Instruction);
					_gmpl3 = InitializeAudio("GMPL_3", AudioType.Instruction);
					_gmpl4 = InitializeAudio("GMPL_4", AudioType.Instruction);
					_gmpl5 = InitializeAudio("GMPL_5", AudioType.Instruction);
					_gmpl6 = InitializeAudio("GMPL_6", AudioType.Instruction);
					_gmpl7 = InitializeAudio("GMPL_7", AudioType.Instruction);
					_gmpl8 = InitializeAudio("GMPL_8", AudioType.Instruction);
					_gmpl9 = InitializeAudio("GMPL_9", AudioType.Instruction);
					// These handlers flash Record whenever GMPL_9 plays inside a RecordInstruction
					// sequence.
					_gmpl9.Started += (sender, args) => ButtonPanel.Record.Button.StartFlashing();
					_gmpl9.Stopped += (sender, args) => ButtonPanel.Record.Button.StopFlashing();
					_gmpl10 = InitializeAudio("GMPL_10", AudioType.Instruction);
					break;

				case 1:
					StateManager.WaitFor(AudioManager.Play(_gmpl1));
					break;

				case 2:
					StateManager.WaitFor(AudioManager.Play(new AudioSequence(_gmpl2, _gmpl3)));
					break;

				case 3:
					// These handlers stay attached, so later plays of _gmpl4 in EnableRecording
					// also flash Record.
					_gmpl4.Started += (sender, args) => ButtonPanel.Record.Button.StartFlashing();
					_gmpl4.Stopped += (sender, args) => ButtonPanel.Record.Button.StopFlashing();
					StateManager.WaitFor(AudioManager.Play(_gmpl4));
					break;

				case 4:
					// Stop flashes through GMPL_5, then Play flashes through GMPL_7.
					ButtonPanel.Stop.Button.StartFlashing();
					StateManager.WaitFor(AudioManager.Play(_gmpl5));
					break;

				case 5:
					ButtonPanel.Stop.Button.StopFlashing();
					ButtonPanel.Play.Button.StartFlashing();
					StateManager.WaitFor(AudioManager.Play(_gmpl7));
					break;

				case 6:
					ButtonPanel.Play.Button.StopFlashing();
					StateManager.WaitFor(AudioManager.Play(new AudioSequence(_gmpl6, _gmpl8)));
					break;

				case 7:
					// Ends at ReadPage, which on page 0 waits for the learner to turn the page.
					StateManager.GoToState(ReadPageState);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(EnableRecordingState)]
		public void EnableRecording()
		{
			switch (StateManager.Interaction)
			{
				case FirstInteraction:
					// The record prompt plays only on page 1; later pages go straight to enabling
					// Record.
					if (Book.CurrentPage == 1)
						StateManager.WaitFor(AudioManager.Play(_gmpl4));
					break;

				case 1:
					_recordingAttempts = 0;
					ButtonPanel.Record.Enable();
					// A repeat of the instruction replays the record prompt.
					AudioManager.SetLastInstruction(_gmpl4);
					// The page stays locked until a take has been played back, when PlayRecording
					// unlocks it on every page but the last.
					Book.UserPageTurnEnabled = false;
					EnableUserInput();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(RecordingStartedState)]
		public void RecordingStarted()
		{
			switch (StateManager.Interaction)
			{
				case FirstInteraction:
					// Let's Go is disabled and other audio is cut so the recording captures only
					// the learner.
					NavBar.DisableButton(NavBarButton.LetsGo);
					AudioManager.InterruptAllAudio();
					DisableUserInput();
					_recordingPlaybacks = 0;

					if (RecordingManager.HasPermission())
					{
						// The allowance grows with the page's text: for 10 words it is 8000 + 10 *
						// 800 = 16000. The timer starts only in interaction 2.
						_maximumRecordingTimer = InitializeActivityTimer(8000 + Book.CurrentPageWordCount * 800, MaximumRecordingTimer);
						// The take is named by CreateRawAudioName, so book 11, page 3 is recorded
						// as "113".
						RecordingManager.Start(CreateRawAudioName(Book.Number, Book.CurrentPage));
						ButtonPanel.Disable();
					}
					else
					{
						// This will force an exit and let the product handle the audio permission issue.
						LetsGo();
					}

					break;

				case 1:
					// With 10 words the wait is 1000 + 10 * 200 = 3000 before Stop is offered.
					StateManager.WaitFor(Delay(1000 + Book.CurrentPageWordCount * 200));
					break;

				case 2:
					ButtonPanel.Stop.Enable();
					// The maximum timer counts only from here, after the delay above.
					_maximumRecordingTimer.Start();
					EnableUserInput();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(RecordingFinishedState)]
		public void RecordingFinished()
		{
			switch (StateManager.Interaction)
			{
				case FirstInteraction:
					
					// The first take on page 1, before any playback, goes to the guided
					// RecordInstruction prompts; every other take only offers Play, and only while
					// fewer than 2 playbacks have happened.
					if (Book.CurrentPage == 1 && _recordingPlaybacks == 0 && _recordingAttempts == 1)
					{
						StateManager.GoToState(RecordInstructionState);
					}
					else 
					{
						if (_recordingPlaybacks < 2)
						{
							AudioManager.SetLastInstruction(_gmpl7);
							ButtonPanel.Play.Enable();
						}
					}
					EnableUserInput();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(RecordInstructionState)]
		public void RecordInstruction()
		{
			switch (StateManager.Interaction)
			{
				case FirstInteraction:
					DisableUserInput();
					// From RecordingFinished this runs with 1 attempt and 0 playbacks: Play is
					// enabled with GMPL_7 queued, Record is disabled, and no turn-page or Let's Go
					// prompt is added.
					_sequence = new AudioSequence();
					if (_recordingPlaybacks < 2)
					{
						ButtonPanel.Play.Enable();
						_sequence.Audios.Add(_gmpl7);
						if (_recordingAttempts >= 2 && _recordingPlaybacks > 0)
						{
							_sequence.Audios.Add(_gmpl10);
						}
					}
					else
					{
						ButtonPanel.Play.Disable();
					}

					if (_recordingAttempts < 2 && _recordingPlaybacks > 0)
					{
						ButtonPanel.Record.Enable();
						_sequence.Audios.Add(_gmpl9);
						_sequence.Audios.Add(_gmpl10);
					}
					else
					{
						ButtonPanel.Record.Disable();
					}

					if (_recordingPlaybacks > 0)
					{
						if (Book.CurrentPage < Book.HighestAvailablePage)
						{
							_sequence.Audios.Add(_turnPageAudio);
						}
						else
						{
							// On the last page Let's Go is enabled, and the nav bar is shown when
							// IsShowing is false or null.
							NavBar.EnableButton(NavBarButton.LetsGo, false);
							if (!(NavBar.IsShowing ?? false))
							{
								NavBar.LegacyShow(false, false);
							}
							_sequence.Audios.Add(_letsGo);
						}
					}
					break;

				case 1:
					StateManager.WaitFor(AudioManager.PlayInstruction(_sequence));
					break;

				case 2:
					// Cleared so that PlayRecording's third interaction does not replay this
					// sequence.
					_sequence = null;
					EnableUserInput();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		[State(PlayRecordingState)]
		public void PlayRecording()
		{
			switch (StateManager.Interaction)
			{
				case FirstInteraction:
					AudioManager.InterruptAllAudio();
					ButtonPanel.Disable();
					DisableUserInput();
					break;

				case 1:
					StateManager.WaitFor(RecordingManager.PlayRecording(CreateRawAudioName(Book.Number, Book.CurrentPage)));
					// The count rises once playback of the take has been handed to WaitFor.
					_recordingPlaybacks++;
					break;

				case 2:
					// Together these limits allow at most 2 takes per page and 2 playbacks per
					// take.
					if (_recordingAttempts < 2)
					{
						ButtonPanel.Record.Enable();
					}

					if (_recordingPlaybacks < 2)
					{
						ButtonPanel.Play.Enable();
					}

					// Any page but the last unlocks page turning; the last page instead queues the
					// Let's Go prompt.
					if (Book.CurrentPage < Book.HighestAvailablePage)
					{
						Book.UserPageTurnEnabled = true;
					}
					else
					{
						NavBar.EnableButton(NavBarButton.LetsGo, false);
						if (!(NavBar.IsShowing ?? false))
						{
							NavBar.LegacyShow(false, false);
						}
						_sequence = new AudioSequence();
						_sequence.Audios.Add(_letsGo);
					}
					break;

				case 3:
					// Plays only a sequence that is non-null and non-empty.
					if (_sequence != null && _sequence.Audios.Count > 0)
						StateManager.WaitFor(AudioManager.PlayInstruction(_sequence));
					break;

				case 4:
					// The repeat instruction follows position: Let's Go on the last page, blinking
					// arrows with the silent "emptyaudio" effect on a touch screen, and otherwise
					// the turn-page prompt.
					if(Book.CurrentPage >= Book.HighestAvailablePage)
					{
						AudioManager.SetLastInstruction(_letsGo);
					}
					else if (IsTouchScreen) 
					{
						Book.StartBlinkingPageTurnIndicators();
						AudioManager.SetLastInstruction(InitializeAudio("emptyaudio", AudioType.Effect));
					}
					else
					{
						AudioManager.SetLastInstruction(_turnPageAudio);
					}
					_sequence = null;
					EnableUserInput();
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		#region Event Handling

		public override void OnLetsGoButton()
		{
			// The current page's take is stored before the base handler runs.
			if (BookMode == BookMode.Recording)
				StoreCurrentDecodablePageRecording(Book.CurrentPage);

			base.OnLetsGoButton();
		}

		public override void TimedOut(int timedOutTimes)
		{
			// Outside recording mode, after the cover page the repeat becomes the short turn-page
			// prompt.
			if (Book.CurrentPage > 0 && BookMode != BookMode.Recording)
			{
				AudioManager.SetLastInstruction(_turnPageAudioShort);
			}

			base.TimedOut(timedOutTimes);
		}

		/// <summary>
		/// Each prompt drives a visual cue for as long as it plays: turn-page prompts blink the
		/// page arrows, finish prompts flash Let's Go.
		/// </summary>
		public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
		{
			// The names cover both prompt sets chosen in InitializeMedia: MPL_1 and MPL_2 or
			// GMPL_11 and GMPL_12 are the turn-page prompts, while MPL_3 or GMPL_13 is the Let's
			// Go prompt.
			switch (e.Audio.AudioName)
			{
				case "MPL_1":
				case "MPL_2":
				case "GMPL_11":
				case "GMPL_12":
					Book.StartBlinkingPageTurnIndicators();
					break;
				case "MPL_3":
				case "GMPL_13":
					NavBar.StartFlashing(NavBarButton.LetsGo);
					break;
			}

			base.AudioManager_AudioStarted(sender, e);
		}

		public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
		{
			// Ends the cue that AudioManager_AudioStarted began for the same prompt.
			switch (e.Audio.AudioName)
			{
				case "MPL_1":
				case "MPL_2":
				case "GMPL_11":
				case "GMPL_12":
					Book.StopBlinkingPageTurnIndicators();
					break;
				case "MPL_3":
				case "GMPL_13":
					NavBar.StopFlashing(NavBarButton.LetsGo);
					break;
			}

			base.AudioManager_AudioStopped(sender, e);
		}

		private void BookOnPageTurned(object sender, PageTurnedEventArgs pageTurnedEventArgs)
		{
			// In recording mode every control is locked and the page named by the event's
			// CurrentPage is stored; ReadPage then starts over.
			DisableUserInput();
			if (BookMode == BookMode.Recording)
			{
				Book.UserPageTurnEnabled = false;
				ButtonPanel.Play.Disable();
				ButtonPanel.Record.Disable();
				StoreCurrentDecodablePageRecording(pageTurnedEventArgs.CurrentPage);
			}
			StateManager.GoToState(ReadPageState);
		}


		private void MaximumRecordingTimer(object sender, ActivityTimerEventArgs args)
		{
			// Expiry goes through the same stop path as the Stop button; the handler does not use
			// its arguments, so it gets nulls.
			DisableUserInput();
			StopOnButtonClickEvent(null, null);
		}

		#endregion

		#region Helper methods
		private void StoreCurrentDecodablePageRecording(int pageToStore)
		{
			// Page 0 and pages beyond HighestAvailablePage are skipped, so nothing is stored for
			// them.
			if (pageToStore > 0 && pageToStore <= Book.HighestAvailablePage)
			{
				var recordingInfo = new RecordingInfo()
				{
					RawAudioData = RecordingManager.GetRawAudioData(CreateRawAudioName(Book.Number, pageToStore)),
					RecordingName = GetRecordingName(Book.Number, pageToStore)
				};
				StoreRecordings(new[] { recordingInfo });

				// The stored info drops its reference to the raw audio data.
				recordingInfo.RawAudioData = null;
			}
		}

		//If we're looking at Spanish 'Mis Primeros Libritos', we call it Repaso
		private string GetRecordingName(int bookNumber, int pageIndex)
		{
			// Book 28, page 3 gives "Repaso 3[3]"; book 22 or any unlisted number leaves the value
			// null, so page 3 gives "Repaso Unknown[3]".
			int? repasoBookNumber = null;
			const string prefix = "Repaso";

			switch (bookNumber)
			{
				case 11:
					repasoBookNumber = 1;
					break;
				case 16:
					repasoBookNumber = 2;
					break;
				case 28:
					repasoBookNumber = 3;
					break;
				case 29:
					repasoBookNumber = 4;
					break;
				case 21:
					repasoBookNumber = 5;
					break;
				case 30:
					repasoBookNumber = 6;
					break;
				case 31:
					repasoBookNumber = 7;
					break;
				case 32:
					repasoBookNumber = 8;
					break;
				case 33:
					repasoBookNumber = 9;
					break;
				case 27:
					repasoBookNumber = 10;
					break;

				// our non-spanish books, return the name as the product does.
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
					break;
			}
			return repasoBookNumber.HasValue ? string.Format("{0} {1}[{2}]", prefix, repasoBookNumber, pageIndex) : string.Format("{0} Unknown[{1}]", prefix, pageIndex);
		}

		private void StopOnButtonClickEvent(object sender, EventArgs eventArgs)
		{
			// Each stop counts as one attempt, and the timer is disposed here because
			// RecordingStarted makes a new one for the next take.
			RecordingManager.Stop();
			_recordingAttempts++;
			ButtonPanel.Disable();
			_maximumRecordingTimer.Stop();
			_maximumRecordingTimer.Dispose();
			StateManager.GoToState(RecordingFinishedState);
		}

		private string CreateRawAudioName(int bookNumber, int pageIndex)
		{
			// Joins the numbers with no separator: book 11, page 3 gives "113".
			return bookNumber + pageIndex.ToString();
		}
		#endregion

		#region Media and Design

		public BookMode GetBookMode(int bookNum)
		{
			// The Recording numbers are the same ones GetRecordingName maps to Repaso 1 through
			// 10.
			switch (bookNum)
			{
				case 11:
				case 16:
				case 21:
				case 27:
				case 28:
				case 29:
				case 30:
				case 31:
				case 32:
				case 33:
					return BookMode.Recording;
				case 22:
				case 23:
				case 24:
				case 25:
				case 26:
					return BookMode.Traditional;
				default:
					return BookMode.Traditional;
			}
		}


		public void InitializeMedia()
		{
			// The names chosen here are the ones that the audio start and stop handlers match.
			if (BookMode == BookMode.Recording)
			{
				_turnPageAudio = InitializeAudio("GMPL_11", AudioType.Instruction);
				_turnPageAudioShort = InitializeAudio("GMPL_12", AudioType.Instruction);
				_letsGo = InitializeAudio("GMPL_13", AudioType.Instruction);
			}
			else
			{
				_turnPageAudio = InitializeAudio("MPL_1", AudioType.Instruction);
				_turnPageAudioShort = InitializeAudio("MPL_2", AudioType.Instruction);
				_letsGo = InitializeAudio("MPL_3", AudioType.Instruction);
			}
		}

		public void SetupRecordMode()
		{
			// The background stays hidden until the panel is built, then both are shown together.
			_background = InitializeGraphic("background", Book.BookSprite, false, true);
			_background.Location = new Point(-21, -22);
			_background.Visible = false;

			// We are using Leo instead of Rosy for the MPL books
			ButtonPanel = new RecordButtonPanel
			(
				Factory.GraphicFactory,
				StateManager,
				MediaSet,
				new Point(654, 65),
				Point.Origin,
				Book.BookSprite,
				yOffset: 115
			);
			// Record and Play move the state machine, while Stop calls the shared stop path
			// directly.
			ButtonPanel.Record.ButtonClickEvent += (sender, args) => StateManager.GoToState(RecordingStartedState);
			ButtonPanel.Stop.ButtonClickEvent += StopOnButtonClickEvent;
			ButtonPanel.Play.ButtonClickEvent += (sender, args) => StateManager.GoToState(PlayRecordingState);
			ButtonPanel.Visible = false;
			// The panel starts disabled; EnableRecording turns Record on later.
			ButtonPanel.Disable();

			Book.Location = _bookLocationForRecordMode;
			_background.Visible = true;
			ButtonPanel.Visible = true;
		}
		#endregion
	}
}
