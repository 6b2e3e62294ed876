/*
 * Runs a scripted tutorial on top of the story-listening activity that teaches a child how to read
 * one page of a book. Intro loads the book from a JSON file, builds the audio clips, plays a
 * splash video and then asks the child to press the highlighted word "We're". Each word press goes
 * through HowToReadAStory_Pressed into one of three ReadWord states, which speak the word and
 * highlight the next one, in the order We're, moving, today. After that, pressing three page
 * hotspots in turn goes through GraphicOnPressed into the Hotspot states, and the last of these
 * ends with the Let's Go prompt. _page and _currentHotspot are shared by the states and both press
 * handlers.
 */
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Factory;
using ValneRex.Sprites;

namespace SelvoVel.HowToReadAStory
{
    [ActivityVisibility(ReleaseLevel.PreAlpha, ReleaseVisibility.All)]
    [ProductFeature(Product.IDEAFluency)]
    public class HowToReadAStory : ListenToAStory.ListenToAStory
    {
        /// <summary>
        /// State ids for the word-reading and hotspot steps. The State attribute on each method
        /// binds it to one of these ids, and the press handlers move to it with GoToState.
        /// </summary>
        protected const int ReadWordState1 = 101;
        protected const int ReadWordState2 = 102;
        protected const int ReadWordState3 = 103;
        protected const int Hotspotstate1 = 104;
        protected const int Hotspotstate2 = 105;
        protected const int Hotspotstate3 = 106;
        private IVideo _splashScreen;
        private IPage _page;

        /// <summary>
        /// Index in _page.HotSpots of the hotspot the child must press next. ReadWord3 sets it to 0
        /// and GraphicOnPressed advances it.
        /// </summary>
        private int _currentHotspot;

        public HowToReadAStory(ActivityDependencies dependencies, IDateTime datetime, IBookFactory bookFactory, IDynamicDataProvider dynamicDataProvider)
            : base(dependencies, bookFactory, dynamicDataProvider)
        {
        }

        /// <summary>
        /// Steps 0 to 4 run as successive interactions. Any other value repeats the current
        /// interaction.
        /// </summary>
        public override void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    const string filepath = "BookDynamicData/HowToReadAStory/HowToReadAStory.json";
                    // BookData is loaded before the factory call because it is passed to Create.
                    BookData = _dynamicDataProvider.LoadJsonFile<BookData>(filepath);
                    AddMediaFromAnotherMediaSet("Books_Global");
                    // Touch screens get touch mode. The video-hint flag is added in either case.
                    var bookType = IsTouchScreen ? BookOperations.BookTouchScreenMode : BookOperations.None;
                    bookType |= BookOperations.BookDisableVideoHintIfNotStartable;
                    // Its pages make their hotspots (the pictures the tutorial has pressed) only
                    // when the book is asked to.
                    bookType |= BookOperations.DownloadHotspots;
                    _book = _bookFactory.Create(DataSet, bookType, PageVisibilityOptions.VisiblePages, BookSegment.Narration, true,
                        BookData, MediaSet, 1f, null, 0);

                    // Waiting on book creation lets case 1 and later steps use _book and its
                    // pages.
                    StateManager.WaitFor(_book.CreateBook());
                    _splashScreen = InitializeVideo("SplashScreen");
                    break;
                case 1:
                    StateManager.RegisterInterruptible(_book);
                    _book.UserPageTurnEnabled = false;
                    // The keys are the names looked up later. The loop adds Instruct1 to
                    // Instruct5. The key "we'er" holds the "we're" clip, so ReadWord1 must use
                    // that exact key.
                    _audio = new Dictionary<string, IAudio>();
                    for (int i = 1; i <= 5; i++)
                    {
                        var audioKey = "Instruct" + i;
                        _audio.Add(audioKey, InitializeAudio(audioKey));
                    }
                    _audio.Add("we'er", InitializeAudio("we're"));
                    _audio.Add("moving", InitializeAudio("moving"));
                    _audio.Add("today", InitializeAudio("today"));
                    _audio.Add("LetsGo", InitializeAudio("LetsGo"));
                    _audio.Add("IntroAudio", InitializeAudio("IntroAudio"));

                    _splashScreen.Location = new Point(0, 0);
                    // Only the splash video is waited on. IntroAudio is started without WaitFor,
                    // so it plays alongside the video.
                    StateManager.WaitFor(_splashScreen.Play());

                    AudioManager.Play(_audio["IntroAudio"]);
                    break;
                case 2:
                    // The tutorial page is the one at index 1. Its hotspots are disabled here so
                    // that only SetupHotspot turns them on later, one at a time.
                    _page = _book.Pages[1];
                    _page.DisableHotSpots();

