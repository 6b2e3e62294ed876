/*
 * Runs a letter-learning activity as a numbered state machine. Each [State] method is driven one
 * step at a time by StateManager.Interaction, and press, audio and timer handlers jump to other
 * states or interactions. The flow starts with an intro that shows the letter and an intro word in
 * which only the first letter can be pressed. Find-letter rounds with an arrow prompt between them
 * then cover all but the last two target words, tracing rounds cover the last two, and a finish
 * screen ends the activity. Shared fields carry each round across states: wordnum counts rounds,
 * currword keys both the word picture and its audio, currletter is the letter to press or trace,
 * and _wordLetters is a single text object reused for every word. Assets are loaded by name into
 * the sprite and audio managers, with ContainsKey guards where a state is entered more than once.
 */
namespace SelvoVel.AlphabetAction
{
    using System;
    using System.Collections.Generic;

    using QuaviTix;
    using ValneRex;
    using ValneRex.Attributes;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Factory;
    using ValneRex.Framework;
    using ValneRex.Manager;
    using ValneRex.Media;
    using ValneRex.Sprites;
    using QuaviTix.DynamicDataPOCOs;

    /// <summary>
    /// Activity in which the learner finds a target letter in words and then traces it
    /// </summary>
    [ProductFeatureAttribute(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Alpha)]
    public class AlphabetAction : Activity
    {
        /// <summary>
        /// Background z-index
        /// </summary>
        private const int Z_BCKG = 1;

        /// <summary>
        /// Item z-index
        /// </summary>
        private const int Z_ITEM = 10;

        /// <summary>
        /// On-box z-index
        /// </summary>
        private const int Z_ONBOX = 20;

        /// <summary>
        /// Transparent z-index
        /// </summary>
        private const int Z_TRANS = 100;

        /// <summary>
        /// Frame z-index
        /// </summary>
        private const int Z_FRAME = 200;

        /// <summary>
        /// Intro State
        /// </summary>
        protected const int STATE_INTRO = 1;

        /// <summary>
        /// Correct State
        /// </summary>
        protected const int STATE_CORRECT = 2;

        /// <summary>
        /// Incorrect State
        /// </summary>
        protected const int STATE_INCORRECT = 3;

        /// <summary>
        /// Arrow click State
        /// </summary>
        protected const int STATE_CLICKARROW = 4;

        /// <summary>
        /// FindLetter State
        /// </summary>
        protected const int STATE_FINDLETTERS = 5;

        /// <summary>
        /// TraceLetter State
        /// </summary>
        protected const int STATE_TRACELETTER = 6;

        /// <summary>
        /// View the letter State
        /// </summary>
        protected const int STATE_VIEWLETTER = 7;

        /// <summary>
        /// Finish State
        /// </summary>
        protected const int STATE_FINISH = 8;

        /// <summary>
        /// Start trace interaction
        /// </summary>
        private const int START_TRACE = 10;

        /// <summary>
        /// Short pause
        /// </summary>
        private const int PAUSE_SHORT = 250;

        /// <summary>
        /// Long pause
        /// </summary>
        private const int PAUSE_LONG = 1000;

        /// <summary>
        /// Sound-related pauses
        /// </summary>
        private const int PAUSE_SOUND = 750;

        /// <summary>
        /// Data provider for this activity
        /// </summary>
        private readonly AlphabetActionDataProvider _dynamicDataProvider;

        /// <summary>
        /// Image asset manager
        /// </summary>
        private ISpriteAssetManager<IGraphic> _graphics;

        /// <summary>
        /// Arrow button that moves to the next round; created on the first visit to
        /// STATE_CLICKARROW and disposed when tracing begins.
        /// </summary>
        private IButtonSprite _arrowBtn;

        /// <summary>
        /// Check button of the tracing screen; pressing it stops the pending timer and shows the
        /// traced letter inside the word.
        /// </summary>
        private IButtonSprite _checkBtn;

        /// <summary>
        /// Cancel button of the tracing screen; pressing it erases the drawing and grays both
        /// buttons.
        /// </summary>
        private IButtonSprite _cancelBtn;

        /// <summary>
        /// Audio asset manager
        /// </summary>
        private IAudioAssetManager _audio;

        /// <summary>
        /// Instruction sequence replayed after a wrong press. It is first built for the intro word
        /// with handlers that flash the target letter, then rebuilt for each find-letter word with
        /// handlers that highlight the whole word.
        /// </summary>
        private AudioSequence _clickLtrSeq;

        /// <summary>
        /// One progress dot per find-letter round, placed at LOC_DOTS; a round's dot is highlighted
        /// when that round starts, and all dots are disposed when tracing begins.
        /// </summary>
        private List<IGraphic> _dotSprites;

        /// <summary>
        /// Whichever of letterCap or letterLow matches the case of currletter, shown centered in
        /// the example box while the learner traces.
        /// </summary>
        private IGraphic _traceLetter;

        private IVideo _introVid;

        /// <summary>
        /// One text object reused for the intro word, for each find-letter word and for each
        /// tracing word with one letter blanked. Letters are indexed from 0 and compared by their
        /// text.
        /// </summary>
        private ISeparableText _wordLetters;

        /// <summary>
        /// Drawing surface for the learner's trace. It is recreated each tracing round and later
        /// shrunk and laid over the blank in the word.
        /// </summary>
        private IDrawableRectangle _drawShape;

        /// <summary>
        /// Timer started once drawing begins; its handler enables the check button and may play the
        /// write-check prompt.
        /// </summary>
        private IActivityTimer _cancelButtonTimer;

        /// <summary>
        /// Round counter: 0 during the intro, then incremented as each find-letter or tracing round
        /// starts, so TargetWords[wordnum - 1] always holds the current word's data.
        /// </summary>
        private int wordnum;

        /// <summary>
        /// Key shared by the current word's picture and its audio: "introWord" first, then
        /// "target1", "target2" and so on, following wordnum.
        /// </summary>
        private string currword;

        /// <summary>
        /// Letter the learner must press or trace. It is compared with pressed letters by exact,
        /// case-sensitive string equality; the intro uses the first target letter lower-cased.
        /// </summary>
        private string currletter;

        /// <summary>
        /// Index of the underscore in the tracing word, found in STATE_VIEWLETTER so the shrunken
        /// drawing can be placed over it.
        /// </summary>
        private int blankIndex;

        /// <summary>
        /// Stays true until a wrong press in the current word. It is reset at the intro question
        /// and at each find-letter round, and decides whether the narrator says "correct".
        /// </summary>
        private bool correct;

