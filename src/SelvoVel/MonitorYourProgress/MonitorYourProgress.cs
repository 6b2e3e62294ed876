/*
 * Runs a progress-report activity as a chain of numbered states. Each state is a switch over
 * StateManager.Interaction that steps through interactions, repeating, waiting or jumping as each
 * case asks. Init reads scores from activity-specific settings, and the data set's title decides
 * which of three graphs appear and in what order. The first graph is a fill bar for a
 * correct-of-possible score, the second a three-wheel counter that rolls from a previous total to
 * a new one, and the third a bar chart of up to six scores whose last bar rises. Each graph is
 * built, waits for a press on it, animates in its fill state, then routes on toward the Print and
 * Final states. Sprites hang off one graph panel that slides left by RightOffset to swap halves,
 * and every graph state disposes the other graphs' sprites, which is why the audio handlers check
 * for null.
 */
using System;
using System.Collections.Generic;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using QuaviTix;
using System.Linq;
using System.Globalization;

namespace SelvoVel.MonitorYourProgress
{
    /// <summary>
    /// Declares a SpellRead activity. The State attributes bind each public method to one of the
    /// state constants, and GoToState calls switch between them by those numbers.
    /// </summary>
    [ProductFeature(Product.SpellRead)]
    [ActivityVisibility(ReleaseLevel.InDevelopment, ReleaseVisibility.Everyone)]
    public class MonitorYourProgress : Activity
    {
        /// <summary>
        /// The offset required to have the activity panel on the right of the screen.
        /// </summary>
        private const int RightOffset = 550;

        #region state constants

        /// <summary>
        /// State ids shared by the State attributes and every GoToState call. The S-number comments
        /// give the same ordering, and renumbering one constant changes which method a transition
        /// reaches.
        /// </summary>
        private const int Introduction = 1;             // S1
        private const int GraphTypeOne = 2;             // S2
        private const int FillGraphTypeOne = 3;         // S3
        private const int GraphyTypeTwo = 4;            // S4
        private const int FillGraphTypeTwo = 5;         // S5
        private const int GraphTypeThree = 6;           // S6
        private const int FillGraphTypeThree = 7;       // S7
        private const int Print = 8;                    // S8
        private const int Final = 9;                    // S9

        #endregion // state constants

        #region sprite variables

        // Graph Type 1
        // Graph Type 2
        // Graph Type 3
        private IGraphic _sBackgroundLeft;
        /// <summary>
        /// The right background is parented to the left one, so it moves with it. Its x of 775
        /// places it on the second half of the doubled-width layout.
        /// </summary>
        private IGraphic _sBackgroundRight;
        /// <summary>
        /// Parent of the titles, icons and all three graphs. Sliding it to -RightOffset moves the
        /// whole right half into view, and sliding it back to 0 shows the left half.
        /// </summary>
        private IGraphic _sGraphPanel;
        private IGraphic _sBoosterFrame;
        private IText _sTitleLeft;
        private IText _sTitleRight;
        private IAnimation _sCharacterIcon;
        private IAnimation _sStrandIcon;

        // Graph Type 1
        private IText _sScoreText;
        /// <summary>
        /// Graph type 1 sprites. The bar and slider sit behind the frame, and the bar's x position
        /// encodes the correct/possible ratio.
        /// </summary>
        private IGraphic _sBarGraph1;
        private IGraphic _sBarGraph1Hi;
        private IGraphic _sBarGraph1Bar;
        private IGraphic _sBarGraph1BarHi;
        private IAnimation _sBarGraph1BarBubble;
        private IGraphic _sBarGraph1BarSlider;
        private IGraphic _sBarGraph1BarSliderHi;

        // Graph Type 2
        private IRectangleSprite _sNumberFrame2Mask;
        /// <summary>
        /// Graph type 2 sprites. The mask is the pressable container for the frame and the three
        /// Number_Flip2 wheels, so disposing the mask is how Gt2Destroy tears them down.
        /// </summary>
        private IGraphic _sNumberFrame2;
        private IGraphic _sNumberFrame2Hi;
        private IAnimation _sNumberFrameNum1;
        private IAnimation _sNumberFrameNum2;
        private IAnimation _sNumberFrameNum3;
        private IText _sGt2Text;

        // Graph Type 3
        private IGraphic _sBarGraph3;
        private IGraphic _sBarGraph3Hi;
        private IGraphic _sBarGraph3Mask;
        private IRectangleSprite _sBarGraph3Container;

        /// <summary>
        /// Graph type 3 lists. Backings always hold six entries. Bars hold one entry per score.
        /// Texts hold one entry per earlier bar until FillGraphTypeThree appends the current bar's
        /// text.
        /// </summary>
        private List<IGraphic> _sBarGraph3BarBackings;
        private List<IGraphic> _sBarGraph3Bars;
        private IGraphic _sBarGraph3BarCurrent;
        private IGraphic _sBarGraph3BarCurrentHi;
        private IGraphic _sBarGraph3BarBackingCurrent;
        private IAnimation _barGraph3BarBubbles;
        private List<IText> _sBarGraph3BarTexts;
        private List<IText> _sBarGraph3Ticks;

        /// <summary>
        /// Reused by the bar-building loop. After GraphTypeThree's first interaction it refers to
        /// the last bar created, which is the current (rising) bar.
        /// </summary>
        private IGraphic barGraph3Bar;

        #endregion // sprite variables

        #region data variables

        // Graph Type 1
        private double _gt1Correct;
        /// <summary>
        /// Stored as doubles so that FillGraphTypeOne's ratio is computed in floating point rather
        /// than integer division.
        /// </summary>
        private double _gt1Possible;
        
        // Graph Type 2
        private int _gt2Offset;
        /// <summary>
        /// Counter values for graph type 2. Current starts at previous and is re-read from the
        /// wheel frames while the ticker runs. New is the target that the final snap shows.
        /// </summary>
        private int _gt2PreviousTotal;
        private int _gt2NewTotal;
        private int _gt2CurrentTotal;

        /// <summary>
        /// Carry flags for the ticker. WaitForDigit3 is set while the tens wheel is rolling after
        /// units hit 9. WaitForDigit2 is set while the hundreds wheel is rolling after tens wrap
        /// past 9. Either flag keeps the loop repeating even once the target is reached.
        /// </summary>
        private bool _gt2WaitForDigit2;
        private bool _gt2WaitForDigit3;
        private int _gt2NewDigit1;
        private int _gt2NewDigit2;
        /// <summary>
        /// Milliseconds since midnight at the start of the roll. Interaction 2 compares against it
        /// to give up after 45 seconds.
        /// </summary>
        private int _gt2StartTime;

        /// <summary>
        /// Maps a digit (the array index) to the animation frame showing that digit on a
        /// Number_Flip2 wheel. SetNumberFrames seeks with it, and GetNumberFromFrame inverts it by
        /// ranges.
        /// </summary>
        private readonly int[] _gt2NumFrameIndex = new int[] { 1, 11, 21, 29, 37, 46, 55, 63, 73, 81 };

        // Graph Type 3
        private List<int> _gt3Scores;

        /// <summary>
        /// Y positions of the five tick labels on the bar chart, top to bottom. Label i reads (5 -
        /// (i + 1)) * 25, so the labels run 100, 75, 50, 25, 0.
        /// </summary>
        private readonly int[] _yTicks = new int[] { 247, 311, 361, 411, 451 };

        /// <summary>
        /// Cached in Init from the StrandComplete setting. It decides reward audio in Print, the
        /// extra MYP_13/14 and MYP_12 prompts, and whether the printer button and Phonemic
        /// Awareness lead to LetsGo or Final.
        /// </summary>
        private bool _isStrandComplete;

        #endregion // data variables

        #region audio variables
        
        /// <summary>
        /// Audio handles are created lazily inside the state that first plays them. _myp6 is
        /// created in GraphTypeOne and also replayed by GraphTypeThree, and _barFill likewise comes
        /// from FillGraphTypeOne.
        /// </summary>
        private AudioSequence _myp1;
        private IAudio _transition;
        private IAudio _barFill;
        private AudioSequence _myp3Thru5;
        private IAudio _myp6;
        private IAudio _myp7;
        private AudioSequence _myp8Thru9;
        private IAudio _myp10;
        private IAudio _myp11;
        private IAudio _myp12;
        private AudioSequence _myp1314;
        private IAudio[] _rewards;
        private IAudio _letsGo;
        