                    // The splash video is disposed here, once it has finished playing in case 1.
                    _splashScreen.Dispose();
                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct1"]));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct3"]));
                    break;
                case 4:
                    // The handler is attached once here and detached in the "today" case. Word
                    // presses therefore lead to states only during the three word steps.
                    _page.TextBoxes[1].Pressed += HowToReadAStory_Pressed;
                    AddHighlight("We're");
                    EnableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct5"]));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Input is disabled first so that a second press can't start another state while the word
        /// clip plays. Step 1 then moves the highlight to "moving". ReadWord2 and ReadWord3 follow
        /// the same pattern.
        /// </summary>
        [State(ReadWordState1)]
        public void ReadWord1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_audio["we'er"]));
                    break;
                case 1:
                    // CleanText removes the old selectable phrase, so the word just read can't be
                    // pressed again.
                    CleanText();
                    AddHighlight("moving");
                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct5"]));
                    break;
                case 2:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ReadWordState2)]
        public void ReadWord2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_audio["moving"]));
                    break;
                case 1:
                    CleanText();
                    AddHighlight("today");
                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct5"]));
                    break;
                case 2:
                    EnableUserInput(); 
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// After "today" no new word is highlighted. This state plays Instruct2 and then arms
        /// hotspot 0.
        /// </summary>
        [State(ReadWordState3)]
        public void ReadWord3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_audio["today"]));
                    break;
                case 1:
                    CleanText();
                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct2"]));
                    break;
                case 2:
                    // The prompt is waited on, but hotspot 0 and input are enabled in the same
                    // step. The child can therefore press the hotspot while Instruct5 plays.
                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct5"]));
                    _currentHotspot = 0;
                    SetupHotspot(_currentHotspot);
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Pauses 1000 ms with input off, then arms the hotspot at _currentHotspot, which
        /// GraphicOnPressed has already advanced. For example, pressing hotspot 0 enters this state
        /// and sets the index to 1, so step 1 arms hotspot 1.
        /// </summary>
        [State(Hotspotstate1)]
        public void Hotspot1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 1:
                    SetupHotspot(_currentHotspot);
                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct5"]));
                    break;
                case 2:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Hotspotstate2)]
        public void Hotspot2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 1:
                    SetupHotspot(_currentHotspot);
                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct5"]));
                    break;
                case 2:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state is reached after hotspot index 2 is pressed. _currentHotspot is 3 by then,
        /// and no further hotspot is armed.
        /// </summary>
        [State(Hotspotstate3)]
        public void Hotspot3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 1:
                    // The final state shows the nav bar and Let's Go button while the closing prompt
                    // plays. Let's Go flashes with LetsGo, and the timeout is 15000 ms, which is 15
                    // seconds.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false);

                    StateManager.WaitFor(AudioManager.Play(_audio["Instruct4"]));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_audio["LetsGo"]));
                    TimeOutManager.Start(15000);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    break;
                case 3:
                    EnableUserInput();
                    // Input comes back and flashing stops only once step 3 runs, after the LetsGo
                    // clip.
                    NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Each call adds one subscription to the graphic. GraphicOnPressed removes that
        /// subscription when the graphic is pressed.
        /// </summary>
        private void SetupHotspot(int index)
        {
            var hotSpot = _page.HotSpots[index];
            hotSpot.Enable();
            hotSpot.Graphic._Highlight();
            hotSpot.Graphic.Pressed += GraphicOnPressed;
        }

        private void GraphicOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // The hotspot is read from _currentHotspot rather than from sender. This relies on
            // only the armed hotspot carrying the subscription.
            var hotSpot = _page.HotSpots[_currentHotspot];
            hotSpot.Disable();
            hotSpot.Graphic.Visible = false;
            hotSpot.Graphic.Pressed -= GraphicOnPressed;
            // Index 0, 1 and 2 map to the three hotspot states. Any higher index changes no state.
            switch (_currentHotspot)
            {
                case 0:
                    StateManager.GoToState(Hotspotstate1);
                    break;
                case 1:
                    StateManager.GoToState(Hotspotstate2);
                    break;
                case 2:
                    StateManager.GoToState(Hotspotstate3);
                    break;
            }
            // The increment comes after GoToState, so the next state's SetupHotspot call sees the
            // following index.
            _currentHotspot++;
        }

        private void HowToReadAStory_Pressed(object sender, ChoicePressEventArgs e)
        {
            // The pressed phrase is highlighted before the switch. A press whose text doesn't
            // match one of the three exact, case-sensitive strings changes no state.
            _page.TextBoxes[1].HighlightPhrase(e.ChoicePressed, 1);
            switch (e.ChoicePressed)
            {
                case "We're":
                    StateManager.GoToState(ReadWordState1);
                    break;
                case "moving":
                    StateManager.GoToState(ReadWordState2);
                    break;
                case "today":
                    // Detaching before leaving keeps any later text presses from reaching this
                    // handler.
                    _page.TextBoxes[1].Pressed -= HowToReadAStory_Pressed;
                    StateManager.GoToState(ReadWordState3);
                    break;
            }
        }

        /// <summary>
        /// Clears every highlight and selectable phrase in text box 1, so AddHighlight can then
        /// leave just one word pressable.
        /// </summary>
        private void CleanText()
        {
            _page.TextBoxes[1].UnHighlightAllText();
            _page.TextBoxes[1].RemoveAllSelectablePhrases();
        }

        /// <summary>
        /// Makes the word a selectable phrase in text box 1 and highlights it. Its text must match
        /// a case in HowToReadAStory_Pressed.
        /// </summary>
        private void AddHighlight(string word)
        {
            _page.TextBoxes[1].AddSelectablePhrase(word, 1, true, false);
            _page.TextBoxes[1].HighlightPhrase(word, 1);
        }
    }
}