        /// <summary>
        /// Set at tracing step 16. While it is true, the timer handler plays the write-check prompt
        /// and then clears it, so the prompt plays at most once per setting.
        /// </summary>
        private bool firstTrace;

        /// <summary>
        /// True once the learner starts drawing, and false again after cancel. It decides whether
        /// check and cancel go back to gray after their hint prompts.
        /// </summary>
        private bool traceStart;

        /// <summary>
        /// Set in STATE_VIEWLETTER, so a start-over or done prompt that stops afterwards hides the
        /// check and cancel buttons again. Cleared at each tracing round.
        /// </summary>
        private bool buttonOff;

        /// <summary>
        /// Count of wrong presses on the current word, reset before each question. The first two
        /// replay _clickLtrSeq; the third and later play instr_clickhere.
        /// </summary>
        private int attempt;

        /// <summary>
        /// Dataset content: the target words with their letters, the intro word, and the positions
        /// of the capital and lowercase letters.
        /// </summary>
        private AlphabetActionData _data;

        /// <summary>
        /// Top-left corner, used for full-screen layers and as a reset position for the letters.
        /// </summary>
        private readonly QuaviTix.Point ORIGIN = new QuaviTix.Point(0, 0);

        /// <summary>
        /// Top-left position of the word picture during the intro and find-letter rounds.
        /// </summary>
        private readonly QuaviTix.Point LOC_WORDGRAPHIC = new QuaviTix.Point(279, 248);

        /// <summary>
        /// Progress dot positions on one row, 17 or 18 pixels apart. Only the first Count - 2 are
        /// used, so a dataset can have at most seven target words.
        /// </summary>
        private readonly List<QuaviTix.Point> LOC_DOTS = new List<QuaviTix.Point>{new QuaviTix.Point(358, 573), new QuaviTix.Point(376, 573), new QuaviTix.Point(393, 573), new QuaviTix.Point(411, 573), new QuaviTix.Point(428, 573)};

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="dependencies">Bundled dependencies</param>
        public AlphabetAction(ActivityDependencies dependencies) : base(dependencies)
        {
            // Wraps the base class's DynamicDataProvider; the dataset itself is fetched in the
            // first intro step.
            _dynamicDataProvider = new AlphabetActionDataProvider(DynamicDataProvider);
        }

        /// <summary>
        /// Initialize asset managers
        /// </summary>
        protected override void Init()
        {
            // The managers are created for the activity's MediaSet so later Add calls can resolve
            // assets by name; wordnum starts at 0 to mark the intro round.
            base.Init();
            _graphics = Factory.AssetManagerFactory.CreateSpriteManager<IGraphic>(MediaSet);
            _audio = Factory.AssetManagerFactory.CreateAudioManager(MediaSet);
            _dotSprites = new List<IGraphic>();
            wordnum = 0;
        }

        /// <summary>
        /// Read-only protected accessors that expose private fields to derived classes; they add no
        /// logic of their own.
        /// </summary>
        protected IButtonSprite test_arrowBtn 
        {
            get { return _arrowBtn; }
        }

        protected IButtonSprite test_checkBtn 
        {
            get { return _checkBtn; }
        }

        protected IButtonSprite test_cancelBtn 
        {
            get { return _cancelBtn; }
        }

        protected ISeparableText test_wordLetters 
        {
            get { return _wordLetters; }
        }

        protected string test_currletter 
        {
            get { return currletter; }
        }

        protected IDrawableRectangle test_drawShape 
        {
            get { return _drawShape; }
        }

        protected ISpriteAssetManager<IGraphic> test_graphics 
        {
            get { return _graphics; }
        }

        protected string test_currword 
        {
            get { return currword; }
        }