        #endregion // audio variables

        #region timer variables

        /// <summary>
        /// Set in FillGraphTypeThree to the same 2000 ms as the bar slide, so the live text updates
        /// exactly while the bar moves.
        /// </summary>
        private TimerWaitEvent _delay;

        #endregion

        public MonitorYourProgress(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        #region Properties

        /// <summary>
        /// Protected read-only accessors that expose private sprites to derived classes. They
        /// return null after the matching Gt*Destroy has run.
        /// </summary>
        protected IGraphic Test_SBarGraph1 { get { return _sBarGraph1; } }
        protected List<IGraphic> Test_SBarGraph3BarBackings { get { return _sBarGraph3BarBackings; } }
        protected IGraphic Test_barGraph3Bar { get { return barGraph3Bar; } }
        protected IRectangleSprite Test_SNumberFrame2Mask { get { return _sNumberFrame2Mask; } }
        protected IGraphic Test_SBarGraph3BarBackingCurrent { get { return _sBarGraph3BarBackingCurrent; } }
        #endregion

        /// <summary>
        /// Loads all graph data once before any state runs. The getters fall back to their defaults
        /// when a setting is absent: "1" for the numbers and list(0) for the scores.
        /// </summary>
        protected override void Init()
        {
            _gt1Correct = GetGraphType1Correct();
            _gt1Possible = GetGraphType1Possible();

            _gt2PreviousTotal = GetGraphType2PreviousTotal();
            _gt2NewTotal = GetGraphType2NewTotal();

            // The ticker can only roll upward, since FillGraphTypeTwo skips straight to the snap
            // when current is not below new. A smaller new total is logged and raised to the
            // previous one, so the counter stays put rather than jumping backward.
            if (_gt2NewTotal < _gt2PreviousTotal)
            {
                LoggingManager.Warning("UNEXPECTED: _gt2NewTotal < _gt2PreviousTotal. Assigning _gt2NewTotal = _gt2PreviousTotal.");
                _gt2NewTotal = _gt2PreviousTotal;
            }

            // Parsed and trimmed to at most six entries. The last entry is the newest score, and
            // it becomes the rising bar.
            _gt3Scores = GetGraphType3Scores();

            // Reads the same setting as the _isStrandComplete field. Final_State calls
            // IsStrandComplete() again instead of using this cached value.
            _isStrandComplete = IsStrandComplete();
        }

        /// <summary>
        /// Initializes/creates various objects for the introduction state.
        /// </summary>
        [State(Introduction)]
        public void Introduction_State()
        {
            // Interactions run 0 to 4. Any later value falls to default and repeats, holding the
            // state idle until the GoToState in case 4 moves on.
            switch (StateManager.Interaction)
            {
                // Initialize graphics and audio.
                case 0:
                    // Both backgrounds use the same image. The right copy is a child of the left,
                    // so positioning the left one carries the pair.
                    _sBackgroundLeft = InitializeGraphic("Booster_background", _sGraphPanel);
                    _sBackgroundRight = InitializeGraphic("Booster_background", _sBackgroundLeft);
                    
                    // Created after the backgrounds and before every sprite that names it as
                    // parent. Titles, icons and all graph sprites are attached to it.
                    _sGraphPanel = InitializeGraphic("Graph_panel");
                    _sBoosterFrame = InitializeGraphic("Booster_frame");
                    
                    // Left and right titles are identical except for x (120 and 847). Each half of
                    // the panel carries its own copy of the title, so one is visible whichever way
                    // the panel has slid.
                    _sTitleLeft = InitializeText(string.Empty, _sGraphPanel);
                    _sTitleLeft.FontSize = 28;
                    _sTitleLeft.TextAlignment = TextAlignment.Center;
                    _sTitleLeft.SetColor(62, 44, 25, 255);
                    _sTitleLeft.SetText(GetTitle());
                    _sTitleLeft.Width = 380;
                    _sTitleLeft.Location = new Point(120, 54);
                    _sTitleLeft.ZIndex = 40;

                    _sTitleRight = InitializeText(string.Empty, _sGraphPanel);
                    _sTitleRight.FontSize = 28;
                    _sTitleRight.TextAlignment = TextAlignment.Center;
                    _sTitleRight.SetColor(62, 44, 25, 255);
                    _sTitleRight.SetText(GetTitle());
                    _sTitleRight.Width = 380;
                    _sTitleRight.Location = new Point(847, 54);
                    _sTitleRight.ZIndex = 40;
                    
                    // Looping icons with no looping set. Interaction 2 pauses them once they pass
                    // frame 8.
                    _sCharacterIcon = InitializeAnimation("CharacterIcon", _sGraphPanel, true);
                    _sStrandIcon = InitializeAnimation("StrandIcon", _sGraphPanel, true);

                    // MYP_1 and MYP_2 play back to back as one instruction, awaited in interaction
                    // 3.
                    _myp1 = InitializeAudioSequence(new IAudio[] {
                        InitializeAudio("MYP_1"),
                        InitializeAudio("MYP_2")
                    });
                    break;

                // Set locations and zindices.
                case 1:
                    // Positions are relative to the parent sprites. For Reading the panel is then
                    // moved straight to -RightOffset, so the activity opens on the right half
                    // where graph type 2 lives without a slide animation.
                    _sGraphPanel.Location = new Point(0, 0);
                    _sGraphPanel.ZIndex = 20;
                    _sBackgroundLeft.Location = new Point(0, 0);
                    _sBackgroundLeft.ZIndex = 10;
                    _sBackgroundRight.Location = new Point(775, 0);
                    _sBoosterFrame.Location = new Point(0, 0);
                    _sBoosterFrame.ZIndex = 30;
                    _sCharacterIcon.Location = new Point(624, 38);
                    _sCharacterIcon.ZIndex = 30;
                    _sStrandIcon.Location = new Point(647, 235);
                    _sStrandIcon.ZIndex = 30;

                    // Graph Type 2: slide left
                    if (GetTitle() == "Reading") _sGraphPanel.Location = new Point(-RightOffset, 0);

                    // Play animations.
                    _sCharacterIcon.Play(true, -1, -1);
                    _sStrandIcon.Play(true, -1, -1);
                    
                    break;

                // Stop the animations once the last frame is reached.
                case 2:
                    // Polls each frame. While either icon is still playing and below frame 8,
                    // RepeatInteraction keeps this case running. Each icon is paused as soon as it
                    // reaches frame 8, and the state moves on once neither is playing.
                    if (_sCharacterIcon.IsPlaying || _sStrandIcon.IsPlaying)
                    {
                        if (_sCharacterIcon.CurrentFrame >= 8) _sCharacterIcon.Pause();
                        else StateManager.RepeatInteraction();

                        if (_sStrandIcon.CurrentFrame >= 8) _sStrandIcon.Pause();
                        else StateManager.RepeatInteraction();
                    }
                    break;
                
                // Begin playing audio.
                case 3:
                    // Blocks the next interaction until the MYP_1/MYP_2 sequence ends.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_myp1, false));
                    break;

                // Move on.
                case 4:
                    // Reading starts with the counter (graph type 2) and comes back to graph type
                    // 1 later. Every other title starts with graph type 1.
                    StateManager.GoToState(GetTitle() == "Reading" ? GraphyTypeTwo : GraphTypeOne);
                    break;

                default:
                    // Past the last handled interaction the state just repeats, waiting for a
                    // press handler, time-out or button to call GoToState.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Initializes/creates various objects for this state.
        /// </summary>
        [State(GraphTypeOne)]
        public void GraphTypeOne_State()
        {
            switch (StateManager.Interaction)
            {
                // Initialize variables.
                case 0:
                    // With defaults of 1 and 1, this shows "1 of 1". Whole-valued doubles print
                    // without decimals, e.g. 3 and 4 give "3 of 4".
                    _sScoreText = InitializeText(string.Empty, _sGraphPanel);
                    _sScoreText.FontSize = 72;
                    _sScoreText.TextAlignment = TextAlignment.Center;
                    _sScoreText.SetColor(84, 230, 255, 255);
                    _sScoreText.SetText(_gt1Correct + " of " + _gt1Possible);
                    _sScoreText.Width = 800;

                    // Frame and highlight. The frame is the press target that leads to
                    // FillGraphTypeOne.
                    _sBarGraph1 = InitializeGraphic("BarGraph_1_frame_alt", _sGraphPanel);
                    _sBarGraph1Hi = InitializeGraphic("BarGraph_1_frame_alt_hi", _sBarGraph1);
                    
                    // The slider and bar each get their own highlight sprite as a child. The
                    // bubble animation rides on the bar, so it moves as the bar slides.
                    _sBarGraph1BarSlider = InitializeGraphic("BarGraph_Bar_1_slider", _sGraphPanel);
                    _sBarGraph1BarSliderHi = InitializeGraphic("BarGraph_Bar_1_slider_hi", _sBarGraph1BarSlider);

                    _sBarGraph1Bar = InitializeGraphic("BarGraph_Bar_1", _sGraphPanel);
                    _sBarGraph1BarHi = InitializeGraphic("BarGraph_Bar_1_hi", _sBarGraph1Bar);
                    _sBarGraph1BarBubble = InitializeAnimation("Bubble_1", _sBarGraph1Bar, true);

                    // Shared transition sound. GraphTypeTwo and GraphTypeThree also play
                    // _transition, so those states rely on this state or the Introduction path
                    // having created it.
                    _transition = InitializeAudio("Transition", AudioType.Sfx);
                    break;

                // Layout sprites and begin animation.
                case 1:
                    // Score text
                    _sScoreText.RegPoint = new Point(_sScoreText.NaturalWidth / 2d, _sScoreText.NaturalHeight);
                    // With the registration point at the bottom centre, the Location marks where
                    // the text's baseline centre sits, whatever the score width.
                    _sScoreText.Location = new Point(60, 320);
                    _sScoreText.ZIndex = 40;

                    // Bar graph
                    _sBarGraph1.HighlightSprite = _sBarGraph1Hi;
                    _sBarGraph1.Location = new Point(74, 340);
                    _sBarGraph1.ZIndex = 40;
                    // One-shot press. Input is disabled and the frame stops flashing and is
                    // disabled before the state change, so a second press cannot queue another
                    // transition.
                    _sBarGraph1.Pressed += (s, e) =>
                        {
                            DisableUserInput(true);
                            _sBarGraph1.StopFlashing();
                            _sBarGraph1.Disable();
                            StateManager.GoToState(FillGraphTypeOne);
                        };
                    _sBarGraph1.Enable();

                    _sBarGraph1BarSlider.HighlightSprite = _sBarGraph1BarSliderHi;
                    _sBarGraph1BarSlider.Location = new Point(179, 374);
                    // Slider and bar use ZIndex -1 to sit behind the frame, so the frame clips the
                    // look of an empty or partly filled bar.
                    _sBarGraph1BarSlider.ZIndex = -1;

                    // Bar graph bar
                    _sBarGraph1Bar.HighlightSprite = _sBarGraph1BarHi;
                    // x of -225 is the empty position. FillGraphTypeOne slides the bar to 350 *
                    // ratio - 225, so a full score ends at 125.
                    _sBarGraph1Bar.Location = new Point(-225, 374);
                    _sBarGraph1Bar.ZIndex = -1;

                    // Bar graph bar bubble
                    _sBarGraph1BarBubble.Location = new Point(0, 0);
                    _sBarGraph1BarBubble.ZIndex = 50;
                    _sBarGraph1BarBubble.Loop = true;
                    _sBarGraph1BarBubble.Play(true, -1, -1);

                    // Coming from Graph Type 2: slide right
                    if (GetTitle() == "Reading")
                    {
                        // Only on Reading, which arrives here from graph type 2 on the right half.
                        // The panel slides back to 0 over 2000 ms, and the state waits for the
                        // slide.
                        StateManager.WaitFor(_sGraphPanel.SlideTo(new Point(0, 0), 2000));
                        AudioManager.PlaySfx(_transition, 0.5f, false, false);
                    }

                    break;

                // Begin giving instructions.
                case 2:
                    // Graph types 2 and 3 are torn down once graph type 1 is shown. Both destroy
                    // methods tolerate sprites that were never created.
                    Gt2Destroy();
                    Gt3Destroy();

                    // Builds the spoken score as MYP_3, correct, MYP_4, possible, MYP_5. For
                    // example, 3 of 4 plays MYP_3, num_3, MYP_4, num_4, MYP_5.
                    List<string> scoreAudio = GetAudioListForNum(_gt1Correct);
                    List<string> totalAudio = GetAudioListForNum(_gt1Possible);

                    // Cuts off anything still playing, such as the transition sound, before the
                    // score sentence is built and played.
                    AudioManager.InterruptAllAudio();
                    _myp3Thru5 = new AudioSequence();
                    _myp3Thru5.Audios.Add(InitializeAudio("MYP_3"));
                    for (int i = 0; i < scoreAudio.Count; i++) _myp3Thru5.Audios.Add(InitializeAudio(scoreAudio[i]));
                    _myp3Thru5.Audios.Add(InitializeAudio("MYP_4"));
                    for (int i = 0; i < totalAudio.Count; i++) _myp3Thru5.Audios.Add(InitializeAudio(totalAudio[i]));
                    _myp3Thru5.Audios.Add(InitializeAudio("MYP_5"));

                    // MYP_6 is the press prompt. AudioManager_AudioStarted makes the bar frame
                    // flash while it plays.
                    _myp6 = InitializeAudio("MYP_6");

                    break;

                // Wait for last audio to finish.
                case 3:
                    // The whole score sentence must finish before the prompt in the next
                    // interaction.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_myp3Thru5, false));
                    break;

                // Prompt and enable input.
                case 4:
                    // The prompt is not awaited. Input opens with a 15000 ms argument right away,
                    // so the child can press the frame during the prompt.
                    AudioManager.PlayInstruction(_myp6, false);
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Initializes/creates various objects for this state.
        /// </summary>
        [State(FillGraphTypeOne)]
        public void FillGraphTypeOne_State()
        {
            switch (StateManager.Interaction)
            {
                // Initialize sprites.
                case 0:
                    // The fill sound is created here and reused by FillGraphTypeThree's rising
                    // bar.
                    _barFill = InitializeAudio("BarFill", AudioType.Sfx);
                    break;

                // Animate sprites.
                case 1:
                    // A possible count of zero skips the slide, which avoids dividing by zero. The
                    // bar then stays empty at -225 and the state does not wait.
                    if (_gt1Possible != 0)
                    {
                        // Worked example: 3 correct of 4 gives 350 * 0.75 - 225 = 37.5, so the bar
                        // slides from -225 to 37.5 over 2000 ms.
                        StateManager.WaitFor(_sBarGraph1Bar.SlideTo(new Point((350 * (_gt1Correct / _gt1Possible)) - 225, 374), 2000));
                    }
                    // The sound runs through the slide and is cut off by InterruptSfxChannel in
                    // the next interaction.
                    AudioManager.PlaySfx(_barFill, 0.5f, true, false);
                    break;

                // Move to next state.
                case 2:
                    AudioManager.InterruptSfxChannel();
                    // Routing after graph type 1 by title. Titles not listed here, including a
                    // null title, leave the state without any GoToState.
                    switch(GetTitle())
                    {
                        case "Word Recognition":
                        case "Vocabulary":
                            StateManager.GoToState(GraphyTypeTwo);
                            break;
                        case "Phonemic Awareness":
                        case "Letter Sounds":
                        case "Reading":
                        case "Listening Comprehension":
                        case "Grammar":
                            StateManager.GoToState(GraphTypeThree);
                            break;
                        case "Syntax":
                        case "Conversations":
                            StateManager.GoToState(Print);
                            break;
                    } break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Initializes/creates various objects for this state.
        /// </summary>
        [State(GraphyTypeTwo)]
        public void GraphTypeTwo_State()
        {
            switch (StateManager.Interaction)
            {
                // Initialize variables.
                case 0:
                    // Panel-relative offset added to the mask's x. It is zero here, so the frame
                    // sits at 892.
                    _gt2Offset = 0;
                    // The wheels start at the previous total and roll up to the new total in
                    // FillGraphTypeTwo.
                    _gt2CurrentTotal = _gt2PreviousTotal;

                    // The rectangle sprite is both the container and the press target for graph
                    // type 2. The frame and wheels are its children, so they share its position.
                    _sNumberFrame2Mask = InitializeRectangleSprite(_sGraphPanel);
                    _sNumberFrame2 = InitializeGraphic("Number_Frame", _sNumberFrame2Mask);
                    _sNumberFrame2Hi = InitializeGraphic("Number_Frame_hi", _sNumberFrame2);

                    // Three wheels of the same animation. Num1 shows hundreds, Num2 tens and Num3
                    // units.
                    _sNumberFrameNum1 = InitializeAnimation("Number_Flip2", _sNumberFrame2Mask, true);
                    _sNumberFrameNum2 = InitializeAnimation("Number_Flip2", _sNumberFrame2Mask, true);
                    _sNumberFrameNum3 = InitializeAnimation("Number_Flip2", _sNumberFrame2Mask, true);

                    // Unit word under the counter: "books" for Reading, "words" for Word
                    // Recognition and Vocabulary, empty otherwise.
                    _sGt2Text = InitializeText(string.Empty, _sGraphPanel);
                    _sGt2Text.FontSize = 56;
                    _sGt2Text.TextAlignment = TextAlignment.Left;
                    _sGt2Text.SetColor(84, 230, 255, 255);
                    _sGt2Text.SetText(GetGraphType2Text());

                    _myp7 = InitializeAudio("MYP_7");
                    break;

                // Layout sprites.
                case 1:
                    // The mask takes the frame's size so that its press area matches the visible
                    // frame.
                    _sNumberFrame2Mask.Width = _sNumberFrame2.Width;
                    _sNumberFrame2Mask.Height = _sNumberFrame2.Height;
                    _sNumberFrame2Mask.Location = new Point(892 + _gt2Offset, 249);
                    _sNumberFrame2Mask.ZIndex = 50;
                    // One-shot press, as in graph type 1. Input and the mask are disabled before
                    // moving to FillGraphTypeTwo.
                    _sNumberFrame2Mask.Pressed += (s, e) =>
                        {
                            DisableUserInput(true);
                            _sNumberFrame2.StopFlashing();
                            _sNumberFrame2Mask.Disable();
                            StateManager.GoToState(FillGraphTypeTwo);
                        };
                    _sNumberFrame2Mask.Enable();
                    _sNumberFrame2.HighlightSprite = _sNumberFrame2Hi;
                    _sNumberFrame2.Location = new Point(0, 0);
                    _sNumberFrame2.ZIndex = 40;
                    break;

                // Set the number frames and slide the panel.
                case 2:
                    // Playback is stopped before seeking, so the wheels hold on the previous
                    // total's digits.
                    _sNumberFrameNum1.Stop();
                    _sNumberFrameNum2.Stop();
                    _sNumberFrameNum3.Stop();

                    // For example, a previous total of 47 seeks the wheels to digits 0, 4 and 7,
                    // which are frames 1, 37 and 63.
                    SetNumberFrames(_gt2PreviousTotal);

                    // Layout sprites.
                    _sNumberFrameNum1.Location = new Point(37, 30);
                    // Wheel x positions 37, 110 and 183 are 73 px apart inside the mask.
                    _sNumberFrameNum1.ZIndex = 60;
                    _sNumberFrameNum2.Location = new Point(110, 30);
                    _sNumberFrameNum2.ZIndex = 60;
                    _sNumberFrameNum3.Location = new Point(183, 30);
                    _sNumberFrameNum3.ZIndex = 60;

                    _sGt2Text.TextAlignment = TextAlignment.Center;
                    // Centres the text on its natural width, with small offsets. The Location then
                    // marks its anchor on the right half.
                    _sGt2Text.RegPoint = new Point((_sGt2Text.NaturalWidth / 2) - 13, _sGt2Text.NaturalHeight - 25);
                    _sGt2Text.Location = new Point(1027, 490);
                    _sGt2Text.ZIndex = 60;

                    // Move from right to left.
                    switch (GetTitle())
                    {
                        // Word Recognition and Vocabulary arrive from graph type 1 on the left
                        // half, so they slide left here. Reading is already at -RightOffset from
                        // the introduction and does not slide.
                        case "Word Recognition":
                        case "Vocabulary":
                            StateManager.WaitFor(_sGraphPanel.SlideTo(new Point(-RightOffset, 0), 2000));
                            AudioManager.PlaySfx(_transition, 0.5f, false, false);
                            break;
                    }

                    break;

                // Give instructions and enable input.
                case 3:
                    // Graph types 1 and 3 are disposed now that the counter is on screen. For
                    // Reading, graph type 1 does not exist yet, and the destroy calls just clear
                    // nulls.
                    Gt1Destroy();
                    Gt3Destroy();

                    // MYP_7 makes the number frame flash through AudioManager_AudioStarted. Input
                    // opens without waiting for the prompt to end.
                    AudioManager.PlayInstruction(_myp7, false);
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Initializes/creates various objects for this state.
        /// </summary>
        [State(FillGraphTypeTwo)]
        public void FillGraphTypeTwo_State()
        {
            switch (StateManager.Interaction)
            {
                // Initialize audio.
                case 0:
                    // Builds "MYP_8, spoken new total, MYP_9". A total of exactly 1 uses the
                    // singular ending instead.
                    _myp8Thru9 = new AudioSequence();
                    _myp8Thru9.Audios.Add(InitializeAudio("MYP_8"));

                    List<string> audios = GetAudioListForNum(_gt2NewTotal);

                    for (int i = 0; i < audios.Count; i++)
                        _myp8Thru9.Audios.Add(InitializeAudio(audios[i]));

                    if (_gt2NewTotal == 1)
                    {
                        _myp8Thru9.Audios.Add(InitializeAudio("MYP_9_singular"));
                    }
                    else
                    {
                        _myp8Thru9.Audios.Add(InitializeAudio("MYP_9"));
                    }
                    break;

                // Animate sprites.
                case 1:
                    // Carry flags are cleared so that no pending carry leaks in from an earlier
                    // run of this state.
                    _gt2WaitForDigit2 = false;
                    _gt2WaitForDigit3 = false;
                    // Time of day in milliseconds, for the 45-second cap in interaction 2.
                    _gt2StartTime = (int)DateTime.Now.TimeOfDay.TotalMilliseconds;

                    // Only the units wheel is started, from its current frame with looping on.
                    // Tens and hundreds start later, when a carry is needed. With nothing to add,
                    // the state jumps straight to the snap in interaction 3.
                    if (_gt2CurrentTotal < _gt2NewTotal)
                    {
                        _sNumberFrameNum3.Loop = true;
                        _sNumberFrameNum3.Play(true, _sNumberFrameNum3.CurrentFrame, -1);
                    }
                    else StateManager.GoToInteraction(3);

                    break;

                // Begin the logic for filling the ticker.
                case 2:
                    // Past 45 seconds the method returns without RepeatInteraction, so the loop
                    // ends and interaction 3 snaps the wheels to the target.
                    if ((int)DateTime.Now.TimeOfDay.TotalMilliseconds - _gt2StartTime > 45000) return;

                    // Reads the number the wheels show right now, mid-animation, from their
                    // frames.
                    _gt2CurrentTotal = GetNumberFromFrames();

                    // Splits the displayed value into digits. For example, 347 gives num100 = 3,
                    // num10 = 4 and num1 = 7.
                    int num100 = Convert.ToInt32(Math.Floor(_gt2CurrentTotal / 100d));
                    int num10 = Convert.ToInt32(Math.Floor((_gt2CurrentTotal % 100) / 10d));
                    int num1 = Convert.ToInt32(Math.Floor((_gt2CurrentTotal % 100) % 10d));

                    // Keeps rolling while below target or while a carry is still in progress, so
                    // that a tens or hundreds wheel is never left between digits.
                    if (_gt2CurrentTotal < _gt2NewTotal || _gt2WaitForDigit3 || _gt2WaitForDigit2)
                    {
                        // Units showing 9 means the next step carries. The tens wheel starts
                        // spinning and its stop digit is set to one above the current tens. The
                        // flag stops this from firing again while units stays on 9.
                        if (num1 == 9 && !_gt2WaitForDigit3)
                        {
                            _gt2WaitForDigit3 = true;

                            _sNumberFrameNum2.Loop = true;
                            _sNumberFrameNum2.Play(true, _sNumberFrameNum2.CurrentFrame, -1);

                            // For example, at 139 the tens target becomes 4, so the tens wheel
                            // spins until it shows 4.
                            _gt2NewDigit2 = num10 + 1;

                            // Tens wrapping from 9 to 10 means a hundreds carry. The tens target
                            // becomes 0, and the hundreds wheel starts with a target one above the
                            // current hundreds. At 199, for example, hundreds is set to stop at 2.
                            if (_gt2NewDigit2 == 10 && !_gt2WaitForDigit2)
                            {
                                _gt2NewDigit2 = 0;
                                _gt2WaitForDigit2 = true;

                                _sNumberFrameNum1.Loop = true;
                                _sNumberFrameNum1.Play(true, _sNumberFrameNum1.CurrentFrame, -1);
                                _gt2NewDigit1 = num100 + 1;
                            }
                        }

                        // Once units has rolled round to 0, the units carry is finished and a
                        // later 9 may trigger a new one.
                        if (num1 == 0)
                        {
                            _gt2WaitForDigit3 = false;
                        }

                        // Tens reaching 0 ends the hundreds-carry hold. The tens wheel can then be
                        // stopped by its own check below.
                        if (num10 == 0)
                        {
                            _gt2WaitForDigit2 = false;
                        }

                        // The tens wheel stops and snaps exactly onto its target digit's frame
                        // once it reaches that frame. It is left spinning while a hundreds carry
                        // is pending, so it can pass through 0 alongside the hundreds wheel.
                        if (_sNumberFrameNum2.IsPlaying)
                        {
                            _gt2NewDigit2 %= 10;
                            // The modulo keeps the index within 0 to 9 for the frame table.
                            if (_sNumberFrameNum2.CurrentFrame >= _gt2NumFrameIndex[_gt2NewDigit2] && !_gt2WaitForDigit2)
                            {
                                _sNumberFrameNum2.Stop();
                                _sNumberFrameNum2.Seek(_gt2NumFrameIndex[_gt2NewDigit2], true);
                            }
                        }

                        // The hundreds wheel is stopped and snapped on its target frame. Because
                        // the tens wheel is also halted here, a hundreds carry ends both wheels
                        // together.
                        if (_sNumberFrameNum1.IsPlaying)
                        {
                            // makes sure that it's stopped on the correct frame
                            if (_sNumberFrameNum1.CurrentFrame >= _gt2NumFrameIndex[_gt2NewDigit1])
                            {
                                _sNumberFrameNum1.Stop();
                                _sNumberFrameNum1.Seek(_gt2NumFrameIndex[_gt2NewDigit1], true);
                                _sNumberFrameNum2.Stop(); // if sNumberFrame1 stops, sNumberFrame2 stops
                            }
                        }

                        // Polls again on the next tick. Without this call the state proceeds to
                        // interaction 3.
                        StateManager.RepeatInteraction();
                    }
                    break;

                // Begin giving instructions.
                case 3:
                    // Whatever the wheels show when the roll ends or times out, they are stopped
                    // and forced to the exact new total.
                    _sNumberFrameNum1.Stop();
                    _sNumberFrameNum2.Stop();
                    _sNumberFrameNum3.Stop();

                    // Values above 999 cannot be shown on three wheels and are clamped inside
                    // SetNumberFrames.
                    SetNumberFrames(_gt2NewTotal);

                    // Begin giving instructions.
                    AudioManager.InterruptAllAudio();
                    // Any leftover sound is interrupted, then the "MYP_8, total, MYP_9" sentence
                    // is awaited before moving on.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_myp8Thru9, false));
                    break;

                // Move on.
                case 4:
                    // Reading goes on to graph type 1 (which slides the panel back to 0). Every
                    // other title goes to Print.
                    switch(GetTitle())
                    {
                        case "Reading":
                            StateManager.GoToState(GraphTypeOne);
                            break;
                        // everything else
                        default:
                            StateManager.GoToState(Print);
                            break;
                    } break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Initializes/creates various objects for this state.
        /// </summary>
        [State(GraphTypeThree)]
        public void GraphTypeThree_State()
        {
            switch (StateManager.Interaction)
            {
                // Initialize variables.
                case 0:
                    // Frame and highlight of the bar chart. Press handling is attached to the
                    // current bar's backing, not to this frame.
                    _sBarGraph3 = InitializeGraphic("BarGraph_3_frame", _sGraphPanel);
                    _sBarGraph3Hi = InitializeGraphic("BarGraph_3_frame_hi", _sBarGraph3);

                    _sBarGraph3BarBackings = new List<IGraphic>();
                    _sBarGraph3Bars = new List<IGraphic>();
                    _sBarGraph3BarTexts = new List<IText>();

                    _sBarGraph3Container = InitializeRectangleSprite(_sGraphPanel);
                    // Always six backing slots. Bars exist only for slots with a score. The last
                    // score gets the highlightable "3b" bar, and earlier scores get "3a" bars with
                    // a bubble and a value label.
                    for (int i = 0; i < 6; i++)
                    {
                        IGraphic backing = InitializeGraphic("BarGraph_BarsBacking", _sBarGraph3Container);
                        _sBarGraph3BarBackings.Add(backing);

                        // create required number of bars (bar graph 4 has fewer than bar graph 6)
                        if (i < _gt3Scores.Count)
                        {
                            // check if last bar
                            if (i == _gt3Scores.Count - 1)
                            {
                                // The current bar is created empty. FillGraphTypeThree gives it
                                // its bubble and text later.
                                barGraph3Bar = InitializeGraphic("BarGraph_Bar_3b", _sBarGraph3Container);
                                _sBarGraph3BarCurrentHi = InitializeGraphic("BarGraph_Bar_3b_hi", barGraph3Bar);
                                _sBarGraph3BarBackingCurrent = backing;
                            }
                            else
                            {
                                // Each earlier bar gets a bubble animation. The field is
                                // reassigned every iteration, so after the loop it holds the last
                                // earlier bar's bubble.
                                barGraph3Bar = InitializeGraphic("BarGraph_Bar_3a", _sBarGraph3Container);
                                _barGraph3BarBubbles = InitializeAnimation("Bubble_3", barGraph3Bar, true);

                                IText barText = InitializeText(string.Empty, barGraph3Bar);
                                barText.FontSize = 18;
                                barText.TextAlignment = TextAlignment.Center;
                                barText.SetColor(91, 232, 255, 255);
                                // Concatenating with an empty string turns the integer score into
                                // its text.
                                barText.SetText(_gt3Scores[i] + string.Empty);
                                barText.Width = 40;
                                _sBarGraph3BarTexts.Add(barText);
                            }

                            // Bars are added in score order, so _sBarGraph3Bars[i] matches
                            // _gt3Scores[i].
                            _sBarGraph3Bars.Add(barGraph3Bar);
                        }
                    }

                    // Mask graphic above the bars at ZIndex 50, placed at x 775 in interaction 1.
                    _sBarGraph3Mask = InitializeGraphic("BarGraph_3_mask", _sGraphPanel);

                    _sBarGraph3Ticks = new List<IText>();
                    // Label i reads (5 - (i + 1)) * 25, giving 100, 75, 50, 25 and 0, from the top
                    // tick to the bottom.
                    for (int i = 0; i < _yTicks.Length; i++)
                    {
                        IText text = InitializeText(string.Empty, _sGraphPanel);
                        text.FontSize = 18;
                        text.TextAlignment = TextAlignment.Center;
                        text.SetColor(188, 246, 190, 255);
                        text.SetText((_yTicks.Length - (i + 1)) * 25 + string.Empty);
                        text.Width = 40;

                        _sBarGraph3Ticks.Add(text);
                    }

                    // Instruction awaited in interaction 2, after the slide.
                    _myp10 = InitializeAudio("MYP_10");
                    break;

                // Layout sprites and animate them.
                case 1:
                    // bar graph
                    _sBarGraph3.HighlightSprite = _sBarGraph3Hi;
                    _sBarGraph3.Location = new Point(840, 190);
                    _sBarGraph3.ZIndex = 30;

                    // The container shares the frame's location so bar coordinates line up with
                    // it. ElementVisible is set false on the container itself, while its children
                    // are still placed and animated.
                    _sBarGraph3Container.Location = new Point(840, 190);
                    _sBarGraph3Container.ZIndex = 40;
                    _sBarGraph3Container.ElementVisible = false;

                    // bars
                    int[] xPositions = new int[] { 367, 419, 471, 523, 575, 627 };
                    // Slot x positions are 52 px apart. Subtracting 290 makes them relative to the
                    // container, and the bars get 5 more px to centre them in their backings.
                    for (int i = 0; i < 6; i++)
                    {
                        // background
                        _sBarGraph3BarBackings[i].Location = new Point(xPositions[i] - 290, 35);
                        // Backings sit at ZIndex 40 inside the container.
                        _sBarGraph3BarBackings[i].ZIndex = 40;

                        if (i < _gt3Scores.Count)
                        {
                            IGraphic bar = _sBarGraph3Bars[i];
                            if (i == _gt3Scores.Count - 1) // last bar
                            {
                                _sBarGraph3BarCurrent = bar;
                                _sBarGraph3BarCurrent.HighlightSprite = _sBarGraph3BarCurrentHi;
                                // y of -65 is the empty height for the current bar. Earlier bars
                                // use -70 as their base. Each score point adds 2.01 px upward.
                                bar.Location = new Point(xPositions[i] - 290 + 5, -65);
                                bar.ZIndex = 40;

                                _sBarGraph3BarBackingCurrent = _sBarGraph3BarBackings[i];
                                // The backing is the press target because it covers the full
                                // column, while the bar itself starts empty. The handler stops the
                                // bar flashing and disables the backing before moving to
                                // FillGraphTypeThree.
                                _sBarGraph3BarBackingCurrent.Pressed += (s, e) =>
                                    {
                                        DisableUserInput(true);
                                        _sBarGraph3BarCurrent.StopFlashing();
                                        _sBarGraph3BarBackingCurrent.Disable();
                                        StateManager.GoToState(FillGraphTypeThree);
                                    };
                                _sBarGraph3BarBackingCurrent.Enable();
                            }
                            else
                            {
                                // For example, a score of 50 gives y = -70 - 100.5 = -170.5, so
                                // the bar stands 100.5 px above its base.
                                bar.Location = new Point(xPositions[i] - 290 + 5, -70 - (_gt3Scores[i] * 2.01));
                                bar.ZIndex = 40;

                                // Bubble and value label positions are relative to their bar (0,
                                // 345 and 4, 310), so they ride at the same spot on every bar.
                                _barGraph3BarBubbles.Location = new Point(0, 345);
                                _barGraph3BarBubbles.Play(true, -1, -1);

                                // Text index i matches bar i because earlier bars add exactly one
                                // text each, in score order.
                                _sBarGraph3BarTexts[i].Location = new Point(4, 310);
                                _sBarGraph3BarTexts[i].ZIndex = 50;
                            }
                        }
                    }

                    // tick mask
                    _sBarGraph3Mask.Location = new Point(775, 0);
                    // Mask and tick labels share ZIndex 50, above the bars and backings at 40.
                    _sBarGraph3Mask.ZIndex = 50;
                    
                    // ticks
                    for (int i = 0; i < _yTicks.Length; i++)
                    {
                        // Labels sit at x 874 on the panel, in the y positions from _yTicks.
                        _sBarGraph3Ticks[i].Location = new Point(874, _yTicks[i]);
                        _sBarGraph3Ticks[i].ZIndex = 50;
                    }

                    // right title on top
                    _sTitleRight.ZIndex = 60;

                    // slide left
                    StateManager.WaitFor(_sGraphPanel.SlideTo(new Point(-RightOffset, 0), 2000));

                    // transition sfx
                    AudioManager.PlaySfx(_transition, 0.5f, false, false);

                    break;

                // Begin giving instructions.
                case 2:
                    Gt1Destroy();
                    Gt2Destroy();

                    // Graph types 1 and 2 are destroyed only after the chart has slid into view.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_myp10, false));
                    break;

                // Move table to the left if necessary.
                case 3:
                    // With six scores the container shifts one slot (52 px) left, so the sixth bar
                    // sits where the fifth was. With fewer scores nothing moves and the
                    // interaction passes through.
                    if (_gt3Scores.Count == 6) StateManager.WaitFor(_sBarGraph3Container.SlideTo(new Point(_sBarGraph3Container.X - 52, _sBarGraph3Container.Y), 2000));
                    break;

                // Empty interaction between the shift and the prompt.
                case 4:
                    break;

                // Prompt and enable input.
                case 5:
                    // Reuses the MYP_6 prompt from graph type 1. AudioManager_AudioStarted flashes
                    // whichever of _sBarGraph1 or _sBarGraph3BarCurrent still exists, which here
                    // is only the current bar.
                    AudioManager.PlayInstruction(_myp6, false);
                    EnableUserInput(15000);
                    break;
                
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Initializes/creates various objects for this state.
        /// </summary>
        [State(FillGraphTypeThree)]
        public void FillGraphTypeThree_State()
        {
            switch (StateManager.Interaction)
            {
                // Append the new bar.
                case 0:
                    // create bar bubbles
                    _barGraph3BarBubbles = InitializeAnimation("Bubble_3", _sBarGraph3BarCurrent, true);

                    // create bar final text
                    IText barText = InitializeText(string.Empty, _sBarGraph3BarCurrent);
                    // The label for the current bar starts at "0" and is updated live while the
                    // bar rises.
                    barText.FontSize = 18;
                    barText.TextAlignment = TextAlignment.Center;
                    barText.SetColor(91, 232, 255, 255);
                    barText.SetText("0");
                    barText.Width = 40;
                    // Before this call the list held one text per earlier bar, which is Count - 1
                    // entries. The new text therefore lands at index Count - 1, matching the last
                    // score, and is also Last().
                    _sBarGraph3BarTexts.Add(barText);
                    break;

                // Animate the bar's rising.
                case 1:
                    // start bubbles
                    _barGraph3BarBubbles.Loop = true;
                    // The bubble sits at the same bar-relative spot as on earlier bars.
                    _barGraph3BarBubbles.Location = new Point(0, 345);
                    _barGraph3BarBubbles.ZIndex = 40;
                    _barGraph3BarBubbles.Play(true, -1, -1);

                    // show final bar text
                    _sBarGraph3BarTexts.Last().Location = new Point(4, 310);

                    // fill in bar
                    _sBarGraph3BarCurrent.SlideTo(new Point(_sBarGraph3BarCurrent.X, -65 - (_gt3Scores[_gt3Scores.Count - 1] * 2.01)), 2000);
                    // The rise is not awaited. Interaction 2 starts a matching 2000 ms delay
                    // instead, so interaction 3 can update the label while the bar moves.
                    AudioManager.PlaySfx(_barFill, 0.5f, false, false);
                    break;

                case 2:
                    // delay by the speed of the bar animation
                    _delay = Delay(2000, true);
                    // The same 2000 ms as the slide keeps the live label in step with the bar.
                    break;

                // Update the text on the bubble.
                case 3:
                    // Converts the bar's current y back to points on each tick until the delay
                    // ends. For example, y = -115 gives (-65 + 115) / 2.01 ≈ 24.9, which shows as
                    // 25.
                    if (!_delay.IsFinished)
                    {
                        double height = (-65 - _sBarGraph3BarCurrent.Y) / 2.01;

                        _sBarGraph3BarTexts[_gt3Scores.Count - 1].SetText(Math.Round(height) + string.Empty);
                        StateManager.RepeatInteraction();
                    }
                    break;

                // Put in the correct value.
                case 4:
                    AudioManager.InterruptSfxChannel();
                    // After the slide, the label is set to the exact score in case the last live
                    // reading was rounded or early.
                    _sBarGraph3BarTexts[_gt3Scores.Count - 1].SetText(_gt3Scores[_gt3Scores.Count - 1] + string.Empty);
                    break;

                // Move on.
                case 5:
                    // Final routing by title. Phonemic Awareness goes to LetsGo only when the
                    // strand is complete. Grammar goes to Final. Syntax, Conversations and any
                    // other title fall to LetsGo.
                    switch (GetTitle())
                    {
                        case "Letter Sounds":
                        case "Reading":
                        case "Listening Comprehension":
                            StateManager.GoToState(Print);
                            break;
                        case "Phonemic Awareness":
                            if (_isStrandComplete) LetsGo();
                            else StateManager.GoToState(Final);
                            break;
                        case "Grammar":
                            StateManager.GoToState(Final);
                            break;
                        default:
                            LetsGo();
                            break;
                    } break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Initializes/creates various objects for the Print state.
        /// </summary>
        [State(Print)]
        public void Print_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Skip state if printing is disabled or if not Reading, Letter Sounds, Word Recognition or Vocabulary
                    switch (GetTitle())
                    {
                        case "Reading":
                        case "Letter Sounds":
                        case "Word Recognition":
                        case "Vocabulary":
                            if (!IsPrintingEnabled) StateManager.GoToState(Final);
                            break;
                        // Otherwise, skip.
                        default:
                            StateManager.GoToState(Final);
                            break;
                    } break;

                // Audio is created only when the state was not skipped in interaction 0.
                case 1:
                    _myp11 = InitializeAudio("MYP_11");
                    _myp12 = InitializeAudio("MYP_12");
                    _myp1314 = InitializeAudioSequence(new IAudio[] {
                        InitializeAudio("MYP_13"),
                        InitializeAudio("MYP_14")
                    });

                    // Reward words.
                    _rewards = new IAudio[3];
                    // Three reward clips for a complete strand. Interaction 2 picks one with
                    // RandomFactory.Next(6, 9) - 6, which maps a draw of 6 to slot 0 (reward6).
                    _rewards[0] = InitializeAudio("reward6");
                    _rewards[1] = InitializeAudio("reward7");
                    _rewards[2] = InitializeAudio("reward8");
                    break;

                // Begin dialog.
                case 2:
                    // Both NavBar buttons are set off before the NavBar is shown.
                    NavBar.EnableButton(NavBarButton.Printer, false);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);

                    // With a completed strand a random reward plays first. Otherwise MYP_11 plays,
                    // and the printer button is highlighted while it plays.
                    StateManager.WaitFor(_isStrandComplete ? 
                        AudioManager.PlayInstruction(_rewards[RandomFactory.Next(6, 9) - 6], false) : 
                        AudioManager.PlayInstruction(_myp11, false));
                    UserInput.Enable();
                    break;

                case 3:
                    // If strand line is finished.
                    if (_isStrandComplete) StateManager.WaitFor(AudioManager.PlayInstruction(_myp1314, false));
                    // The extra MYP_13/14 sequence plays only when the strand is complete.
                    break;

                case 4:
                    // MYP_12 also highlights the printer button through the audio handlers.
                    if (_isStrandComplete) StateManager.WaitFor(AudioManager.PlayInstruction(_myp12, false));
                    break;

                case 5:
                    // Start time-out.
                    TimeOutManager.Start(15000);
                    // The state idles after this, until the printer button (OnPrinterButton) or
                    // the 15000 ms time-out moves it on.
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Initializes/creates various objects for the Final state.
        /// </summary>
        [State(Final)]
        public void Final_State()
        {
            switch (StateManager.Interaction)
            {
                // Initialize/create various objects.
                case 0:
                    // Reward words.
                    _rewards = new IAudio[11];
                    // Eleven slots are allocated, but only slots 0–4 and 8–10 are filled. The
                    // draws in interaction 1 pick from the first five or from the last three.
                    _rewards[0] = InitializeAudio("reward1");
                    _rewards[1] = InitializeAudio("reward2");
                    _rewards[2] = InitializeAudio("reward3");
                    _rewards[3] = InitializeAudio("reward4");
                    _rewards[4] = InitializeAudio("reward5");
                    _rewards[8] = InitializeAudio("reward9");
                    _rewards[9] = InitializeAudio("reward10");
                    _rewards[10] = InitializeAudio("reward11");

                    // Let's Go audio
                    _letsGo = InitializeAudio("letsgo");
                    break;

                // Start audio instructions.
                case 1:
                    // Calls IsStrandComplete() afresh, not the cached field. When the strand is
                    // complete, no reward plays here.
                    if (!IsStrandComplete())
                    {
                        // All correct draws with Next(9, 12) - 1, which maps a draw of 9 to slot 8
                        // (reward9). Otherwise Next(1, 6) - 1 maps a draw of 1 to slot 0
                        // (reward1).
                        StateManager.WaitFor(_gt1Correct == _gt1Possible ? 
                            AudioManager.PlayInstruction(_rewards[RandomFactory.Next(9, 12) - 1], false) : // student got all correct
                            AudioManager.PlayInstruction(_rewards[RandomFactory.Next(1, 6) - 1], false));  // student did not get all correct
                    }
                    break;

                // Move on.
                case 2:
                    // Input and the LetsGo button are turned off before the closing audio is set
                    // up.
                    DisableUserInput(true);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;

                case 3:
                    // Subscribed one interaction before playback, so the handler is attached when
                    // "letsgo" starts and the LetsGo button begins flashing with it.
                    _letsGo.Started += OnLetsGoStarted;
                    break;

                case 4:
                    // The NavBar is shown and input opens with a 15000 ms argument right after
                    // playback is started, not after it ends.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo, false));
                    NavBar.LegacyShow(false, false);
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // Destroy graph type 1
        private void Gt1Destroy()
        {
            // Only the top-level sprites are disposed. The child fields (highlights, bubble) are
            // just cleared, as is the slider, which is neither disposed nor cleared. Nulling these
            // fields is what the null checks in the audio handlers depend on.
            if (_sScoreText != null) _sScoreText.Dispose();
            if (_sBarGraph1 != null) _sBarGraph1.Dispose();
            if (_sBarGraph1Bar != null) _sBarGraph1Bar.Dispose();

            _sScoreText = null;
            _sBarGraph1 = null;
            _sBarGraph1Hi = null;
            _sBarGraph1Bar = null;
            _sBarGraph1BarHi = null;
            _sBarGraph1BarBubble = null;
        }

        // Destroy graph type 2
        private void Gt2Destroy()
        {
            // Disposing the mask covers the frame and the three wheels attached to it. The text is
            // a separate child of the panel, so it is disposed separately.
            if (_sNumberFrame2Mask != null) _sNumberFrame2Mask.Dispose();
            if (_sGt2Text != null) _sGt2Text.Dispose();
            
            _sNumberFrame2Mask = null;
            _sNumberFrame2 = null;
            _sNumberFrame2Hi = null;

            _sNumberFrameNum1 = null;
            _sNumberFrameNum2 = null;
            _sNumberFrameNum3 = null;

            _sGt2Text = null;
        }

        // Destroy graph type 3
        private void Gt3Destroy()
        {
            // Frame, container and mask are disposed. Lists and references to bars and backings
            // are then dropped, and after that the MYP_6 handlers skip the current bar.
            if (_sBarGraph3 != null) _sBarGraph3.Dispose();
            if (_sBarGraph3Container != null) _sBarGraph3Container.Dispose();
            if (_sBarGraph3Mask != null) _sBarGraph3Mask.Dispose();

            _sBarGraph3 = null;
            _sBarGraph3Hi = null;
            _sBarGraph3Container = null;
            _sBarGraph3BarBackings = null;
            _sBarGraph3Bars = null;
            _sBarGraph3BarCurrent = null;
            _sBarGraph3BarCurrentHi = null;
            _sBarGraph3BarBackingCurrent = null;
            _sBarGraph3BarTexts = null;
            _sBarGraph3Ticks = null;
        }

        /// <summary>
        /// A missing setting counts as 1. With both defaults the score reads "1 of 1" and the bar
        /// fills completely.
        /// </summary>
        private double GetGraphType1Correct()
        {
            return double.Parse(GetActivitySpecific("GT1_Correct", "1"));
        }

        private double GetGraphType1Possible()
        {
            return double.Parse(GetActivitySpecific("GT1_Possible", "1"));
        }

        private int GetGraphType2PreviousTotal()
        {
            // Previous and new totals default to 1, so with no settings the counter shows 001 and
            // does not roll.
            return int.Parse(GetActivitySpecific("GT2_Previous", "1"));
        }

        private int GetGraphType2NewTotal()
        {
            return int.Parse(GetActivitySpecific("GT2_New", "1"));
        }

        private string GetGraphType2Text()
        {
            switch(GetTitle())
            {
                case "Reading": return "books";
                case "Word Recognition":
                case "Vocabulary": return "words";
            } return "";
        }

        private List<int> GetGraphType3Scores()
        {
            // Expects "list(...)" form. For example, "list(10, 20, 30)" becomes "10, 20, 30" after
            // removing the first five characters and the closing parenthesis, then splits on ", "
            // into 10, 20 and 30.
            string inputString = GetActivitySpecific("GT3_Scores", "list(0)");
            string scores = inputString.Substring(5);
            scores = scores.Substring(0, scores.Length - 1);

            List<int> scoreArray = new List<int>();
            string[] temp = scores.Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < temp.Length; i++)
            {
                string tempScore = temp[i];
                scoreArray.Add(Int32.Parse(tempScore));
            }
            // Above six entries, index 1 is removed repeatedly, keeping the first score and the
            // latest five. For example, eight scores a–h become a, d, e, f, g, h.
            while (scoreArray.Count > 6)
            {
                scoreArray.RemoveAt(1);
            }
            return scoreArray;
        }

        private bool IsStrandComplete()
        {
            // Only the exact text "1" counts as complete. A missing setting defaults to "0", which
            // does not.
            return GetActivitySpecific("StrandComplete", "0") == "1";
        }

        private List<string> GetAudioListForNum(double num)
        {
            List<string> audio = new List<string>();
            // Returns audio clip names for a spoken number. From 2000 upward each digit is read
            // separately, so 2500 gives num_2, num_5, num_0, num_0.
            if (num >= 2000)
            {
                string tempS = num + string.Empty;
                for (int i = 0; i < tempS.Length; i++)
                {
                    audio.Add("num_" + tempS[i]);
                }
            }
            else
            {
                // Below 2000 the number is broken into place values. For example, 347 yields
                // num_300, then num_40 with 7 left, then num_7.
                double tempDig = Math.Floor(num / 1000);
                if (tempDig > 0)
                {
                    audio.Add("num_" + tempDig + "000");
                    num -= tempDig * 1000;
                }
                double tempHun = Math.Floor(num / 100);
                if (tempHun > 0)
                {
                    audio.Add("num_" + tempHun + "00");
                    num -= tempHun * 100;
                }
                double tempTen = Math.Floor(num / 10);
                // Teens get a single clip. For example, 115 gives num_100, then num_15.
                if (tempTen == 1)
                {
                    audio.Add("num_" + num);
                }
                else
                {
                    if (tempTen > 0)
                    {
                        audio.Add("num_" + tempTen + "0");
                        num -= tempTen * 10;
                    }
                    // A zero that nothing else covered still produces num_0, so the list is never
                    // empty. Trailing zeros add nothing, so 40 gives only num_40.
                    if (num > 0 || audio.Count == 0)
                    {
                        audio.Add("num_" + num);
                    }
                }
            }
            return audio;
        }

        private void SetNumberFrames(int num)
        {
            // Three wheels can show at most 999, so anything larger is logged and clamped.
            if (num >= 1000)
            {
                LoggingManager.Warning("UNEXPECTED: SetNumberFrames: num >= 1000. Assigning num = 999.");
                num = 999;
            }
            // Integer division and modulo split the digits before the double cast. For example,
            // 347 seeks frames 29, 37 and 63 for digits 3, 4 and 7.
            _sNumberFrameNum1.Seek(_gt2NumFrameIndex[Convert.ToInt32(Math.Floor((double)(num / 100)))], true);
            _sNumberFrameNum2.Seek(_gt2NumFrameIndex[Convert.ToInt32(Math.Floor((double)(num % 100 / 10)))], true);
            _sNumberFrameNum3.Seek(_gt2NumFrameIndex[Convert.ToInt32(Math.Floor((double)(num % 100 % 10)))], true);
        }

        private int GetNumberFromFrame(int frameNum)
        {
            // Finds the first digit frame beyond frameNum and returns the digit before it. Frames
            // below 11 read as 0. Frame 30 passes 11, 21 and 29, stops at 37 and reads 3. Frames
            // from 81 upward read 9.
            for (int i = 2; i <= _gt2NumFrameIndex.Length; i++)
            {
                if (_gt2NumFrameIndex[i - 1] > frameNum)
                {
                    return i - 2;
                }
            }
            return 9;
        }

        private int GetNumberFromFrames()
        {
            LoggingManager.Debug(_sNumberFrameNum1.CurrentFrame + " = " + GetNumberFromFrame(_sNumberFrameNum1.CurrentFrame));
            LoggingManager.Debug(_sNumberFrameNum2.CurrentFrame + " = " + GetNumberFromFrame(_sNumberFrameNum2.CurrentFrame));
            LoggingManager.Debug(_sNumberFrameNum3.CurrentFrame + " = " + GetNumberFromFrame(_sNumberFrameNum3.CurrentFrame));
            LoggingManager.Debug((GetNumberFromFrame(_sNumberFrameNum1.CurrentFrame) * 100 + GetNumberFromFrame(_sNumberFrameNum2.CurrentFrame) * 10 + GetNumberFromFrame(_sNumberFrameNum3.CurrentFrame)).ToString(CultureInfo.InvariantCulture));
            // Combines the three wheel readings as hundreds * 100 + tens * 10 + units. Mid-spin
            // frames count as the digit whose range they fall in.
            return GetNumberFromFrame(_sNumberFrameNum1.CurrentFrame) * 100 + GetNumberFromFrame(_sNumberFrameNum2.CurrentFrame) * 10 + GetNumberFromFrame(_sNumberFrameNum3.CurrentFrame);
        }

        private string GetTitle()
        {
            // The data set number picks the title that every routing switch checks. Sets 1 and 2
            // share Phonemic Awareness, and numbers outside 1–10 give null, which matches none of
            // the named cases.
            switch (DataSet)
            {
                case 1: return "Phonemic Awareness";
                case 2: return "Phonemic Awareness";
                case 3: return "Reading";
                case 4: return "Letter Sounds";
                case 5: return "Word Recognition";
                case 6: return "Vocabulary";
                case 7: return "Listening Comprehension";
                case 8: return "Grammar";
                case 9: return "Syntax";
                case 10: return "Conversations";
                default: return null;
            }
        }

        /// <summary>
        /// The printer button ends the Print state early. Audio is cut and input disabled, then the
        /// activity goes to LetsGo if the strand is complete and to Final otherwise, before the
        /// base handler runs.
        /// </summary>
        public override void OnPrinterButton()
        {
            AudioManager.InterruptAllAudio();
            DisableUserInput(true);

            if (_isStrandComplete) LetsGo();
            else StateManager.GoToState(Final);

            base.OnPrinterButton();
        }

        /// <summary>
        /// Ties highlight effects to prompt audio by clip name, so each prompt flashes its press
        /// target for as long as it plays.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                // Highlight in Graph Type 2
                case "MYP_7":
                    _sNumberFrame2.StartFlashing();
                    break;

                // Highlight the printer button
                case "MYP_11":
                case "MYP_12":
                    NavBar.Highlight(NavBarButton.Printer);
                    break;

                // Highlight in Bar Graph 1
                case "MYP_6":
                    // MYP_6 is shared by graph types 1 and 3. Whichever graph has already been
                    // destroyed is null here and skipped.
                    if(_sBarGraph1 != null)
                    {
                        _sBarGraph1.StartFlashing();
                    }
                    if (_sBarGraph3BarCurrent != null)
                    {
                        _sBarGraph3BarCurrent.StartFlashing();
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirrors AudioManager_AudioStarted: when a prompt ends, the flashing or highlight it
        /// started is stopped.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            switch (e.AudioRecord.Name)
            {
                // Highlight in Graph Type 2
                case "MYP_7":
                    _sNumberFrame2.StopFlashing();
                    break;

                // Unhighlight the printer button
                case "MYP_11":
                case "MYP_12":
                    NavBar.Unhighlight(NavBarButton.Printer);
                    break;

                // Highlight in Bar Graph 1
                case "MYP_6":
                    if (_sBarGraph1 != null)
                    {
                        _sBarGraph1.StopFlashing();
                    }
                    if (_sBarGraph3BarCurrent != null)
                    {
                        _sBarGraph3BarCurrent.StopFlashing();
                    }
                    break;
            }
        }

        /// <summary>
        /// Attached in Final_State just before "letsgo" plays, so the LetsGo button starts flashing
        /// as that audio begins.
        /// </summary>
        private void OnLetsGoStarted(object sender, AudioEventArgs args)
        {
            NavBar.StartFlashing(NavBarButton.LetsGo);
        }
    }
}
