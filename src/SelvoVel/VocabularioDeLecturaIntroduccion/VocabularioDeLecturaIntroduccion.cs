/*
 * Runs a vocabulary introduction activity as a state machine that repeats for four dataset words.
 * For each word the child clicks a message bottle, sees and hears the word, hears its definition,
 * hears it used in a sentence, and then types the word with its article letter by letter on a
 * keyboard sprite. Each state method switches on StateManager.Interaction, and the steps that call
 * WaitFor wait on a delay, an audio clip, a video or a fade. Press and key handlers jump either to
 * another state or to interaction 100 of the current state. Fields shared across states hold the
 * current word number, the typing position, the per-letter underscores and the attempt count.
 * Intro must run first because it creates the beach, wave, keyboard and check button that every
 * later word reuses.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using String = System.String;

namespace SelvoVel.VocabularioDeLecturaIntroduccion {
    [ProductFeature(Product.Lector)]
    [ActivityVisibility(ReleaseLevel.Moderate, ReleaseVisibility.Normal)]
    public class VocabularioDeLecturaIntroduccion : Activity   {
        // ReSharper disable InconsistentNaming
        protected  IRectangleSprite test_bottleRectangleSprite { get { return _bottleRectangleSprite; } }
        protected IText test_wordSprite { get { return _wordSprite; } }
        protected IText test_sentenceText { get { return _sentenceText; } }
        protected IGraphic test_checkMarkButtonGraphic { get { return _checkMarkButtonGraphic; } }
        protected IKeyboardSprite test_keyboardSprite { get { return _keyboardSprite; } }
        protected int test_currentLetterIndex { get { return _currentLetterIndex;} }
        // ReSharper restore InconsistentNaming

        #region constants

        protected const int IntroState = 1;
        protected const int OpenBottleState = 2;
        protected const int ShowWordState = 3;
        protected const int ShowDefinitionState = 4;
        protected const int ShowInSentenceState = 5;
        protected const int TypingInstructState = 6;
        protected const int TypingLoopState = 7;
        protected const int CorrectLetterState = 8;
        protected const int IncorrectLetterState = 9;
        protected const int CloseBottleState = 10;

        /// <summary>
        /// Full-screen graphics and the splash screen are resized to 800 x 600. The keyboard and
        /// check button are parked at y = 600, which is just below this area.
        /// </summary>
        private const int ActivityHeight = 600;
        private const int ActivityWidth = 800;

        private const int WordFontSize = 55;
        private const int DefinitionFontSize = 35;

        /// <summary>
        /// Passed to EnableUserInput while the word is being typed. The same value is used again
        /// after a wrong letter while retries remain.
        /// </summary>
        private const int _timeOut = 110000;

        /// <summary>
        /// Z-order shared by the keyboard and the underscores so that they sit at the same layer.
        /// </summary>
        protected const int KeyboardZindex = 4;

        #endregion

        #region instance variables

        private IKeyboardSprite _keyboardSprite;
        private IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
        private IAudioSyncHighlighter _highlighter;

        private IVideo _openBottleVideo;
        private IVideo _closeBottleVideo;

        private IAnimation _waveAnimation;
        private IGraphic _islandSceneGraphic;
        private IGraphic _emptyIslandGraphic;
        private IGraphic _bottleGraphic;
        private IGraphic _highlightBottleGraphic;
        private IGraphic _bookPageGraphic;
        private IGraphic _paperGraphic;
        private IGraphic _wordGraphic;

        private IGraphic _checkMarkButtonGraphic;
        private IGraphic _checkMarkButtonHiGraphic;

        /// <summary>
        /// Holds one underscore graphic per character of the word-with-article text, spaces
        /// included, so list index i always matches character i of _wordSprite.
        /// </summary>
        private List<IGraphic> _underscores;

        private IAudio _vocrabIslandAudio;
        private IAudio _messageInBottleAudio1;
        private IAudio _messageInBottleAudio2;
        private IAudio _readOutLoudAudio;
        private IAudio _esAudio;
        private IAudio _clickToHearAudio;
        private IAudio _wordAudio;
        private IAudio _wordAudioWithoutArticle;
        private IAudio _letsGo;
        private IAudio _listenSentenceAudio;
        private IAudio _useKeyboardAudio;
        private IAudio _definitionAudio;
        private IAudio _sentenceAudio;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _letterNameAudio;
        private IAudio _sendToTeacherAudio;

        private AudioSequence _typingAudioSequence;

        /// <summary>
        /// Counts how many times each lower-cased cue word has been seen, so a repeated word
        /// highlights its next occurrence. It is recreated at the start of OpenBottle and
        /// ShowInSentence.
        /// </summary>
        private Dictionary<string, int> _wordIndex;

        private IRectangleSprite _bottleRectangleSprite;
        private IRectangleSprite _wordBoxRectangleSprite;
        private IRectangleSprite _definitionRectangleSprite;
        private IRectangleSprite _inSentenceRectangleSprite;

        private IText _wordSprite;
        private IText _definitionText;
        private IText _sentenceText;

        /// <summary>
        /// Per-word content is read from this through WordData[_currentWord - 1], because
        /// _currentWord is 1-based.
        /// </summary>
        private readonly VocabularioDeLecturaIntroduccionDatasetData _data;
        private readonly VocabularioDeLecturaIntroduccionDataProvider _dataProvider;

        /// <summary>
        /// Search start for the cue handlers. It is reset to 0 along with _wordIndex.
        /// </summary>
        private int _highlightIndex = 0;
        /// <summary>
        /// Index into the word text of the character being typed. It is set to 0 in Typing,
        /// advanced in CorrectLetter and on the third miss, and skipped over spaces in TypingLoop.
        /// </summary>
        private int _currentLetterIndex = 0;
        /// <summary>
        /// Length of the full word text including spaces. Reaching it while typing ends the word.
        /// </summary>
        private int _numLettersInVocabWord;
        /// <summary>
        /// Counts wrong presses for the current character. It is cleared only when TypingLoop
        /// starts, so misses keep accumulating across retries.
        /// </summary>
        private int _numAttemptsAtCurrentLetter;
        /// <summary>
        /// Number of the word being taught, from 1 to 4. It is incremented in CloseBottle and also
        /// selects the "targetWord" and "bookpage" assets.
        /// </summary>
        private int _currentWord = 1;

        #endregion

        #region constructor

        public VocabularioDeLecturaIntroduccion(ActivityDependencies dependencies, IAudioSyncHighlighterFactory audioSyncHighlighterFactory)
            : base(dependencies) {
            // Waits on the extra media set before the states start. The dataset is fetched once
            // here and stays fixed for all four words.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("VocrabIsland", true));
            _audioSyncHighlighterFactory = audioSyncHighlighterFactory;
            _dataProvider = new VocabularioDeLecturaIntroduccionDataProvider(DynamicDataProvider);

            _data = _dataProvider.GetDatasetData(DataSet);
        }

        #endregion

        #region states

        #region intro

        [State(IntroState)]
        public void Intro() {
            // Step 0 loads and scales the splash, step 1 creates the shared objects and plays the
            // splash audio to completion, and step 2 moves to the first bottle.
            switch (StateManager.Interaction) {
                case 0:
                    _islandSceneGraphic = InitializeGraphic("splashScreen");
                    _islandSceneGraphic.Resize(ActivityWidth, ActivityHeight);

                    _vocrabIslandAudio = InitializeAudio("splashScreenAudio", AudioType.Dialog, AudioRequirement.NotRequired, true);
                    break;
                case 1:
                    // Must run before OpenBottle, because that state resizes and places
                    // _emptyIslandGraphic and _waveAnimation, which are created here.
                    InitializeObjects();

                    _islandSceneGraphic.Location = new Point(0, 0);
                    StateManager.WaitFor(AudioManager.Play(_vocrabIslandAudio, false));
                    break;
                case 2:
                    StateManager.GoToState(OpenBottleState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region openBottle

        [State(OpenBottleState)]
        public void OpenBottle() {
            switch (StateManager.Interaction) {
                case 0:
                    // Runs once per word: it resets the highlighting state and builds a new video,
                    // bottle graphics, click area and instruction clips for this round.
                    _highlightIndex = 0;
                    _wordIndex = new Dictionary<string, int>();

                    _openBottleVideo = InitializeVideo("OpenBottle");

                    _bottleGraphic = InitializeGraphic("BeachWithBottleNote");
                    _highlightBottleGraphic = InitializeGraphic("BottleGlow");

                    _bottleRectangleSprite = InitializeRectangleSprite(new Rect(135, 70, 250, 400));

                    _emptyIslandGraphic.Resize(ActivityWidth, ActivityHeight);
                    _bottleGraphic.Resize(ActivityWidth, ActivityHeight);
                    _highlightBottleGraphic.Resize(ActivityWidth, ActivityHeight);

                    _messageInBottleAudio1 = InitializeAudio("instruct1", AudioType.Instruction);
                    _messageInBottleAudio2 = InitializeAudio("instruct2", AudioType.Instruction);

                    // These handlers tie the bottle glow to the second instruction, so the glow
                    // blinks only while that clip plays. Later words set the glow directly in step
                    // 5.
                    _messageInBottleAudio2.Started += MessageInBottleAudioOnStarted;
                    _messageInBottleAudio2.Stopped += MessageInBottleAudioOnStopped;
                    break;
                case 1:
                    _emptyIslandGraphic.Location = new Point(0, 0);
                    _waveAnimation.Location = new Point(0, 0);

                    // Raises the wave's z-order by the numeric value of CloseBottleState (10),
                    // added onto whatever it had. The increase repeats on every word.
                    _waveAnimation.ZIndex = _waveAnimation.ZIndex + CloseBottleState;
                    break;
                case 2:
                    _waveAnimation.Play(true);
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 3:
                    _openBottleVideo.Location = new Point(0, 0);
                    _bottleGraphic.Location = new Point(0, 0);
                    _highlightBottleGraphic.Location = new Point(0, 0);
                    _highlightBottleGraphic.Visible = false;

                    StateManager.WaitFor(Delay(1000));
                    break;
                case 4:
                    // Only the first word plays both bottle instructions aloud. For later words
                    // step 4 does nothing and step 5 only registers the clip through
                    // SetLastInstruction.
                    if (_currentWord < 2) {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_messageInBottleAudio1));
                    }
                    break;
                case 5:
                    if (_currentWord < 2) {                        
                        AudioManager.PlayInstruction(_messageInBottleAudio2);
                    }
                    else {
                        AudioManager.SetLastInstruction(_messageInBottleAudio2);
                        _highlightBottleGraphic.Visible = true;
                        _highlightBottleGraphic.StartBlinking();
                    }
                    break;
                case 6:
                    EnableUserInput();
                    // A fresh Pressed subscription is made each round on the new rectangle from
                    // step 0. BottleClicked disables it and moves on to ShowWord.
                    _bottleRectangleSprite.Enable();

                    _bottleRectangleSprite.Pressed += BottleClicked;
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region showWord

        [State(ShowWordState)]
        public void ShowWord() {
            switch (StateManager.Interaction) {
                case 0:
                    // Stops the glow that was started in OpenBottle, either by the audio handler
                    // or by step 5 for later words.
                    _highlightBottleGraphic.StopBlinking();
                    _highlightBottleGraphic.Visible = false;
                    _paperGraphic = InitializeGraphic("Paper");
                    _wordBoxRectangleSprite = InitializeRectangleSprite(new Rect(150, 75, 500, 50));
                    _definitionRectangleSprite = InitializeRectangleSprite(new Rect(160, 160, 500, 50));
                    _inSentenceRectangleSprite = InitializeRectangleSprite(new Rect(160, 390, 500, 150));
                    // The sentence area is wired up here but is enabled only in ShowInSentence
                    // step 5, where a press jumps to interaction 100.
                    _inSentenceRectangleSprite.Pressed += SentenceOnPressed;

                    // Starts with the bare target word. ShowDefinition later swaps in the word
                    // with its article, and that longer text is what gets typed.
                    _wordSprite = InitializeText(_data.WordData[_currentWord - 1].TargetWord, _wordBoxRectangleSprite);

                    _paperGraphic.Resize(ActivityWidth, ActivityHeight);
                    _wordSprite.FontSize = WordFontSize;

                    _readOutLoudAudio = InitializeAudio("instruct3", AudioType.Instruction);
                    _clickToHearAudio = InitializeAudio("instruct4", AudioType.Instruction);
                    break;
                case 1:
                    _bottleGraphic.Visible = false;
                    // Cuts off any instruction audio that is still playing before the opening
                    // video, and the step waits for the video to end.
                    AudioManager.InterruptAllAudio();
                    StateManager.WaitFor(_openBottleVideo.Play());
                    break;
                case 2:
                    _wordSprite.CenterOnParent();
                    _wordSprite.FitTextToWidth();

                    // Both elements are set transparent before the paper is placed, so they appear
                    // only through the 500 fade. The step waits on the paper fade while the word
                    // fades alongside it.
                    _wordSprite.Opacity = 0;
                    _paperGraphic.Opacity = 0;

                    _paperGraphic.Location = new Point(0, 0);
                    StateManager.WaitFor(_paperGraphic.FadeIn(500));
                    _wordSprite.FadeIn(500);
                    break;
                case 3:
                    // Releases the opening video once its play has finished. A new one is created
                    // for the next word in OpenBottle.
                    _openBottleVideo.Dispose();                
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_readOutLoudAudio));
                    break;
                case 5:
                    // The "_short" clip is the word alone and is played first in ShowDefinition.
                    // The base clip is reused there and as the last part of the typing
                    // instruction.
                    _wordAudio = InitializeAudio(_data.WordData[_currentWord - 1].TargetWordAudio);
                    _wordAudioWithoutArticle = InitializeAudio(_data.WordData[_currentWord - 1].TargetWordAudio + "_short");

                    StateManager.WaitFor(Delay(2500));
                    break;
                case 6:
                    EnableUserInput();
                    // The word flashes until it is pressed. WordOnPressBegan disables the box and
                    // input, then enters ShowDefinition.
                    _wordSprite.StartFlashing();
                    _wordBoxRectangleSprite.PressBegan += WordOnPressBegan;

                    _wordBoxRectangleSprite.Enable();

                    if (_currentWord < 2) {
                        AudioManager.PlayInstruction(_clickToHearAudio);
                    }
                    else {
                        AudioManager.SetLastInstruction(_clickToHearAudio);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region showDefinition

        [State(ShowDefinitionState)]
        public void ShowDefinition() {
            switch (StateManager.Interaction) {
                case 0:
                    _wordSprite.StopFlashing();
                    // Highlights the whole word while the short clip plays to the end of this
                    // step, and step 1 clears the highlight.
                    _wordSprite.HighlightAllText();

                    // The definition text and audio follow the same naming pattern as the word
                    // audio, with "_def" added to the word's audio key.
                    _definitionText = InitializeText(_data.WordData[_currentWord - 1].Definition, _definitionRectangleSprite);
                    _definitionText.FontSize = DefinitionFontSize;
                    _definitionAudio = InitializeAudio(_data.WordData[_currentWord - 1].TargetWordAudio + "_def");
                    _highlighter = _audioSyncHighlighterFactory.Create(_definitionAudio, _definitionText);

                    _wordGraphic = InitializeGraphic("targetWord" + _currentWord);

                    StateManager.WaitFor(AudioManager.Play(_wordAudioWithoutArticle));
                    break;
                case 1:
                    _wordSprite.UnHighlightAllText();
                    StateManager.WaitFor(Delay(200));
                    break;
                case 2:
                    StateManager.WaitFor(_wordSprite.FadeOut(500));
                    break;
                case 3:
                    // Replaces the bare word with its article form while it is faded out, and step
                    // 4 fades it back in with the definition.
                    _wordSprite.SetText(_data.WordData[_currentWord - 1].TargetWordWithArticle);
                    PlaceText(_definitionText);

                    _definitionText.Opacity = 0;
                    // The auxiliary-verb clip is optional per word. It is loaded and later played
                    // only when the dataset gives a non-null value, and otherwise step 6 waits on
                    // nothing.
                    if (_data.WordData[_currentWord - 1].AuxiliaryVerb != null)
                    {
                        _esAudio = InitializeAudio(_data.WordData[_currentWord - 1].AuxiliaryVerb);
                    }
                    break;
                case 4:
                    _wordSprite.FadeIn(500);
                    StateManager.WaitFor(_definitionText.FadeIn(500));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;
                case 6:                    
                    if (_data.WordData[_currentWord - 1].AuxiliaryVerb != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(_esAudio)); 
                    }
                    break;
                case 7:
                    // Centres the picture in the 500-wide band that starts at x = 150 (400 - 250),
                    // 20 below the definition. For example, a 200-wide graphic gives x = 150 + 150
                    // = 300.
                    _wordGraphic.Location = new Point((ActivityWidth / 2.0) - 250 + (500 - _wordGraphic.Width) / 2, _definitionText.ScreenY + _definitionText.Height + 20);
                    _wordGraphic.Opacity = 0;
                    StateManager.WaitFor(AudioManager.Play(_definitionAudio));
                    break;
                case 8:
                    _definitionText.UnHighlightAllText();
                    StateManager.WaitFor(Delay(300));
                    break;
                case 9:
                    _wordGraphic.FadeIn(500);
                    StateManager.WaitFor(Delay(200));
                    break;
                case 10:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;
                case 11:
                    StateManager.WaitFor(Delay(700));
                    break;
                case 12:
                    StateManager.GoToState(ShowInSentenceState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region showInSentence

        [State(ShowInSentenceState)]
        public void ShowInSentence() {
            switch (StateManager.Interaction) {
                case 0:
                    // Clears the occurrence counts left over from the definition, so counting
                    // starts again for the sentence.
                    _wordIndex.Clear();
                    _wordIndex = new Dictionary<string, int>();
                    _highlightIndex = 0;

                    _sentenceText = InitializeText(_data.WordData[_currentWord - 1].Sentence, _inSentenceRectangleSprite);
                    _sentenceText.FontSize = DefinitionFontSize;
                    _sentenceAudio = InitializeAudio(_data.WordData[_currentWord - 1].SentenceAudio);

                    _highlighter = _audioSyncHighlighterFactory.Create(_sentenceAudio, _sentenceText);

                    _bookPageGraphic = InitializeGraphic("bookpage" + _currentWord);

                    _listenSentenceAudio = InitializeAudio("instruct5", AudioType.Instruction);
                    break;
                case 1:
                    PlaceText(_sentenceText);
                    _sentenceText.Opacity = 0;

                    // Places the page image so its centre falls on (400, 265). For example, a 300
                    // x 200 image lands at (250, 165).
                    _bookPageGraphic.Location = new Point(150 + (250 - _bookPageGraphic.Width / 2), 145 + (120 - _bookPageGraphic.Height / 2));
                    _bookPageGraphic.Opacity = 0;

                    _wordGraphic.FadeOut(500);
                    StateManager.WaitFor(_definitionText.FadeOut(500));
                    break;
                case 2:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 3:
                    // Releases the definition picture and text only after step 1's fades and step
                    // 2's pause have finished.
                    _wordGraphic.Dispose();
                    _definitionText.Dispose();
                                        
                    _bookPageGraphic.FadeIn(500);
                    StateManager.WaitFor(_sentenceText.FadeIn(500));
                    break;
                case 4:
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 5:
                    EnableUserInput();
                    _inSentenceRectangleSprite.Enable();
                    _sentenceText.StartFlashing();
                    // Only the first word speaks this prompt. Either way the step ends with the
                    // sentence flashing, and the flow continues only when SentenceOnPressed jumps
                    // to interaction 100.
                    if (_currentWord < 2) {
                        AudioManager.PlayInstruction(_listenSentenceAudio);
                    }
                    else {
                        AudioManager.SetLastInstruction(_listenSentenceAudio);
                    }
                    break;            
                // Reached only through SentenceOnPressed. It plays the sentence audio to the end,
                // and then step 101 moves on to typing.
                case 100:
                    _sentenceText.StopFlashing();
                    StateManager.WaitFor(AudioManager.Play(_sentenceAudio));
                    break;
                case 101:
                    StateManager.GoToState(TypingInstructState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region typingInstruct

        [State(TypingInstructState)]
        public void Typing() {
            switch (StateManager.Interaction) {
                case 0:
                    _sentenceText.UnHighlightAllText();
                    // Builds the underscores from _wordSprite's text, which by now holds the word
                    // with its article, so it must run after ShowDefinition step 3.
                    InitKeyboard();
                    _useKeyboardAudio = InitializeAudio("instruct6", AudioType.Instruction);

                    _bookPageGraphic.FadeOut(500, 500);
                    StateManager.WaitFor(_sentenceText.FadeOut(500, 500));
                    break;
                case 1:
                    // The typing instruction is played as the spoken prompt followed by the full
                    // word clip.
                    _typingAudioSequence = InitializeAudioSequence(_useKeyboardAudio, _wordAudio);
                    PlaceUnderscores();
                    _currentLetterIndex = 0;
                    StateManager.WaitFor(Delay(500));
                    break;
                case 2:
                    // The keyboard starts hidden at y = 600. On touch screens it slides up to y =
                    // 350 and is then shown, while on other screens it stays hidden.
                    _keyboardSprite.LayoutKeys(new Point(0, -7), 41, 25, 63, 75, 25);

                    if (IsTouchScreen) {
                        StateManager.WaitFor(_keyboardSprite.MoveTo(new Point(_keyboardSprite.X, 350), 500));
                        _keyboardSprite.Visible = true;
                        _keyboardSprite.Enable();
                    }

                    foreach (IGraphic underscore in _underscores) underscore.FadeIn(750);
                    break;
                case 3:
                    AudioManager.PlayInstruction(_typingAudioSequence);
                    // Key presses go straight to KeyboardSpriteOnKeyPressed, which picks
                    // CorrectLetterState or IncorrectLetterState. TypingLoop is entered only after
                    // a letter has been resolved.
                    EnableUserInput(_timeOut);
                    _keyboardSprite.Enable();
                    _underscores[_currentLetterIndex].StartFlashing();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region typingLoop

        [State(TypingLoopState)]
        public void UnlockTheCrate() {
            switch (StateManager.Interaction) {
                case 0:
                    _wordSprite.UnHighlightAllText();
                    // The attempt count restarts here and not in IncorrectLetter, so a run of
                    // misses on one character adds up toward the reveal.
                    _numAttemptsAtCurrentLetter = 0;
                    EnableOnscreenKeyboardButtons();

                    UserInput.Enable();
                    // Skips a space at the typing position, because spaces have no key to press.
                    // Only one character is skipped. In "el sol", after "l" at index 1 the index
                    // moves from 2 to 3.
                    if (_wordSprite.GetText().Substring(_currentLetterIndex, 1) == " ") _currentLetterIndex++;

                    _underscores[_currentLetterIndex].StartFlashing();
                    break;
                case 1:
                    // Timeout for waiting on the next letter.
                    TimeOutManager.Start(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region correctLetter

        [State(CorrectLetterState)]
        public void CorrectLetter() {
            switch (StateManager.Interaction) {
                case 0:
                    _wordSprite.UnHighlightAllText();
                    // Stops the letter timeout, writes the typed character over its underscore and
                    // moves to the next character.
                    TimeOutManager.Stop();
                    DisplayCorrectLetter(_currentLetterIndex);
                    _currentLetterIndex++;

                    AudioManager.PlaySfx(_correctSfx, 0.5f);
                    break;
                case 1:
                    // Ends the word once the index reaches the full length including spaces. In
                    // "el sol" (length 6), the "l" at index 5 brings the index to 6 and leads to
                    // CloseBottle.
                    StateManager.GoToState(_currentLetterIndex >= _numLettersInVocabWord ? CloseBottleState : TypingLoopState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region incorrectLetter

        [State(IncorrectLetterState)]
        public void IncorrectLetter() {
            switch (StateManager.Interaction) {
                case 0:
                    // Plays the error sound and then blinks the expected character of the word
                    // twice, in 200 steps.
                    _numAttemptsAtCurrentLetter++;
                    AudioManager.PlaySfx(_incorrectSfx, 0.5f);
                    break;
                case 1:
                    _wordSprite.HighlightSubstring(_currentLetterIndex, 1);
                    StateManager.WaitFor(Delay(200));
                    break;
                case 2:
                    _wordSprite.UnHighlightAllText();
                    StateManager.WaitFor(Delay(200));
                    break;
                case 3:
                    _wordSprite.HighlightSubstring(_currentLetterIndex, 1);
                    StateManager.WaitFor(Delay(200));
                    break;
                case 4:
                    _wordSprite.UnHighlightAllText();

                    // The first and second misses give the child another try at the same
                    // character. The third miss (a count of 3) loads that letter's name audio
                    // instead.
                    if (_numAttemptsAtCurrentLetter <= 2) {
                        EnableUserInput(_timeOut);
                        EnableOnscreenKeyboardButtons();
                        _underscores[_currentLetterIndex].StartFlashing();
                    }
                    else {
                        _letterNameAudio = InitializeAudio(GetSubstringAudio());
                    }
                    break;
                case 5:
                    // After the third miss it jumps to the reveal sequence. Otherwise the state
                    // has already re-enabled input and the next key press decides.
                    if (_numAttemptsAtCurrentLetter > 2) {
                        StateManager.GoToInteraction(100);
                    }
                    break;
                case 100:
                    StateManager.WaitFor(AudioManager.Play(_letterNameAudio));
                    break;
                case 101:
                    // Reveals the character as if it had been typed and advances. Step 102 then
                    // applies the same end-of-word test as CorrectLetter.
                    DisplayCorrectLetter(_currentLetterIndex);
                    _currentLetterIndex++;
                    break;
                case 102:                        
                    StateManager.GoToState(_currentLetterIndex >= _numLettersInVocabWord ? CloseBottleState : TypingLoopState);                        
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region closeBottle

        [State(CloseBottleState)]
        public void CloseBottle() {
            switch (StateManager.Interaction) {
                case 0:
                    // Slides the on-screen keyboard back down to its hidden y = 600 on touch
                    // screens.
                    if (IsTouchScreen) {
                        StateManager.WaitFor(_keyboardSprite.MoveTo(new Point(_keyboardSprite.X, 600), 500));
                    }

                    _sendToTeacherAudio = InitializeAudio("instruct7", AudioType.Instruction);
                    _closeBottleVideo = InitializeVideo("CloseBottle");
                    break;
                case 1:
                    // Shows the check button and slides it up from y = 600 to 522. It flashes
                    // while the send-to-teacher instruction plays.
                    _checkMarkButtonGraphic.Visible = true;
                    _sendToTeacherAudio.Started += SendToTeacherAudioOnStarted;
                    _sendToTeacherAudio.Stopped += SendToTeacherAudioOnStopped;
                    StateManager.WaitFor(_checkMarkButtonGraphic.MoveTo(new Point(_checkMarkButtonGraphic.X, 522), 500));
                    break;
                case 2:
                    AudioManager.PlayInstruction(_sendToTeacherAudio);
                    _checkMarkButtonGraphic.Enable();

                    EnableUserInput();                  
                    break;
                // Reached through CheckButtonPress. It fades out the typed word and its
                // underscores, then lowers the button.
                case 100:
                    AudioManager.InterruptAllAudio();
                    _checkMarkButtonGraphic.Disable();

                    foreach (IGraphic underscore in _underscores) {
                        underscore.FadeOut(500);
                    }

                    _checkMarkButtonGraphic.MoveTo(new Point(_checkMarkButtonGraphic.X, 600), 500);                   
                    StateManager.WaitFor(_wordSprite.FadeOut(500));
                    break;
                case 101:
                    // Disposes this word's sprites and unhooks the key handler before the closing
                    // video plays over a cleared screen.
                    CleanUp();
                    _closeBottleVideo.Location = new Point(0,0);
                    StateManager.WaitFor(_closeBottleVideo.Play());
                    break;
                case 102:
                    _waveAnimation.Play(true);
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 103:
                    _closeBottleVideo.Dispose();
                    StateManager.WaitFor(Delay(1000));
                    break;
                case 104:                    
                    // Words 1 to 4 each run the whole cycle from OpenBottle. After the fourth,
                    // _currentWord becomes 5 and the "let's go" prompt is set up.
                    _currentWord++;
                    if (_currentWord <= 4) {
                        StateManager.GoToState(OpenBottleState);
                    }
                    else {
                        _letsGo = InitializeAudio("letsGo");
                        _letsGo.Started += LetsGoOnStarted;
                        _letsGo.Stopped += LetsGoOnStopped;
                    }
                    break;
                case 105:
                    // Reached only after the last word: it sets up the nav bar, plays the closing
                    // prompt that flashes the LetsGo button, and then enables input.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.LegacyShow(false, false);

                    AudioManager.PlayInstruction(_letsGo);
                    break;
                case 106:
                    EnableUserInput();    
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #endregion

        #region methods

        #region vocabularyActivityMethods

        /// <summary>
        /// Builds the audio key for the letter at the typing position. Accented vowels map to their
        /// plain letter ("é" gives "e", and both "ú" and "ü" give "u"), and any other character is
        /// returned unchanged.
        /// </summary>
        private string GetSubstringAudio() {
            string substring = _wordSprite.GetText().Substring(_currentLetterIndex, 1);

            if (substring == "á") {
                return "a";
            }

            if (substring == "é") {
                return "e";
            }

            if (substring == "í") {
                return "i";
            }

            if (substring == "ó") {
                return "o";
            }

            if (substring == "ú" || substring == "ü") {
                return "u";
            }
            return substring;
        }

        /// <summary>
        /// The LetsGo nav button flashes only while the final prompt plays.
        /// </summary>
        private void LetsGoOnStopped(object sender, AudioEventArgs audioEventArgs) {
            NavBar.StopFlashing(NavBarButton.LetsGo);
        }

        private void LetsGoOnStarted(object sender, AudioEventArgs audioEventArgs) {
            NavBar.StartFlashing(NavBarButton.LetsGo);
        }


        /// <summary>
        /// Jumps within CloseBottle to interaction 100 once input has been disabled, so the button
        /// is not handled twice.
        /// </summary>
        private void CheckButtonPress(object sender, PressEventArgs e) {
            DisableUserInput(true);
            StateManager.GoToInteraction(100);
        }

        private void SendToTeacherAudioOnStopped(object sender, AudioEventArgs audioEventArgs) {
            _checkMarkButtonGraphic.StopFlashing();
        }

        private void SendToTeacherAudioOnStarted(object sender, AudioEventArgs audioEventArgs) {
            _checkMarkButtonGraphic.StartFlashing();
        }

        /// <summary>
        /// Driven by the second bottle instruction's start and stop. This keeps the glow visible
        /// only while that clip plays for the first word.
        /// </summary>
        private void MessageInBottleAudioOnStopped(object sender, AudioEventArgs audioEventArgs) {
            _highlightBottleGraphic.StopBlinking();
            _highlightBottleGraphic.Visible = false;
        }

        private void MessageInBottleAudioOnStarted(object sender, AudioEventArgs audioEventArgs) {
            _highlightBottleGraphic.Visible = true;
            _highlightBottleGraphic.StartBlinking();
        }

        /// <summary>
        /// Disables the sentence area and input, then jumps to ShowInSentence interaction 100,
        /// which plays the sentence audio.
        /// </summary>
        private void SentenceOnPressed(object sender, PressEventArgs pressEventArgs) {
            _inSentenceRectangleSprite.Disable();
            DisableUserInput(true);
            StateManager.GoToInteraction(100);
        }

        /// <summary>
        /// Highlights the cued word at its next occurrence. The nth time a word is cued, occurrence
        /// n is highlighted, so a second cue of "la" highlights its second instance in the
        /// lower-cased sentence.
        /// </summary>
        private void SentenceOnCuePointReached(object sender, CuePointReachedEventArgs e) {
            _sentenceText.UnHighlightAllText();
            String text = e.Text.ToLower();

            String sentence = _sentenceText.GetText().ToLower();

            int pos = sentence.IndexOf(text, _highlightIndex, StringComparison.Ordinal);

            if (pos >= 0) _highlightIndex = pos;

            // The occurrence count is kept per lower-cased cue text, with a word's first
            // appearance stored as 1.
            if (_wordIndex.ContainsKey(text)) {
                _wordIndex[text] = _wordIndex[text] + 1;
            }
            else {
                _wordIndex.Add(text, 1);
            }

            _sentenceText.HighlightText(text, _wordIndex[text]);
        }

        /// <summary>
        /// Uses the same occurrence-counting scheme as the sentence handler, applied to the
        /// definition text. Both share _wordIndex and _highlightIndex.
        /// </summary>
        private void DefinitionOnCuePointReached(object sender, CuePointReachedEventArgs e) {
            _definitionText.UnHighlightAllText();
            String text = e.Text.ToLower();

            String definition = _definitionText.GetText().ToLower();

            int pos = definition.IndexOf(text, _highlightIndex, StringComparison.Ordinal);

            if (pos >= 0) _highlightIndex = pos;

            if (_wordIndex.ContainsKey(text)) {
                _wordIndex[text] = _wordIndex[text] + 1;
            }
            else {
                _wordIndex.Add(text, 1);
            }

            _definitionText.HighlightText(text, _wordIndex[text]);
        }

        /// <summary>
        /// Disables the word box and input before changing state, so the word can be pressed only
        /// once per round.
        /// </summary>
        private void WordOnPressBegan(object sender, PressEventArgs pressEventArgs) {
            _wordBoxRectangleSprite.Disable();
            DisableUserInput(true);
            StateManager.GoToState(ShowDefinitionState);
        }

        /// <summary>
        /// Disables the bottle area and input, then moves on to ShowWord.
        /// </summary>
        private void BottleClicked(object sender, PressEventArgs e) {
            _bottleRectangleSprite.Disable();
            DisableUserInput(true);
            StateManager.GoToState(ShowWordState);
        }

        #region object dependency methods

        /// <summary>
        /// Creates the objects reused across all four words. CleanUp never disposes them, while the
        /// per-word objects are rebuilt in each round.
        /// </summary>
        private void InitializeObjects() {
            _emptyIslandGraphic = InitializeGraphic("EmptyBeach");
            _waveAnimation = InitializeAnimation("Wave");

            _keyboardSprite = InitializeKeyboard("keyboard_base", "keyboard_key", "keyboard_key", "keyboard_key", null, null, null, true);
            _keyboardSprite.Visible = false;
            _keyboardSprite.ZIndex = KeyboardZindex;

            // Starting a key press cuts off any playing audio, including the typing instruction.
            _keyboardSprite.KeyPressBegan += (s, e) => AudioManager.InterruptAudio();

            // Parked at y = 600, just below the 800 x 600 area. The typing and closing states
            // slide it in from there and back again.
            _keyboardSprite.Location = new Point(50, 600);

            _checkMarkButtonGraphic = InitializeGraphic("Check_button");
            _checkMarkButtonHiGraphic = InitializeGraphic("Check_button_hi");
            // The check button is scaled to 0.8, hidden and parked below the screen at x = 360. It
            // is shown and moved only in CloseBottle.
            _checkMarkButtonGraphic.HighlightSprite = _checkMarkButtonHiGraphic;
            _checkMarkButtonGraphic.Resize(0.8, true);
            _checkMarkButtonGraphic.Visible = false;
            _checkMarkButtonGraphic.Location = new Point(360, 600);
            _checkMarkButtonGraphic.Pressed += CheckButtonPress;
            _checkMarkButtonGraphic.ZIndex = 1;
        }

        /// <summary>
        /// Releases the per-word sprites and underscores at the end of a round.
        /// </summary>
        private void CleanUp() {
            _paperGraphic.Dispose();

            RemoveUnderscores();
            // Removing the key handler here keeps InitKeyboard from adding a second subscription
            // on the next word, which would route each key press twice.
            _keyboardSprite.KeyPressed -= KeyboardSpriteOnKeyPressed;

            _bottleRectangleSprite.Dispose();
            _wordBoxRectangleSprite.Dispose();
            _definitionRectangleSprite.Dispose();
            _inSentenceRectangleSprite.Dispose();
            _highlightBottleGraphic.Dispose();
        }

        /// <summary>
        /// Fills the parent rectangle's width from its top-left corner, left-aligned with wrapping,
        /// so longer definitions and sentences flow onto several lines.
        /// </summary>
        private void PlaceText(IText t) {
            t.Location = Point.Origin;
            t.Width = t.ParentSprite.Width;
            t.TextAlignment = TextAlignment.Left;
            t.WordWrap = true;
        }

        /// <summary>
        /// Adds the character at the given index as a text child of that underscore, positioned
        /// relative to it. It is used both for typed letters and for revealed ones.
        /// </summary>
        private void DisplayCorrectLetter(int index) {
            IText letter = InitializeText(String.Empty, 50, _underscores[index]);
            letter.SetText(_wordSprite.GetText().Substring(index, 1));

            letter.TextAlignment = TextAlignment.Center;
            letter.Width = 69;
            letter.Location = new Point(-14, -55);
        }

        #endregion onscreenkeyboard methods

        private void EnableOnscreenKeyboardButtons() {
            _keyboardSprite.Enable();
        }

        private void RemoveUnderscores() {
            foreach (IGraphic graphic in _underscores) graphic.Dispose();
        }

        #region keyboard methods

        private void InitKeyboard() {
            // The length counts every character of the word-with-article text, spaces included,
            // and one underscore is created for each character so that the indices stay aligned.
            _numLettersInVocabWord = _wordSprite.GetText().Length;
            _underscores = new List<IGraphic>();

            for (int i = 0; i < _numLettersInVocabWord; i++) {
                _underscores.Add(InitializeGraphic("underscore"));
                _underscores[i].HighlightSprite = InitializeGraphic("underscore_hi", _underscores[i]);
                _underscores[i].Opacity = 0;                
            }

            // Subscribed once per word and removed again in CleanUp.
            _keyboardSprite.KeyPressed += KeyboardSpriteOnKeyPressed;
            _correctSfx = InitializeAudio( "correctSfx", AudioType.SoundEffects );
            _incorrectSfx = InitializeAudio( "incorrectSfx", AudioType.SoundEffects );
        }

        /// <summary>
        /// Stops the typing instruction sequence and the current underscore's flashing, and locks
        /// the keyboard. The chosen state re-enables the keyboard when another try is allowed.
        /// </summary>
        private void KeyboardSpriteOnKeyPressed(object sender, InputArgs e) {
            AudioManager.InterruptAudioSequence();

            _underscores[_currentLetterIndex].StopFlashing();
            DisableOnscreenKeyboardButtons();
            StateManager.GoToState(IsCorrectLetter(e.LastInputChar.ToString()) ? CorrectLetterState : IncorrectLetterState);
        }

        private void DisableOnscreenKeyboardButtons() {
            _keyboardSprite.Disable();
        }


        /// <summary>
        /// Places the underscores 50 apart, centred on x = 405 at y = 250. For example, 5 letters
        /// start at 405 - 125 = 280. A non-zero special-case index from the data provider splits
        /// the word onto a second row at y = 325.
        /// </summary>
        private void PlaceUnderscores() {
            int specialCase = _dataProvider.UnderScoreSpecialCases(DataSet, _currentWord);
            int x;

            // With a split at index k, the first row is centred for k slots. For example, k = 4
            // starts at 405 - 100 = 305.
            if (specialCase != 0) {
                x = 405 - ((50 * specialCase) / 2);
            }
            else {
                x = 405 - ((50 * _numLettersInVocabWord) / 2);
            }

            int y = 250;

            for (int i = 0; i < _underscores.Count; i++) {
                // At the split index the second row starts and is centred for the n - k - 1
                // remaining characters. For example, n = 9 and k = 4 gives 405 - 100 = 305.
                if (i == specialCase && specialCase != 0) {
                    y = 325;
                    x = 405 - ((50 * ((_numLettersInVocabWord - specialCase) - 1)) / 2);
                }

                // Spaces get no position of their own, but x still advances past them, which
                // leaves a visible gap between words on the same row.
                if (_wordSprite.GetText().Substring(i, 1) != " ") {
                    _underscores[i].Location = new Point(x, y);
                    _underscores[i].ZIndex = KeyboardZindex;
                }

                // A space at the split index does not advance x, so the second row starts at its
                // computed left edge.
                if (_wordSprite.GetText().Substring(i, 1) == " " && i == specialCase) {
                    /* this space has dash over it so to not shift x to the right and ignore changes when no means to really ignore the space */
                }
                else {
                    x += 50;
                }
            }
        }

        /// <summary>
        /// Compares the typed character with the expected one by exact string equality, so letter
        /// case must match. An accented vowel also accepts its plain letter: "á" accepts both "á"
        /// and "a".
        /// </summary>
        private bool IsCorrectLetter(string e) {
            string currentLetter = _wordSprite.GetText().Substring(_currentLetterIndex, 1);

            if (e == currentLetter) return e == currentLetter;
            if (currentLetter == "á") return e == "a";
            if (currentLetter == "é") return e == "e";
            if (currentLetter == "í") return e == "i";
            if (currentLetter == "ó") return e == "o";
            // Any other mismatch, such as a wrong letter or "n" typed for "ñ", counts as
            // incorrect.
            if (currentLetter == "ú" || currentLetter == "ü") return e == "u";
            return false;
        }
        #endregion keyboard methods

        #endregion vocabularyActivityMethods

        #endregion methods
    }
    // ReSharper restore InconsistentNaming
}
