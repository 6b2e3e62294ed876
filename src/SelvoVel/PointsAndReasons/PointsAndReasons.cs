/*
 * Runs a drag-and-drop reasoning activity as a numbered state machine. Each [State] method is a
 * switch on StateManager.Interaction. The framework steps through the cases, and WaitFor,
 * GoToState and GoToInteraction pause or redirect it. The _duringVideo flag splits the shared
 * NonGuidedPlay, Correct and Incorrect states between two modes: an intro mini-game, where a cat
 * or dog picture is dragged onto a speech bubble, and the main game, where six reason boxes are
 * dragged onto four table legs. The main game runs a fixed tutorial set (_setNum 0) and then sets
 * built from _leData[_setNum - 1]; each set ends after four correct drops, when the right reasons
 * slide into a paragraph. Drops are judged in SelectionHandler, data-set answers are logged in
 * answerOrder, and Fin_State6 turns them and the _quest1 counters into ActivityPercentageData for
 * SetPercentageScoresData.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;


namespace SelvoVel.PointsAndReasons
{
    [ActivityVisibility(ReleaseLevel.BetaTest, ReleaseVisibility.TestOnly)]
    [ProductFeature(Product.Standard)]
    public class PointsAndReasons : Activity
    {
        #region Basic Protected States
        /// <summary>
        /// State ids matched by the [State] attributes below and passed to StateManager.GoToState;
        /// SansIntroductionState replaces the intro video chain when the data turns the intro off.
        /// </summary>
        protected const int IntroductionState = 1;
        protected const int TutorialState = 2;
        protected const int NonGuidedPlayState = 3;
        protected const int CorrectAnswerState = 4;
        protected const int IncorrectAnswerState = 5;
        protected const int FinState = 6;
        protected const int SansIntroductionState = 7;
        #endregion
        #region Protected Stuff
        /// <summary>
        /// Read-only accessors that expose private fields to subclasses; the array properties
        /// return the live arrays the activity keeps changing, not copies.
        /// </summary>
        protected IGraphic test_catPicGraphic { get { return _catPicGraphic; } }
        protected IGraphic test_dogPicGraphic { get { return _dogPicGraphic; } }
        protected IGraphic test_speechBubbleGraphic { get { return _speechBubbleGraphic; } }

        protected ChoiceBox[] test_theChoiceBoxes { get { return _theChoiceBoxes; } }
        protected IGraphic[] test_tableLegGraphics { get { return _tableLegGraphics; } }
        protected int test_setNum { get { return _setNum; } }
        protected bool test_duringVideo { get { return _duringVideo; } }
        protected bool test_showIntroVideo { get { return _showIntroVideo; } }
        #endregion
        #region Private Stuff
        #region Members
        private IGraphic _backgroundGraphic;
        private IGraphic _tableTopGraphic;
        /// <summary>
        /// Four drop targets built by SetTheLegs. Legs 0 and 1 sit at lower x than 2 and 3, and the
        /// index chooses the snap spot in SetChosenBoxes and the rotation in MoveTableLeg.
        /// </summary>
        private IGraphic[] _tableLegGraphics;
        /// <summary>
        /// The leg lit as the current drop target by TextOnPressMoved. TextOnPressEnded treats its
        /// Opacity above 0.5 as a hit, and NonGuidedPlay sets it back to null before each new drop.
        /// </summary>
        private IGraphic _lastTouchedGraphic;
        private IGraphic _dogPicGraphic;
        private IGraphic _catPicGraphic;
        private IGraphic _catIconGraphic;
        private IGraphic _speechBubbleGraphic;
        private IGraphic _speechBubbleHighGraphic;
        private IGraphic _paragraphBackGraphic;
        /// <summary>
        /// Holds the box graphic, not its text, that was last dropped in SelectionHandler; the
        /// Correct and Incorrect states read its Vars["Index"] to find the matching ChoiceBox.
        /// </summary>
        private IGraphic _lastPressedText;
        private IGraphic _screenshotGraphic;

        /// <summary>
        /// Rest positions of the four legs, filled by SetTheLegs and used by Reset to put legs back
        /// after MoveTableLeg turned and moved them; the array must be allocated before SetTheLegs
        /// runs.
        /// </summary>
        private Point[] _tableLegChosenPoints;

        private IText _tableTopText;
        private IText _paragraphText;
        /// <summary>
        /// Six boxes per set. Each array index equals the box's Vars["Index"], so the handlers can
        /// map a dragged graphic back to its struct.
        /// </summary>
        private ChoiceBox[] _theChoiceBoxes;
        //the list is used for setting the location of the boxes
        private readonly List<Point> _originalPointsInitiaList = new List<Point>{ new Point(145, 370), new Point(400, 370), new Point(655, 370),
                                                                 new Point(145, 495), new Point(400, 495), new Point(655, 495) };
        /// <summary>
        /// Slots still free while PlaceTheChoices deals out boxes. Each pick is removed so no two
        /// boxes share a slot, and the list is then rebuilt from the six original points.
        /// </summary>
        private List<Point> _workingPointsList = new List<Point> { new Point(145, 370), new Point(400, 370), new Point(655, 370),
                                                                   new Point(145, 495), new Point(400, 495), new Point(655, 495) };
        /// <summary>
        /// Correct and wrong drops in the current set; Reset zeroes both. Four correct drops end a
        /// set, and Incorrect_State5 never lets the wrong count pass 2.
        /// </summary>
        private int _numTimesCorrect = 0;
        private int _numTimesIncorrect = 0;
        //counter to determine which set will play
        private int _setNum = 0;
        //these for the json
        private int _quest1Cor = 0;
        /// <summary>
        /// Score totals for the saved report. Every wrong drop in a data set adds one possible; a
        /// correct drop adds one to both only while that set has fewer than two wrong drops.
        /// Example: one wrong then four right gives 5 possible and 4 correct; two wrong then four
        /// right gives 2 possible and 0 correct.
        /// </summary>
        private int _quest1Poss = 0;

        private IAudio _pointAudio;
        private IAudio _findAnotherReasonAudio;
        private IAudio _findAGoodReasonAudio;
        private IAudio _doesntAnswerWhyAudio;
        private IAudio _doesThatHelpMeUnderstandAudio;
        private IAudio _waitAMinuteAudio;
        private IAudio _looksLikeGoodReasonAudio;
        private IAudio _goodJobAudio;
        private IAudio _putItTogetherAudio;
        private IAudio _paragraphAudio;
        private IAudio _lookAtAnotherPointAudio;
        private IAudio _letsGoAudio;
        private IAudio _greatJobAudio;
        private IAudio _correctAnswerAudio;
        private IAudio _incorrectAnswerAudio;
        private IAudio _letsPutThatOnTableTopAudio;
        private IAudio _dragYourAnswerRuthAudio;
        private IAudio _noISaidDogsAudio;
        private IAudio _thatsRightCatsAudio;
        /// <summary>
        /// Eight tutorial clips in order: _tutorialAudios[k] is Instruct(k+2), so index 3 is
        /// Instruct5 and index 7 is Instruct9.
        /// </summary>
        private IAudio[] _tutorialAudios;

        //remaining Videos
        private IVideo _whenRuthAskedMeWhyVideo;
        private IVideo _introVideo;
        private IVideo _introPartTwoVideo;
        private IVideo _splashScreenVid;

        /// <summary>
        /// Filled once in Fin_State6, keyed by the data's Skill, then handed to
        /// SetPercentageScoresData.
        /// </summary>
        private Dictionary<string, ActivityPercentageData> _skillDict = new Dictionary<string, ActivityPercentageData>();

        /// <summary>
        /// Every box dropped in a data set, right or wrong, in drop order; tutorial drops are not
        /// recorded. SetResponses turns this list into per-attempt records.
        /// </summary>
        private List<ChoiceBox> answerOrder = new List<ChoiceBox>();

        /// <summary>
        /// _showIntroVideo comes from the data's PlayIntro flag. _duringVideo starts true and
        /// selects the cat/dog branch in the shared states and drag handlers. It turns false when
        /// the intro is skipped or the cat is chosen.
        /// </summary>
        private bool _showIntroVideo;
        private bool _duringVideo = true;

        #endregion
        #region Initialize/Dispose and DP Methods
        //the list of items populated from the DP
        private static List<PointsAndReasonsSet> _leData;

        //the struct to set up all the component parts
        public struct ChoiceBox
        {
            /// <summary>
            /// ChoiceBox is a value type: copies read through foreach or from a List do not write
            /// back. That is why PlaceTheChoices sets OriginPoint through the array index. Correct
            /// marks boxes 0 to 3 as the right reasons.
            /// </summary>
            public IGraphic TheBox { get; set; }
            public IText ChoiceText { get; set; }
            public Point OriginPoint { get; set; }
            public IAudio ChoiceAudio { get; set; }
            public bool Correct;
        }

        private readonly PointsAndReasonsDataProvider _dynamicDataProvider;
        #endregion
        #endregion

        //constructor
        public PointsAndReasons(ActivityDependencies dependencies) : base(dependencies)
        {
            // _leData is static, so each construction replaces the list for every instance. The
            // states read entry [0] for the intro flag, the skill and set 1, and entry [1] for set
            // 2.
            _dynamicDataProvider = new PointsAndReasonsDataProvider(DynamicDataProvider);
            _leData = _dynamicDataProvider.GetDatasetData(DataSet);
        }

        #region States

        #region Intro

        [State(IntroductionState)]
        public void Introduction_State1()
        {
            // Interactions 0 to 4 play the first video and hand off to the cat/dog game in
            // NonGuidedPlay. Correct_State4 re-enters at 5 for the second video, the splash screen
            // and the activity video, and then the tutorial starts.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Any value other than the exact string "True" skips the intro chain.
                    // _duringVideo is cleared so that the later states run the main game.
                    _showIntroVideo = _leData[0].PlayIntro == "True";
                    if (!_showIntroVideo)
                    {
                        _duringVideo = false;
                        StateManager.GoToState(SansIntroductionState, 0);
                    }
                    break;
                case 1:
                    //the audio
                    _dragYourAnswerRuthAudio = InitializeAudio("Drag_Answer", AudioType.Instructions);
                    //the video
                    _introVideo = InitializeVideo("instruction_vid");
                    //the Graphics
                    _backgroundGraphic = InitializeGraphic("background1");
                    _screenshotGraphic = InitializeGraphic("screenshot");
                    _speechBubbleGraphic = InitializeGraphic("speech_bubble");
                    // The highlight sprite is created with the bubble as its second argument and
                    // hidden at first. Case 2 assigns it as the bubble's HighlightSprite, which
                    // the drag handlers toggle with Highlight and Unhighlight.
                    _speechBubbleHighGraphic = InitializeGraphic("speech_bubble_hi", _speechBubbleGraphic);
                    _speechBubbleHighGraphic.Visible = false;
                    _catIconGraphic = InitializeGraphic("cat_icon");
                    _catPicGraphic = InitializeGraphic("cat_button");
                    _dogPicGraphic = InitializeGraphic("dog_button");
                    break;
                case 2:
                    //locations/resizing
                    _backgroundGraphic.Location = new Point(0, 0);
                    // The background stays hidden until the splash video is disposed.
                    _backgroundGraphic.Visible = false;
                    _screenshotGraphic.Location = Point.Origin;
                    _screenshotGraphic.Resize(800, 600);
                    _screenshotGraphic.Visible = false;
                    _speechBubbleGraphic.HighlightSprite = _speechBubbleHighGraphic;
                    _speechBubbleGraphic.Resize(.25, true);
                    _speechBubbleGraphic.Location = new Point(425, 50);
                    _speechBubbleGraphic.Visible = false;
                    _catPicGraphic.Resize(282, 92);
                    _dogPicGraphic.Resize(282, 92);
                    _catIconGraphic.Resize(.25, true);
                    // Centred reg points make (196, 523.25) and (606, 523.25) centre positions;
                    // the drop handlers reuse the same numbers to snap the pictures back.
                    _catIconGraphic.RegPoint = new Point(_catIconGraphic.Width / 2, _catIconGraphic.Height / 2);
                    _catPicGraphic.RegPoint = new Point(_catPicGraphic.Width / 2, _catPicGraphic.Height / 2);
                    _dogPicGraphic.RegPoint = new Point(_dogPicGraphic.Width / 2, _dogPicGraphic.Height / 2);
                    _catPicGraphic.Location = new Point(196, 523.25);
                    _dogPicGraphic.Location = new Point(606, 523.25);
                    _catPicGraphic.Visible = false;
                    _dogPicGraphic.Visible = false;
                    _introVideo.Location = Point.Origin;
                    // The pictures stay hidden during the first video and appear when case 4
                    // disposes it, which opens the cat/dog mini-game.
                    _introVideo.Disposed += (sender, args) => {
                        _dogPicGraphic.Visible = true;
                        _catPicGraphic.Visible = true;
                        _speechBubbleGraphic.Visible = true;
                        _screenshotGraphic.Visible = true;
                    };
                    break;
                case 3:
                    //play audio
                    AudioManager.SetLastInstruction(_dragYourAnswerRuthAudio);
                    //play video
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 4:
                    //dispose of the video
                    _introVideo.Dispose();
                    // Enters NonGuidedPlay with _duringVideo still true. Choosing the cat later
                    // brings the flow back here at interaction 5.
                    StateManager.GoToState(NonGuidedPlayState);
                    break;
                case 5:
                    _introPartTwoVideo = InitializeVideo("instruction_vid2");
                    break;
                case 6:
                    _introPartTwoVideo.Location = new Point(0, 0);
                    // Disposing the second video hides every intro-game graphic before the splash
                    // screen plays.
                    _introPartTwoVideo.Disposed += (sender, args) => {
                        _speechBubbleGraphic.Visible = false;
                        _catPicGraphic.Visible = false;
                        _dogPicGraphic.Visible = false;
                        _screenshotGraphic.Visible = false;
                        _catIconGraphic.Visible = false;
                    };
                    StateManager.WaitFor(_introPartTwoVideo.Play());
                    break;
                case 7:
                    // The splash video is created inside the Disposed handler. The handler must
                    // therefore be attached before Dispose, and case 8 then uses the field it set.
                    _introPartTwoVideo.Disposed += (sender, args) => _splashScreenVid = InitializeVideo("splash_screen");
                    _introPartTwoVideo.Dispose();
                    break;
                case 8:
                    _splashScreenVid.Location = new Point(0, 0);
                    StateManager.WaitFor(_splashScreenVid.Play());
                    break;
                case 9:
                    // The background appears and the activity video is created only when the
                    // splash is disposed, ready for case 10.
                    _splashScreenVid.Disposed += (sender, args) => {
                        _backgroundGraphic.Visible = true;
                        _whenRuthAskedMeWhyVideo = InitializeVideo("activity_vid");
                    };
                    _splashScreenVid.Dispose();
                    break;
                case 10:
                    _whenRuthAskedMeWhyVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_whenRuthAskedMeWhyVideo.Play());
                    break;
                case 11:
                    _whenRuthAskedMeWhyVideo.Dispose();
                    StateManager.GoToState(TutorialState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(TutorialState)]
        public void Tutorial_State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    //making arrays and setting initial stuff
                    _tableLegChosenPoints = new Point[4];

                    //audio
                    _pointAudio = SetThePointAudio(_setNum);
                    _tutorialAudios = SetTutorialAudios();
                    _letsPutThatOnTableTopAudio = InitializeAudio("Instruct28", AudioType.Instructions);

                    //graphics
                    _tableTopGraphic = InitializeGraphic("table_top");
                    // The table top is at ZIndex 1; its text and the choice boxes use 2, so they
                    // draw above it.
                    _tableTopGraphic.ZIndex = 1;

                    //Texts
                    _tableTopText = InitializeText("Cats make better pets because…");

                    //And finally set up the Legs
                    _tableLegGraphics = SetTheLegs(_tableLegGraphics);
                    break;
                case 1:
                    //first we will place the legs
                    PlaceTheLegs();
                    _tableTopGraphic.Location = new Point(130, 10);

                    _tableTopText.ZIndex = 2;
                    _tableTopText.TextAlignment = TextAlignment.Center;
                    _tableTopText.Width = 500;

                    //play audio
                    _letsPutThatOnTableTopAudio.Stopped += PlaceTableTopText;
                    StateManager.WaitFor(AudioManager.Play(_letsPutThatOnTableTopAudio));
                    break;
                case 2:
                    //time to set up the boxes
                    _theChoiceBoxes = SetUpTheBoxes(_theChoiceBoxes);

                    //start the tut audio
                    StateManager.WaitFor(AudioManager.Play(_tutorialAudios[0]));
                    break;
                case 3:
                    //this will place the boxes and set their parent
                    PlaceTheChoices();
                    //start the tut audio
                    StateManager.WaitFor(AudioManager.Play(_tutorialAudios[1]));
                    break;
                case 4:
                    //play the audios
                    _tutorialAudios[3].Started += HighlightFirstChoice;
                    _tutorialAudios[7].Started += FlashFirstChoice;
                    StateManager.WaitFor(AudioManager.Play(_tutorialAudios[2]));
                    break;
                case 5:
                    // Plays Instruct5, Instruct6 and Instruct7, then the point clip, box 0's own
                    // reason clip and Instruct8, as one sequence.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_tutorialAudios[3], _tutorialAudios[4], _tutorialAudios[5],
                                                                             _pointAudio, _theChoiceBoxes[0].ChoiceAudio, _tutorialAudios[6])));
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_tutorialAudios[7]));
                    break;
                case 7:
                    // Leaves only box 0 draggable for the first drop. NonGuidedPlay enables the
                    // other boxes after that first correct answer.
                    foreach (var choice in _theChoiceBoxes)
                    {
                        if (choice.TheBox != _theChoiceBoxes[0].TheBox)
                        {
                            choice.TheBox.Disable();
                        }
                        if (choice.TheBox == _theChoiceBoxes[0].TheBox)
                        {
                            choice.TheBox.Enable();
                        }
                    }
                    foreach (var leg in _tableLegGraphics)
                    {
                        leg.Enable();
                    }
                    StateManager.GoToState(NonGuidedPlayState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region NonGuidedPlay

        //the NonGuidedPlay state
        [State(NonGuidedPlayState)]
        public void NonGuidedPlay_State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (!_duringVideo)
                    {
                        // Each leg blinks at full opacity while Instruct9 plays and returns to
                        // half opacity when the clip stops.
                        foreach (var leg in _tableLegGraphics)
                        {
                            //set up the audio handlers here, wanted to do it in the beginning with the other file
                            //but ran into scoping issues. This is the best place I found
                            _tutorialAudios[7].Started += (sender, args) =>
                            {
                                leg.StartBlinking();
                                leg.Opacity = 1;
                            };

                            _tutorialAudios[7].Stopped += (sender, args) =>
                            {
                                leg.StopBlinking();
                                leg.Opacity = 0.5;
                            };
                        }

                        //the reenable that we need after the point has been corrected
                        //if the user has gotten it right on their first attempt, then it does no harm to reenable
                        //these choices because they were just enabled
                        if (_numTimesCorrect == 1 && _setNum == 0 && _numTimesIncorrect == 0)
                        {
                            foreach (var choice in _theChoiceBoxes)
                            {
                                if (choice.TheBox != _theChoiceBoxes[0].TheBox)
                                {
                                    choice.TheBox.Enable();
                                }
                            }
                        }

                        // A point clip exists only for the tutorial set and for DataSet 1 and 2.
                        // Otherwise it stays null, which also silences PointTextOnPressBegan.
                        if (DataSet == 1 || DataSet == 2 || _setNum == 0)
                        {
                            _pointAudio = SetThePointAudio(_setNum);
                        }
                        else
                        {
                            _pointAudio = null;
                        }
                        // Clears the leg lit by the last drop. That leg was left disabled at
                        // opacity 1, and TextOnPressEnded would otherwise take it as the target of
                        // the next drop.
                        _lastTouchedGraphic = null;
                    }
                    else
                    {
                        // Intro mini-game: the two pictures become draggable, and the bubble
                        // flashes while the drag instruction plays.
                        _catPicGraphic.Enable();
                        _dogPicGraphic.Enable();
                        _speechBubbleGraphic.Enable();
                        _dragYourAnswerRuthAudio.Started += FlashSpeechBubble;
                        _dragYourAnswerRuthAudio.Stopped += StopFlashingSpeechBubble;
                    }
                    break;
                case 1:
                    if (!_duringVideo)
                    {
                        //indicate where we are and play the point audio
                        //we wont speak the point audio for DS 1 and 2
                        if (_setNum >= 1 && _numTimesCorrect == 0 && _pointAudio != null)
                        {
                            StateManager.WaitFor(AudioManager.Play(_pointAudio));
                        }
                    }
                    break;
                case 2:
                    if (!_duringVideo)
                    {
                        // Removing each handler before adding it keeps one subscription per
                        // handler, since this case runs on every visit to the state.
                        foreach (var choice in _theChoiceBoxes)
                        {
                            choice.TheBox.PressMoved -= TextOnPressMoved;
                            choice.TheBox.PressEnded -= TextOnPressEnded;
                            choice.TheBox.PressBegan -= TextOnPressBegan;
                            choice.TheBox.PressMoved += TextOnPressMoved;
                            choice.TheBox.PressEnded += TextOnPressEnded;
                            choice.TheBox.PressBegan += TextOnPressBegan;
                        }
                        _tableTopText.PressBegan -= PointTextOnPressBegan;
                        _tableTopText.PressBegan += PointTextOnPressBegan;
                        _tableTopText.Enable();
                    }
                    else
                    {
                        // Intro game: only drag-move and drop are hooked, because TextOnPressBegan
                        // has no intro branch.
                        _catPicGraphic.PressEnded -= TextOnPressEnded;
                        _catPicGraphic.PressMoved -= TextOnPressMoved;
                        _dogPicGraphic.PressEnded -= TextOnPressEnded;
                        _dogPicGraphic.PressMoved -= TextOnPressMoved;
                        _catPicGraphic.PressEnded += TextOnPressEnded;
                        _catPicGraphic.PressMoved += TextOnPressMoved;
                        _dogPicGraphic.PressEnded += TextOnPressEnded;
                        _dogPicGraphic.PressMoved += TextOnPressMoved;
                    }
                    // Each visit ends with input enabled; the Correct and Incorrect states disable
                    // it first thing.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Correct

        [State(CorrectAnswerState)]
        public void Correct_State4() {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (!_duringVideo)
                    {
                        // The feedback clips and the paragraph panel are created once, on the
                        // tutorial's first correct drop.
                        if (_numTimesCorrect == 0 && _setNum == 0)
                        {
                            _correctAnswerAudio = InitializeAudio("Correct_SFX", AudioType.SoundEffects);
                            _goodJobAudio = InitializeAudio("Instruct15", AudioType.Instructions);
                            _putItTogetherAudio = InitializeAudio("Instruct16", AudioType.Instructions);
                            _lookAtAnotherPointAudio = InitializeAudio("Instruct25", AudioType.Instructions);
                            _looksLikeGoodReasonAudio = InitializeAudio("Instruct10", AudioType.Instructions);
                            _findAnotherReasonAudio = InitializeAudio("Instruct11", AudioType.Instructions);
                            _findAGoodReasonAudio = InitializeAudio("Instruct27", AudioType.Instructions);
                            _paragraphBackGraphic = InitializeGraphic("paragraph_box");
                            _paragraphText = InitializeText("", _paragraphBackGraphic);
                            _paragraphBackGraphic.Visible = false;
                        }
                        _numTimesCorrect++;
                        DisableUserInput(true);
                        //add the answer in order to the response list
                        if (_setNum != 0)
                        {
                            answerOrder.Add(_theChoiceBoxes[(int)_lastPressedText.Vars["Index"]]);
                            if (_numTimesIncorrect < 2)
                            {
                                _quest1Poss++;
                                _quest1Cor++;
                            }
                        }
                        // Animates the leg lit by the drop into its table position;
                        // _lastTouchedGraphic still points at that leg here.
                        StateManager.WaitFor(MoveTableLeg(_lastTouchedGraphic));
                    }
                    else
                    {
                        // Intro mode: the cat was chosen, and input stays off while its reply
                        // plays.
                        _thatsRightCatsAudio = InitializeAudio("Cat_choice", AudioType.Instructions);
                        DisableUserInput(true);
                    }
                    break;
                case 1:
                    if (!_duringVideo)
                    {
                        // After the increment, a count of 1 with _setNum 0 means the tutorial's
                        // first correct drop, which gets the extra good-reason line.
                        if (_numTimesCorrect == 1 && _setNum == 0)
                        {
                            StateManager.WaitFor(AudioManager.Play(new AudioSequence(_correctAnswerAudio, _looksLikeGoodReasonAudio)));
                        }
                        else
                        {
                            StateManager.WaitFor(AudioManager.PlaySfx(_correctAnswerAudio));
                        }
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.Play(_thatsRightCatsAudio));
                    }
                    break;
                case 2:
                    if (!_duringVideo)
                    {
                        // The first tutorial success asks for another reason. Otherwise any set
                        // with drops left, and every data-set drop, only registers the
                        // find-a-good-reason clip as the last instruction without playing it.
                        if (_numTimesCorrect == 1 && _setNum == 0)
                        {
                            AudioManager.SetLastInstruction(_findAnotherReasonAudio);
                            StateManager.WaitFor(AudioManager.Play(_findAnotherReasonAudio));
                        }
                        else if ((_numTimesCorrect < 4 && _setNum == 0) || _setNum != 0)
                        {
                            AudioManager.SetLastInstruction(_findAGoodReasonAudio);
                        }

                        // The fourth correct drop ends the set. _setNum moves on before
                        // VoltronParagraph and Reset use it, and the panel is parked at y 600 so
                        // it can slide up to y 280.
                        if (_numTimesCorrect >= 4)
                        {
                            _setNum++;
                            //move the paragraph
                            _paragraphBackGraphic.Resize(400, 340);
                            _paragraphBackGraphic.Location = new Point(200, 600);
                            _paragraphBackGraphic.ZIndex = 1;
                        }
                    }
                    else
                    {
                        // Cat chosen in the intro game: leave intro mode and resume the intro
                        // chain at the second video.
                        _duringVideo = false;
                        StateManager.GoToState(IntroductionState, 5);
                    }
                    break;
                case 3:
                    //try to move on
                    if (_numTimesCorrect < 4)
                    {
                        StateManager.GoToState(NonGuidedPlayState);
                    }
                    //play different audio if it is the first set, play the good job audio for sets 2-4
                    if (_setNum == 1 && _numTimesCorrect >= 4)
                    {
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_goodJobAudio, _putItTogetherAudio)));
                    }
                    if (_setNum != 1 && _numTimesCorrect >= 4)
                    {
                        StateManager.WaitFor(AudioManager.Play(_goodJobAudio));
                    }
                    break;
                case 4:
                    //move the paragraph and play the audio
                    StateManager.WaitFor(VoltronParagraph(_setNum));
                    break;
                case 5:
                    //turn off the texts and turn on the paragraph
                    foreach (var choice in _theChoiceBoxes)
                    {
                        choice.ChoiceText.Visible = false;
                    }
                    _tableTopText.Visible = false;
                    _paragraphText.Visible = true;

                    // DataSet 1 and 2 read the paragraph aloud; other data sets wait on a
                    // length-based delay. The int cast truncates before the multiply by 90: a
                    // 121-character paragraph gives (int)90.75 = 90, then 8100.
                    if (DataSet == 1 || DataSet == 2)
                    {
                        StateManager.WaitFor(AudioManager.Play(_paragraphAudio));
                    }
                    else
                    {
                        StateManager.WaitFor(Delay((int)(.75 * _paragraphText.GetText().Length) * 90));
                    }
                    break;
                case 6:
                    //play the audio
                    if (_setNum < 3)
                    {
                        StateManager.WaitFor(AudioManager.Play(_lookAtAnotherPointAudio));
                    }
                    else
                    {
                        StateManager.GoToState(FinState);
                    }
                    break;
                case 7:
                    //reset method before going back to NGP
                    _paragraphBackGraphic.Visible = false;
                    // Rebuilds the legs and boxes for the new _setNum and zeroes the per-set
                    // counters.
                    Reset(_setNum, false);
                    break;
                case 8:
                    //close down
                    PlaceTheChoices();
                    _tableTopText.Visible = true;
                    _pointAudio = null;
                    StateManager.GoToState(NonGuidedPlayState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Incorrect

        [State(IncorrectAnswerState)]
        public void Incorrect_State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (!_duringVideo)
                    {
                        //setup audio
                        _incorrectAnswerAudio = InitializeAudio("Incorrect_SFX", AudioType.SoundEffects);
                        _doesntAnswerWhyAudio =InitializeAudio("Instruct14", AudioType.Instructions);
                        _waitAMinuteAudio = InitializeAudio("Instruct12", AudioType.Instructions);
                        _doesThatHelpMeUnderstandAudio = InitializeAudio("Instruct13", AudioType.Instructions);
                        //make sure the count only gets to 2
                        if (_numTimesIncorrect < 2)
                        {
                            _numTimesIncorrect++;
                        }
                        //disable user input
                        DisableUserInput(true);
                        // Every wrong data-set drop is logged in order and adds one possible
                        // point.
                        if (_setNum != 0)
                        {
                            //add to the responses
                            answerOrder.Add(_theChoiceBoxes[(int)_lastPressedText.Vars["Index"]]);
                            //add to the possibles
                            if (_numTimesIncorrect <= 2)
                            {
                                _quest1Poss++;
                            }
                        }
                    }
                    else
                    {
                        _noISaidDogsAudio = InitializeAudio("Dog_choice", AudioType.Instructions);
                        DisableUserInput(true);
                    }
                    break;
                case 1:
                    if (!_duringVideo)
                    {
                        // Only the tutorial's first wrong drop gets the long explanation, which
                        // replays the point clip and the chosen reason's clip followed by a
                        // question.
                        if (_numTimesIncorrect == 1 && _setNum == 0)
                        {
                            StateManager.WaitFor(AudioManager.Play(new AudioSequence(_incorrectAnswerAudio, _waitAMinuteAudio, _pointAudio,
                                                                                     _theChoiceBoxes[(int)_lastPressedText.Vars["Index"]].ChoiceAudio, _doesThatHelpMeUnderstandAudio)));
                        }
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.Play(_noISaidDogsAudio));
                    }
                    break;
                case 2:
                    if (!_duringVideo)
                    {
                        // That long feedback replaces cases 3 and 4, so the flow jumps straight to
                        // 5.
                        if (_numTimesIncorrect == 1 && _setNum == 0)
                        {
                            StateManager.GoToInteraction(5);
                        }
                    }
                    else
                    {
                        // Dog chosen: return to NonGuidedPlay at interaction 2, skipping its setup
                        // cases, to hook the drag handlers again and re-enable input.
                        StateManager.GoToState(NonGuidedPlayState, 2);
                    }
                    break;
                case 3:
                    // Every other wrong drop gets the buzzer followed by the doesn't-answer-why
                    // line.
                    StateManager.WaitFor(AudioManager.Play(_incorrectAnswerAudio));
                    break;
                case 4:
                    //give the feedback
                    StateManager.WaitFor(AudioManager.Play(_doesntAnswerWhyAudio));
                    break;
                case 5:
                    StateManager.GoToState(NonGuidedPlayState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Fin

        [State(FinState)]
        public void Fin_State6()
        {
            //the last state
            switch (StateManager.Interaction)
            {
                case 0:
                    //setup audio
                    _greatJobAudio = InitializeAudio("Instruct26", AudioType.Instructions);
                    _letsGoAudio = InitializeAudio("InstructLetsGo", AudioType.Instructions);
                    //reset method to get rid of the Text and so there not showing up
                    //in the back once we go to the next activity
                    Reset(0, true);
                    break;
                case 1:
                    //adding to the dict BEFORE the json gets written
                    NavBar.EnableButton(NavBarButton.next, false);
                    // Dictionary.Add throws if the Skill key is already present, so this case must
                    // run only once per instance; the counts are narrowed to short.
                    _skillDict.Add( _leData[0].Skill,
                                    new ActivityPercentageData
                                    {
                                        NumCorrect = (short)_quest1Cor,
                                        NumPossible = (short)_quest1Poss,
                                        Responses = SetResponses(answerOrder)
                                    } );
                    break;
                case 2:
                    //call that json method
                    SetPercentageScoresData(_skillDict);
                    // The next button flashes only while the closing clip plays.
                    _letsGoAudio.Started += FlashNextButton;
                    _letsGoAudio.Stopped += StopFlashingNextButton;
                    break;
                case 3:
                    //good job audio
                    StateManager.WaitFor(AudioManager.Play(_greatJobAudio));
                    break;
                case 4:
                    //lets go audio and enable input
                    NavBar.LegacyShow(false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region SansIntroductionState
        [State(SansIntroductionState)]
        public void SansIntro_State7()
        {
            switch (StateManager.Interaction)
            {
                // Plays the same splash and activity videos as interactions 7 to 11 of
                // IntroductionState, without the cat/dog mini-game.
                case 0:
                    //the Graphics
                    _backgroundGraphic = InitializeGraphic("background1");
                    _splashScreenVid = InitializeVideo("splash_screen");
                    break;
                //play the video and when video disposed, play the next
                case 1:
                    _backgroundGraphic.Location = new Point(0, 0);
                    _splashScreenVid.Location = new Point(0, 0);
                    StateManager.WaitFor(_splashScreenVid.Play());
                    break;
                case 2:
                    _splashScreenVid.Disposed += (sender, args) => {
                        _backgroundGraphic.Visible = true;
                        _whenRuthAskedMeWhyVideo = InitializeVideo("activity_vid");
                    };
                    _splashScreenVid.Dispose();
                    break;
                case 3:
                    _whenRuthAskedMeWhyVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(_whenRuthAskedMeWhyVideo.Play());
                    break;
                case 4:
                    _whenRuthAskedMeWhyVideo.Dispose();
                    StateManager.GoToState(TutorialState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #endregion

        #region Methods

        #region Handlers

        /// <summary>
        /// Drag-move handler for every choice box and, in intro mode, for the cat and dog pictures.
        /// In the main game it marks the drop target: an enabled leg under the box becomes
        /// _lastTouchedGraphic at opacity 1 unless another leg is still lit above 0.5. Every
        /// enabled leg not under the box drops to 0.5, which also unlights the old target once the
        /// box leaves it.
        /// </summary>
        private void TextOnPressMoved(object sender, PressEventArgs pressEventArgs)
        {
            //vars
            if (!_duringVideo)
            {
                IGraphic theBox = (IGraphic)sender;
                IText theText = (IText)theBox.Children[0];


                //make sure the drag is ON
                theBox.Dragging.IsEnabled = true;

                //now loop through the _tableLegGraphics and see if any are visible and test them for intersection
                foreach (var leg in _tableLegGraphics)
                {
                    if (leg.IsEnabled)
                    {
                        if (theBox.IsCollidingWith(leg))
                        {
                            if (_lastTouchedGraphic == null || _lastTouchedGraphic.Opacity <= .5)
                            {
                                _lastTouchedGraphic = leg;
                                _lastTouchedGraphic.Opacity = 1;
                            }
                            
                            
                        }
                        else
                        {
                            leg.Opacity = .5;
                            if (_lastTouchedGraphic == leg)
                            {
                                _lastTouchedGraphic = leg;
                            }
                        }
                    }
                }
            }
            else
            {
                var answerBox = (IGraphic)sender;
                answerBox.Dragging.IsEnabled = true;
                // Intro mode only highlights the bubble as a drop cue.
                if (answerBox.IsCollidingWith(_speechBubbleGraphic))
                {
                    _speechBubbleGraphic.Highlight();
                }
                else
                {
                    _speechBubbleGraphic.Unhighlight();
                }
            }
        }

        /// <summary>
        /// Drop handler. A box over no lit leg snaps back to the OriginPoint set by PlaceTheChoices
        /// and stops dragging; over a lit leg it is judged by SelectionHandler. In intro mode a
        /// picture snaps back to its start centre unless it is dropped on the bubble.
        /// </summary>
        private void TextOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            if (!_duringVideo)
            {
                var theBox = (IGraphic)sender;
                IText theText = null;
                // A box without a child text is neither moved back nor judged, only stopped from
                // dragging.
                if (theBox.Children.Count > 0)
                {
                    theText = (IText)theBox.Children[0];
                    theText.Unhighlight();
                }

                if (_lastTouchedGraphic == null || _lastTouchedGraphic.Opacity <= .5)
                {
                    if (theText != null)
                    {
                        theBox.Location = _theChoiceBoxes[(int)theBox.Vars["Index"]].OriginPoint;
                    }
                    theBox.Dragging.IsEnabled = false;
                }
                else if (_lastTouchedGraphic.Opacity > .5)
                {
                    if (theText != null)
                    {
                        SelectionHandler(theBox, theText, _lastTouchedGraphic);
                    }
                }
            }
            else
            {
                var answerBox = (IGraphic)sender;
                if (!answerBox.IsCollidingWith(_speechBubbleGraphic))
                {
                    if (answerBox == _catPicGraphic)
                    {
                        answerBox.Location = new Point(196, 523.25);
                    }
                    else
                    {
                        answerBox.Location = new Point(606, 523.25);
                    }
                    answerBox.Dragging.IsEnabled = false;
                }
                else
                {
                    SelectionHandler(answerBox, null, _speechBubbleGraphic);
                }
            }
        }

        private void TextOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            //highlight all the texts so the user knows what will be moved to the table legs
            //as well as the Point text to indicate point
            if (!_duringVideo)
            {
                //play the audio
                var theBox = (IGraphic)(sender);
                IText theText = (IText)theBox.Children[0];
                theText.Highlight();

                // Choice clips play only for DataSet 1 and 2, although the tutorial set also loads
                // them for other data sets.
                if (DataSet == 1 || DataSet == 2)
                {
                    AudioManager.Play(_theChoiceBoxes[(int)theBox.Vars["Index"]].ChoiceAudio);
                }
            }
        }

        /// <summary>
        /// Tapping the point text replays the point clip when one is loaded for this set.
        /// </summary>
        private void PointTextOnPressBegan(object sender, PressEventArgs e)
        {
            if (_pointAudio != null)
            {
                AudioManager.Play(_pointAudio);
            }
        }
        #endregion

        /// <summary>
        /// Judges a drop. For boxes 0 to 3, the box snaps to the leg's spot from SetChosenBoxes,
        /// box and leg are disabled with the leg kept lit, and Correct runs. A wrong box returns to
        /// its origin and is disabled with its text, the leg dims, and Incorrect runs. In intro
        /// mode the cat is correct and the dog is wrong, and theSelectedText is null.
        /// </summary>
        private void SelectionHandler(IGraphic theSelectedBox, IText theSelectedText, IGraphic theCollidedGraphic)
        {
            if (!_duringVideo)
            {
                if (_theChoiceBoxes[(int)theSelectedBox.Vars["Index"]].Correct)
                {
                    //if it is flashing, turn it off,
                    //then highlight the text
                    if (theSelectedText.IsFlashing)
                    {
                        theSelectedText.Unhighlight();
                        theSelectedText.StopFlashing();
                    }
                    theSelectedText.Highlight();
                    //move the nub in place on the table leg
                    theSelectedBox.Location = SetChosenBoxes(Array.IndexOf(_tableLegGraphics, theCollidedGraphic));
                    //disable the box and collided graphic
                    theSelectedBox.Disable();
                    theCollidedGraphic.Opacity = 1;
                    theCollidedGraphic.Disable();
                    //set the global
                    _lastPressedText = theSelectedBox;
                    StateManager.GoToState(CorrectAnswerState);
                }
                else
                {
                    //return the text and dope slap the user
                    theSelectedBox.Location = _theChoiceBoxes[(int)theSelectedBox.Vars["Index"]].OriginPoint;
                    theSelectedText.Disable(true);
                    theSelectedBox.Disable();
                    theCollidedGraphic.Opacity = .5;
                    _lastPressedText = theSelectedBox;
                    StateManager.GoToState(IncorrectAnswerState);
                }
            }
            else
            {
                _speechBubbleGraphic.Unhighlight();
                if (theSelectedBox == _catPicGraphic)
                {
                    //move the speech bubble pic over
                    _catIconGraphic.Location = new Point(_speechBubbleGraphic.Location.X + 59, _speechBubbleGraphic.Location.Y + 56);
                    theSelectedBox.Visible = false;
                    StateManager.GoToState(CorrectAnswerState);
                }
                else
                {
                    //boop the user
                    theSelectedBox.Disable(true);
                    //return the dog picture to the starting location
                    theSelectedBox.Location = new Point(606, 523.25);
                    StateManager.GoToState(IncorrectAnswerState);
                }
            }
        }

        /// <summary>
        /// When finished is false, prepares the next set. It sets the point text (timesThru 1 and 2
        /// read _leData[0] and _leData[1], and 0 restores the tutorial line), returns the legs to
        /// rest at half opacity, rebuilds all six boxes for the current _setNum and zeroes the
        /// counters. When finished is true it only hides the boxes and texts.
        /// </summary>
        private void Reset(int timesThru, bool finished)
        {
            if (!finished)
            {
                switch (timesThru)
                {
                    case 0:
                        _tableTopText.SetText("Cats make better pets because…");
                        break;
                    case 1:
                        _tableTopText.SetText(_leData[timesThru - 1].Point);
                        break;
                    case 2:
                        _tableTopText.SetText(_leData[timesThru - 1].Point);
                        break;
                }
                _tableTopText.Location = new Point(150, 35);
                //take the nubs back to their designated spots
                for (int i = 0; i < _tableLegGraphics.Length; i++)
                {
                    _tableLegGraphics[i].Location = _tableLegChosenPoints[i];
                    _tableLegGraphics[i].Rotation = 0;
                    _tableLegGraphics[i].Enable();
                    _tableLegGraphics[i].Opacity = .5;
                }

                //now reset up the Choice Boxes
                foreach (var chooser in _theChoiceBoxes)
                {
                    // Boxes and texts are disposed rather than reused; SetUpTheBoxes creates their
                    // replacements.
                    chooser.TheBox.Dispose();
                    chooser.ChoiceText.Dispose();
                    // Choice clips exist only for DataSet 1 and 2 or for the tutorial set, which
                    // is _setNum 1 once Correct has incremented it.
                    if (DataSet == 1 || DataSet == 2 || _setNum == 1)
                    {
                        chooser.ChoiceAudio.Dispose();
                    }
                }
                //and recreate them
                _theChoiceBoxes = SetUpTheBoxes(_theChoiceBoxes);
                _numTimesIncorrect = 0;
                _numTimesCorrect = 0;
            }
            else
            {
                //used to turn off the Point text and options before going to the next activity
                foreach (var chooser in _theChoiceBoxes)
                {
                    chooser.TheBox.Visible = false;
                    chooser.ChoiceText.Visible = false;
                }
            }
        }

        /// <summary>
        /// Leg index 0 to 3 maps to the box's resting spot under that leg, all at y 240. Any other
        /// index, including -1 from a failed IndexOf, gives (0, 0).
        /// </summary>
        private Point SetChosenBoxes(int indexOfLeg)
        {
            Point thePointToReturn = new Point(0,0);
            switch (indexOfLeg)
            {
                case 0:
                    thePointToReturn = new Point(100, 240);
                    break;
                case 1:
                    thePointToReturn = new Point(302, 240);
                    break;
                case 2:
                    thePointToReturn = new Point(502, 240);
                    break;
                case 3:
                    thePointToReturn = new Point(700, 240);
                    break;
            }
            return thePointToReturn;
        }

        /// <summary>
        /// Builds the end-of-set animation and returns its wait events so the caller waits on all
        /// of them at once. Wrong boxes are hidden, and the paragraph text is set but stays hidden
        /// until case 5 of Correct. The panel slides to y 280, the point text to y 400, and each
        /// correct reason text to y 200.
        /// </summary>
        private WaitEvent[] VoltronParagraph(int paragraphNum)
        {
            //list for the wait events
            List<WaitEvent> anim = new List<WaitEvent>();
            //maks the background visible
            _paragraphBackGraphic.Visible = true;
            _paragraphText.Visible = false;
            foreach (var stuff in _theChoiceBoxes)
            {
                if (!stuff.Correct)
                {
                    stuff.ChoiceText.Visible = false;
                    stuff.TheBox.Visible = false;
                }
            }

            //switch on the paragraph number
            switch (paragraphNum)
            {
                case 1:
                    _paragraphText.SetText(
                    "Cats make better pets because cats are smart. Cats are clean. Cats are soft and cute. Cats can take care of themselves.");
                    _paragraphAudio = InitializeAudio("Instruct24", AudioType.Instructions);
                    break;
                case 2:
                    // paragraphNum 2 and 3 map to _leData[0] and _leData[1]; other data sets load
                    // no clip here and rely on the timed delay.
                    _paragraphText.SetText(_leData[paragraphNum - 2].Paragraph);
                    if (DataSet == 1 || DataSet == 2)
                    {
                        _paragraphAudio = InitializeAudio("Paragraph1", AudioType.Instructions);
                    }
                    break;
                case 3:
                    _paragraphText.SetText(_leData[paragraphNum - 2].Paragraph);
                    if (DataSet == 1 || DataSet == 2)
                    {
                        _paragraphAudio = InitializeAudio("Paragraph2", AudioType.Instructions);
                    }
                    break;
            }
            //move the points text up
            //switches up the size of the text
            _paragraphText.Width = _paragraphBackGraphic.Width - 50;
            // Texts longer than 210 characters get font size 22 and start at y 35 instead of 50.
            if (_paragraphText.GetText().Length > 210)
            {
                _paragraphText.Location = new Point(25, 35);
                _paragraphText.FontSize = 22;
            }
            else
            {
                _paragraphText.Location = new Point(25, 50);
                _paragraphText.FontSize = 24;
            }
            
            anim.Add(_paragraphBackGraphic.MoveTo(new Point(_paragraphBackGraphic.Location.X, 280), 750f));
            anim.Add(_tableTopText.MoveTo(new Point(_tableTopText.Location.X, 400), 750f));

            foreach (var stuff in _theChoiceBoxes)
            {
                if (stuff.Correct)
                {
                    // For a box left of x 400 the new x is X + (200 - X) = 200; for any other box
                    // it is X - (200 - X) = 2X - 200. With the text at x 25, as PlaceTheChoices
                    // sets it, that gives 200 or -150.
                    var distanceX = 200 - stuff.ChoiceText.Location.X;
                    if (stuff.TheBox.Location.X < 400)
                    {
                        anim.Add(stuff.ChoiceText.MoveTo(new Point(stuff.ChoiceText.Location.X + distanceX, 200), 750f));
                    }
                    else
                    {
                        anim.Add(stuff.ChoiceText.MoveTo(new Point(stuff.ChoiceText.Location.X - distanceX, 200), 750f));
                    }
                }
                    
            }

            return anim.ToArray();
        }

        /// <summary>
        /// Turns a leg by +90 (legs 0 and 1) or -90 (legs 2 and 3) about the pivots set in
        /// PlaceTheLegs and moves it to its spot under the table top, both over 400. A graphic not
        /// in _tableLegGraphics yields an empty array.
        /// </summary>
        private WaitEvent[] MoveTableLeg(IGraphic leLeg)
        {
            //list for methods
            List<WaitEvent> theAnim = new List<WaitEvent>();

            int indexOfLeg = Array.IndexOf(_tableLegGraphics, leLeg);

            switch (indexOfLeg)
            {
                case 0:
                    theAnim.Add(leLeg.RotateTo(90, 400f, axis: Axis.Z));
                    theAnim.Add(leLeg.MoveTo(new Point(165, 179), 400f));
                    break;
                case 1:
                    theAnim.Add(leLeg.RotateTo(90, 400f, axis: Axis.Z));
                    theAnim.Add(leLeg.MoveTo(new Point(300, 195), 400f));
                    break;
                case 2:
                    theAnim.Add(leLeg.RotateTo(-90, 400f, axis: Axis.Z));
                    theAnim.Add(leLeg.MoveTo(new Point(475, 160), 400f));
                    break;
                case 3:
                    theAnim.Add(leLeg.RotateTo(-90, 400f, axis: Axis.Z));
                    theAnim.Add(leLeg.MoveTo(new Point(625, 170), 400f));
                    break;
            }

            return theAnim.ToArray();

        }

        /// <summary>
        /// Point clip for a set: 0 gives the tutorial Instruct17, and 1 and 2 give Point1 and
        /// Point2; any other value returns null.
        /// </summary>
        private IAudio SetThePointAudio(int timesThru)
        {
            IAudio thePointAudio = null;

            switch (timesThru)
            {
                case 0:
                    thePointAudio = InitializeAudio("Instruct17", AudioType.Instructions);
                    break;
                case 1:
                    thePointAudio = InitializeAudio("Point1", AudioType.Instructions);
                    break;
                case 2:
                    thePointAudio = InitializeAudio("Point2", AudioType.Instructions);
                    break;
            }

            return thePointAudio;

        }

        //the following two methods are here for nested arrays of answers.
        //they set up the audio from the DB and where they are numbered,
        //also the audio that is set up
            private IAudio SetTheChoiceAudio(int numOfTimesThru, int theIndex)
        {
            // Tutorial boxes 0 to 5 get Instruct18 to Instruct23. Data-set boxes get "Reason" plus
            // index+1, an underscore and the set number, so box 2 of set 1 plays Reason3_1. Any
            // other set returns null.
            IAudio leAudio = null;

            switch (numOfTimesThru)
            {
                case 0:
                    leAudio = InitializeAudio("Instruct" + (theIndex + 18), AudioType.Sfx);
                    break;
                case 1:
                    leAudio = InitializeAudio("Reason" + (theIndex + 1) + "_1", AudioType.Sfx);
                    break;
                case 2:
                    leAudio = InitializeAudio("Reason" + (theIndex + 1) + "_2", AudioType.Sfx);
                    break;
            }

            return leAudio;
        }

        /// <summary>
        /// The loop over i = 1..8 loads Instruct2 to Instruct9, giving an array of eight clips in
        /// that order.
        /// </summary>
        private IAudio[] SetTutorialAudios()
        {
            List<IAudio> leAudios = new List<IAudio>();
            for (int i = 1; i < 9; i++)
            {
                leAudios.Add(InitializeAudio("Instruct" + (i + 1), AudioType.Instructions));
            }

            return leAudios.ToArray();
        }

        //this does the text for the boxes
        private IText SetTheTexts(int timesThru, int theIndex, IGraphic myChoiceBox)
        {
            // Data sets take the text from _leData[timesThru - 1].AnswerList[theIndex], use width
            // 179 and enable the box. The tutorial uses six fixed texts, width 169, and enables
            // only box 0. Because SetUpTheBoxes marks indices 0 to 3 correct, each AnswerList must
            // list its four right reasons first.
            IText theTextToReturn = InitializeText("", myChoiceBox);
            if (timesThru != 0)
            {
                theTextToReturn.SetText(_leData[timesThru - 1].AnswerList[theIndex]);
                theTextToReturn.SetHighlightColor(Colors.DarkSlateBlue);
                myChoiceBox.ZIndex = 2;
                theTextToReturn.Width = 179;
                if (DataSet == 1 || DataSet == 2)
                {
                    theTextToReturn.FontSize = 19;
                }
                else
                {
                    theTextToReturn.FontSize = 18;
                }
                myChoiceBox.Enable();
            }
            else
            {
                switch (theIndex)
                {
                    case 0:
                        theTextToReturn.SetText("Cats are clean.");
                        myChoiceBox.Enable();
                        break;
                    case 1:
                        theTextToReturn.SetText("Cats are smart.");
                        break;
                    case 2:
                        theTextToReturn.SetText("Cats are soft and cute.");
                        break;
                    case 3:
                        theTextToReturn.SetText("Cats can take care of themselves.");
                        break;
                    case 4:
                        theTextToReturn.SetText("Hamsters live in cages.");
                        break;
                    case 5:
                        theTextToReturn.SetText("Dogs and cats fight sometimes.");
                        break;
                }
                theTextToReturn.SetHighlightColor(Colors.DarkSlateBlue);
                myChoiceBox.ZIndex = 2;
                theTextToReturn.Width = 169;
                if (DataSet == 1 || DataSet == 2)
                {
                    theTextToReturn.FontSize = 19;
                }
                else
                {
                    theTextToReturn.FontSize = 18;
                }
            }
            theTextToReturn.WordWrap = true;
            return theTextToReturn;
        }

        /// <summary>
        /// Ignores theLegs and returns a new four-leg array. Each leg's start position is also
        /// stored in _tableLegChosenPoints for Reset.
        /// </summary>
        private IGraphic[] SetTheLegs(IGraphic[] theLegs)
        {
            theLegs = new IGraphic[4];

            for (int i = 0; i < theLegs.Length; i++)
            {
                switch (i)
                {
                    case 0:
                        theLegs[i] = InitializeGraphic("table_leg1", null, true);
                        theLegs[i].Location = new Point(139, 240);
                        _tableLegChosenPoints[i] = theLegs[i].Location;
                        break;
                    case 1:
                        theLegs[i] = InitializeGraphic("table_leg2", null, true);
                        theLegs[i].Location = new Point(339, 240);
                        _tableLegChosenPoints[i] = theLegs[i].Location;
                        break;
                    case 2:
                        theLegs[i] = InitializeGraphic("table_leg3", null, true);
                        theLegs[i].Location = new Point(478, 240);
                        _tableLegChosenPoints[i] = theLegs[i].Location;
                        break;
                    case 3:
                        theLegs[i] = InitializeGraphic("table_leg4", null, true);
                        theLegs[i].Location = new Point(659, 240);
                        _tableLegChosenPoints[i] = theLegs[i].Location;
                        break;
                }
            }

            return theLegs;
        }

        /// <summary>
        /// Legs are enabled here at half opacity; TextOnPressMoved only considers enabled legs.
        /// </summary>
        private void PlaceTheLegs()
        {
            for (int i = 0; i <_tableLegGraphics.Length; i++)
            {
                if (i < 2)
                {
                    _tableLegGraphics[i].RegPoint = new Point(_tableLegGraphics[i].Width, _tableLegGraphics[i].Height/2);
                }
                else
                {
                    _tableLegGraphics[i].RegPoint = new Point(0, _tableLegGraphics[i].Height / 2);
                }
                _tableLegGraphics[i].Opacity = .5;
                _tableLegGraphics[i].Enable();
            }
        }

        /// <summary>
        /// Each box is centred on a random free slot with its child text at (25, 25), and that slot
        /// becomes its OriginPoint, where missed or wrong drops return. The write goes through
        /// _theChoiceBoxes[i] because ChoiceBox is a struct. In the tutorial set box 0 always takes
        /// slot 0.
        /// </summary>
        private void PlaceTheChoices()
        {
            //place the boxes
            for (int i = 0; i < _theChoiceBoxes.Length; i++)
            {
                IGraphic choiceBox = _theChoiceBoxes[i].TheBox;
                choiceBox.RegPoint = new Point(choiceBox.Width/2, choiceBox.Height/2);
                var theRandomIndex = Random(0, _workingPointsList.Count);
                if (_setNum != 0)
                {
                    choiceBox.Location = _workingPointsList[theRandomIndex];
                    choiceBox.Children[0].Location = new Point(25, 25);
                    _workingPointsList.RemoveAt(theRandomIndex);
                    _theChoiceBoxes[i].OriginPoint = choiceBox.Location;
                }
                else
                {
                    if (i == 0)
                    {
                        theRandomIndex = 0;
                    }
                    choiceBox.Location = _workingPointsList[theRandomIndex];
                    choiceBox.Children[0].Location = new Point(25, 25);
                    _workingPointsList.RemoveAt(theRandomIndex);
                    _theChoiceBoxes[i].OriginPoint = choiceBox.Location;
                }
            }
            //and reset the working points
            _workingPointsList = new List<Point>(_originalPointsInitiaList);

        }

        /// <summary>
        /// Ignores leBoxes and builds six new boxes. Vars["Index"] stores each box's array index
        /// for the handlers. Clips load only for DataSet 1 or 2 or the tutorial set. Indices 0 to 3
        /// are correct and 4 to 5 wrong, so each set has exactly four right answers.
        /// </summary>
        private ChoiceBox[] SetUpTheBoxes(ChoiceBox[] leBoxes)
        {
            leBoxes = new ChoiceBox[6];

            //we need to go through all the count of the array for our boxes
            //and set up boxes and their text
            for (int i = 0; i < leBoxes.Length; i++)
            {
                leBoxes[i].TheBox = InitializeGraphic("box_trans1", null, false);
                leBoxes[i].TheBox.Vars = new Dictionary<string, object> { { "Index", i } };
                leBoxes[i].ChoiceText = SetTheTexts(_setNum, i, leBoxes[i].TheBox);
                if (DataSet == 1 || DataSet == 2 || _setNum == 0)
                {
                    leBoxes[i].ChoiceAudio = SetTheChoiceAudio(_setNum, i);
                }
                if (i < 4)
                {
                    leBoxes[i].Correct = true;
                }
                else
                {
                    leBoxes[i].Correct = false;
                }
            }
            return leBoxes;
        }

        /// <summary>
        /// Turns answerOrder into one record per drop. QuestionNumber starts at 1 and advances
        /// after every fourth correct drop, which also resets AttemptNumber. Response is 1 plus the
        /// chosen text's position in that point's AnswerList, or 0 if it is not found. Example: one
        /// wrong and then four right on point 1 give attempts 1 to 5 for question 1, and the next
        /// drop is attempt 1 of question 2.
        /// </summary>
        private List<ActivityQuestionInfo> SetResponses(List<ChoiceBox> responseList)
        {
            List<ActivityQuestionInfo> toReturn = new List<ActivityQuestionInfo>();
            var numCorrect = 0;
            var thePoint = 1;
            var attempt = 0;
            for (int i = 0; i < responseList.Count; i++)
            {
                attempt++;
                toReturn.Add(new ActivityQuestionInfo
                {
                    AttemptNumber = (short)attempt,
                    QuestionNumber = (short)thePoint,
                    Response = (short)(1 + Array.IndexOf<string>(_leData[thePoint - 1].AnswerList.ToArray(),
                                                                 responseList[i].ChoiceText.GetText()))
                });
                if (responseList[i].Correct)
                {
                    numCorrect++;
                }
                if (numCorrect >= 4)
                {
                    thePoint++;
                    numCorrect = 0;
                    attempt = 0;
              
                }

            }
            return toReturn;
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Stopped handler for Instruct28, so the point text only takes its place after the clip
        /// ends.
        /// </summary>
        private void PlaceTableTopText(object sender, AudioEventArgs args)
        {
            _tableTopText.Location = new Point(150, 35);
        }
        /// <summary>
        /// Attached to Instruct5 and Instruct9 starting during the tutorial, to point out box 0.
        /// </summary>
        private void HighlightFirstChoice(object sender, AudioEventArgs args)
        {
            _theChoiceBoxes[0].ChoiceText.Highlight();
        }
        private void FlashFirstChoice(object sender, AudioEventArgs args)
        {
            _theChoiceBoxes[0].ChoiceText.StartFlashing();
        }
        /// <summary>
        /// The bubble flashes for the length of the drag-instruction clip in the intro game.
        /// </summary>
        private void FlashSpeechBubble(object sender, AudioEventArgs args)
        {
            _speechBubbleGraphic.StartFlashing();
        }
        private void StopFlashingSpeechBubble(object sender, AudioEventArgs args)
        {
            _speechBubbleGraphic.StopFlashing();
        }
        private void FlashNextButton(object sender, AudioEventArgs args)
        {
            NavBar.StartFlashing(NavBarButton.next);
        }
        private void StopFlashingNextButton(object sender, AudioEventArgs args)
        {
            NavBar.StopFlashing(NavBarButton.next);
        }

        #endregion
    }
}