        /// <summary>
        /// Intro State
        /// </summary>
        [State(STATE_INTRO)]
        public void State1()
        {
            // Each case is one step of the intro, and the steps run in number order. Cases that
            // register a wait (a delay, audio, a video or an animation) hold the sequence until
            // that wait ends.
            switch (StateManager.Interaction)
            {
                case 0: //initialize media assets, grab activity data
                    // Loads the dataset and registers every intro asset by name before anything is
                    // drawn; later steps index the managers with these same names.
                    _data = _dynamicDataProvider.GetDatasetData(DataSet);
                    _graphics.Add("background");
                    _graphics.Add("bg_frame");
                    _graphics.Add("backgroundLines");
                    _graphics.Add("letterCap");
                    _graphics.Add("letterCap_hi");
                    _graphics.Add("letterLow");
                    _graphics.Add("letterLow_hi");
                    _graphics.Add("introWord");
                    _audio.Add("title", true);
                    _audio.Add("intro", AudioType.InstructionChimed, true);
                    _audio.Add("instr_makesound", AudioType.InstructionChimed, true);
                    _audio.Add("instr_click", AudioType.InstructionChimed, true);
                    _audio.Add("instr_say", AudioType.InstructionChimed, true);
                    _audio.Add("instr_asin", true);
                    _audio.Add("letterSound", true);
                    _audio.Add("introWord", true);
                    _audio.Add("instr_introletter", AudioType.InstructionChimed, true);
                    _audio.Add("letterDwn", true);
                    _audio.Add("letterUp", true);
                    _audio.Add("stemLetterDwn", true);
                    _audio.Add("stemLetterUp", true);
                    _audio.Add("stemLowerDwn", true);
                    _audio.Add("stemLowerUp", true);
                    _audio.Add("stemUpperDwn", true);
                    _audio.Add("stemUpperUp", true);
                    _introVid = InitializeVideo("intro");
                    break;
                case 1: //background and intro video appear
                    // Layers the background (Z_BCKG 1) under the frame (Z_FRAME 200), with the
                    // intro video between them at Z_ITEM.
                    InitSprite(_graphics["background"], ORIGIN, Z_BCKG);
                    InitSprite(_graphics["bg_frame"], ORIGIN, Z_FRAME);
                    InitSprite(_introVid, ORIGIN, Z_ITEM);
                    break;
                case 2://video plays
                    StateManager.WaitFor(_introVid.Play());
                    break;
                case 3://narrator says title
                    WaitForAudio(_audio["title"]);
                    break;
                case 4://pause, lines appear
                    StateManager.WaitFor(Delay(PAUSE_SHORT));
                    break;
                case 5:
                    // The lines are placed fully transparent above everything except the frame, so
                    // the fade-in in step 6 reveals them over the video.
                    InitSprite(_graphics["backgroundLines"], ORIGIN, Z_TRANS);
                    _graphics["backgroundLines"].Opacity = 0;
                    WaitForAudio(_audio["intro"]);
                    break;
                case 6://lines fade in
                    StateManager.WaitFor(_graphics["backgroundLines"].FadeIn(1000));
                    break;
                case 7://letters appear
                    // Once the lines are fully visible, the background and video beneath them are
                    // disposed and the lines drop to the background z-index.
                    _graphics["background"].Dispose();
                    _introVid.Dispose();
                    _graphics["backgroundLines"].ZIndex = Z_BCKG;
                    // Letter positions come from the dataset. The _hi graphics become the
                    // highlight sprites that Highlight and Unhighlight switch to in the next
                    // steps.
                    InitSprite(_graphics["letterCap"], new QuaviTix.Point(_data.UpperX, _data.UpperY), Z_ONBOX);
                    InitSprite(_graphics["letterLow"], new QuaviTix.Point(_data.LowerX, _data.LowerY), Z_ONBOX);
                    _graphics["letterCap"].HighlightSprite = _graphics["letterCap_hi"];
                    _graphics["letterLow"].HighlightSprite = _graphics["letterLow_hi"];
                    break;
                case 8://instruction to match letters appears
                    WaitForAudio(_audio["instr_introletter"], _audio["letterDwn"]);
                    break;
                case 9://when click instr, pause briefly
                    StateManager.WaitFor(Delay(PAUSE_SHORT));
                    break;
                case 10://cap letter, its stem sounds, and letter name sounds highlight simultaneously
                    _graphics["letterCap"].Highlight();
                    WaitForAudio(_audio["stemUpperUp"], _audio["letterDwn"]);
                    break;
                case 11://pause
                    StateManager.WaitFor(Delay(PAUSE_SHORT));
                    break;
                case 12:// lowercase letter, its stem sounds, and letter name sounds highlight simultaneously
                    _graphics["letterCap"].Unhighlight();
                    _graphics["letterLow"].Highlight();
                    WaitForAudio(_audio["stemLowerUp"], _audio["letterDwn"]);
                    break;
                case 13://pause
                    _graphics["letterLow"].Unhighlight();
                    StateManager.WaitFor(Delay(PAUSE_SHORT));
                    break;
                case 14://letters on background
                    // Reparenting the letters to the lines makes them move with the lines when the
                    // lines slide up in step 16.
                    _graphics["letterCap"].ChangeParentTo(_graphics["backgroundLines"], false);
                    _graphics["letterLow"].ChangeParentTo(_graphics["backgroundLines"], false);
                    _graphics["letterCap"].Visible = true;
                    _graphics["letterLow"].Visible = true;
                    break;
                case 15://instructions letter matches sound
                    WaitForAudio(_audio["letterUp"], _audio["instr_makesound"], _audio["letterSound"]);
                    break;
                case 16://lines slide up
                    // Slides the lines, with the letters attached, from the origin to y = -153
                    // over 2000 ms.
                    StateManager.WaitFor(_graphics["backgroundLines"].SlideTo(new QuaviTix.Point(0, -153), 2000));
                    break;
                case 17://words from data appear
                    currword = "introWord";
                    // The intro question uses the first target word's letter in lower case, so
                    // only a lowercase occurrence in the intro word counts as correct.
                    currletter = _data.TargetWords[0].TargetLetter.ToLower();
                    InitSprite(_graphics[currword], ORIGIN, Z_ITEM);
                    _graphics[currword].Location = LOC_WORDGRAPHIC;
                    _graphics[currword].HighlightSprite = InitializeGraphic("icon_hi");
                    // The intro word's text comes from the dataset, and its picture and audio
                    // share the "introWord" key.
                    _wordLetters = Factory.TextFactory.CreateSeparableText(_data.IntroWord, 120);
                    break;
                case 18:
                    _wordLetters.ZIndex = Z_ITEM;
                    _wordLetters.SetColor(new QuaviTix.Color(163, 240, 255));
                    _wordLetters.SetHighlightColor(new QuaviTix.Color(255, 148, 83));
                    _wordLetters.SetGrayColor(new QuaviTix.Color(66, 149, 179));
                    _wordLetters.TextFontFamily = FontFamily.Handwriting;
                    // Centers the word on x = 410 using the width measured after the font change.
                    // For example, a width of 300 puts the left edge at 260.
                    _wordLetters.Location = new QuaviTix.Point(410 - (_wordLetters.Width / 2), 455);
                    // These three handlers stay attached to _wordLetters for every later word and
                    // are removed only in CleanUp.
                    _wordLetters.LetterPressed += _wordLetters_LetterPressed;
                    _wordLetters.LetterPressBegan += _wordLetters_LetterPressBegan;
                    _wordLetters.LetterPressEnded += _wordLetters_LetterPressEnded;
                    WaitForAudio(_audio["letterSound"]);
                    StateManager.WaitFor(Delay(PAUSE_SOUND));
                    break;
                case 19:
                    WaitForAudio(_audio["instr_asin"], _audio["introWord"]);
                    _graphics["introWord"].StartFlashing();
                    break;
                case 20:
                    _graphics["introWord"].StopFlashing();
                    WaitForAudio(_audio["instr_say"]);
                    break;
                case 21: //audio narrator says letter name and waits
                    WaitForAudio(_audio["letterSound"]);
                    StateManager.WaitFor(Delay(PAUSE_SOUND));
                    break;
                case 22: //audio narrator reads word from data
                    WaitForAudio(_audio["introWord"]);
                    break;
                case 23:
                    StateManager.WaitFor(Delay(2500));
                    break;
                case 24:
                    correct = true;
                    // Intro sequence: click instruction, lowercase stem sound, then letter name.
                    // Its start and stop handlers flash every copy of the target letter in the
                    // word.
                    _clickLtrSeq = new AudioSequence(_audio["instr_click"], _audio["stemLowerUp"], _audio["letterDwn"]);
                    _clickLtrSeq.Started += _incorrectLtrSeq_Started;
                    _clickLtrSeq.Stopped += _incorrectLtrSeq_Stopped;
                    _graphics[currword].Pressed += WordPicture_Pressed;
                    _graphics[currword].PressBegan += HighlightSprite_PressBegan;
                    _graphics[currword].PressEnded += HighlightSprite_PressEnded;
                    _graphics[currword].Enable();
                    AudioManager.PlayInstruction(_clickLtrSeq);
                    _wordLetters.Enable();
                    // Only the letter at index 0 stays enabled, so no other letter of the intro
                    // word can be pressed.
                    for(int i=1;i<_wordLetters.Count;i++){
                        _wordLetters[i].Disable();
                    }
                    break;
                case 25:
                    // attempt is reset here, and again in each find-letter round, before input
                    // opens.
                    attempt = 0;
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shared by the word pictures: a press start highlights the sender and a press end
        /// unhighlights it. Senders that are not IHighlightable are ignored.
        /// </summary>
        private void HighlightSprite_PressBegan(object sender, PressEventArgs e)
        {
            var sprite = sender as IHighlightable;
            if (sprite != null) sprite.Highlight();
        }

        private void HighlightSprite_PressEnded(object sender, PressEventArgs e)
        {
            var sprite = sender as IHighlightable;
            if (sprite != null) sprite.Unhighlight();
        }

        /// <summary>
        /// Replays the current word's audio, which uses the same key as its picture.
        /// </summary>
        private void WordPicture_Pressed(object sender, PressEventArgs e)
        {
            AudioManager.Play(_audio[currword]);
        }

        /// <summary>
        /// Paired with the find-letter sequences: the whole word is highlighted while the click
        /// instruction plays and unhighlighted when it stops.
        /// </summary>
        private void _clickLtrSeq_Stopped(object sender, AudioSequenceEventArgs e)
        {
            _wordLetters.Unhighlight();
        }

        private void _clickLtrSeq_Started(object sender, AudioSequenceEventArgs e)
        {
            _wordLetters.Highlight();
        }

        /// <summary>
        /// A letter is highlighted only while it is held down; these handlers run for every word,
        /// because they are attached once.
        /// </summary>
        private void _wordLetters_LetterPressEnded(object sender, LetterPressEventArgs e)
        {
            _wordLetters[e.Index].Unhighlight();
        }

        private void _wordLetters_LetterPressBegan(object sender, LetterPressEventArgs e)
        {
            _wordLetters[e.Index].Highlight();
        }

        private void _wordLetters_LetterPressed(object sender, LetterPressEventArgs e)
        {
            IText text;
            // On a correct press, every letter is ungrayed (undoing grays from earlier wrong
            // presses) and the pressed one stays highlighted. On a wrong press, highlights are
            // cleared and the pressed letter is grayed and disabled so it cannot be picked again.
            // For example, with currletter "b", pressing "B" counts as wrong.
            if (e.Letter == currletter) //correct letter
            {
                foreach (var txt in _wordLetters.Letters)
                {
                    text = txt;
                    text.Ungray();
                }
                _wordLetters[e.Index].Highlight();
                StateManager.GoToState(STATE_CORRECT);
            }
            else
            {
                foreach (var txt in _wordLetters.Letters)
                {
                    text = txt;
                    text.Unhighlight();
                }
                _wordLetters[e.Index].Gray();
                _wordLetters[e.Index].Disable();
                StateManager.GoToState(STATE_INCORRECT);
            }
        }

        /// <summary>
        /// Correct State
        /// </summary>
        [State(STATE_CORRECT)]
        public void State2()
        {
            // Runs once per answered word, the intro included.
            switch (StateManager.Interaction)
            {
                case 0:
                    _wordLetters.Disable();
                    DisableUserInput(true);
                    // The ContainsKey guard loads the sound effect and the narrator's "correct"
                    // only on the first entry.
                    if (!_audio.ContainsKey("correctSfx"))
                    {
                        _audio.Add("correctSfx", AudioType.AudioEffect, true);
                        _audio.Add("correct", true);
                    }
                    break;
                case 1: //correct sfx
                    WaitForAudio(_audio["correctSfx"]);
                    break;
                case 2: //narrator says correct, if correct
                    // Skipped if there was any wrong press on this word.
                    if (correct) WaitForAudio(_audio["correct"]);
                    break;
                case 3:
                    // A target word that does not start with its letter skips the letter sound and
                    // only has its word read. The check is case-sensitive, so "Cat" with letter
                    // "c" also skips. The intro word always hears the letter sound.
                    if (currword != "introWord")
                    {
                        if(!_data.TargetWords[wordnum-1].TargetWord.StartsWith(_data.TargetWords[wordnum-1].TargetLetter)){
                            StateManager.GoToInteraction(5);
                        }
                    }
                    break;
                case 4:
                    WaitForAudio(_audio["letterSound"]);
                    StateManager.WaitFor(Delay(PAUSE_SOUND));
                    break;
                case 5:
                    WaitForAudio(_audio[currword]);
                    break;
                case 6: //pause
                    StateManager.WaitFor(Delay(PAUSE_SHORT));
                    break;
                case 7:
                    // Every correct answer, the intro included, leads to the arrow prompt.
                    StateManager.GoToState(STATE_CLICKARROW);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Incorrect State
        /// </summary>
        [State(STATE_INCORRECT)]
        public void State3()
        {
            // Runs after each wrong letter press.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Clearing correct stops the narrator from praising this word once it is
                    // finally answered.
                    correct = false;
                    DisableUserInput(true);
                    if (!_audio.ContainsKey("incorrectSfx"))
                    {
                        _audio.Add("incorrectSfx", AudioType.AudioEffect, true);
                        _audio.Add("incorrect", AudioType.InstructionChimed, true);
                    }
                    break;
                case 1:
                    WaitForAudio(_audio["incorrectSfx"]);
                    break;
                case 2:
                    // Detaches the whole-word highlight from a find-letter sequence, so the
                    // replays below run without it.
                    _clickLtrSeq.Started -= _clickLtrSeq_Started;
                    _clickLtrSeq.Stopped -= _clickLtrSeq_Stopped;
                    WaitForAudio(_audio["incorrect"]);
                    break;
                case 3:
                    // attempt is pre-incremented: wrong presses 1 and 2 replay the click sequence,
                    // and press 3 onward plays instr_clickhere. Its start handler flashes the
                    // target letters and disables the rest.
                    if ((++attempt) < 3)
                        WaitForInstruction(_clickLtrSeq);
                    else
                        WaitForInstruction(_audio["instr_clickhere"]);
                    break;
                case 4:
                    // Reopens input for another try; a correct press then leads to STATE_CORRECT.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

         /// <summary>
         /// Used with the intro sequence: flashes every letter whose text equals currletter while
         /// the sequence plays, and the Stopped handler stops all of them.
         /// </summary>
         private void _incorrectLtrSeq_Started(object sender, AudioSequenceEventArgs e)
        {
            for(int i=0;i<_wordLetters.Count;i++){
                if(_wordLetters[i].GetText() == currletter)
                    _wordLetters[i].StartFlashing();
            }
        }

        private void _incorrectLtrSeq_Stopped(object sender, AudioSequenceEventArgs e)
        {
            for(int i=0;i<_wordLetters.Count;i++){
                _wordLetters[i].StopFlashing();
            }
        }

        /// <summary>
        /// Arrow click State
        /// </summary>
        [State(STATE_CLICKARROW)]
        public void State4()
        {
            // Shown after every correct answer; the arrow press decides the next state.
            switch (StateManager.Interaction)
            {
                case 0:
                    // The first visit loads the prompts and creates the arrow. Later visits jump
                    // straight to step 2, skipping arrow placement and dot creation.
                    if (!_audio.ContainsKey("instr_clickarrow"))
                    {
                        _audio.Add("instr_clickarrow", AudioType.InstructionChimed, true);
                        _audio.Add("instr_clickhere", AudioType.InstructionChimed, true);
                        _arrowBtn = InitializeButtonSprite("arrow", null, "arrow_hi");
                    }
                    else
                        StateManager.GoToInteraction(2);
                    break;
                case 1:
                    InitSprite(_arrowBtn, new QuaviTix.Point(677, 334), Z_ITEM);
                    _arrowBtn.Enable();
                    _arrowBtn.Pressed += arrow_Pressed;

                    // The bound TargetWords.Count - STATE_INTRO - 1 equals Count - 2, because
                    // STATE_INTRO is 1. That gives one dot per find-letter round: for example, 5
                    // words give 3 dots at LOC_DOTS[0..2].
                    for (int i = 0; i < _data.TargetWords.Count - STATE_INTRO - 1; i++)
                    {
                        IGraphic ballBlue = InitializeGraphic("dot_blue");
                        ballBlue.HighlightSprite = InitializeGraphic("dot_white");
                        ballBlue.Visible = true;
                        ballBlue.ZIndex = Z_ITEM;
                        ballBlue.Location = LOC_DOTS[i];
                        _dotSprites.Add(ballBlue);
                    }
                    break;
                case 2:
                    // Clears the highlight left on the correctly pressed letter.
                    foreach (var ltr in _wordLetters.Letters) ltr.Unhighlight();
                    _arrowBtn.Visible = true;
                    _arrowBtn.Enable();
                    // The spoken arrow instruction plays only after the intro. Every visit sets
                    // instr_clickhere as the instruction to repeat, and in this state its start
                    // handler flashes the arrow.
                    if (wordnum < 1)
                        AudioManager.PlayInstruction(_audio["instr_clickarrow"]);
                    AudioManager.SetLastInstruction(_audio["instr_clickhere"]);
                    break;
                case 3:
                    // After the intro, the state jumps straight to the timed wait; later visits
                    // first pass through the empty step 4.
                    if (wordnum < 1) StateManager.GoToInteraction(5);
                    break;
                case 4: //click-safe wait
                    break;
                case 5: //timed wait
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void arrow_Pressed(object sender, PressEventArgs e)
        {
            _arrowBtn.StopFlashing();
            _arrowBtn.Visible = false;
            // Rounds 0 through Count - 3 lead to another find-letter word, and tracing begins
            // after that. With 5 target words, wordnum 0, 1 and 2 go to STATE_FINDLETTERS, and
            // wordnum 3 goes to STATE_TRACELETTER.
            if (wordnum < _data.TargetWords.Count-2) StateManager.GoToState(STATE_FINDLETTERS);
            else StateManager.GoToState(STATE_TRACELETTER);
        }

        /// <summary>
        /// FindLetter State
        /// </summary>
        [State(STATE_FINDLETTERS)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:// remove current word and set up next one from data
                    DisableUserInput(true);
                    correct = true;
                    if(!_audio.ContainsKey("instr_clickword"))
                    {
                        _audio.Add("instr_clickword", AudioType.InstructionChimed, true);
                    }
                    
                    // Highlights the progress dot before wordnum is incremented, so round 1 lights
                    // dot 0 and round 3 lights dot 2.
                    _dotSprites[wordnum].Highlight();
                    _graphics[currword].Visible = false;
                    // The previous picture is unhooked and disposed along with its highlight
                    // sprite before the next word's picture is loaded under a new key.
                    _graphics[currword].Pressed -= WordPicture_Pressed;
                    _graphics[currword].PressBegan -= HighlightSprite_PressBegan;
                    _graphics[currword].PressEnded -= HighlightSprite_PressEnded;                    
                    _graphics[currword].HighlightSprite.Dispose();
                    _graphics[currword].Dispose();
                    // After the increment, TargetWords[wordnum - 1] is this round's data. The
                    // letter keeps its case here, unlike the lower-cased intro letter.
                    wordnum++;
                    currletter = _data.TargetWords[wordnum-1].TargetLetter;
                    currword = string.Format("target{0}", wordnum);
                    _audio.Add(currword, true);
                    _graphics.Add(currword);
                    break;
                case 1:
                    InitSprite(_graphics[currword], ORIGIN, Z_ITEM);
                    _graphics[currword].Location = LOC_WORDGRAPHIC;
                    _graphics[currword].Pressed += WordPicture_Pressed;
                    _graphics[currword].PressBegan += HighlightSprite_PressBegan;
                    _graphics[currword].PressEnded += HighlightSprite_PressEnded;
                    _graphics[currword].Enable();
                    _graphics[currword].HighlightSprite = InitializeGraphic("icon_hi");
                    // The new word replaces the text in the same object, so the press handlers
                    // attached in the intro keep working.
                    _wordLetters.SetText(_data.TargetWords[wordnum-1].TargetWord);
                    _wordLetters.Location = new QuaviTix.Point(410 - (_wordLetters.Width / 2), 455);
                    // Applies a per-dataset position adjustment after centering.
                    AdjustCapitals();
                    break;
                case 2:
                    // The click-word instruction is spoken only in the first find-letter round.
                    if (wordnum == 1)
                        WaitForAudio(_audio["instr_clickword"]);
                    break;
                case 3:
                    StateManager.WaitFor(Delay(PAUSE_SHORT));
                    break;
                case 4:
                    _wordLetters.Highlight();
                    WaitForAudio(_audio[currword]);
                    break;
                case 5: 
                    StateManager.WaitFor(Delay(PAUSE_SHORT));
                    break;
                case 6:
                    _wordLetters.Unhighlight();
                    // The stem sound follows the case of the target letter; for example, "B" picks
                    // stemUpperUp.
                    string soundname = Char.IsUpper(currletter[0]) ? "stemUpperUp" : "stemLowerUp";
                    // The flashing handlers are detached before the sequence is replaced. The new
                    // sequence highlights the whole word while it plays.
                    _clickLtrSeq.Started -= _incorrectLtrSeq_Started;
                    _clickLtrSeq.Stopped -= _incorrectLtrSeq_Stopped;
                    _clickLtrSeq = new AudioSequence(_audio["instr_click"], _audio[soundname], _audio["letterDwn"]);
                    _clickLtrSeq.Started += _clickLtrSeq_Started;
                    _clickLtrSeq.Stopped += _clickLtrSeq_Stopped;
                    AudioManager.PlayInstruction(_clickLtrSeq);
                    break;
                case 7:
                    attempt = 0;
                    // Re-enables all letters, since STATE_CORRECT disabled them and the intro left
                    // every letter but the first disabled.
                    _wordLetters.Enable();
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Shifts letter 6 left by 7 pixels, only for dataset 11 in its third round; every other
        /// dataset and round is left unchanged.
        /// </summary>
        private void AdjustCapitals()
        {
            int localr = DataSet;
            if(localr != 11) return;
            
            if(wordnum == 3)
            {
                _wordLetters[6].X-=7;
            }
        }

        /// <summary>
        /// TraceLetter State
        /// </summary>
        [State(STATE_TRACELETTER)]
        public void State6()
        {
            // Steps 0 to 3 are a one-time setup. Later tracing rounds enter at START_TRACE (10),
            // and interactions 4 to 9 are never reached.
            switch (StateManager.Interaction)
            {
                 case 0:
                    DisableUserInput(true);
                    _wordLetters.Disable();
                    // Loads the tracing assets and places the dimming overlay fully transparent
                    // for the fade in step 1.
                    _graphics.Add("drawBackground");
                    _audio.Add("instr_write", AudioType.InstructionChimed, true);
                    _audio.Add("instr_finish", AudioType.InstructionChimed, true);
                    _audio.Add("instr_startover", AudioType.InstructionChimed, true);
                    _audio.Add("instr_done", AudioType.InstructionChimed, true);
                    _audio.Add("instr_writecheck", AudioType.InstructionChimed, true);
                    InitSprite(_graphics["drawBackground"], ORIGIN, Z_TRANS);
                    _graphics["drawBackground"].Opacity = 0;
                    break;
                case 1://dim word box
                     StateManager.WaitFor(_graphics["drawBackground"].FadeIn(1000));
                    break;
                case 2:
                    // The dots and the arrow, together with its handler, are released, since no
                    // more find-letter rounds follow.
                    foreach(var item in _dotSprites) item.Dispose();
                    _arrowBtn.Pressed -= arrow_Pressed;
                    _arrowBtn.Dispose();
                    _graphics["drawBackground"].ZIndex = 1;                                        
                    _wordLetters.SetColor( new Color(0, 105, 143) );
                    _wordLetters.Visible = false;
                    _graphics[currword].Visible = false;
                    // The letters are detached from the background lines, hidden, and shrunk to
                    // 73% together with their highlight sprites, before the lines are disposed in
                    // step 3.
                    _graphics["letterCap"].ChangeParentTo(null, false);
                    _graphics["letterLow"].ChangeParentTo(null, false);
                    _graphics["letterCap"].Visible = false;
                    _graphics["letterLow"].Visible = false;
                    //resize letters
                    _graphics["letterCap"].Resize(0.73);
                    _graphics["letterLow"].Resize(0.73);
                    _graphics["letterCap_hi"].Resize(0.73);
                    _graphics["letterLow_hi"].Resize(0.73);
                    _graphics["letterCap"].HighlightSprite = _graphics["letterCap_hi"];
                    _graphics["letterLow"].HighlightSprite = _graphics["letterLow_hi"];
                    _graphics["letterCap"].Location = ORIGIN;
                    _graphics["letterLow"].Location = ORIGIN;
                    _graphics.Add("drawbox");
                    _graphics.Add("examplebox");
                    _graphics.Add("btn_check_dim");
                    _graphics.Add("btn_cancel_dim");
                    _checkBtn = InitializeButtonSprite("btn_check", null, "btn_check_hi");
                    _cancelBtn = InitializeButtonSprite("btn_cancel", null, "btn_cancel_hi");
                    InitSprite(_graphics["btn_check_dim"], ORIGIN, Z_ITEM);
                    InitSprite(_graphics["btn_cancel_dim"], ORIGIN, Z_ITEM);
                    _graphics["btn_check_dim"].Visible = false;
                    _graphics["btn_cancel_dim"].Visible = false;
                    // The dim graphics become the gray look of the check and cancel buttons.
                    _checkBtn.GraySprite = _graphics["btn_check_dim"];
                    _cancelBtn.GraySprite = _graphics["btn_cancel_dim"];
                    InitSprite(_graphics["drawbox"], new QuaviTix.Point(130, 198), Z_ITEM);
                    InitSprite(_graphics["examplebox"], new QuaviTix.Point(518, 289), Z_ITEM);
                    InitSprite(_checkBtn, new QuaviTix.Point(443, 516), Z_ITEM);
                    InitSprite(_cancelBtn, new QuaviTix.Point(120, 516), Z_ITEM);
                    _checkBtn.Pressed += CheckBtn_Pressed;
                    _cancelBtn.Pressed += CancelBtn_Pressed;
                    break;
                case 3:
                    _graphics["backgroundLines"].Dispose();
                    _graphics["letterCap"].Location = ORIGIN;
                    StateManager.GoToInteraction(START_TRACE);
                    break;
                case 10:
                    _graphics["letterCap"].Location = ORIGIN;
                    DisableUserInput(true);
                    _graphics[currword].Visible=false;
                    // Each round gets a fresh 280 x 320 drawing surface, whose press handler marks
                    // drawing as started.
                    _drawShape = InitializeDrawableRectangle(280, 320);
                    InitSprite(_drawShape, new QuaviTix.Point(179, 200), Z_ONBOX);
                    _drawShape.BrushRadius = 15;
                    _drawShape.BrushColor = new QuaviTix.Color(255, 148, 83);
                    _drawShape.PressBegan += _drawShape_PressBegan;
                    _graphics["drawbox"].Visible = true;
                    _graphics["examplebox"].Visible = true;
                    buttonOff = false;
                    _checkBtn.Visible = true;
                    _cancelBtn.Visible = true;
                    // Same round bookkeeping as the find-letter state; the guards allow for assets
                    // that are already loaded.
                    wordnum++;
                    currletter = _data.TargetWords[wordnum-1].TargetLetter;
                    currword = string.Format("target{0}", wordnum);
                    if(!_audio.ContainsKey(currword)) _audio.Add(currword, true);
                    if(!_graphics.ContainsKey(currword)) _graphics.Add(currword);
                    break;
                case 11:
                    _graphics["letterCap"].Location = ORIGIN;
                    _graphics[currword].Resize(175,175);
                    string text = _data.TargetWords[wordnum-1].TargetWord;
                    // Blanks the first occurrence of the target letter, matched case-sensitively:
                    // "sun" with letter "s" becomes "_un". The word must contain the letter, or
                    // IndexOf returns -1 and Substring throws.
                    int replace = text.IndexOf(currletter[0]);
                    text = text.Substring(0,replace)+"_"+text.Substring(replace+1);
                    _wordLetters.SetText(text);
                    // Centers the text on x = 530 near the top of the screen and places the
                    // picture 200 px left of and 30 px above the text.
                    _wordLetters.Location = new QuaviTix.Point(530 - (_wordLetters.Width / 2), 50);
                    _wordLetters.Visible = true;
                    _wordLetters.Disable();
                    InitSprite(_graphics[currword], _wordLetters.Location - new QuaviTix.Point(200,30), Z_ITEM);
                    string letterstr = Char.IsUpper(currletter[0]) ? "letterCap" : "letterLow";
                    _traceLetter = _graphics[letterstr];
                    _traceLetter.Visible = true;
                    // Centers the tracing letter in the example box. For example, a box at x 518
                    // that is 200 wide, with a letter 100 wide, gives x = 518 + 100 - 50 = 568.
                    double xpos = _graphics["examplebox"].X + (_graphics["examplebox"].Width/2) - (_traceLetter.Width / 2);
                    double ypos = _graphics["examplebox"].Y + (_graphics["examplebox"].Height/2) - (_traceLetter.Height /2);
                    QuaviTix.Point loc = new QuaviTix.Point(xpos, ypos);
                    // letterCap is moved to the same point whichever letter is traced.
                    _graphics["letterCap"].Location = loc;
                    _traceLetter.Location = loc;
                    // Check stays disabled until drawing starts, while cancel is available at
                    // once.
                    _checkBtn.Disable();
                    _cancelBtn.Enable();
                    _drawShape.Enable();
                    traceStart = false;
                    // For datasets above 1, input opens now, and step 12 then jumps past the
                    // spoken start-over and done hints.
                    if(DataSet > 1)EnableUserInput(15000);
                    string soundname = Char.IsUpper(currletter[0]) ? "stemUpperUp" : "stemLowerUp";
                    // The last word, where wordnum equals Count, gets only the finish instruction;
                    // the tracing word before it first hears the write instruction and the letter
                    // name.
                    if(wordnum > _data.TargetWords.Count-1)
                        WaitForAudio(_audio["instr_finish"], _audio[soundname], _audio["letterDwn"]);
                    else
                        WaitForAudio(_audio["instr_write"], _audio["letterDwn"], _audio["instr_finish"], _audio[soundname], _audio["letterDwn"]);
                    break;
                case 12:
                    if(DataSet > 1)StateManager.GoToInteraction(15);
                    break;
                case 13:
                    firstTrace = false;
                    // On the last word, input also opens here.
                    if(wordnum > _data.TargetWords.Count-1)EnableUserInput(15000);
                    // Only dataset 1 hears these hints; their start handlers flash cancel and then
                    // check.
                    if(DataSet == 1)
                        WaitForAudio(_audio["instr_startover"]);
                    break;
                case 14:
                    if(DataSet == 1)
                        WaitForAudio(_audio["instr_done"]);
                    break;
                case 15:
                    // Both hints become the repeatable instruction for every dataset.
                    AudioManager.SetLastInstruction(new AudioSequence(_audio["instr_startover"], _audio["instr_done"]));
                    // The buttons stay gray if the learner has not drawn yet.
                    if(!traceStart){
                        _checkBtn.Gray();
                        _cancelBtn.Gray();
                    }
                    EnableUserInput(15000);
                    break;
                case 16:
                    firstTrace = true;
                    // If drawing already began during the prompts, the state goes straight to the
                    // timer step.
                    if(traceStart)StateManager.GoToInteraction(100);
                    break;
                case 100:
                    // Each arrival here, whether from step 16 or from a press on the drawing,
                    // builds and starts a new timer set to 1000. Its handler plays
                    // instr_writecheck while firstTrace is set, clears firstTrace, and enables
                    // check.
                    _cancelButtonTimer = InitializeActivityTimer(1000, (sender, args) =>
                                                             {
                                                                 if (firstTrace)
                                                                 {
                                                                     AudioManager.Play(_audio["instr_writecheck"]);
                                                                     firstTrace = false;
                                                                 }
                                                                 _checkBtn.Enable();
                                                             });
                    _cancelButtonTimer.Start();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;             
            }
        }

        private void _drawShape_PressBegan(object sender, PressEventArgs e)
        {
            // Any press on the drawing counts as the start of a trace: both buttons become active
            // and the state jumps to the timer step.
            traceStart = true;
            _checkBtn.Ungray();
            _cancelBtn.Enable();
            _cancelBtn.Ungray();
            StateManager.GoToInteraction(100);
        }

        private void CancelBtn_Pressed(object sender, PressEventArgs e)
        {
            // Erases the drawing and returns both buttons to disabled gray. The interaction is
            // left unchanged, so the next press on the drawing starts a new timer.
            traceStart = false;
            _drawShape.Erase();
            _checkBtn.Disable();
            _checkBtn.Gray();
            _cancelBtn.Disable();
            _cancelBtn.Gray();            
        }

        private void CheckBtn_Pressed(object sender, PressEventArgs e)
        {
            // Stops the pending timer, if one was created, so it cannot enable check after the
            // state changes.
            if(_cancelButtonTimer != null){
                _cancelButtonTimer.Stop();
                _cancelButtonTimer.Dispose();
            }
            StateManager.GoToState(STATE_VIEWLETTER);
        }

        /// <summary>
        /// Shows the learner's traced letter inside the word and then moves on to the next tracing
        /// round or to the finish.
        /// </summary>
        [State(STATE_VIEWLETTER)]
        public void State7()
        {
            switch (StateManager.Interaction)
            {
               case 0:
                    _traceLetter.Visible = false;
                    _graphics["drawbox"].Visible = false;
                    _graphics["examplebox"].Visible = false;
                    _checkBtn.Visible = false;
                    _cancelBtn.Visible = false;
                    // The word and its picture move down 200 px, and the drawing shrinks to 40%
                    // and sits over the blank, 6 px left of and 30 px below the underscore. The
                    // underscore is then hidden, so the learner's letter completes the word.
                    _wordLetters.Location += new QuaviTix.Point(0,200);
                    _graphics[currword].Location += new QuaviTix.Point(0,200);
                    _drawShape.Resize(.4);
                    _drawShape.Disable();
                    blankIndex = _wordLetters.GetText().IndexOf('_');
                    _drawShape.Location = _wordLetters[blankIndex].Location + new QuaviTix.Point(-6, 30);
                    _wordLetters[blankIndex].Visible = false; 
                    break;
                case 1: //skip the letter sound for artificial items
                    // Same rule as in STATE_CORRECT: a word that does not start with its letter
                    // skips the letter sound.
                    if(!_data.TargetWords[wordnum-1].TargetWord.StartsWith(_data.TargetWords[wordnum-1].TargetLetter)){
                        StateManager.GoToInteraction(3);
                    }
                    break;                   
                case 2:
                    // Marks the buttons as off, so a hint prompt that stops later hides them
                    // again.
                    buttonOff = true;
                    _checkBtn.Visible = false;
                    _cancelBtn.Visible = false;
                    WaitForAudio(_audio["letterSound"]);
                    StateManager.WaitFor(Delay(PAUSE_SOUND));
                    break;
                case 3:
                    _wordLetters.Highlight();
                    WaitForAudio(_audio[currword]);
                    break;
                case 4:
                    _wordLetters.Unhighlight();
                    StateManager.WaitFor(Delay(2000));
                    break;
                case 5:
                    _drawShape.Dispose();
                    _wordLetters.Visible = false;
                    // Another tracing round re-enters at START_TRACE, skipping the one-time setup;
                    // once wordnum reaches Count, the finish state follows. With 5 words, wordnum
                    // 4 traces again and wordnum 5 finishes.
                    if (wordnum < _data.TargetWords.Count) StateManager.GoToState(STATE_TRACELETTER, START_TRACE);
                    else StateManager.GoToState(STATE_FINISH);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Final State
        /// </summary>
        [State(STATE_FINISH)]
        public void State8()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _graphics.Add("titlescreen");
                    // The tracing handlers are detached, and the last drawing and the word text
                    // are disposed before the title screen appears.
                    _checkBtn.Pressed -= CheckBtn_Pressed;
                    _cancelBtn.Pressed -= CancelBtn_Pressed;
                    _drawShape.PressBegan -= _drawShape_PressBegan;
                    _graphics[currword].Visible = false;
                    _drawShape.Dispose();
                    _wordLetters.Dispose();
                    DisableUserInput(true);
                    _audio.Add("instr_letsgo", true);
                    break;
                case 1:
                    InitSprite(_graphics["titlescreen"], ORIGIN, Z_ITEM);
                    break;
                case 2:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;
                case 3:
                    EnableUserInput(15000);
                    // The start handler for instr_letsgo flashes the LetsGo button on the nav bar.
                    WaitForInstruction(_audio["instr_letsgo"]);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Wrapper for SpriteManager initialization.
        /// </summary>
        /// <param name="s">Sprite being initialized</param>
        /// <param name="loc">Position to set</param>
        /// <param name="z">z-index to set</param>
        private void InitSprite(ISprite s, QuaviTix.Point loc, int z)
        {
            // Sets visibility, position and z-index in one call, for placing graphics, buttons,
            // video and the drawing surface alike.
            s.Visible = true;
            s.Location = loc;
            s.ZIndex = z;
        }

        /// <summary>
        /// Override AudioManager_AudioStarted to provide custom hints
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Audio-related information</param>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Dispatches on the audio name to start the visual hint for the prompt that began; the
            // base handler always runs afterwards.
            string s = e.Audio.AudioName;
            // instr_clickhere is shared: in STATE_CLICKARROW it flashes the arrow, and elsewhere
            // it flashes the target letters.
            if ( s == "instr_clickarrow" || (s == "instr_clickhere" && StateManager.State == STATE_CLICKARROW))
            {
                _arrowBtn.StartFlashing();
            }
            else if( s == "instr_clickhere")
            {
                for(int i = 0; i < _wordLetters.Count; i++)
                {
                    // Non-target letters are disabled and are not re-enabled when the prompt
                    // stops, so after the third wrong press only the target letters can be pressed
                    // for the rest of that word.
                    if(_wordLetters[i].GetText() == currletter)
                        _wordLetters[i].StartFlashing();
                    else
                        _wordLetters[i].Disable();
                }
            }
            else if( s == "instr_startover" )
            {
                // The cancel button is ungrayed so its flashing is visible during the start-over
                // hint.
                _cancelBtn.Ungray();
                _cancelBtn.StartFlashing();
            }
            else if( s == "instr_done" )
            {
                _checkBtn.Ungray();
                _checkBtn.StartFlashing();
            }
            else if( s == "instr_writecheck"){
                _traceLetter.StartFlashing();
            }
            else if (s == "instr_letsgo")
            {
                NavBar.StartFlashing( NavBarButton.LetsGo );
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Override AudioManager_AudioStopped to provide custom hints
        /// </summary>
        /// <param name="sender">Sender of this event</param>
        /// <param name="e">Audio-related information</param>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Mirrors the start handler, ending the hint that matches the prompt that stopped.
            string s = e.Audio.AudioName;
            if ( s == "instr_clickarrow" || (s == "instr_clickhere" && StateManager.State == STATE_CLICKARROW))
            {            
                _arrowBtn.StopFlashing();
            }
            else if( s == "instr_clickhere")
            {
                for(int i = 0; i < _wordLetters.Count; i++)
                {
                    _wordLetters[i].StopFlashing();
                }
            }
            else if( s == "instr_startover")
            {
                // The button goes back to gray only if the learner has not drawn. Once the view
                // state has begun (buttonOff), both buttons are hidden again.
                if(!traceStart)_cancelBtn.Gray();
                _cancelBtn.StopFlashing();
                if(buttonOff){
                    _checkBtn.Visible = false;
                    _cancelBtn.Visible = false;
                }
            }
            else if(s == "instr_done")
            {
                if(!traceStart)_checkBtn.Gray();
                _checkBtn.StopFlashing();
                if(buttonOff){
                    _checkBtn.Visible = false;
                    _cancelBtn.Visible = false;
                }
            }
            else if( s == "instr_writecheck"){
                _traceLetter.StopFlashing();
            }
            else if (s == "instr_letsgo")
            {
                NavBar.StopFlashing(NavBarButton.LetsGo);
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Cleans up resources, stops events before moving to Activity Selector.
        /// </summary>
        public override void LetsGo()
        {
            // Detaches the letter handlers before the base class leaves the activity.
            CleanUp();
            base.LetsGo();
        }

        /// <summary>
        /// Stops events and unbinds event handlers.
        /// </summary>
        private void CleanUp()
        {
            // Removes the three letter-press handlers attached in intro step 18.
            _wordLetters.LetterPressBegan -= _wordLetters_LetterPressBegan;
            _wordLetters.LetterPressEnded -= _wordLetters_LetterPressEnded;
            _wordLetters.LetterPressed -= _wordLetters_LetterPressed;
        }
    }
}
