/*
 * Runs a touch-screen lesson on the five vowels, driven by a state machine: each method tagged
 * with a State attribute is entered by StateManager.GoToState and picks its current step from
 * StateManager.Interaction. The flow runs Intro, then ShowVowels (banner, video, letter choice),
 * then MeetLetter and OptionSelected for each tapped letter, FinishQuestion, and finally the
 * LetsGo state. Press handlers for the letters and answer boxes are the only way from one state
 * into the next letter's question; before switching state they store the chosen letter, question
 * number and audio clips in fields. _lettersToSelect is the shared record of which vowels are
 * left, and DataSet chooses between the short, long and mixed media sets.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.PresentingVowels
{
    /// <summary>
    /// Activity that steps through the vowels a, e, i, o and u; it is registered for the Prls
    /// product and marked Hidden at the Development release level.
    /// </summary>
    [ProductFeature(Product.Prls)]
    [ActivityVisibility(ReleaseLevel.Development, ReleaseVisibility.Hidden)]
    public class PresentingVowels : Activity
    {
        //Constants that represent the 'state' of the activity.
        protected const int IntroState = 10, ShowVowelsState = 20, MeetLetterState = 30, OptionSelectedState = 40,
                            FinishQuestionState = 50, LetsGoState = 60;

        /// <summary>
        /// Dataset data, built by the constructor only when DataSet is below 3; for any other
        /// DataSet it stays null.
        /// </summary>
        private readonly PresentingVowelsData _presentingVowelsData;

        //Media - Sprites
        private IGraphic _splashScreen, _background, _backgroundText, _vowelBanner, _option1, _option2, _option3, _option1Hi,
                          _option2Hi, _option3Hi, _answerBox1, _answerBox2, _answerBox3, _a, _e, _i, _o, _u,
                          _chosenLetterGraphic;

        //Media - Audios
        private IAudio _instruct1, _instruct2, _instruct3, _instruct4, _instruct5, _instruct6, _instruct7, _instruct8, _instruct9,
                        _instruct10, _instruct26, _instruct27, _instruct28, _instruct29, _instruct30,
                        _instruct31, _instruct32, _instruct33, _instruct49, _letsGo, _intro1, _intro2, _intro3, _intro4, _intro5,
                        _intro6, _intro7, _intro8, _intro9, _intro10, _intro11, _intro12, _intro13, _intro14, _intro15, _intro16, _intro17,
                        _intro18, _intro19, _intro20, _openingLetterIntro, _closingLetterIntro, _chosenLetterSound, _chosenAnswerAudio;

        //Media - Video
        private IVideo _vowelVideo;

        //Misc Variables
        private readonly Point _option1Loc = new Point(50, 400),
                              _option2Loc = new Point(300, 400),
                              _option3Loc = new Point(550, 400);

        /// <summary>
        /// Stage position the chosen letter had inside the banner before it was pulled out, so
        /// FinishQuestion can send it back to the same place.
        /// </summary>
        private Point _letterBannerLocation;

        /// <summary>
        /// Index 1 to 5 of the tapped vowel (a = 1 … u = 5); it is pasted into asset names such as
        /// "Q3Target1Graphic".
        /// </summary>
        private int _questionNumber;
        /// <summary>
        /// Asset name of the answer clip for the last tapped box, for example "Q2Target3Audio";
        /// OptionSelected loads it.
        /// </summary>
        private string _chosenAnswerString;

        /// <summary>
        /// Vowels not yet chosen; each letter handler removes its own letter, and FinishQuestion
        /// moves on to LetsGo once this list is empty.
        /// </summary>
        private List<IGraphic> _lettersToSelect;

        /// <summary>
        /// Dataset data is requested only when DataSet is below 3, the same condition used across
        /// the states to pick dataset-specific media.
        /// </summary>
        public PresentingVowels(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // DataSet 3 (the mixed set) never reaches this provider call.
            if (DataSet < 3)
            {
                _presentingVowelsData = (new PresentingVowelsDataProvider(DynamicDataProvider)).GetDatasetData
                    (DataSet);
            }
        }


        /// <summary>
        /// First state: loads all media, shows the splash screen, and plays the opening instruction
        /// before ShowVowels.
        /// </summary>
        [State(IntroState)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Initialise and load media.       
                    // Every sprite, audio clip and the video must exist before any later step or
                    // state touches them.
                    LoadMedia();
                    break;

                case 1: //Move splashscreen and play instruction.
                    _splashScreen.Location = Point.Origin;
                    // For DataSet 3 nothing is awaited here, so only the splash screen is shown
                    // before ShowVowels.
                    if (DataSet < 3)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    break;
                case 2:
                    StateManager.GoToState(ShowVowelsState);
                    break;
                default:
                    // You should ignore or repeat the interaction instead of resetting the counter. Reset might introduce a race condition bug.
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// Replaces the splash with the background, slides the vowel banner in, plays the dataset
        /// video, then opens the letters for tapping; DataSet 3 leaves for LetsGo right after the
        /// video.
        /// </summary>
        [State(ShowVowelsState)]
        public void ShowVowels()
        {
            switch (StateManager.Interaction)
            {
                case 0: // if this is reset, it will reset the splashscreen animation.
                    // The splash is disposed here, so running this step again would fail on the
                    // disposed sprite instead of replaying it.
                    _splashScreen.Dispose();
                    // _backgroundText is created in LoadMedia only for DataSet 1 and 2, so it is
                    // placed only when DataSet is below 3.
                    if ( DataSet < 3)
                    {
                        _backgroundText.Location = Point.Origin;
                    }
                    // The banner's x of 400 minus half its width centres it on an 800-wide stage,
                    // and a y of minus its height puts it fully above the top edge, ready to slide
                    // down; a 600-wide banner, for example, starts at (100, -height).
                    _background.Location = Point.Origin;

                    //Set banner to top.
                    _vowelBanner.Location = new Point(400 - _vowelBanner.Width / 2,
                        0 - _vowelBanner.Height);
                    break;

                case 1:
                    // Each dataset gets its own instruction; any DataSet outside 1 to 3 falls back
                    // to the DataSet 1 clip.
                    switch (DataSet)
                    {
                        case 1:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                            break;
                        case 2:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct26));
                            break;
                        case 3:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct49));
                            break;
                        default:
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                            break;
                    }

                    // The letters are made children of the banner before they are laid out, so
                    // their positions are relative to the banner and they move down with it.
                    SetLettersParent((_vowelBanner));
                    EvenlyDistributeLetters();
                    // The slide ends at y = 0 with the same centred x, so the banner only moves
                    // down, over a duration of 1500.
                    _vowelBanner.MoveTo(new Point(400 - _vowelBanner.Width / 2, 0), 1500f);
                    break;

                case 2: //Show the new video
                    // The video is resized to the full 800 by 600 stage; the centring below then
                    // works out to (400 - 400, 300 - 300) = (0, 0).
                    _vowelVideo.Resize(800, 600, false);
                    _vowelVideo.Location = new Point(400 - (_vowelVideo.Width / 2),
                                                300 - (_vowelVideo.Height / 2));

                    StateManager.WaitFor(_vowelVideo.Play());
                    break;

                case 3:
                    if (DataSet < 3)
                    {
                        _backgroundText.Dispose();
                    }
                    // The video and the intro text are used only once, so they are released before
                    // the letter choice starts.
                    _vowelVideo.Dispose();
                    // For the mixed dataset the lesson ends here, with no letter selection.
                    if (DataSet == 3)
                        StateManager.GoToState(LetsGoState);
                    else
                        StateManager.WaitFor(AudioManager.PlayInstruction((DataSet > 1) ? _instruct27 : _instruct3));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4));
                    // Only letters still in _lettersToSelect are highlighted; on the first pass
                    // that is all five.
                    HighlightSelectableLetters();
                    break;

                case 5:
                    EnableSelectableLetters();
                    _vowelBanner.Enable(); // so that the banner is 'tap-able'
                    EnableUserInput(15000);
                    break;

                default:
                    // You should ignore or repeat the interaction instead of resetting the counter. Reset might introduce a race condition bug.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Brings the tapped letter to the centre, loads the three picture options for its
        /// question, and lays them out in the answer boxes before reading the question aloud.
        /// </summary>
        [State(MeetLetterState)]
        public void MeetLetter()
        {
            switch (StateManager.Interaction)
            {
                // The asset names come from _questionNumber, which the letter handler set; for 'o'
                // (4) they are "Q4Target1Graphic" and so on. Each option and its highlight is made
                // a child of its answer box.
                case 0:
                    //Load Graphics relevant to the question
                    _option1 = InitializeGraphic("Q" + _questionNumber + "Target1Graphic", _answerBox1, false, true);
                    _option2 = InitializeGraphic("Q" + _questionNumber + "Target2Graphic", _answerBox2, false, true);
                    _option3 = InitializeGraphic("Q" + _questionNumber + "Target3Graphic", _answerBox3, false, true);

                    _option1Hi = InitializeGraphic("Q" + _questionNumber + "Target1HighlightGraphic", _answerBox1, false, true);
                    _option2Hi = InitializeGraphic("Q" + _questionNumber + "Target2HighlightGraphic", _answerBox2, false, true);
                    _option3Hi = InitializeGraphic("Q" + _questionNumber + "Target3HighlightGraphic", _answerBox3, false, true);

                    //Move the letter after initializing new graphics.
                    _letterBannerLocation =
                        new Point(_chosenLetterGraphic.Location.X + _vowelBanner.Location.X,
                            _chosenLetterGraphic.Location.Y + _vowelBanner.Y);
                    // Detaching the letter from the banner lets it move freely over the whole
                    // stage.
                    _chosenLetterGraphic.ChangeParentTo(null);

                    // The target centres the letter on the 800 by 600 stage at (400, 300).
                    _chosenLetterGraphic.MoveTo(new Point(400 - (_chosenLetterGraphic.Width / 2),
                                                  300 - (_chosenLetterGraphic.Height / 2)), 900);
                    break;


                case 1:
                    // All three options take half of _answerBox1's size; the three boxes come from
                    // the same "AnswerBox" asset.
                    _option1.Resize(_answerBox1.Width / 2, _answerBox1.Height / 2);
                    _option2.Resize(_answerBox1.Width / 2, _answerBox1.Height / 2);
                    _option3.Resize(_answerBox1.Width / 2, _answerBox1.Height / 2);

                    // Highlight versions are scaled by 0.74 rather than fitted to the box.
                    _option1Hi.Resize(0.74, true);
                    _option2Hi.Resize(0.74, true);
                    _option3Hi.Resize(0.74, true);

                    StateManager.WaitFor(AudioManager.PlayInstruction(_openingLetterIntro)); // Play that letter 
                    break;

                case 2: // Pause for a bit so the letter 'sits' at the middle for a moment
                    StateManager.WaitFor(Delay(1500));
                    break;

                case 3:
                    // The boxes are only shown here; FinishQuestion hides them again after each
                    // question.
                    ShowAnswerBoxes();

                    // The boxes sit 250 apart at x 50, 300 and 550 along y 400.
                    _answerBox1.Location = _option1Loc;
                    _answerBox2.Location = _option2Loc;
                    _answerBox3.Location = _option3Loc;
                    _option1.CenterRegPoint(false, true);
                    _option2.CenterRegPoint(false, true);
                    _option3.CenterRegPoint(false, true);

                    _option1Hi.CenterRegPoint(false, true);
                    _option2Hi.CenterRegPoint(false, true);
                    _option3Hi.CenterRegPoint(false, true);

                    //Turn off highlighted sprites
                    _option1Hi.Visible = false;
                    _option2Hi.Visible = false;
                    _option3Hi.Visible = false;


                    // Box midpoint minus box location gives an offset inside the parent box; a 200
                    // by 150 box at (50, 400) with midpoint (150, 475) gives (100, 75), its centre
                    // in local terms.
                    _option1.Location = _answerBox1.GetMidPoint() - _answerBox1.Location;
                    _option2.Location = _answerBox2.GetMidPoint() - _answerBox2.Location;
                    _option3.Location = _answerBox3.GetMidPoint() - _answerBox3.Location;

                    _option1Hi.Location = _answerBox1.GetMidPoint() - _answerBox1.Location;
                    _option2Hi.Location = _answerBox2.GetMidPoint() - _answerBox2.Location;
                    _option3Hi.Location = _answerBox3.GetMidPoint() - _answerBox3.Location;

                    // The question clip depends on the dataset and is followed by the letter's own
                    // sound, which the letter handler chose.
                    AudioSequence question = InitializeAudioSequence(new[]
                        {
                            (DataSet > 1) ? _instruct28 : _instruct5, // Then read out question
                            _chosenLetterSound
                        });
                    StateManager.WaitFor(AudioManager.PlayInstruction(question));
                    break;


                case 4:
                    // All three boxes are enabled again here, including ones that were disabled
                    // while answering the previous letter.
                    EnableAnswerBoxes();
                    EnableUserInput(15000);
                    break;

                default:
                    // You should ignore or repeat the interaction instead of resetting the counter. Reset might introduce a race condition bug.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the clip for the tapped picture, then either waits for another pick or finishes
        /// the question once all three boxes have been used.
        /// </summary>
        [State(OptionSelectedState)]
        public void OptionSelected()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A fresh clip is loaded for every pick, named by the option handler, for
                    // example "Q1Target2Audio".
                    _chosenAnswerAudio = InitializeAudio(_chosenAnswerString, AudioType.Effect, AudioRequirement.ReadWrite);
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.Play(_chosenAnswerAudio));
                    break;

                case 2:
                    StateManager.WaitFor(Delay(1500)); //Wait to read the selected answer before moving on.
                    break;

                case 3:
                    // Each option handler disables its own box, so this holds only after all three
                    // pictures have been tapped.
                    if(_answerBox1.IsEnabled == false 
                        && _answerBox2.IsEnabled == false 
                        && _answerBox3.IsEnabled == false)
                    StateManager.GoToState(FinishQuestionState);
                    break;

                case 4:
                    EnableUserInput(15000);
                    break;

                default:
                    // You should ignore or repeat the interaction instead of resetting the counter. Reset might introduce a race condition bug.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Clears the finished question, returns the letter to the banner, and either ends the
        /// lesson or offers the remaining letters again.
        /// </summary>
        [State(FinishQuestionState)]
        public void FinishQuestion()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Hide answer boxes
                    HideAnswerBoxes();


                    //Delete graphics for answer box
                    _option1Hi.Dispose();
                    _option2Hi.Dispose();
                    _option3Hi.Dispose();

                    //Delete graphics for answer boxes
                    _option1.Dispose();
                    _option2.Dispose();
                    _option3.Dispose();

                    StateManager.WaitFor(AudioManager.PlayInstruction(_closingLetterIntro));

                    // The letter slides back to the stage position saved in MeetLetter while the
                    // closing clip plays.
                    _chosenLetterGraphic.MoveTo(_letterBannerLocation, 1500);
                    // The letter stays disabled, and since it has left _lettersToSelect,
                    // EnableSelectableLetters will not turn it back on.
                    _chosenLetterGraphic.Disable();
                    break;

                case 1:
                    // Check if remaining letters to select
                    if (_lettersToSelect.Count < 1) StateManager.GoToState(LetsGoState);
                    break;

                case 2:
                    // These steps repeat ShowVowels' last two, but now only for the letters that
                    // are left.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct4)); // Play Instruction 
                    HighlightSelectableLetters(); // Highlight letters
                    break;

                case 3:
                    EnableSelectableLetters(); // So the letters are 'tap-able'
                    _vowelBanner.Enable(); // So that the banner is 'tap-able'
                    EnableUserInput(15000);
                    break;

                default:
                    // You should ignore or repeat the interaction instead of resetting the counter. Reset might introduce a race condition bug.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Final state: blocks further Let's Go taps, plays the closing clip, and turns user input
        /// back on.
        /// </summary>
        [State(LetsGoState)]
        public void MyLetsGo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    NavBar.EnableButton(NavBarButton.LetsGo, false); // Let's GO! should not be allowed to tap multiple times
                    // LegacyShow is called with both flags false.
                    NavBar.LegacyShow(false, false);

                    // The clip's name is "LetsGo", which makes AudioManager_AudioStarted highlight
                    // the Let's Go button for as long as it plays.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
                    break;

                case 1:
                    EnableUserInput(15000);
                    break;

                default:
                    // You should ignore or repeat the interaction instead of resetting the counter. Reset might introduce a race condition bug.
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        // Custom methods
        private void LoadMedia()
        {
            // Every sprite starts at whatever location the framework gives it; the states move
            // each one into place when it is needed.
            _splashScreen = InitializeGraphic("SplashScreen");
            _background = InitializeGraphic("Background");
            // Only DataSet 1 and 2 have intro text; any other DataSet leaves _backgroundText null.
            switch (DataSet)
            {
                case 1://1 means short vowel and long vowel are seperate
                    _backgroundText = InitializeGraphic("Background_SV");
                    break;
                case 2:
                    _backgroundText = InitializeGraphic("Background_LV");
                    break;
                default:
                    break;
            }
            
            _vowelBanner = InitializeGraphic("Banner");

            // Three separate instances of the same asset, each wired below to its own handler so a
            // press identifies its slot.
            _answerBox1 = InitializeGraphic("AnswerBox");
            _answerBox2 = InitializeGraphic("AnswerBox");
            _answerBox3 = InitializeGraphic("AnswerBox");

            // Loading the video here means ShowVowels only has to size and play it.
            SetVowelVideo();// Set intro video depending on dataset

            _answerBox1.Pressed += Option1OnPressed;
            _answerBox2.Pressed += Option2OnPressed;
            _answerBox3.Pressed += Option3OnPressed;

            _a = InitializeGraphic("Vowel_a"); //'a'
            _e = InitializeGraphic("Vowel_e"); // 'e'
            _i = InitializeGraphic("Vowel_i"); // 'i'
            _o = InitializeGraphic("Vowel_o"); // 'o'
            _u = InitializeGraphic("Vowel_u"); // 'u'

            // Each highlight sprite is created with its letter as parent, so it moves with the
            // letter; Highlight and Unhighlight work through it.
            _a.HighlightSprite = InitializeGraphic("Vowel_a_hi", _a);  //'a'
            _e.HighlightSprite = InitializeGraphic("Vowel_e_hi", _e);  // 'e'
            _i.HighlightSprite = InitializeGraphic("Vowel_i_hi", _i);  // 'i'
            _o.HighlightSprite = InitializeGraphic("Vowel_o_hi", _o);  // 'o'
            _u.HighlightSprite = InitializeGraphic("Vowel_u_hi", _u);  // 'u'

            // The letters themselves also stay in their fields, because layout, disabling and
            // unhighlighting always cover all five whatever is left in this list.
            _lettersToSelect = new List<IGraphic> { _a, _e, _i, _o, _u };

            AddLetterPressEvents();
              
            //Audio
            _instruct1 = InitializeAudio("Instruct1", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct2 = InitializeAudio("Instruct2", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct3 = InitializeAudio("Instruct3", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct4 = InitializeAudio("Instruct4", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct5 = InitializeAudio("Instruct5", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct6 = InitializeAudio("Instruct6", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct7 = InitializeAudio("Instruct7", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct8 = InitializeAudio("Instruct8", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct9 = InitializeAudio("Instruct9", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct10 = InitializeAudio("Instruct10", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct26 = InitializeAudio("Instruct26", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct27 = InitializeAudio("Instruct27", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct28 = InitializeAudio("Instruct28", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct29 = InitializeAudio("Instruct29", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct30 = InitializeAudio("Instruct30", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct31 = InitializeAudio("Instruct31", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct32 = InitializeAudio("Instruct32", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct33 = InitializeAudio("Instruct33", AudioType.Effect, AudioRequirement.ReadWrite);
            _instruct49 = InitializeAudio("Instruct49", AudioType.Effect, AudioRequirement.ReadWrite);
            _letsGo = InitializeAudio("LetsGo", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro1 = InitializeAudio("Intro1", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro2 = InitializeAudio("Intro2", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro3 = InitializeAudio("Intro3", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro4 = InitializeAudio("Intro4", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro5 = InitializeAudio("Intro5", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro6 = InitializeAudio("Intro6", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro7 = InitializeAudio("Intro7", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro8 = InitializeAudio("Intro8", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro9 = InitializeAudio("Intro9", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro10 = InitializeAudio("Intro10", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro11 = InitializeAudio("Intro11", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro12 = InitializeAudio("Intro12", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro13 = InitializeAudio("Intro13", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro14 = InitializeAudio("Intro14", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro15 = InitializeAudio("Intro15", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro16 = InitializeAudio("Intro16", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro17 = InitializeAudio("Intro17", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro18 = InitializeAudio("Intro18", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro19 = InitializeAudio("Intro19", AudioType.Effect, AudioRequirement.ReadWrite);
            _intro20 = InitializeAudio("Intro20", AudioType.Effect, AudioRequirement.ReadWrite);

        }

        /// <summary>
        /// Chooses the intro video by dataset; any DataSet other than 2 or 3 uses the short vowel
        /// video.
        /// </summary>
        private void SetVowelVideo()
        {
            switch (DataSet)
            {
                case 1:
                    _vowelVideo = InitializeVideo("ShortVowel");
                    break;
                case 2:
                    _vowelVideo = InitializeVideo("LongVowel");
                    break;
                case 3:
                    _vowelVideo = InitializeVideo("MixedVowel");
                    break;
                default:
                    _vowelVideo = InitializeVideo("ShortVowel");
                    break;
            }
        }

        /// <summary>
        /// Spreads the five letters from the banner's left edge (x 0) to its right edge (x = width)
        /// on one line. The line's y centres _a's height in the banner: a banner 100 high and a
        /// letter 60 high give y = 20. The coordinates are banner-local because ShowVowels sets the
        /// banner as the letters' parent first.
        /// </summary>
        private void EvenlyDistributeLetters()
        {
            List<IGraphic> firstLine = new List<IGraphic> { _a, _e, _i, _o, _u };

            firstLine.EvenlyDistribute(new Point(0, _vowelBanner.Height / 2 - _a.Height / 2),
                new Point(_vowelBanner.Width, _vowelBanner.Height / 2 - _a.Height / 2));

        }

        /// <summary>
        /// Hides the boxes without disabling them; MeetLetter enables them again at its last step.
        /// </summary>
        private void HideAnswerBoxes()
        {
            _answerBox1.Visible = false;
            _answerBox2.Visible = false;
            _answerBox3.Visible = false;
        }

        private void ShowAnswerBoxes()
        {
            _answerBox1.Visible = true;
            _answerBox2.Visible = true;
            _answerBox3.Visible = true;
        }

        //Enabling and disabling methods

        private void EnableAnswerBoxes()
        {
            _answerBox1.Enable();
            _answerBox2.Enable();
            _answerBox3.Enable();
        }


        /// <summary>
        /// Each letter gets its own handler, which fixes its question number and audio.
        /// </summary>
        private void AddLetterPressEvents()
        {
            _a.Pressed += AOnPressed;
            _e.Pressed += EOnPressed;
            _i.Pressed += IOnPressed;
            _o.Pressed += OOnPressed;
            _u.Pressed += UOnPressed;

        }

        /// <summary>
        /// Every letter always gets the same parent, whether or not it is still selectable.
        /// </summary>
        private void SetLettersParent(ISprite g)
        {
            _a.ChangeParentTo(g);
            _e.ChangeParentTo(g);
            _i.ChangeParentTo(g);
            _o.ChangeParentTo(g);
            _u.ChangeParentTo(g);
        }

        /// <summary>
        /// Works on _lettersToSelect, so letters already chosen are not highlighted.
        /// </summary>
        private void HighlightSelectableLetters() // Method to highlight the letters still to select
        {
            foreach (var letter in _lettersToSelect)
            {
                letter.Highlight();
            }
        }

        /// <summary>
        /// Clears the highlight on all five letters, whether or not they are still selectable.
        /// </summary>
        private void UnhighlightLetters()
        {
            _a.Unhighlight();
            _e.Unhighlight();
            _i.Unhighlight();
            _o.Unhighlight();
            _u.Unhighlight();
        }

        /// <summary>
        /// Enables only the letters still to be chosen; chosen ones stay disabled from
        /// DisableLetters.
        /// </summary>
        private void EnableSelectableLetters()
        {
            foreach (var letter in _lettersToSelect)
            {
                letter.Enable();
            }
        }

        /// <summary>
        /// Turns off all five at once so a second letter cannot be tapped while one is being
        /// presented.
        /// </summary>
        private void DisableLetters()
        {
            _a.Disable();
            _e.Disable();
            _i.Disable();
            _o.Disable();
            _u.Disable();
        }

        //PRESSED EVENTS

        private void UOnPressed(object sender, PressEventArgs e)
        {
            // Same steps as AOnPressed, with u as question 5 and its own clips.
            DisableUserInput();
            DisableLetters();
            UnhighlightLetters();
            _lettersToSelect.Remove(_u);
            _questionNumber = 5;
            _chosenLetterGraphic = _u;
            _openingLetterIntro = (DataSet > 1) ? _intro19 : _intro9;
            _closingLetterIntro = (DataSet > 1) ? _intro20 : _intro10;
            _chosenLetterSound = (DataSet > 1) ? _instruct33 : _instruct10;
            StateManager.GoToState(MeetLetterState);
        }

        private void OOnPressed(object sender, PressEventArgs e)
        {
            // Same steps as AOnPressed, with o as question 4 and its own clips.
            DisableUserInput();
            DisableLetters();
            UnhighlightLetters();
            _lettersToSelect.Remove(_o);
            _questionNumber = 4;
            _chosenLetterGraphic = _o;
            _openingLetterIntro = (DataSet > 1) ? _intro17 : _intro7;
            _closingLetterIntro = (DataSet > 1) ? _intro18 : _intro8;
            _chosenLetterSound = (DataSet > 1) ? _instruct32 : _instruct9;
            StateManager.GoToState(MeetLetterState);

        }

        private void IOnPressed(object sender, PressEventArgs e)
        {   
            // Same steps as AOnPressed, with i as question 3 and its own clips.
            DisableUserInput();
            DisableLetters();
            UnhighlightLetters();
            _lettersToSelect.Remove(_i);
            _questionNumber = 3;
            _chosenLetterGraphic = _i;
            _openingLetterIntro = (DataSet > 1) ? _intro15 : _intro5;
            _closingLetterIntro = (DataSet > 1) ? _intro16 : _intro6;
            _chosenLetterSound = (DataSet > 1) ? _instruct31 : _instruct8;
            StateManager.GoToState(MeetLetterState);
        }

        private void EOnPressed(object sender, PressEventArgs e)
        {
            // Same steps as AOnPressed, with e as question 2 and its own clips.
            DisableUserInput();
            DisableLetters();
            UnhighlightLetters();
            _lettersToSelect.Remove(_e);
            _questionNumber = 2;
            _chosenLetterGraphic = _e;
            _openingLetterIntro = (DataSet > 1) ? _intro13 : _intro3;
            _closingLetterIntro = (DataSet > 1) ? _intro14 : _intro4;
            _chosenLetterSound = (DataSet > 1) ? _instruct30 : _instruct7;
            StateManager.GoToState(MeetLetterState);
        }

        /// <summary>
        /// Input and every letter are turned off first so no further tap lands during the change of
        /// state. The letter leaves _lettersToSelect before MeetLetter, so FinishQuestion's count
        /// already leaves it out. The fields set here (question number, letter, opening, closing
        /// and letter-sound clips) are what MeetLetter and FinishQuestion read; DataSet above 1
        /// picks the second clip set.
        /// </summary>
        private void AOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput();
            DisableLetters();
            UnhighlightLetters(); // Turn off highlights for the letters
            _lettersToSelect.Remove(_a);
            _questionNumber = 1; // To inform the correct graphics for the question
            _chosenLetterGraphic = _a;
            _openingLetterIntro = (DataSet > 1) ? _intro11 : _intro1;
            _closingLetterIntro = (DataSet > 1) ? _intro12 : _intro2;
            _chosenLetterSound = (DataSet > 1) ? _instruct29 : _instruct6;
            StateManager.GoToState(MeetLetterState);
        }

        /// <summary>
        /// Disabling this box both blocks a repeat pick and counts it as answered for the check in
        /// OptionSelected; the plain picture is swapped for its highlight version.
        /// </summary>
        private void Option1OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput();
            _answerBox1.Disable();
            _option1.Visible = false;
            _option1Hi.Visible = true;
            _chosenAnswerString = "Q" + _questionNumber + "Target1Audio";
            StateManager.GoToState(OptionSelectedState);
        }

        /// <summary>
        /// Same as Option1OnPressed for the middle box, naming the Target2 clip.
        /// </summary>
        private void Option2OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput();
            _answerBox2.Disable();
            _option2.Visible = false;
            _option2Hi.Visible = true;
            _chosenAnswerString = "Q" + _questionNumber + "Target2Audio";
            StateManager.GoToState(OptionSelectedState);
        }

        /// <summary>
        /// Same as Option1OnPressed for the right box, naming the Target3 clip.
        /// </summary>
        private void Option3OnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableUserInput();
            _answerBox3.Disable();
            _option3.Visible = false;
            _option3Hi.Visible = true;
            _chosenAnswerString = "Q" + _questionNumber + "Target3Audio";
            StateManager.GoToState(OptionSelectedState);
        }

        //NavBar highlight
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Matching is by the clip's asset name, so only the clip loaded as "LetsGo" affects
            // the button.
            switch (e.AudioRecord.Name)
            {
                case "LetsGo":
                    NavBar.Highlight(NavBarButton.LetsGo);
                    break;
            }
            // The base handler still runs after the highlight, so base audio-start handling is
            // kept.
            base.AudioManager_AudioStarted(sender, e); // to fire audio started event
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Mirrors the start handler so the Let's Go highlight lasts only as long as that clip.
            switch (e.AudioRecord.Name)
            {
                case "LetsGo":
                    NavBar.Unhighlight(NavBarButton.LetsGo);
                    break;
            }
            base.AudioManager_AudioStopped(sender, e); // to fire audio stopped event
        }

        //Properties

        //Sprite Properties
        protected IGraphic Test_background { get { return _background; } }

        protected IGraphic Test_vowelBanner { get { return _vowelBanner; } }

        protected IGraphic Test_option1 { get { return _option1; } }

        protected IGraphic Test_option2 { get { return _option2; } }

        protected IGraphic Test_option3 { get { return _option3; } }

        protected IGraphic Test_answerBox1 { get { return _answerBox1; } }

        protected IGraphic Test_answerBox2 { get { return _answerBox2; } }

        protected IGraphic Test_answerBox3 { get { return _answerBox3; } }

        protected IGraphic Test_a { get { return _a; } }

        protected IGraphic Test_e { get { return _e; } }

        protected IGraphic Test_i { get { return _i; } }

        protected IGraphic Test_o { get { return _o; } }

        protected IGraphic Test_u { get { return _u; } }

        /// <summary>
        /// Returns the same list the handlers change, not a copy.
        /// </summary>
        protected List<IGraphic> test_lettersToSelect { get { return _lettersToSelect; } }

    }
}
