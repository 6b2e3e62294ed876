/*
 * Runs a vowel-identification exercise as a state machine in which each state method is chosen by
 * its [State] id and steps through StateManager.Interaction. A step either returns at once or
 * hands StateManager something to wait for, and any unlisted interaction value repeats. Play moves
 * from the splash screen through an introduction into a loop of questions. Each question is built
 * from the dataset's word, target vowel and two distractors, and its shuffled vowel audios map by
 * index onto three audio buttons. The button and checkmark press handlers record the selection and
 * jump to the correct, first-incorrect or second-incorrect state. After the last question the end
 * state submits the per-skill scores.
 */
using System;
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.VocalesPractica {
  [ActivityVisibility(ReleaseLevel.Prototype, ReleaseVisibility.Invisible)]
  [ProductFeature(Product.Espanol)]
  public class VocalesPractica : Activity {
    #region Constants

    /// <summary>
    /// State ids used by the [State] attributes and by StateManager.GoToState; the press handlers
    /// choose among CorrectState, FirstIncorrectState and SecondIncorrectState.
    /// </summary>
    protected const Int32 SplashScreen = 1;
    protected const Int32 IntroductionState = 2;
    protected const Int32 QuestionState = 3;
    protected const Int32 CorrectState = 4;
    protected const Int32 FirstIncorrectState = 5;
    protected const Int32 SecondIncorrectState = 6;
    protected const Int32 EndState = 7;

    #endregion

    #region Member Variables

    /// <summary>
    /// Interval given to the checkmark flashing timer; each audio button press stops and restarts
    /// the timer, so StartFlashingCheckmark runs only after this period has passed since the latest
    /// press.
    /// </summary>
    private const int ActivityTimerTimeInMillis = 1000;
    private const int FontSize = 80;

    /// <summary>
    /// The instruction slots are reassigned in each state with different clips; _instruct1 holds
    /// instruct1, instruct2, instruct3, instruct5, instruct6 or instruct7 depending on the state.
    /// </summary>
    private IAudio _instruct1;
    private IAudio _instruct2;
    private IAudio _instruct3;
    /// <summary>
    /// _wordAudio and _clickedWordAudio load the same clip as separate objects; only the clicked
    /// copy carries the Started/Stopped handlers that toggle _windowHighlight.
    /// </summary>
    private IAudio _wordAudio;
    private IAudio _clickedWordAudio;
    private IAudio _longWordAudio;
    private IAudio _correctSfx;
    private IAudio _incorrectSfx;
    private IAudio _pauseAudio;
    private IAudio _windowSfx;
    private IAudio _viewmasterSfx;

    private AudioSequence _vowelAudioSequence;

    private IGraphic _splashScreen;
    private IGraphic _background;
    private IGraphic _windowbackground;
    private IGraphic _wheel;
    private IGraphic _windowHighlight;
    private IGraphic _icon;
    private IGraphic _nextIcon;
    private IGraphic _checkmarkButton;
    private IGraphic _checkmarkButtonDisabled;
    private IGraphic _textBox;

    /// <summary>
    /// _currQuestion indexes _datasetData.Questions and builds asset names; _correctVowelIndex is
    /// the button position that holds the target vowel after shuffling; _selectedVowelIndex stays
    /// -1 until a button is pressed; _numTries counts wrong submissions for the current question,
    /// from 0 to 2.
    /// </summary>
    private Int32 _currQuestion;
    private Int32 _correctVowelIndex;
    private Int32 _selectedVowelIndex;
    private Int32 _numTries;

    /// <summary>
    /// Parallel arrays: button i plays _vowelAudios[i], and the vowel handlers find a button from
    /// the audio's position in _vowelAudios.
    /// </summary>
    private IAudio[] _vowelAudios;
    private IGraphic[] _audioButtons;

    private IText _wordText;

    private IActivityTimer _flashingTimer;

    private IRectangleSprite _clickableRectangle;

    /// <summary>
    /// _doneSayingAudios turns true on the first button press and stops VowelAudioOnStopped from
    /// unhighlighting, so the chosen button stays lit; _dontFlashButton turns true in the correct
    /// state and stops VowelAudioOnStarted from highlighting. Both reset at the start of each
    /// question.
    /// </summary>
    private Boolean _doneSayingAudios;
    private Boolean _dontFlashButton;

    private readonly VocalesPracticaDatasetData _datasetData;

    /// <summary>
    /// Keyed by each question's SkillName, so a later question with the same skill replaces the
    /// earlier entry; the end state submits it.
    /// </summary>
    private readonly Dictionary<String, Int16[]> _scoring;

    /// <summary>
    /// Positions of the three audio buttons, in the same order as _audioButtons.
    /// </summary>
    private readonly Point[] _audioButtonLocations = new[] {new Point(98, 362), new Point(330, 362), new Point(566, 362)};
    private readonly Point _checkmarkButtonLocation = new Point(350, 512);
    private readonly Point _iconLocation = new Point(75, 26);
    /// <summary>
    /// The text box starts at zero width at _initialTextBoxLocation; the correct state grows it to
    /// 569 wide at _fullTextBoxLocation and then shrinks it back.
    /// </summary>
    private readonly Point _fullTextBoxLocation = new Point(116, 432);
    private readonly Point _initialTextBoxLocation = new Point(400, 432);
    /// <summary>
    /// Centre of rotation for the wheel and the icons in ShuffleAndChooseCorrectObject and
    /// ResetQuestion.
    /// </summary>
    private readonly Point _pivotLocation = new Point(326, 326);

    #endregion

    #region Accessors

    /// <summary>
    /// Read-only views of internal state for derived classes.
    /// </summary>
    protected IGraphic[] test_audioButtons
    {
      get { return _audioButtons; }
    }

    protected IGraphic test_checkmarkButton
    {
      get { return _checkmarkButton; }
    }

    protected Int32 test_currQuestion
    {
      get { return _currQuestion; }
    }

    protected Int32 test_correctVowelIndex
    {
      get { return _correctVowelIndex; }
    }

    #endregion

    /// <summary>
    /// Loads the question list for the current DataSet once; every later state reads its question
    /// from this list by _currQuestion.
    /// </summary>
    public VocalesPractica(ActivityDependencies dependencies) : base(dependencies) {
      _datasetData = new VocalesPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
      _scoring = new Dictionary<String, Int16[]>();
    }
    /// <summary>
    /// Disables input and loads the splash and base graphics, then builds the remaining graphics
    /// and plays instruct1, and moves to the introduction after a 200 ms pause. SetUpGraphics has
    /// to run after interaction 0 because it positions _background, _wheel, _windowbackground and
    /// _textBox, which are loaded there.
    /// </summary>
    [State(SplashScreen)]

    public void SplashScreen_State() {
      switch (StateManager.Interaction) {
        case 0:
          DisableUserInput(true);
          _instruct1 = InitializeAudio("instruct1", AudioType.SfxTiming, AudioRequirement.Mandatory, true);
          _splashScreen = InitializeGraphic("splashscreen", null, false, true);
          _background = InitializeGraphic("background", null, false, true);
          _wheel = InitializeGraphic("wheel", null, false, true);
          _windowbackground = InitializeGraphic("background_window", null, false, true);
          _textBox = InitializeGraphic("textbox", null, false, true);
          _splashScreen.Location = Point.Origin;
          break;
        case 1:
          SetUpGraphics();
          StateManager.WaitFor(AudioManager.Play(_instruct1, false));
          break;
        case 2:
          StateManager.WaitFor(Delay(200, true));
          break;
        case 3:
          StateManager.GoToState(IntroductionState);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }
    /// <summary>
    /// Reveals the scene, creates the checkmark flashing timer, fades in the audio buttons and the
    /// inactive checkmark, and plays instruct2 through the reused _instruct1 slot before the first
    /// question.
    /// </summary>
    [State(IntroductionState)]

    public void Introduction_State() {
      switch (StateManager.Interaction) {
        case 0:
          _background.Visible = true;
          _wheel.Visible = true;
          _windowbackground.Visible = true;
          _splashScreen.Dispose();
          _icon.Location = _iconLocation;
          _flashingTimer = InitializeActivityTimer(ActivityTimerTimeInMillis, StartFlashingCheckmark, false);
          _instruct1 = InitializeAudio("instruct2", AudioType.SfxMouthAnimation, AudioRequirement.Mandatory, true);
          break;
        case 1:
          foreach (var audioButton in _audioButtons)
            audioButton.FadeIn(500f, 100);
          // Only the inactive checkmark's fade is waited on; the button fades start at the same
          // moment and use the same duration.
          StateManager.WaitFor(_checkmarkButtonDisabled.FadeIn(500f, 100));
          break;
        case 2:
          StateManager.WaitFor(AudioManager.Play(_instruct1, false));
          break;
        case 3:
          StateManager.GoToState(QuestionState);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }
    /// <summary>
    /// Presents one question: resets the per-question flags, loads its assets, shuffles the vowels,
    /// plays the word while the window is highlighted, then starts the vowel sequence and enables
    /// the buttons and the clickable word area.
    /// </summary>
    [State(QuestionState)]

    public void Question_State() {
      switch (StateManager.Interaction) {
        case 0:
          _numTries = 0;
          _selectedVowelIndex = -1;
          _doneSayingAudios = false;
          _dontFlashButton = false;
          _instruct1 = InitializeAudio("instruct3", AudioType.SfxMouthAnimation, AudioRequirement.Mandatory, true);
          _instruct2 = InitializeAudio("instruct4", AudioType.SfxMouthAnimation, AudioRequirement.Mandatory, true);
          _instruct3 = InitializeAudio("instruct8", AudioType.SfxMouthAnimation, AudioRequirement.Mandatory, true);
          _pauseAudio = InitializeAudio("pause", AudioType.Sfx, AudioRequirement.Mandatory, true);
          // From the second question on, the icon that rotated into place in ResetQuestion becomes
          // the current icon, and the old one is disposed.
          if (_currQuestion > 0) {
            _icon.Dispose();
            _icon = _nextIcon;
          }
          InitializeQuestionObjects();
          break;
        case 1:
          ShuffleAndChooseCorrectObject();
          // Only the first question adds instruct4 after the vowels, and it also adds instruct8
          // when DataSet is below 3; when instruct8 plays, AudioManager_AudioStarted shows and
          // flashes the checkmark. Later questions end on the third vowel.
          if (_currQuestion == 0) {
            if (DataSet < 3) {
              _vowelAudioSequence = new AudioSequence(_instruct1, _wordAudio, _vowelAudios[0], _pauseAudio, _vowelAudios[1], _pauseAudio,
                                                      _vowelAudios[2], _pauseAudio, _instruct2, _instruct3);
            }
            else {
              _vowelAudioSequence = new AudioSequence(_instruct1, _wordAudio, _vowelAudios[0], _pauseAudio, _vowelAudios[1], _pauseAudio,
                                                      _vowelAudios[2], _pauseAudio, _instruct2);
            }
          }
          else {
            _vowelAudioSequence = new AudioSequence(_instruct1, _wordAudio, _vowelAudios[0], _pauseAudio, _vowelAudios[1], _pauseAudio, _vowelAudios[2]);
          }
          _windowHighlight.Visible = true;
          StateManager.WaitFor(AudioManager.Play(_wordAudio, false));
          break;
        case 2:
          _nextIcon.Visible = true;
          _windowHighlight.Visible = false;
          // The sequence is not waited on, so the buttons are enabled in the next step while it is
          // still playing; each vowel in it highlights its own button through VowelAudioOnStarted.
          AudioManager.Play(_vowelAudioSequence, false);
          AudioManager.SetLastInstruction(_instruct2);
          break;
        case 3:
          EnableUserInput(15000, false);
          foreach (var audioButton in _audioButtons) {
            audioButton.Enable();
          }
          _clickableRectangle.Enable();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }
    /// <summary>
    /// Shows the answer: clears the flashing state, records the score, fades out the buttons, grows
    /// the text box around the word, highlights the target vowel while it plays, replays the word
    /// and collapses the box. It then rotates to the next question or goes to the end state.
    /// </summary>
    [State(CorrectState)]

    public void Correct_State() {
      switch (StateManager.Interaction) {
        case 0:
          DisableUserInput(true);
          _checkmarkButton.StopFlashing();
          _checkmarkButton.Visible = false;
          _checkmarkButtonDisabled.Visible = true;
          // Keeps the correct vowel played in interaction 4 from highlighting its button; the
          // correct button may still be flashing from the second incorrect state, hence
          // StopFlashing.
          _dontFlashButton = true;
          _audioButtons[_correctVowelIndex].StopFlashing();
          foreach (var audioButton in _audioButtons) {
            audioButton.Ungray();
          }
          _flashingTimer.Stop();
          AudioManager.PlaySfx(_correctSfx, 0.5f, false, false);
          // Replaces the text built in InitializeQuestionObjects with one at FontSize.
          _wordText = InitializeText(_datasetData.Questions[_currQuestion].Word, FontSize);
          break;
        case 1:
          _wordText.Y = 377;
          _wordText.X = 0;
          _wordText.Width = 800;
          _wordText.Center();
          _wordText.Opacity = 0;
          _wordText.ZIndex = 5;
          // A first-try answer scores {1, 1}; any answer after a wrong submission, including the
          // forced one after two misses, scores {0, 1}.
          if (_numTries == 0) {
            _scoring[_datasetData.Questions[_currQuestion].SkillName] = new Int16[2] {1, 1};
          }
          else {
            _scoring[_datasetData.Questions[_currQuestion].SkillName] = new Int16[2] {0, 1};
          }
          foreach (var audioButton in _audioButtons) {
            StateManager.WaitFor(audioButton.FadeOut(500f, 100));
          }
          _checkmarkButtonDisabled.FadeOut(500f, 100);
          break;
        case 2:
          _wordText.FadeIn(500f);
          _textBox.Visible = true;
          _textBox.MoveTo(_fullTextBoxLocation, 500f);
          StateManager.WaitFor(_textBox.ResizeToAroundCenter(569, 137, 500f));
          AudioManager.Play(_windowSfx, false);
          break;
        case 3:
          StateManager.WaitFor(Delay(200, true));
          break;
        case 4:
          // IndexOf finds the first occurrence of the target vowel, and one character is
          // highlighted; for example, the word casa with target a highlights index 1.
          var substringIndex = _wordText.GetText().IndexOf(_datasetData.Questions[_currQuestion].TargetVowel);
          _wordText.HighlightSubstring(substringIndex, 1);
          StateManager.WaitFor(AudioManager.Play(_vowelAudios[_correctVowelIndex], false));
          break;
        case 5:
          StateManager.WaitFor(Delay(200, true));
          break;
        case 6:
          _wordText.Unhighlight();
          StateManager.WaitFor(Delay(200, true));
          break;
        case 7:
          StateManager.WaitFor(AudioManager.Play(_wordAudio, false));
          break;
        case 8:
          StateManager.WaitFor(Delay(500, true));
          break;
        case 9:
          // Reverses interaction 2: the box shrinks to zero width and moves back to
          // _initialTextBoxLocation while the word fades out.
          _textBox.MoveTo(_initialTextBoxLocation, 500f);
          StateManager.WaitFor(_textBox.ResizeToAroundCenter(0, 137, 500f));
          StateManager.WaitFor(_wordText.FadeOut(300f));
          AudioManager.Play(_windowSfx, false);
          break;
        case 10:
          StateManager.WaitFor(Delay(300, true));
          break;
        case 11:
          _textBox.Visible = false;
          // ResetQuestion rotates to the next icon and fades the buttons back in, so it runs only
          // while another question remains; _currQuestion is incremented afterwards, in
          // interaction 12.
          if (_currQuestion < _datasetData.Questions.Count - 1) {
            ResetQuestion();
          }
          break;
        case 12:
          if (_currQuestion < _datasetData.Questions.Count - 1) {
            _currQuestion++;
            StateManager.GoToState(QuestionState);
          }
          else {
            StateManager.GoToState(EndState);
          }
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }
    /// <summary>
    /// After a first wrong submission, _numTries becomes 1 and the chosen button is grayed and
    /// disabled. Then instruct5, the long word audio, instruct3 and the word play before input is
    /// enabled again. The checkmark stays hidden until the next button press.
    /// </summary>
    [State(FirstIncorrectState)]

    public void FirstIncorrect_State() {
      switch (StateManager.Interaction) {
        case 0:
          DisableUserInput(true);
          _numTries++;
          _checkmarkButton.Visible = false;
          _checkmarkButtonDisabled.Visible = true;
          _flashingTimer.Stop();
          _checkmarkButton.StopFlashing();
          _instruct1 = InitializeAudio("instruct5", AudioType.SfxMouthAnimation, AudioRequirement.Mandatory, true);
          _instruct2 = InitializeAudio("instruct3", AudioType.SfxMouthAnimation, AudioRequirement.Mandatory, true);
          _vowelAudioSequence = new AudioSequence(_instruct2, _wordAudio);
          AudioManager.PlaySfx(_incorrectSfx, 0.5f, false, false);
          break;
        case 1:
          // _selectedVowelIndex still names the wrong button here; the checkmark handler reaches
          // this state only with a nonnegative index.
          _audioButtons[_selectedVowelIndex].Unhighlight();
          _audioButtons[_selectedVowelIndex].Gray();
          _audioButtons[_selectedVowelIndex].Disable();
          StateManager.WaitFor(Delay(200, true));
          break;
        case 2:
          StateManager.WaitFor(AudioManager.Play(_instruct1, false));
          break;
        case 3:
          StateManager.WaitFor(AudioManager.Play(_longWordAudio, false));
          break;
        case 4:
          AudioManager.Play(_vowelAudioSequence, false);
          EnableUserInput(15000, false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }
    /// <summary>
    /// After a second wrong submission, _numTries becomes 2, the second wrong button is disabled,
    /// and the correct button flashes while instruct6 plays. With _numTries at 2,
    /// AudioButtonOnPressBegan sends the next button press straight to the correct state.
    /// </summary>
    [State(SecondIncorrectState)]

    public void SecondIncorrect_State() {
      switch (StateManager.Interaction) {
        case 0:
          DisableUserInput(true);
          _numTries++;
          _checkmarkButton.StopFlashing();
          _checkmarkButton.Visible = false;
          _checkmarkButtonDisabled.Visible = true;
          _flashingTimer.Stop();
          _instruct1 = InitializeAudio("instruct6", AudioType.SfxMouthAnimation, AudioRequirement.Mandatory, true);
          AudioManager.PlaySfx(_incorrectSfx, 0.5f, false, false);
          break;
        case 1:
          _audioButtons[_selectedVowelIndex].Unhighlight();
          _audioButtons[_selectedVowelIndex].Gray();
          _audioButtons[_selectedVowelIndex].Disable();
          StateManager.WaitFor(Delay(200, true));
          break;
        case 2:
          _audioButtons[_correctVowelIndex].StartFlashing();
          AudioManager.Play(_instruct1, false);
          EnableUserInput(15000, false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }
    /// <summary>
    /// Disables the buttons and the word area, submits _scoring, calls NavBar for the End button
    /// and plays instruct7; the AudioManager overrides flash the End button while instruct7 plays.
    /// </summary>
    [State(EndState)]

    public void End_State() {
      switch (StateManager.Interaction) {
        case 0:
          foreach (var audioButton in _audioButtons) {
            audioButton.Disable();
          }
          _clickableRectangle.Disable();
          _instruct1 = InitializeAudio("instruct7", AudioType.SfxTiming, AudioRequirement.Mandatory, true);
          SetPercentageScoresData(_scoring);
          break;
        case 1:
          NavBar.EnableButton(NavBarButton.End, false);
          NavBar.LegacyShow(false, false);
          AudioManager.PlayInstruction(_instruct1, false);
          break;
        case 2:
          EnableUserInput(15000, false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Creates the three audio buttons with highlight sprites at zero opacity and positions the
    /// base graphics loaded in the splash state. It creates both checkmark variants at the same
    /// spot, with the active one hidden and its press handler attached, and it also loads the
    /// shared sound effects and the clickable word rectangle.
    /// </summary>
    private void SetUpGraphics() {
      var audioButton1 = InitializeGraphic("audioButton", null, false, true);
      audioButton1.Location = _audioButtonLocations[0];
      audioButton1.HighlightSprite = InitializeGraphic("audioButton_hi", null, false, true);
      var audioButton2 = InitializeGraphic("audioButton", null, false, true);
      audioButton2.Location = _audioButtonLocations[1];
      audioButton2.HighlightSprite = InitializeGraphic("audioButton_hi", null, false, true);
      var audioButton3 = InitializeGraphic("audioButton", null, false, true);
      audioButton3.Location = _audioButtonLocations[2];
      audioButton3.HighlightSprite = InitializeGraphic("audioButton_hi", null, false, true);
      _audioButtons = new[] {audioButton1, audioButton2, audioButton3};
      foreach (var audioButton in _audioButtons) {
        audioButton.ZIndex = 2;
        audioButton.Opacity = 0;
      }
      _background.Location = Point.Origin;
      _background.Visible = false;
      _wheel.Location = _iconLocation;
      _wheel.Visible = false;
      _windowbackground.Location = Point.Origin;
      _windowbackground.Visible = false;
      _windowbackground.ZIndex = 1;
      _windowHighlight = InitializeGraphic("background_window_hi", null, false, true);
      _windowHighlight.Location= Point.Origin;
      _windowHighlight.Visible = false;
      _textBox.Width = 0;
      _textBox.Location = _initialTextBoxLocation;
      _textBox.Visible = false;
      _textBox.ZIndex = 4;
      _icon = InitializeGraphic("icon1", null, false, true);
      _checkmarkButtonDisabled = InitializeGraphic("checkmark_inactive", null, false, true);
      _checkmarkButtonDisabled.Location = _checkmarkButtonLocation;
      _checkmarkButtonDisabled.Opacity = 0;
      _checkmarkButton = InitializeGraphic("checkmark", null, false, true);
      _checkmarkButton.Location = _checkmarkButtonLocation;
      _checkmarkButton.Visible = false;
      var checkmarkButtonHisGraph = InitializeGraphic("checkmark_hi", null, false, true);
      _checkmarkButton.HighlightSprite = checkmarkButtonHisGraph;
      _checkmarkButton.PressBegan += CheckmarkButtonOnPressBegan;
      _checkmarkButton.ZIndex = 2;
      _checkmarkButtonDisabled.ZIndex = 2;
      _incorrectSfx = InitializeAudio("incorrectSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
      _correctSfx = InitializeAudio("correctSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
      _windowSfx = InitializeAudio("windowSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
      _viewmasterSfx = InitializeAudio("viewmasterSfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
      // Pressing this area replays the word through _clickedWordAudio, whose handlers light the
      // window while it plays.
      _clickableRectangle = InitializeRectangleSprite(new Rect(250, 100, 300, 175));
      _clickableRectangle.PressBegan += ClickableRectangleOnPressBegan;
    }

    private void ClickableRectangleOnPressBegan(Object sender, PressEventArgs pressEventArgs) {
      AudioManager.Play(_clickedWordAudio, false);
    }

    /// <summary>
    /// Loads assets by question number; for _currQuestion 0 it loads icon2, wordAudio1 and
    /// wordAudio1_long. The next icon is skipped on the last question. The vowel audios load by the
    /// names in the dataset, with the target first, before shuffling.
    /// </summary>
    private void InitializeQuestionObjects() {
      if (_currQuestion < _datasetData.Questions.Count-1) {
        _nextIcon = InitializeGraphic("icon" + (_currQuestion + 2));
      }
      _wordAudio = InitializeAudio("wordAudio" + (_currQuestion + 1));
      _clickedWordAudio = InitializeAudio("wordAudio" + (_currQuestion + 1));
      // New audio objects are loaded for each question, so each object gets these handlers once.
      _clickedWordAudio.Started += HighlightIcon;
      _clickedWordAudio.Stopped += UnhighlightIcon;
      _longWordAudio = InitializeAudio("wordAudio" + (_currQuestion + 1) + "_long");
      _vowelAudios = new[] {
        InitializeAudio(_datasetData.Questions[_currQuestion].TargetVowel),
        InitializeAudio(_datasetData.Questions[_currQuestion].Distractor1),
        InitializeAudio(_datasetData.Questions[_currQuestion].Distractor2)
      };
      _wordText = InitializeText(_datasetData.Questions[_currQuestion].Word);
    }

    /// <summary>
    /// Shuffles the three vowels so the target's button varies, then finds where the target landed;
    /// the order [Distractor2, TargetVowel, Distractor1] gives _correctVowelIndex 1. It also places
    /// the next icon at the icon spot, rotated to 270 around the pivot and hidden until the
    /// question's sequence starts.
    /// </summary>
    private void ShuffleAndChooseCorrectObject() {
      _vowelAudios.Shuffle(RandomFactory);
      foreach (var audioButton in _audioButtons) {
        // The buttons persist across questions, so removing the handler before adding it keeps one
        // subscription per button.
        audioButton.PressBegan -= AudioButtonOnPressBegan;
        audioButton.PressBegan += AudioButtonOnPressBegan;
      }
      foreach (var vowelAudio in _vowelAudios) {
        vowelAudio.Started += VowelAudioOnStarted;
        vowelAudio.Stopped += VowelAudioOnStopped;
      }
      for (var i = 0; i < _vowelAudios.Length; i++) {
        // The match depends on AudioName equalling the dataset vowel string that was used to load
        // the audio.
        if (_vowelAudios[i].AudioName == _datasetData.Questions[_currQuestion].TargetVowel) {
          _correctVowelIndex = i;
          break;
        }
      }
      if (_currQuestion < _datasetData.Questions.Count - 1) {
        _nextIcon.Location = _iconLocation;
        _nextIcon.RotateToAroundPoint(270, 1000f, _pivotLocation);
        _nextIcon.Visible = false;
      }
    }

    /// <summary>
    /// Runs before _currQuestion advances. The wheel's target angle grows by 90 for each question:
    /// 90 after the first and 180 after the second. The current icon moves on 90 degrees, to 90 for
    /// icon1 or to 450 for later icons, which arrived at 360, and the next icon moves from 270 to
    /// 360. Only the wheel and the button fades are waited on.
    /// </summary>
    private void ResetQuestion() {
      StateManager.WaitFor(_wheel.RotateToAroundPoint(90 * (_currQuestion + 1), 1200f, _pivotLocation));
      if (_currQuestion == 0) {
        _icon.RotateToAroundPoint(90, 1200f, _pivotLocation);
      }
      else {
        _icon.RotateToAroundPoint(450, 1200f, _pivotLocation);
      }
      _nextIcon.RotateToAroundPoint(360, 1200f, _pivotLocation);
      foreach (var audioButton in _audioButtons) {
        StateManager.WaitFor(audioButton.FadeIn(500f));
      }
      _checkmarkButtonDisabled.FadeIn(500f);
      AudioManager.Play(_viewmasterSfx, false);
    }

    /// <summary>
    /// Ignores presses until a vowel is chosen. A correct choice goes to CorrectState; a wrong one
    /// goes to FirstIncorrectState when _numTries is 0 and to SecondIncorrectState otherwise.
    /// </summary>
    private void CheckmarkButtonOnPressBegan(Object sender, PressEventArgs pressEventArgs) {
      if (_selectedVowelIndex < 0) return;
      if (_selectedVowelIndex == _correctVowelIndex) {
        StateManager.GoToState(CorrectState);
      }
      else {
        if (_numTries == 0) {
          StateManager.GoToState(FirstIncorrectState);
        }
        else {
          StateManager.GoToState(SecondIncorrectState);
        }
      }
    }

    /// <summary>
    /// After two misses, any press ends the question as correct. Otherwise the press shows the
    /// active checkmark, clears all highlights, records the pressed button's index and plays its
    /// vowel, whose Started handler highlights that button again; the flashing timer restarts from
    /// this press.
    /// </summary>
    private void AudioButtonOnPressBegan(Object sender, PressEventArgs pressEventArgs) {
      _doneSayingAudios = true;
      if (_numTries == 2) {
        StateManager.GoToState(CorrectState);
      }
      else {
        if (!_checkmarkButton.Visible) {
          _checkmarkButton.Visible = true;
          _checkmarkButton.Enable();
          _checkmarkButtonDisabled.Visible = false;
        }
        _checkmarkButton.StopFlashing();
        var buttonCounter = 0;
        foreach (var audioButton in _audioButtons) {
          audioButton.Unhighlight();
          // Buttons are matched to the sender by reference, and the position in _audioButtons is
          // also the index into _vowelAudios.
          if (sender as IGraphic == audioButton) {
            _selectedVowelIndex = buttonCounter;
            AudioManager.Play(_vowelAudios[buttonCounter], false);
          }
          buttonCounter++;
        }
        _flashingTimer.Stop();
        _flashingTimer.Start();
      }
    }

    /// <summary>
    /// Attached only to _clickedWordAudio, so the window highlight follows the clicked replay of
    /// the word.
    /// </summary>
    private void UnhighlightIcon(Object sender, AudioEventArgs audioEventArgs) {
      _windowHighlight.Visible = false;
    }

    private void HighlightIcon(Object sender, AudioEventArgs audioEventArgs) {
      _windowHighlight.Visible = true;
    }

    /// <summary>
    /// Highlights the button whose index matches the playing audio in _vowelAudios, unless the
    /// correct state has set _dontFlashButton.
    /// </summary>
    private void VowelAudioOnStarted(Object sender, AudioEventArgs audioEventArgs) {
      if(_dontFlashButton) return;
      var counter = 0;
      foreach (var vowelAudio in _vowelAudios) {
        if (audioEventArgs.Audio == vowelAudio) {
          _audioButtons[counter].Highlight();
          break;
        }
        counter++;
      }
    }

    /// <summary>
    /// Unhighlights the finished vowel's button while the sequence plays, and stops once a button
    /// has been pressed, so the selection stays highlighted.
    /// </summary>
    private void VowelAudioOnStopped(Object sender, AudioEventArgs audioEventArgs) {
      if(_doneSayingAudios) return;
      var counter = 0;
      foreach (var vowelAudio in _vowelAudios) {
        if (audioEventArgs.Audio == vowelAudio) {
          _audioButtons[counter].Unhighlight();
          break;
        }
        counter++;
      }
    }

    /// <summary>
    /// Runs when the flashing timer fires after the latest button press.
    /// </summary>
    private void StartFlashingCheckmark(Object sender, ActivityTimerEventArgs e) {
      _checkmarkButton.StartFlashing();
    }

    /// <summary>
    /// Reacts by name to the clips the manager plays: instruct7 flashes the End nav bar button, and
    /// instruct8 shows and flashes the checkmark.
    /// </summary>
    public override void AudioManager_AudioStarted(Object sender, AudioEventArgs e) {
      switch (e.Audio.AudioName) {
        case "instruct7":
          NavBar.StartFlashing(NavBarButton.End);
          break;
        case "instruct8":
          _checkmarkButton.Visible = true;
          _checkmarkButton.StartFlashing();
          break;
      }
    }

    /// <summary>
    /// Undoes the started override: the End button stops flashing after instruct7, and the
    /// checkmark shown for instruct8 stops flashing and is hidden until a button press shows it
    /// again.
    /// </summary>
    public override void AudioManager_AudioStopped(Object sender, AudioEventArgs e) {
      switch (e.Audio.AudioName) {
        case "instruct7":
          NavBar.StopFlashing(NavBarButton.End);
          break;
        case "instruct8":
          _checkmarkButton.StopFlashing();
          _checkmarkButton.Visible = false;
          break;
      }
    }

  }
}
