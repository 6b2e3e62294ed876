/*
 * A listening-comprehension activity built as a state machine. Each [State] method switches on
 * StateManager.Interaction, and steps that hand a media call to WaitFor pause until that media
 * finishes. Setup plays the intro video and loads all media. Intro slides the instruction bullets
 * in and out, then brings on the main-idea panel, the passage audio player and the check button.
 * For each of NumQuestions questions, SetupQuestion builds the question and shuffled answers. The
 * press handlers and CheckButtonOnPressed then route the result to CorrectAnswer, FirstIncorrect
 * or SecondIncorrect. Per-skill results collect in _scoreResponses and are reported once in Final.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs.English;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using SelvoVel.Extensions;

namespace SelvoVel.TuneIn {
     [ProductFeature(Product.IStation)]
     [ActivityVisibility(ReleaseLevel.Testing, ReleaseVisibility.Both)]
     public class TuneIn : Activity {
          /// <summary>
          /// State ids shared by the [State] attributes and every GoToState call; each number must
          /// stay unique.
          /// </summary>
          protected const int SetupState = 1;
          protected const int IntroState = 2;
          protected const int ListenState = 3;
          protected const int SetupQuestionState = 4;
          protected const int QuestionState = 5;
          protected const int ReadQuestionAndAnswerState = 6;
          protected const int WaitForInputState = 7;
          protected const int TuneState = 8;
          protected const int CorrectAnswerState = 9;
          protected const int FirstIncorrectState = 10;
          protected const int SecondIncorrectState = 11;
          protected const int FinalState = 12;
          /// <summary>
          /// Duration passed to every MoveTo slide in this class and to the audio player factory
          /// for its own slide.
          /// </summary>
          private const int BulletMoveTime = 500;
          /// <summary>
          /// X of each answer text; the option letters sit 25 to its left at
          /// QuestionAndAnswerOptionLoc.
          /// </summary>
          private const int QuestionAndAnswerLoc = 135;
          private const int QuestionAndAnswerOptionLoc = 110;
          /// <summary>
          /// Width of the question text; answer texts get 31 less, because they start further
          /// right.
          /// </summary>
          private const int QuestionAndAnswerWidth = 650;
          private const int CharFontWidth = 21;
          /// <summary>
          /// Vertical gap below the question text and between stacked answers in InitAnswers.
          /// </summary>
          private const double Margin = 10.0;
          private const int QuestionAndAnswerFontSize = 18;
          /// <summary>
          /// Upper end of the blur slider's range, which Setup creates with a minimum of 0.
          /// </summary>
          private const int SliderMax = 30;
          /// <summary>
          /// Questions asked per run; it also sizes the progress dots and is the denominator of the
          /// reward fraction in Tune.
          /// </summary>
          private const int NumQuestions = 3;
          /// <summary>
          /// Questions whose Grade is below this get recorded question and answer audio and are
          /// read aloud in ReadQandA; Grade 4 and above skip both.
          /// </summary>
          private const int StopPlayingAudioGrade = 4;
          private readonly IProgressDotsFactory _progressDotsFactory;
          private IProgressDots _progressDots;
          private IVideo _intro;
          private IGraphic _background;
          private IAudio _instruct2;
          private IAudio _instruct3;
          private IAudio _instruct4;
          private IAudio _instruct5;
          private IAudio _instruct6;
          private IAudio _instruct7;
          private IAudio _instruct8;
          private IAudio _instruct9;
          private IAudio _instruct10;
          private IAudio _instruct11;
          private IAudio _instruct17;
          private IAudio _instruct18;
          private IAudio _instruct19;
          private IAudio _instruct26;
          private IAudio _instruct27;
          private IAudio _instruct28;
          private IAudio _uiSfx;
          private IAudio _correctSfx;
          private IAudio _incorrectSfx;
          private IAudio _firstIncorrectFeedback;
          private IAudio _questionAudio;
          private List<IAudio> _slideSfx;
          private IGraphic _answertab;
          /// <summary>
          /// The four letter labels A to D; InitAnswers pairs them by index with the four entries
          /// of _questionChoices.
          /// </summary>
          private readonly List<IText> _options;
          private IGraphic _bullet1Background;
          private IGraphic _bullet2Background;
          private IGraphic _bullet3Background;
          private IGraphic _bullet4Background;
          private IText _bullet1;
          private IText _bullet2;
          private IText _bullet3;
          private IText _bullet4;
          private IText _questionText;
          private IText _topicText1;
          private IText _topicText2;
          private IGraphic _mainIdeaBackground;
          private readonly IAudioPlayerFactory _audioPlayerFactory;
          private IAudioPlayer _audioPlayer;
          private readonly ISelectableTextFactory _selectableTextFactory;
          private ISelectableText _selectableQuestion;
          /// <summary>
          /// Important words and phrases of the current ImportantWords question, split from the '|'
          /// list; cleared for every question.
          /// </summary>
          private readonly List<string> _importantWords;
          /// <summary>
          /// The correct answer plus the three distractors, shuffled after creation, so index order
          /// is display order, not answer kind.
          /// </summary>
          private readonly List<IText> _questionChoices;
          /// <summary>
          /// Recording for each answer text; entries are written only when the question's Grade is
          /// below StopPlayingAudioGrade.
          /// </summary>
          private readonly Dictionary<IText, IAudio> _questionAudios;
          private IGraphic _checkButton;
          private IText _correctAnswer;
          /// <summary>
          /// The answer picked most recently; null after SetupQuestion until an answer is pressed,
          /// and CheckButtonOnPressed ignores the press while null.
          /// </summary>
          private IText _selectedAnswer;
          /// <summary>
          /// Fixed screen positions; the "Off" points park sprites outside the visible area before
          /// they slide in.
          /// </summary>
          private readonly Point _progressDotsPosition = new Point(40, 570);
          private readonly Point _checkButtonOnLoc = new Point(365, 529);
          private readonly Point _checkButtonOffLoc = new Point(365, 600);
          private readonly Point _answerTabOnScreenLoc = new Point(0, 219);
          private readonly Point _mainIdeaOffScreenLoc = new Point(800, -7);
          private readonly Point _mainIdeaOnScreenLoc = new Point(0, -7);
          private readonly Point _bullet1OffScreenLoc = new Point(800, 260);
          private readonly Point _bullet2OffScreenLoc = new Point(800, 325);
          private readonly Point _bullet3OffScreenLoc = new Point(800, 390);
          private readonly Point _bullet4OffScreenLoc = new Point(800, 455);
          private readonly Point _audioPlayerOffScreenLoc = new Point(175, -125);
          private readonly Point _audioPlayerOnScreenLoc = new Point(175, 0);
          private readonly Color _highlightColor = Colors.DarkOrange;
          private readonly Color _questionWordColor = Colors.Green;
          private readonly Color _importantWordColor = Colors.Blue;
          private readonly Color _otherWordColor = Colors.Gray;
          private readonly IBlurSliderFactory _imageBlurrerFactory;
          private IBlurSlider _imageBlurrer;
          private IActivityTimer _tunerTimer;
          private readonly TuneInData _tuneInData;
          /// <summary>
          /// True until the first ImportantWords question has played Instruct28; the AudioStopped
          /// handler also reads it to keep the main-idea panel highlighted.
          /// </summary>
          private bool _firstTimeImportantWords;
          /// <summary>
          /// Which distractor (1 to 3) was picked on a first wrong try; used as the Response code
          /// when the question is scored as incorrect.
          /// </summary>
          private short _incorrectScoreResponse;
          /// <summary>
          /// Wrong checks on the current question; reset in SetupQuestion, and its value picks the
          /// booster colour in CorrectAnswer.
          /// </summary>
          private int _incorrectCount;
          /// <summary>
          /// Counts Tune visits; divided by NumQuestions, it sets how much of the blur slider may
          /// be dragged.
          /// </summary>
          private int _rewardCount;
          /// <summary>
          /// Zero-based index into _tuneInData.QuestionDatas; advanced only in CorrectAnswer.
          /// </summary>
          private int _currQuestionNum;
          /// <summary>
          /// Scoring buckets keyed by each question's SkillName, filled through PercentageData.
          /// </summary>
          private readonly Dictionary<string, ActivityPercentageData> _scoreResponses;

          /// <summary>
          /// Read-only views of private state for derived classes.
          /// </summary>
          protected int Test_currQuestionNum { get { return _currQuestionNum; } }
          protected TuneInData Test_tuneInData { get { return _tuneInData; } }
          protected IGraphic Test_checkButton { get { return _checkButton; } }
          protected IAudioPlayer Test_audioPlayer { get { return _audioPlayer; } }
          protected IText Test_questionText { get { return _questionText; } }
          protected ISelectableText Test_selectableQuestion { get { return _selectableQuestion; } }
          protected List<string> Test_importantWords { get { return _importantWords; } }
          protected List<IText> Test_questionChoices { get { return _questionChoices; } }
          protected IText Test_correctAnswer { get { return _correctAnswer; } }

          /// <summary>
          /// Activity visual constructor
          /// </summary>
          /// <param name="dependencies">class holding activity's dependencies</param>
          /// <param name="imageBlurrerFactory">Image Blurrer Slider Factory</param>
          /// <param name="audioPlayerFactory">The Audio Player Factory.</param>
          /// <param name="selectableTextFactory">Selectable Text Factory</param>
          /// <param name="progressDotsFactory">Progress Dots Factory</param>
          public TuneIn(
               ActivityDependencies dependencies, 
               IBlurSliderFactory imageBlurrerFactory, 
               IAudioPlayerFactory audioPlayerFactory, 
               ISelectableTextFactory selectableTextFactory,
               IProgressDotsFactory progressDotsFactory)
               : base(dependencies)
          {
               // The dataset is read once here, from the activity's DataSet. The readonly
               // collections are created here so later Init methods can clear and refill them.
               _progressDotsFactory = progressDotsFactory;
               _imageBlurrerFactory = imageBlurrerFactory;
               _audioPlayerFactory = audioPlayerFactory;
               _selectableTextFactory = selectableTextFactory;
               _tuneInData = new TuneInDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
               _scoreResponses = new Dictionary<string, ActivityPercentageData>();
               _options = new List<IText>();
               _questionChoices = new List<IText>();
               _questionAudios = new Dictionary<IText, IAudio>();
               _importantWords = new List<string>();
               _firstTimeImportantWords = true;
          }

          #region States
          /// <summary>
          /// Loads everything in order. Steps 0–1 play the intro video. Step 2 disposes it, creates
          /// the media and waits for the audio player to download. Step 3 positions the topic
          /// prompts hidden and lays out the player. Step 4 sets up the progress dots and creates
          /// the blur slider, range 0 to SliderMax, hidden. Step 5 lays out the slider and creates
          /// the 5000 tuner timer. Step 6 moves to Intro.
          /// </summary>
          [State(SetupState)]
          public void Setup() {
               switch(StateManager.Interaction) {
                    case 0:
                         _intro = InitializeVideo("TuneInIntroMov");
                         break;

                    case 1:
                         _intro.Location = Point.Origin;
                         StateManager.WaitFor(_intro.Play());
                         break;

                    case 2:
                         _intro.Dispose();
                         InitMedia();
                         // The player must finish downloading before step 3 calls its Layout.
                         StateManager.WaitFor(_audioPlayer.Download());
                         break;

                    case 3:
                         _topicText1.Width = 200;
                         _topicText1.Location = new Point(150, 160);
                         _topicText1.Visible = false;

                         _topicText2.Width = 200;
                         _topicText2.TextAlignment = TextAlignment.Right;
                         _topicText2.Location = new Point(460, 152);
                         _topicText2.Visible = false;

                         _audioPlayer.Layout();
                         _audioPlayer.SliderYOffset = -18;
                         _audioPlayer.PlayButtonLocation = new Point(71, 21);
                         _audioPlayer.SliderBackdropLocation = new Point(157, 50);

                         StateManager.WaitFor(_progressDots.Download());
                         break;

                    case 4:
                         _progressDots.Initialize();
                         _progressDots.CenterOnScreenAtY(555);
                         _progressDots.Location = _progressDotsPosition;

                         _imageBlurrer =  _imageBlurrerFactory.CreateWithMediaset(MediaSet, "TopicImage", Point.Origin, "Slider", "BlurSliderBar", "BlurSliderBackground", new Point(125, 425), new Point(30, 48), 0, SliderMax);
                         _imageBlurrer.Visible = false;

                         // Layout of the slider waits for this download, in step 5.
                         StateManager.WaitFor(_imageBlurrer.Download());
                         break;

                    case 5:
                         _imageBlurrer.Layout();
                         _tunerTimer = InitializeActivityTimer(5000, TunerTimerEventHandler);
                         break;
                    
                    case 6:
                         StateManager.GoToState(IntroState);
                         break;

                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }

          /// <summary>
          /// Alternates instruction audio with bullet slides. Each of the four bullet backgrounds
          /// moves from x 800 to x 150 with its own slide sound after the preceding instruction.
          /// After Instruct7 and Instruct8, all bullets leave to the left. Then the main-idea
          /// panel, the audio player and the check button slide on one at a time.
          /// </summary>
          [State(IntroState)]
          public void Intro() {
               switch(StateManager.Interaction) {
                    case 0:
                         StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instruct2, _instruct3)));
                         break;
                    
                    case 1:
                         AudioManager.PlaySfx(_slideSfx[0], 0.5f, false, false);
                         StateManager.WaitFor(_bullet1Background.MoveTo(new Point(150, _bullet1Background.Y), BulletMoveTime));
                         break;

                    case 2:
                         StateManager.WaitFor(AudioManager.Play(_instruct4));
                         break;

                    case 3:
                         AudioManager.PlaySfx(_slideSfx[1], 0.5f, false, false);
                         StateManager.WaitFor(_bullet2Background.MoveTo(new Point(150, _bullet2Background.Y), BulletMoveTime));
                         break;

                    case 4:
                         StateManager.WaitFor(AudioManager.Play(_instruct5));
                         break;

                    case 5:
                         AudioManager.PlaySfx(_slideSfx[2], 0.5f, false, false);
                         StateManager.WaitFor(_bullet3Background.MoveTo(new Point(150, _bullet3Background.Y), BulletMoveTime));
                         break;

                    case 6:
                         StateManager.WaitFor(AudioManager.Play(_instruct6));
                         break;

                    case 7:
                         AudioManager.PlaySfx(_slideSfx[3], 0.5f, false, false);
                         StateManager.WaitFor(_bullet4Background.MoveTo(new Point(150, _bullet4Background.Y), BulletMoveTime));
                         break;

                    case 8:
                         StateManager.WaitFor(AudioManager.Play(_instruct7));
                         break;

                    case 9:
                         StateManager.WaitFor(AudioManager.Play(_instruct8));
                         break;

                    case 10:
                         AudioManager.PlaySfx(_uiSfx, 0.5f, false, false);
                              // Each bullet moves to minus its own width, which puts its right
                              // edge at x 0. Only the fourth move is waited on; the other three
                              // are started with last arguments 0, 100 and 200 lower than its 300.
                              _bullet1Background.MoveTo(new Point(-_bullet1Background.Width, _bullet1Background.Location.Y), BulletMoveTime);
                              _bullet2Background.MoveTo(new Point(-_bullet2Background.Width, _bullet2Background.Location.Y), BulletMoveTime, EaseType.Linear, 100);
                              _bullet3Background.MoveTo(new Point(-_bullet3Background.Width, _bullet3Background.Location.Y), BulletMoveTime, EaseType.Linear, 200);
                              StateManager.WaitFor(_bullet4Background.MoveTo(new Point(-_bullet4Background.Width, _bullet4Background.Location.Y), BulletMoveTime, EaseType.Linear, 300));
                         break;

                    case 11:
                         StateManager.WaitFor(_mainIdeaBackground.MoveTo(_mainIdeaOnScreenLoc, BulletMoveTime));
                         break;

                    case 12:
                         StateManager.WaitFor(_audioPlayer.ContainerSprite.MoveTo(_audioPlayerOnScreenLoc, BulletMoveTime));
                         break;

                    case 13:
                         StateManager.WaitFor(_checkButton.MoveTo(_checkButtonOnLoc, BulletMoveTime));
                         break;

                    case 14:
                         StateManager.GoToState(SetupQuestionState);
                         break;

                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }

          /// <summary>
          /// Prepares the question at _currQuestionNum. InitQuestion must run before InitAnswers,
          /// because the answers are stacked below the question text's position and height. The
          /// per-question wrong count and the selection are reset here.
          /// </summary>
          [State(SetupQuestionState)]
          public void SetupQuestion() {
               switch(StateManager.Interaction) {
                    case 0:
                         InitQuestionSentence();
                         InitQuestion();
                         InitAnswers();
                         _incorrectCount = 0;
                         _selectedAnswer = null;
                         break;

                    case 1:
                         // Only the first question plays the passage through Listen; later
                         // questions go straight to Question.
                         StateManager.GoToState(_currQuestionNum == 0 ? ListenState : QuestionState);
                         break;

                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }

          /// <summary>
          /// Plays Instruct9, then starts the passage and opens input. No later step moves on:
          /// AudioPlayerOnAudioPlayerStopped sends the activity to Question once the passage ends.
          /// </summary>
          [State(ListenState)]
          public void Listen() {
               switch(StateManager.Interaction) {
                    case 0:
                         StateManager.WaitFor(AudioManager.Play(_instruct9));
                         break;

                    case 1:
                         _audioPlayer.Play();
                         EnableUserInput();
                         break;

                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }

          /// <summary>
          /// Step 0 runs only for the first question: it disables the player while Instruct10 and
          /// Instruct11 play. Step 1 plays Instruct28 once, on the first ImportantWords question,
          /// with the main-idea panel highlighted. Step 2 re-enables the player and answers; for
          /// low-grade questions it also jumps to ReadQandA.
          /// </summary>
          [State(QuestionState)]
          public void Question() {
               switch(StateManager.Interaction) {
                    case 0:
                         if(_currQuestionNum == 0) {
                              _audioPlayer.Disable();
                              StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instruct10, _instruct11)));
                         }
                         break;

                    case 1:
                         if(_tuneInData.QuestionDatas[_currQuestionNum].QuestionType == "ImportantWords" && _firstTimeImportantWords) {
                              _audioPlayer.Disable();
                              _mainIdeaBackground.Highlight();
                              StateManager.WaitFor(AudioManager.Play(_instruct28));
                              // Cleared right after the WaitFor call, so the flag is already false
                              // when Instruct28 stops and the AudioStopped handler removes the
                              // highlight.
                              _firstTimeImportantWords = false;
                         }
                         break;

                    case 2:
                         _audioPlayer.Enable();
                         // EnableAnswers and EnableUserInput below still run after this GoToState
                         // call, so answers are live while they are read aloud.
                         if (_tuneInData.QuestionDatas[_currQuestionNum].Grade < StopPlayingAudioGrade) StateManager.GoToState(ReadQuestionAndAnswerState);
                         EnableAnswers();
                         EnableUserInput();
                         break;

                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }

          /// <summary>
          /// Reads the question and then the four answers in shuffled display order. Each is
          /// highlighted while its recording plays and unhighlighted before the next one. It relies
          /// on _questionAudios and _questionAudio, which are filled only for the same Grade
          /// condition that routes here. Pressing an answer or starting the player leaves early, to
          /// WaitForInput.
          /// </summary>
          [State(ReadQuestionAndAnswerState)]
          public void ReadQandA() {
               switch(StateManager.Interaction) {
                    case 0:
                         _questionText.HighlightAllText();
                         StateManager.WaitFor(AudioManager.Play(_questionAudio));
                         break;

                    case 1:
                         _questionText.UnHighlightAllText();
                         _questionChoices[0].HighlightAllText();
                         StateManager.WaitFor(AudioManager.Play(_questionAudios[_questionChoices[0]]));
                         break;

                    case 2:
                         _questionChoices[0].UnHighlightAllText();
                         _questionChoices[1].HighlightAllText();
                         StateManager.WaitFor(AudioManager.Play(_questionAudios[_questionChoices[1]]));
                         break;

                    case 3:
                         _questionChoices[1].UnHighlightAllText();
                         _questionChoices[2].HighlightAllText();
                         StateManager.WaitFor(AudioManager.Play(_questionAudios[_questionChoices[2]]));
                         break;

                    case 4:
                         _questionChoices[2].UnHighlightAllText();
                         _questionChoices[3].HighlightAllText();
                         StateManager.WaitFor(AudioManager.Play(_questionAudios[_questionChoices[3]]));
                         break;

                    case 5:
                         _questionChoices[3].UnHighlightAllText();
                         StateManager.GoToState(WaitForInputState);
                         break;

                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }

          /// <summary>
          /// Idle state; OnAnswerPressed, the check button and the audio player handlers move the
          /// activity on from here.
          /// </summary>
          [State(WaitForInputState)]
          public void WaitForInput() {
               switch(StateManager.Interaction) {
                    case 0:
                         break;

                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }
          /// <summary>
          /// Step 0 disables all answers and scores the question; it counts as correct only with no
          /// wrong checks. Zero wrong checks give a Correct dot and a blue booster; one gives
          /// CorrectAfterWrongAnswer and white. Two, only reachable through SecondIncorrect, give
          /// no booster or sound, and the dot keeps the Incorrect status from FirstIncorrect. Step
          /// 1 advances the index; step 2 picks the next state.
          /// </summary>
          [State(CorrectAnswerState)]
          public void CorrectAnswer() {
               switch(StateManager.Interaction) {
                    case 0:
                         foreach (var question in _questionChoices) {
                              question.Disable();
                         }
                         // Must run before the increment in step 1, so PercentageData and
                         // QuestionNumber still refer to this question.
                         ScoreQuestion(_incorrectCount == 0);
                         switch (_incorrectCount) {
                              case 0:
                                   _progressDots.SetStatus(ProgressStatus.Correct, _currQuestionNum);
                                   RewardManager.AddBoosterBit(BoosterBitColor.Blue);
                                   StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.5f, false, false));
                                   break;
                              case 1:
                                   _progressDots.SetStatus(ProgressStatus.CorrectAfterWrongAnswer, _currQuestionNum);
                                   RewardManager.AddBoosterBit(BoosterBitColor.White);
                                   StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.5f, false, false));
                                   break;
                              default:
                                   RewardManager.AddBoosterBit(BoosterBitColor.None);
                                   break;
                         }
                         break;

                    case 1:
                         _currQuestionNum++;
                         break;

                    case 2:
                         // After the third question the index is 3, which is not below
                         // NumQuestions (3), so the activity goes to Final.
                         StateManager.GoToState(_currQuestionNum < NumQuestions ? SetupQuestionState : FinalState);
                         break;

                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }
          /// <summary>
          /// Marks the dot Incorrect and finds which distractor was chosen by matching its text
          /// against Distractor1 to Distractor3. It then plays the wrong-answer sound and the
          /// question's own feedback. The wrong choice was already grayed and disabled by
          /// CheckButtonOnPressed; the check button comes back on the next answer press.
          /// </summary>
          [State(FirstIncorrectState)]
          public void FirstIncorrect() {
               switch(StateManager.Interaction) {
                    case 0:
                         _progressDots.SetStatus(ProgressStatus.Incorrect, _currQuestionNum);
                         var questionData = _tuneInData.QuestionDatas[_currQuestionNum];
                         if (_selectedAnswer.GetText() == questionData.Distractor1) _incorrectScoreResponse = 1;
                         else if (_selectedAnswer.GetText() == questionData.Distractor2) _incorrectScoreResponse = 2;
                         else if (_selectedAnswer.GetText() == questionData.Distractor3) _incorrectScoreResponse = 3;
                         
                         StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f, false, false));
                         break;

                    case 1:
                         StateManager.WaitFor(AudioManager.Play(_firstIncorrectFeedback));
                         break;

                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }

          /// <summary>
          /// After a second wrong check, the correct answer becomes the selection. The others are
          /// grayed and disabled, and the correct one is highlighted. Once Instruct26 plays, the
          /// check button is enabled; pressing it reaches CorrectAnswer with _incorrectCount at 2.
          /// </summary>
          [State(SecondIncorrectState)]
          public void SecondIncorrect() {
               switch (StateManager.Interaction)
               {
                    case 0:
                         _selectedAnswer = _correctAnswer;
                         foreach (var question in _questionChoices.Where(questionChoice => questionChoice != _correctAnswer))
                         {
                              question.Disable();
                              question.Gray();
                         }
                         _correctAnswer.HighlightAllText();
                         StateManager.WaitFor(AudioManager.PlaySfx(_incorrectSfx, 0.5f, false, false));
                         break;

                    case 1:
                         AudioManager.Play(_instruct26);
                         break;

                     case 2:
                         _checkButton.Ungray();
                         _checkButton.Enable();
                         break;
                    
                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }
          /// <summary>
          /// Opens part of the image blurrer. Example: on the first visit _rewardCount is 1, so 1/3
          /// of the slider is draggable; by the third visit all of it is. After Instruct17, the
          /// tuner timer is restarted if paused or started fresh. Its handler ends the turn.
          /// </summary>
          [State(TuneState)]
          public void Tune() {
               switch(StateManager.Interaction) {
               case 0:
                    _rewardCount++;
                    _imageBlurrer.SetPercentageOfSliderDraggable((double)_rewardCount/NumQuestions);
                    _imageBlurrer.Enable();
                    _imageBlurrer.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_instruct17));
                    break;

               case 1:
                    if (_tunerTimer.IsPaused) _tunerTimer.Restart();
                    else _tunerTimer.Start();
                    EnableUserInput();
                    break;
                  
                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }

          /// <summary>
          /// Removes the handlers added in InitMedia, reports the per-skill scores, turns off the
          /// puzzle-pieces nav button and plays the closing instruction.
          /// </summary>
          [State(FinalState)]
          public void Final() {
               switch(StateManager.Interaction) {
                    case 0:
                         CleanUpEvents();
                         ScoreData();
                         NavBar.EnableButton(NavBarButton.PuzzlePieces, false);
                         NavBar.LegacyShow(false);
                         AudioManager.Play(_instruct27);
                         break;
                    default:
                         StateManager.RepeatInteraction();
                         break;
               }
          }
          #endregion
          #region Logic

          /// <summary>
          /// Creates every graphic and sound the states use. It must run before any state after
          /// Setup step 2. The bullets, main-idea panel, check button and player start at their
          /// off-screen points, ready for Intro to slide them on. The check button starts grayed
          /// and gets CheckButtonOnPressed here.
          /// </summary>
          private void InitMedia() {
               _background = InitializeGraphic("Background");
               _background.Location = Point.Origin;

               _instruct2 = InitializeAudio("Instruct2");
               _instruct3 = InitializeAudio("Instruct3");
               _instruct4 = InitializeAudio("Instruct4");
               _instruct5 = InitializeAudio("Instruct5");
               _instruct6 = InitializeAudio("Instruct6");
               _instruct7 = InitializeAudio("Instruct7");
               _instruct8 = InitializeAudio("Instruct8");
               _instruct9 = InitializeAudio("Instruct9");
               _instruct10 = InitializeAudio("Instruct10");
               _instruct11 = InitializeAudio("Instruct11");
               _instruct17 = InitializeAudio("Instruct17");
               _instruct18 = InitializeAudio("Instruct18");
               _instruct19 = InitializeAudio("Instruct19");
               _instruct26 = InitializeAudio("Instruct26");
               _instruct27 = InitializeAudio("Instruct27");
               _instruct28 = InitializeAudio("Instruct28");

               _answertab = InitializeGraphic("AnswerTab");
               _answertab.Location = _answerTabOnScreenLoc;

               _bullet1Background = InitializeGraphic("BulletBackground");
               _bullet1Background.Location = _bullet1OffScreenLoc;
               // Each bullet caption is a child of its background, so the Intro slides carry the
               // text with them.
               _bullet1 = InitializeText("Listen carefully", _bullet1Background);
               _bullet1.CenterOnParent();

               _bullet2Background = InitializeGraphic("BulletBackground");
               _bullet2Background.Location = _bullet2OffScreenLoc;
               _bullet2 = InitializeText("Find the main idea", _bullet2Background);
               _bullet2.CenterOnParent();

               _bullet3Background = InitializeGraphic("BulletBackground");
               _bullet3Background.Location = _bullet3OffScreenLoc;
               _bullet3 = InitializeText("Listen for important words", _bullet3Background);
               _bullet3.CenterOnParent();

               _bullet4Background = InitializeGraphic("BulletBackground");
               _bullet4Background.Location = _bullet4OffScreenLoc;
               _bullet4 = InitializeText("Listen again if you need to", _bullet4Background);
               _bullet4.CenterOnParent();
               
               _mainIdeaBackground = InitializeGraphic("MainIdeaBackground");
               _mainIdeaBackground.Location = _mainIdeaOffScreenLoc;

               _topicText1 = InitializeText("What is the topic?", 18, _mainIdeaBackground);
               _topicText2 = InitializeText("What is being said <i><b>most</b></i> about the topic?", 18, _mainIdeaBackground);

               _options.Add(InitializeText("A.", _answertab));
               _options.Add(InitializeText("B.", _answertab));
               _options.Add(InitializeText("C.", _answertab));
               _options.Add(InitializeText("D.", _answertab));
               foreach (var option in _options) {
                    option.FontSize = QuestionAndAnswerFontSize;
               }

               _checkButton = InitializeGraphic("CheckButton");
               _checkButton.Location=_checkButtonOffLoc;
               _checkButton.Pressed += CheckButtonOnPressed;
               _checkButton.GraySprite = InitializeGraphic("CheckButtonGray");
               _checkButton.Gray();

               _progressDots = _progressDotsFactory.Create(NumQuestions, 5);

               // The player is created only when the field is still null; otherwise the existing
               // one is reused.
               _audioPlayer = _audioPlayer ?? _audioPlayerFactory.CreateWithMediaset(MediaSet, "PassageAudio", "AudioPlayerBackground", "Slider", "AudioSliderBar", "PlayButton", "PauseButton", "SliderHi", "", "PlayButtonHi", "PauseButtonHi", "SliderGray", "", "PlayButtonGray", "PauseButtonGray", _audioPlayerOffScreenLoc, BulletMoveTime);
               _audioPlayer.AudioPlayerStopped += AudioPlayerOnAudioPlayerStopped;
               _audioPlayer.AudioPlayerStarted += AudioPlayerOnAudioPlayerStarted;

               _slideSfx = new List<IAudio> {
                    InitializeAudio("Slide1sfx", AudioType.SoundEffect),
                    InitializeAudio("Slide2sfx", AudioType.SoundEffect),
                    InitializeAudio("Slide3sfx", AudioType.SoundEffect),
                    InitializeAudio("Slide4sfx", AudioType.SoundEffect)
               };

               _uiSfx = InitializeAudio("UIsfx", AudioType.SoundEffect);

               _correctSfx = InitializeAudio("CorrectSfx", AudioType.SoundEffect);
               _incorrectSfx = InitializeAudio("IncorrectSfx", AudioType.SoundEffect);
          }
          /// <summary>
          /// Rebuilds the clickable sentence shown on the main-idea panel. Only ImportantWords
          /// questions get one; they hide the two topic prompts. Other question types show the
          /// prompts instead and leave _selectableQuestion null. The new sentence stays disabled
          /// until EnableAnswers.
          /// </summary>
          private void InitQuestionSentence()
          {
               // The previous sentence is unsubscribed before disposal, so its handler does not
               // stay attached.
               if(_selectableQuestion != null) {
                    _selectableQuestion.ChoicePressed -= QuestionSentenceOnPressed;
                    _selectableQuestion.Dispose();
                    _selectableQuestion = null;
               }
               _importantWords.Clear();
               var currQuestionData = _tuneInData.QuestionDatas[_currQuestionNum];

               if(currQuestionData.QuestionType == "ImportantWords") {
                    _topicText1.Visible = false;
                    _topicText2.Visible = false;

                    _selectableQuestion = _selectableTextFactory.Create(currQuestionData.Question);
                    _selectableQuestion.ChangeParentTo(_mainIdeaBackground);
                    _selectableQuestion.HighlightChoiceWhenSelected = false;
                    _selectableQuestion.ChoicePressed += QuestionSentenceOnPressed;
                    _selectableQuestion.TextObject.Width = 640;
                    _selectableQuestion.TextObject.FontSize = QuestionAndAnswerFontSize;

                    // Every word is a choice first; multi-word important phrases are then merged
                    // below.
                    _selectableQuestion.AddAllWordsAsChoices(false);
                    _selectableQuestion.Disable();

                    var importantWordsList = _tuneInData.QuestionDatas[_currQuestionNum].ImportantWords;
                    // Example: a list "solar power|energy" stores both entries in _importantWords.
                    // It then removes "solar" and "power" as separate choices and adds "solar
                    // power" as one choice, so a press highlights the whole phrase. Single words
                    // are already choices, so they are skipped by the continue.
                    foreach (var importantWord in importantWordsList.Split('|')) {
                         _importantWords.Add(importantWord);
                         if(!importantWord.Contains(" ")) continue;
                         var wordsInPhrase = importantWord.Split(' ');
                         foreach (var word in wordsInPhrase) {
                              _selectableQuestion.RemoveChoice(word);
                         }
                         _selectableQuestion.AddChoice(importantWord);
                    }

                    // A sentence taller than 23 is placed 12 higher (y 148 instead of 160).
                    _selectableQuestion.Location = _selectableQuestion.TextObject.Height > 23 ? new Point(110, 148) : new Point(110, 160);
               }
               else {
                    _topicText1.Visible = true;
                    _topicText2.Visible = true;
               }
          }
          /// <summary>
          /// Replaces the question text on the answer tab at (110, 50). The recording name is built
          /// from the one-based question number: index 0 gives "Q1QuestionAudio". For Grade 4 and
          /// above _questionAudio is left unchanged, since ReadQandA is not entered for those
          /// questions.
          /// </summary>
          private void InitQuestion()
          {
               if(_questionText != null) _questionText.Dispose();
               var questionData = _tuneInData.QuestionDatas[_currQuestionNum];
               _questionText = InitializeText(questionData.Question, _answertab);
               _questionText.Location = new Point(110, 50);
               _questionText.Width = QuestionAndAnswerWidth;
               _questionText.FontSize = QuestionAndAnswerFontSize;
               _questionText.SetHighlightColor(_highlightColor);

               if(questionData.Grade < StopPlayingAudioGrade)
                    _questionAudio = InitializeAudio("Q" + (_currQuestionNum + 1) + "QuestionAudio");
          }
          /// <summary>
          /// Builds the four answers for the current question and lays them out under the question.
          /// Recordings are mapped while index 0 is still the correct answer and 1–3 the
          /// distractors. The Shuffle runs after that, so each text keeps its own recording
          /// whatever its final position.
          /// </summary>
          private void InitAnswers()
          {
               foreach (var option in _questionChoices) {
                    option.Pressed -= OnAnswerPressed;
                    option.Dispose();
               }
               _questionChoices.Clear();
               var questionData = _tuneInData.QuestionDatas[_currQuestionNum];
               _correctAnswer = InitializeText(questionData.CorrectAnswer, _answertab);
               _questionChoices.Add(_correctAnswer);
               _questionChoices.Add(InitializeText(questionData.Distractor1, _answertab));
               _questionChoices.Add(InitializeText(questionData.Distractor2, _answertab));
               _questionChoices.Add(InitializeText(questionData.Distractor3, _answertab));

               if(questionData.Grade < StopPlayingAudioGrade) {
                    _questionAudios[_questionChoices[0]] = InitializeAudio("Q" + (_currQuestionNum + 1) + "CorrectAnswerAudio");
                    _questionAudios[_questionChoices[1]] = InitializeAudio("Q" + (_currQuestionNum + 1) + "Distractor1Audio");
                    _questionAudios[_questionChoices[2]] = InitializeAudio("Q" + (_currQuestionNum + 1) + "Distractor2Audio");
                    _questionAudios[_questionChoices[3]] = InitializeAudio("Q" + (_currQuestionNum + 1) + "Distractor3Audio");
               }
               _questionChoices.Shuffle(RandomFactory);

               // Rows stack downward. Example: a question at y 50 with natural height 40 starts
               // the first row at 100; if that answer is 30 tall, the next starts at 140.
               var yLoc = _questionText.Location.Y + _questionText.NaturalHeight + Margin;
               for(var i = 0; i < _options.Count; i++) {
                    _options[i].Location = new Point(QuestionAndAnswerOptionLoc, yLoc);
                    _questionChoices[i].FontSize = QuestionAndAnswerFontSize;
                    _questionChoices[i].Width = QuestionAndAnswerWidth - 31;
                    _questionChoices[i].Location = new Point(QuestionAndAnswerLoc, yLoc);
                    _questionChoices[i].Pressed += OnAnswerPressed;
                    _questionChoices[i].SetHighlightColor(_highlightColor);

                    // On the first question the answers stay gray while the passage plays;
                    // EnableAnswers ungrays them in Question step 2.
                    if (_currQuestionNum == 0) _questionChoices[i].Gray();
                    yLoc += _questionChoices[i].Height + Margin;
               }

               _firstIncorrectFeedback.SafeDispose();
               // The feedback recording named by the question data replaces the previous
               // question's one.
               _firstIncorrectFeedback = InitializeAudio(_tuneInData.QuestionDatas[_currQuestionNum].FirstIncorrectFeedback);
          }
          /// <summary>
          /// Ungrays and enables every answer, and the sentence too when the question built one.
          /// </summary>
          private void EnableAnswers()
          {
               foreach (var responseText in _questionChoices)
               {
                    responseText.Ungray();
                    responseText.Enable();
               }
               if(_selectableQuestion != null) _selectableQuestion.Enable();
          }
          /// <summary>
          /// Detaches the handlers added in InitMedia; Final calls it so no press or player event
          /// changes state afterwards.
          /// </summary>
          private void CleanUpEvents()
          {
               _checkButton.Pressed -= CheckButtonOnPressed;
               _audioPlayer.AudioPlayerStopped -= AudioPlayerOnAudioPlayerStopped;
               _audioPlayer.AudioPlayerStarted -= AudioPlayerOnAudioPlayerStarted;
          }

          #endregion
          #region EventHandlers
          /// <summary>
          /// Attached only to the answer texts, so the sender is the pressed answer. It makes that
          /// answer the only highlighted one and enables the check button. For low-grade questions
          /// it plays that answer's recording. Going to WaitForInput also ends any ReadQandA
          /// reading in progress.
          /// </summary>
          private void OnAnswerPressed(object sender, PressEventArgs pressEventArgs)
          {
               _questionText.UnHighlightAllText();
               _mainIdeaBackground.Unhighlight();
               var currQuestion = _tuneInData.QuestionDatas[_currQuestionNum];
               _checkButton.Enable();
               _checkButton.Ungray();
               _selectedAnswer = sender as IText;
               foreach (var answer in _questionChoices)
               {
                    answer.Unhighlight();
               }
               _selectedAnswer.Highlight();
               if (currQuestion.Grade < StopPlayingAudioGrade){
                    AudioManager.Play(_questionAudios[_selectedAnswer]);
               }
               StateManager.GoToState(WaitForInputState);
          }

          /// <summary>
          /// Colours a pressed word or phrase in the sentence: the question word green, an
          /// important word or phrase blue, anything else gray. The colour is a single property on
          /// the sentence, so it must be set before each HighlightChoice call. The occurrence picks
          /// which copy of a repeated word is marked.
          /// </summary>
          private void QuestionSentenceOnPressed(object sender, ChoicePressEventArgs e)
          {
               var currQuestion = _tuneInData.QuestionDatas[_currQuestionNum];

               Color color;
               var pressedString = e.ChoicePressed;
               if (currQuestion.QuestionWord == pressedString) color = _questionWordColor;
               else if (_importantWords.Contains(pressedString)) color = _importantWordColor;
               else color = _otherWordColor;
               
               _selectableQuestion.HighlightColor = color;
               _selectableQuestion.HighlightChoice(pressedString, e.ChoiceOccurrence);
          }

          /// <summary>
          /// Stops that do not reach the end of the passage are ignored. A finished passage moves
          /// Listen on to Question; in any other state it returns to WaitForInput.
          /// </summary>
          private void AudioPlayerOnAudioPlayerStopped(object sender, AudioPlayerEventArgs audioPlayerEventArgs) {
               if (!audioPlayerEventArgs.EndReached) return;
               StateManager.GoToState(StateManager.State == ListenState ? QuestionState : WaitForInputState);
          }
          /// <summary>
          /// Starting the passage during ReadQandA clears the answer highlights. Outside Listen,
          /// starting it moves to WaitForInput, which ends the read-aloud sequence.
          /// </summary>
          private void AudioPlayerOnAudioPlayerStarted(object sender, AudioPlayerEventArgs audioPlayerEventArgs) {
               if (StateManager.State == ReadQuestionAndAnswerState) {
                    foreach (var textBlock in _questionChoices) {
                         textBlock.UnHighlightAllText();
                    }
               }
               if (StateManager.State != ListenState) {
                    StateManager.GoToState(WaitForInputState);
               }
          }

          /// <summary>
          /// Ends a tuning turn: it stops the timer and locks input and the slider. It plays
          /// Instruct18 while questions remain, or Instruct19 after the last.
          /// AudioManager_AudioStopped then continues to SetupQuestion or Final.
          /// </summary>
          private void TunerTimerEventHandler(object sender, ActivityTimerEventArgs activityTimerEventArgs) {
               _tunerTimer.Stop();
               DisableUserInput();
               _imageBlurrer.Disable();
               AudioManager.Play(_currQuestionNum < NumQuestions ? _instruct18 : _instruct19);
          }
          /// <summary>
          /// Interrupts all audio and grays the button until the next answer press. A wrong choice
          /// is grayed and disabled so it cannot be picked again. The first wrong check goes to
          /// FirstIncorrect and any later one to SecondIncorrect.
          /// </summary>
          private void CheckButtonOnPressed(object sender, PressEventArgs pressEventArgs) {
               AudioManager.InterruptAllAudio();
               _checkButton.Disable();
               _checkButton.Gray();
               if (_selectedAnswer == null) return;
               if(_selectedAnswer == _correctAnswer) {
                    _selectedAnswer.Highlight();
                    StateManager.GoToState(CorrectAnswerState);
               } else {
                    _selectedAnswer.Gray();
                    _selectedAnswer.Disable();
                    _incorrectCount++;
                    StateManager.GoToState(_incorrectCount == 1 ? FirstIncorrectState : SecondIncorrectState);
               }
          }
          #endregion

          #region AudioManager Events
          /// <summary>
          /// Highlights the main-idea panel while Instruct11 plays; the base handler still runs for
          /// every sound.
          /// </summary>
          public override void AudioManager_AudioStarted(object sender, AudioEventArgs e) {
               switch (e.AudioRecord.Name) {
                    case "Instruct11":
                         _mainIdeaBackground.Highlight();
                         break;
               }
               base.AudioManager_AudioStarted(sender, e);
          }
          /// <summary>
          /// Continues the flow once certain instructions finish. Instruct18 hides the blurrer and
          /// sets up the next question, and Instruct19 re-enables input and goes to Final. For
          /// Instruct11 and Instruct28, the panel highlight is kept only while the flag is still
          /// set and the current question is ImportantWords. For example, Instruct11 ending on a
          /// first ImportantWords question leaves the panel highlighted for Instruct28.
          /// </summary>
          public override void AudioManager_AudioStopped(object sender, AudioEventArgs e) {
               switch (e.AudioRecord.Name) {
                    case "Instruct18":
                         _imageBlurrer.Visible = false;
                         StateManager.GoToState(SetupQuestionState);
                         break;
                    case "Instruct28":
                    case "Instruct11":
                         if (!(_firstTimeImportantWords && _tuneInData.QuestionDatas[_currQuestionNum].QuestionType == "ImportantWords"))
                              _mainIdeaBackground.Unhighlight();
                         break;
                    case "Instruct19":
                         EnableUserInput();
                         StateManager.GoToState(FinalState);
                         break;

                    case "Instruct34":
                         StateManager.GoToState(FinalState);
                         break;
               }
               base.AudioManager_AudioStopped(sender, e);
          }
          #endregion
          #region Data

          /// <summary>
          /// Returns the bucket for the current question's SkillName and creates it with zero
          /// counts on first use. Each access looks the key up again, so repeated reads within one
          /// question return the same object.
          /// </summary>
          private ActivityPercentageData PercentageData{
               get{
                    var skillName = _tuneInData.QuestionDatas[_currQuestionNum].SkillName;
                    if(!_scoreResponses.ContainsKey(skillName)) {
                         _scoreResponses[skillName] = 
                              new ActivityPercentageData {
                                   NumCorrect = 0,
                                   NumPossible = 0
                              };
                    }
                    return _scoreResponses[skillName];
               }
          }

          /// <summary>
          /// Records one attempt for the current question. The Response is 0 when correct on the
          /// first check, otherwise the distractor number stored by FirstIncorrect. Example:
          /// question index 1, answered after one wrong pick of Distractor2, gives Response 2 and
          /// QuestionNumber 2. NumPossible rises by one and NumCorrect is unchanged.
          /// </summary>
          private void ScoreQuestion(bool isCorrect){
               var data = new ActivityQuestionInfo() {
                    Response = isCorrect ? (short)0 : _incorrectScoreResponse,
                    AttemptNumber = 1,
                    QuestionNumber = (short)(_currQuestionNum + 1)
               };
               PercentageData.Responses.Add(data);
               PercentageData.NumPossible += 1;
               if (isCorrect) PercentageData.NumCorrect += 1;
          }

          /// <summary>
          /// Passes every skill bucket at once; Final calls it after the last question.
          /// </summary>
          private void ScoreData(){
               SetPercentageScoresData(_scoreResponses);
          }
          #endregion
     }
}
