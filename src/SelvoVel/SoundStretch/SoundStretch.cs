/*
 * Runs a word-stretching activity as numbered states, each a switch over the state manager's
 * current interaction. State1 plays an intro and parades toy pieces while an instruction plays.
 * State2 shows the current question's picture. State3 stretches the target word on a clay ball
 * alongside arm animations, fast and slow recordings of the word, and prompts. State4 awards one
 * toy piece per question, and after the last question State5 slides in the assembled toy and plays
 * the closing prompts. Progress is carried between states in shared fields, mainly _questionNum,
 * _currentWord and _toyPiece, and a green-button press (wired once in State1) moves on to the next
 * question through State2.
 */
using System;
using System.Text.RegularExpressions;
using SelvoVel.SoundStretch;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;
using System.Linq;
using System.Collections.Generic;

namespace SelvoVel.SoundStretch
{
    [ActivityVisibility(ReleaseLevel.Available)]
    [ProductFeature(Product.StandardEdition)]
    public class SoundStretch : Activity
    {
        /// <summary>
        /// Draw order: the clay ball and toy pieces sit lowest, then the icon panel, the green
        /// button above it, and the arm animations above all of these; only the intro video uses a
        /// higher ZIndex.
        /// </summary>
        private const int CLAYBALL_Z_INDEX = 1;
        private const int PANEL_Z_INDEX = 5;
        private const int BUTTON_Z_INDEX = 6;
        private const int ANIM_Z_INDEX = 11;
        private const int CONVEYOR_BELT_HEIGHT = 34;
        
        private bool _placedWordGraphic;
        private bool _playedSlow;
        /// <summary>
        /// Index of the toy piece last paraded in State1; it is pre-incremented there, so the first
        /// piece shown is index 1.
        /// </summary>
        private int _prevNum;
        /// <summary>
        /// Zero-based index into _questions; it also picks the awarded toy piece in State4 and the
        /// prompt variants played in State3.
        /// </summary>
        private int _questionNum;

        private string _clayColor;

        private readonly Dictionary<string, string> _toyPrefixes = new Dictionary<string, string>() { { "blue", "SST_ToyBooster" }, { "yellow", "SST_ToyCastle" }, { "green", "SST_ToyDinosaur" }, { "red", "SST_ToyCar" }, { "orange", "SST_ToyJackintheBox" } };
        /// <summary>
        /// Instruction numbers in this list load as Voiceover audio; every other instruction number
        /// loads as a SoundEffect.
        /// </summary>
        private readonly List<int> _l1Audios = new List<int>() { 1, 2, 4, 5, 6, 7, 8 }; 
        
        private IGraphic _background;
        private IGraphic _clayBall;
        private IGraphic _iconPanel;
        private IGraphic _toyPiece;

        private IButtonSprite _greenButton;
        private List<IAnimation> _armAnimations;
        
        private List<SoundStretchQuestion> _questions;
        private SoundStretchQuestion _currentQuestion;
        private SoundStretchToy _toy;

        private List<IAudio> _instructions;
        private IAudio _letsGo;
        private IAudio _toyName;
        private IAudio _reward;

        private IText _currentWord;
        private bool _wordScaling;
        
        /// <summary>
        /// Saved in State3 interaction 4, once the word is detached from the clay ball, and
        /// restored in interaction 13 so the word returns to its place on the ball.
        /// </summary>
        private Point _currentWordBlobLoc;
        private Point _nonSpacedRegPoint;

        private IVideo _introVideo;

        private readonly SoundStretchDataProvider _dataProvider;

        private IAudio _displayToy;

        protected IButtonSprite GreenButton
        {
           get { return _greenButton; }
        }

        public SoundStretch(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // The provider only wraps the dynamic data source here; questions are fetched in Init
            // once DataSet is available.
            _dataProvider = new SoundStretchDataProvider(DynamicDataProvider);
        }

        protected override void Init()
        {
            // DataSet 1–5 and 6–10 map onto the same five key positions, so DataSet 7 gives
            // ElementAt(1), the same as DataSet 2; a DataSet of 0 or above 10 makes ElementAt
            // throw ArgumentOutOfRangeException.
            _clayColor = DataSet < 6
                             ? _toyPrefixes.Keys.ElementAt(DataSet - 1)
                             : _toyPrefixes.Keys.ElementAt(DataSet - 6);

            _toy =  new SoundStretchToy(this, _toyPrefixes[_clayColor], _toyPrefixes[_clayColor]);
            _toyName = InitializeAudio(_toyPrefixes[_clayColor], AudioType.SoundEffect, AudioRequirement.Mandatory, true);
            _questions = _dataProvider.GetQuestionsForDataSet(this , DataSet);

            // All question media is loaded up front, before any state runs.
            _questions.ForEach(q => q.InitializeMedia());
            
            _background = InitializeGraphic("SST_background", null);
            _clayBall = InitializeGraphic(string.Format("SST_{0}_clayball" , _clayColor), null);
            _iconPanel = InitializeGraphic("SST_icon_panel", null);
            _greenButton = InitializeButtonSprite("SST_yes_button_normal", "SST_yes_button_hi", "SST_yes_button_pressed", null);

            _armAnimations = new List<IAnimation>(4);
            for (var i = 1; i <= 4; i++)
            {
                _armAnimations.Add(InitializeAnimation(string.Format("SST_{0}_arm_anim_{1}", _clayColor, i), null));
                _armAnimations[i - 1].Loop = false;
            }

            // Slot i-1 holds "SST_i", so GetInstruction can index directly; slot 2 (instruction 3)
            // is left null and no audio is loaded for it.
            _instructions = new List<IAudio>(14);
            for (var i = 1; i <= 14; i++)
            {
                if (i == 3)
                {
                    _instructions.Add(null);
                    continue;
                }
                
                _instructions.Add(InitializeAudio(string.Format("SST_{0}", i), 
                    _l1Audios.Contains(i) ? AudioType.Voiceover : AudioType.SoundEffect));
                
            }
            
            // The reward sound is chosen once per run and played in State5.
            var rewardIndex = RandomFactory.Next(1, 7);
            _reward = InitializeAudio(string.Format("SST_reward{0}", rewardIndex), AudioType.SoundEffect);
            
            _letsGo = InitializeAudio("SST_letsgo", AudioType.Voiceover);
            // The Let's Go nav button stays lit only while "let's go" plays, which steers the child
            // toward ending the activity.
            _letsGo.Started += (s, e) => NavBar.Highlight(NavBarButton.LetsGo);
            _letsGo.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.LetsGo);

            _introVideo = InitializeVideo("SST_Intro_Animation", null);
        }

        [State(1)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Subscribed once, so every later press of the green button jumps to State2;
                    // State4 relies on this to start the next question.
                    GreenButton.Pressed += (s, e) => StateManager.GoToState(2);
                    _introVideo.Location = new Point(0, 0);
                    _introVideo.ZIndex = 999;
                    StateManager.WaitFor(_introVideo.Play());
                    break;
                case 1:
                    _introVideo.Location = SpriteConstants.OffscreenLocation;
                    _introVideo.Dispose();
                    ShowInterface();
                    // Interaction 1 is reached after the intro video's play event completes.
                    StateManager.WaitFor(AudioManager.Play(GetInstruction(13)));
                    break;
                case 2: 
                    // Not waited on, so interactions 3–4 can parade toy pieces while instruction
                    // 14 is still playing.
                    AudioManager.Play(GetInstruction(14));
                    break;
                case 3:
                    HideToyPiece();
                    // When the index runs past the last piece, ElementAtOrDefault returns null
                    // rather than throwing, and the null ends the parade.
                    _toyPiece = _toy.Pieces.ElementAtOrDefault(++_prevNum);
                    if (_toyPiece == null)
                    {
                        AudioManager.InterruptAudio();
                        StateManager.GoToState(2);
                        break;
                    }

                    _toyPiece.ZIndex = CLAYBALL_Z_INDEX;
                    _toyPiece.Resize(230, 230, true, true, false);

                    var rect = _toyPiece.ScreenRect;
                    // The piece is boxed into 230×230 and placed from the 766 baseline minus its
                    // on-screen height, then slid from x=0 to x=1000 over 950.
                    var yOffset = (int)(766 - rect.Height);
                    _toyPiece.RegPoint = new Point(_toyPiece.Width / 2, _toyPiece.Height);
                    _toyPiece.Location = new Point(0, yOffset);

                    StateManager.WaitFor(_toyPiece.MoveTo(new Point(1000, yOffset), 950));
                    break;
                case 4:
                    // Loops back to show another piece while instruction 14 is still playing; once
                    // it has finished, the flow falls through to interaction 5 and on to State2.
                    if (!AudioManager.IsFinished)
                        StateManager.GoToInteraction(3);
                    break;
                case 5:
                    HideToyPiece();
                    StateManager.GoToState(2);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(2)]
        public void State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (GreenButton.IsFlashing)
                        GreenButton.StopFlashing();

                    if (_currentQuestion != null)
                        HideQuestion(_currentQuestion);

                    DisableUserInput(true);
                    
                    // _questionNum is only advanced in State4 after checking it against
                    // _questions.Count, so this index stays in range.
                    _currentQuestion = _questions[_questionNum];
                    ShowQuestion(_currentQuestion);
                    
                    // Only the first question plays instruction 1; later questions go straight to
                    // the stretching sequence.
                    if (_questionNum >= 1)
                        StateManager.GoToState(3);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(GetInstruction(1)));
                    break;
                case 2:
                    StateManager.GoToState(3);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(3)]
        public void State3()
        {
            int state;
            state = StateManager.Interaction;
            switch (state)
            {
                case 0:
                    AudioManager.InterruptAudio();

                    _playedSlow = false;
                    DisableUserInput(true);
                                            
                    // The text is created as a child of the clay ball and positioned relative to
                    // it: horizontally centred and a third of the way down.
                    _currentWord = InitializeText(_currentQuestion.TargetWord, _clayBall);
                    _currentWord.FontSize = 48;
                    _currentWord.SetColor(new Color(255, 255, 255));
                    _currentWord.CenterRegPoint(false, true, false);
                    _currentWord.Location = new Point(_clayBall.Width / 2, _clayBall.Height / 3);
                    _currentWord.ZIndex = 1;
                    break;

                case 1:
                    StretchWord(_currentWord, true);
                    break;

                case 2:
                    StretchWord(_currentWord, false);
                    // The ball slides 500 to the right; State4 interaction 2 moves it back by the
                    // same amount.
                    StateManager.WaitFor(_clayBall.MoveTo(new Point(_clayBall.X + 500, _clayBall.Y), 1000));
                    break;

                case 3:
                    // Question numbers 0–1 and 2–3 follow the fast word with different prompts,
                    // 4–5 play the fast word alone, and any other number plays nothing and does
                    // not wait.
                    switch (state = _questionNum)
                    {
                        case 0:
                        case 1:
                            StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_currentQuestion.WordFast, GetInstruction(2))));
                            break;
                        case 2:
                        case 3:
                            StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_currentQuestion.WordFast, GetInstruction(4))));
                            break;
                        case 4:
                        case 5:
                            StateManager.WaitFor(AudioManager.Play(_currentQuestion.WordFast));
                            break;
                    }
                    break;

                case 4:
                    PlayAnimation(1);
                    // Detached from the ball so the word stays on screen after the ball is hidden
                    // below.
                    _currentWord.ChangeParentTo(null, false);
                    _nonSpacedRegPoint = _currentWord.RegPoint;
                    _currentWordBlobLoc = _currentWord.Location;
                    _currentWord.ZIndex = 6;
                    _clayBall.Visible = false;
                    break;

                case 5:
                    // Fades the word out by 0.05 per repeat, so about 20 repeats take it from
                    // fully opaque to hidden.
                    FadeInOut(false);
                    break;

                case 6:
                    var anim = _armAnimations[0];
                    // Polls until arm animation 1 reaches its last frame, then plays the slow
                    // recording once without waiting; _playedSlow was reset in interaction 0.
                    if (anim.CurrentFrame >= anim.LastFrame && !_playedSlow)
                    {
                        _playedSlow = true;
                        AudioManager.Play(_currentQuestion.WordSlow);
                    }
                    else
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;

                case 7:
                    RemoveAnimation(1);
                    _placedWordGraphic = false;
                    PlayAnimation(2);
                    break;

                case 8:
                    var anim2 = _armAnimations[1];
                    if (anim2.CurrentFrame < anim2.LastFrame)
                    {
                        // The word appears partway through animation 2: for example with LastFrame
                        // 70 it is placed at frame 20 (70 / 3.5), and the flag stops this from
                        // repeating on later polls.
                        if (anim2.CurrentFrame >= (anim2.LastFrame / 3.5) && !_placedWordGraphic)
                        {
                            StretchWord(_currentWord, true);

                            var newLocation = new Point(_currentWord.Location.X, _currentWord.Location.Y - 250);
                            _currentWord.Opacity = 1;
                            _currentWord.Location = newLocation;
                            _currentWord.ZIndex = anim2.ZIndex + 1;
                            _placedWordGraphic = true;
                        }

                        if (_placedWordGraphic && !_wordScaling)
                        {
                            _currentWord.ScaleTo(1.4, 1000);
                            // Keep it centered while scaling it
                            _currentWord.MoveTo(new Point(_currentWord.Location.X - (_currentWord.Width*0.2), _currentWord.Location.Y - (_currentWord.Height*0.2)), 1000);
                            _wordScaling = true;
                        }

                        // Repeats until animation 2 ends; only then does the flow fall through to
                        // interaction 9.
                        StateManager.RepeatInteraction();
                    }
                    break;

                case 9:    
                    // Clears the one-shot flags so the next question's interaction 8 places and
                    // scales the word again.
                    _wordScaling = false;
                    _placedWordGraphic = false;
                    break;

                case 10:
                    RemoveAnimation(2);
                    var anim3 = _armAnimations[2];
                    // Animation 3 is rewound and shown here but only played in interaction 12.
                    ShowAnimation(anim3);
                    break;

                case 11:
                    // The closing prompt depends on the question number: 6 for 0–1, 7 for 2–3, 5
                    // for 4–5.
                    switch (state = _questionNum)
                    {
                        case 0:
                        case 1:
                            StateManager.WaitFor(AudioManager.Play(GetInstruction(6)));
                            break;
                        case 2:
                        case 3:
                            StateManager.WaitFor(AudioManager.Play(GetInstruction(7)));
                            break;
                        case 4:
                        case 5:
                            StateManager.WaitFor(AudioManager.Play(GetInstruction(5)));
                            break;
                    }
                    break;

                case 12:
                    _currentWord.Opacity = 0;
                    _currentWord.ScaleTo(1, 100);
                    StretchWord(_currentWord, false);
                    // This call waits for animation 3 to finish before interaction 13 runs.
                    PlayAnimation(3, true);
                    break;

                case 13:
                    // Restores the unstretched reg point and location saved in interaction 4,
                    // undoing the spacing and the 250 upward shift made in interaction 8.
                    _currentWord.RegPoint = _nonSpacedRegPoint;
                    _currentWord.Location = _currentWordBlobLoc;
                    _clayBall.Visible = true;
                    RemoveAnimation(3);
                    break;

                case 14:
                    FadeInOut(true);
                    break;

                case 15:
                    // Only the first four questions replay the fast word after the fade-in.
                    if (_questionNum < 4)
                        StateManager.WaitFor(AudioManager.Play(_currentQuestion.WordFast));
                    break;

                case 16:
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 17:
                    StateManager.GoToState(4);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        [State(4)]
        public void State4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _currentWord.ZIndex = 1;
                    PlayAnimation(4);
                    break;

                case 1:
                    var anim = _armAnimations[3];
                    // Animation 4 is paused at its midpoint so the toy piece can be placed before
                    // the animation resumes.
                    if (anim.CurrentFrame < (anim.LastFrame/2))
                    {
                        StateManager.RepeatInteraction();
                    }
                    else
                    {
                        anim.Pause();
                    }
                    break;

                case 2:
                    // The awarded piece matches the question just answered.
                    _toyPiece = _toy.Pieces[_questionNum];
                    _toyPiece.ZIndex = CLAYBALL_Z_INDEX;
                    _toyPiece.Resize(230, 230, true, true, false);
                    _toyPiece.RegPoint = new Point(_toyPiece.Width/2, _toyPiece.Height);

                    var rect = _toyPiece.ScreenRect;
                    var yOffset = 766 - rect.Height;
                    
                    _toyPiece.Location = new Point(525, yOffset);
                    // Undoes the 500 shift made in State3 interaction 2, returning the ball to its
                    // starting spot for the next question.
                    _clayBall.Location = new Point(_clayBall.X - 500, _clayBall.Y);

                    // Interaction 0 of State3 creates a new text for each question, so this one is
                    // released here.
                    _currentWord.Dispose();
                    _currentWord = null;
                    break;

                case 3:
                    var anim3 = _armAnimations[3];
                    anim3.Resume();
                    break;

                case 4:
                    var anim2 = _armAnimations[3];
                    if (anim2.CurrentFrame < anim2.LastFrame)
                    {
                        StateManager.RepeatInteraction();
                    }
                    break;

                case 5:
                    if (_questionNum == 0)
                        StateManager.WaitFor(AudioManager.Play(GetInstruction(9)));

                    StateManager.WaitFor(Delay(2000));
                    break;

                case 6:
                    StateManager.WaitFor(_toyPiece.MoveTo(new Point(_toyPiece.X + 500, _toyPiece.Y), 500));
                    break;

                case 7:
                    // If questions remain, the activity idles in the default case until a
                    // green-button press (wired in State1) sends it to State2; otherwise it goes
                    // to the finale.
                    if (++_questionNum < _questions.Count)
                    {
                        AudioManager.PlayInstruction(GetInstruction(8));
                        GreenButton.StartFlashing();
                        EnableUserInput();
                    }
                    else
                    {
                        StateManager.GoToState(5);
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(5)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _displayToy = InitializeAudio("SST_display_toy_sfx", AudioType.AmbientLooping);

                    GreenButton.StopFlashing();

                    if (_currentQuestion != null)
                    {
                        HideQuestion(_currentQuestion);
                    }

                    DisableUserInput(true);
                   
                    // The reward sound chosen in Init plays first, followed by instruction 10.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_reward, GetInstruction(10))));
                    break;
                case 1:
                    // The assembled toy starts off to the right at x=1000 and slides in to x=260
                    // in the next interaction.
                    _toy.AssembledToy.Location = new Point(1000, 0);
                    _toy.AssembledToy.Resize(536, 533, true, true, false);
                    _toy.AssembledToy.ZIndex = CLAYBALL_Z_INDEX;
                    break;
                case 2:
                    _toy.AssembledToy.MoveTo(new Point(260, 0), 1000);
                    
                    StateManager.WaitFor(AudioManager.Play(_displayToy));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(GetInstruction(11), _toyName)));
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(GetInstruction(12)));
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
                    // The Let's Go nav button is turned on, the highlighted way
                    // forward.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    EnableUserInput();
            
                    // Must follow EnableUserInput, because the override below re-enables the green
                    // button.
                    _greenButton.Disable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        /// <summary>
        /// Boxes the question picture into 200×146, centres its reg point, and places it at
        /// (130,130) above the panel and button.
        /// </summary>
        private static void ShowQuestion(SoundStretchQuestion question)
        {
            question.QuestionGraphic.Resize(200, 
                                            146, true, true, false);
            question.QuestionGraphic.RegPoint = new Point(question.QuestionGraphic.Width/2, question.QuestionGraphic.Height/2);
            question.QuestionGraphic.Location = new Point(130, 130);
            question.QuestionGraphic.ZIndex = 10;
            question.QuestionGraphic.Visible = true;
        }

        private static void HideQuestion(SoundStretchQuestion question)
        {
            question.QuestionGraphic.Visible = false;
        }

        /// <summary>
        /// Takes a 1-based animation number: PlayAnimation(1) uses _armAnimations[0]. It shows and
        /// rewinds the animation before playing, and only makes the state wait when asked.
        /// </summary>
        private void PlayAnimation(int index, bool makeStateWait = false)
        {
            var anim = _armAnimations[--index];
            ShowAnimation(anim);

            var waitEvent = anim.Play();
            if (makeStateWait)
                StateManager.WaitFor(waitEvent);
        }

        /// <summary>
        /// Rewinds to frame 0 and sets the location, z-order and visibility, but does not start
        /// playback.
        /// </summary>
        private static void ShowAnimation(IAnimation anim)
        {
            anim.Location = new Point(0, 0);
            anim.Seek(0);
            anim.ZIndex = ANIM_Z_INDEX;
            anim.Visible = true;
        }

        /// <summary>
        /// Same 1-based numbering as PlayAnimation; it only hides the animation and does not stop
        /// it.
        /// </summary>
        private void RemoveAnimation(int index)
        {
            --index;
            _armAnimations[index].Visible = false;
        }

        /// <summary>
        /// Does nothing when no piece is held; otherwise it parks the current piece far off-screen
        /// and drops the reference.
        /// </summary>
        private void HideToyPiece()
        {
            if (_toyPiece == null) return;
            
            _toyPiece.Location = new Point(-10000, -10000);
            _toyPiece = null;
        }

        /// <summary>
        /// Steps opacity by 0.05 per call and repeats the interaction until the bound is reached;
        /// the stop test reads _currentWord's opacity, and s defaults to it.
        /// </summary>
        private void FadeInOut(bool fadeIn, ISprite s = null)
        {
            const double INCREMENT_AMOUNT = 0.05;
            if(s == null) s = _currentWord;
            
            if (fadeIn)
            {
                if (_currentWord.Opacity < 1)
                {
                    s.Opacity += INCREMENT_AMOUNT;
                    StateManager.RepeatInteraction();
                }
            }
            else
            {
                 if (_currentWord.Opacity > 0)
                {
                    s.Opacity -= INCREMENT_AMOUNT;
                    StateManager.RepeatInteraction();
                }
            }
        }

        /// <summary>
        /// Takes a 1-based instruction number and uses slot i-1; when that slot is empty or out of
        /// range, it searches the list by the "SST_i" name and throws ArgumentOutOfRangeException
        /// if nothing matches.
        /// </summary>
        private IAudio GetInstruction(int i)
        {
            var index = i - 1;
            var instruction = _instructions.ElementAtOrDefault(index) ?? 
                              _instructions.SingleOrDefault(x => x.AudioName.Equals(string.Format("SST_{0}", i)));

            if (instruction == null)
                throw new ArgumentOutOfRangeException(string.Format("There is no such instruction \"SST_{0}\"", i));

            return instruction;
        }

        private void ShowInterface()
        {
            _background.Location = new Point(0, 0);
            
            _iconPanel.Location = new Point(0, 0);
            _iconPanel.ZIndex = PANEL_Z_INDEX;

            _greenButton.RegPoint = new Point(_greenButton.Width/2, _greenButton.Height/2);
            _greenButton.ZIndex = BUTTON_Z_INDEX;
            _greenButton.Location = new Point(132, 410);

            // The clay ball starts partly off the left edge at x=-150.
            _clayBall.Location = new Point(-150, 385);
            _clayBall.ZIndex = CLAYBALL_Z_INDEX;
        }

        private void StretchWord(IText word, bool stretch = true)
        {
            if (stretch)
            {
                var text = word.GetText();
                // Appends a space after every character, so "cat" becomes "c a t " with a trailing
                // space.
                var newText = text.Aggregate(string.Empty,
                                               (current, t) =>
                                               current + t + " ");

                word.SetText(newText);
                word.CenterRegPoint(false, true, false);
            }
            else
            {
                // Deletes every space, which undoes the stretch only when the target word has no
                // spaces of its own.
                word.SetText(Regex.Replace(word.GetText(), " ", ""));
                word.CenterRegPoint(false, true, false);
            }
        }

        /// <summary>
        /// Enables the green button as well, and always passes false for showNavBarMinimized
        /// whatever the caller gives.
        /// </summary>
        public override void EnableUserInput(int timeOutIntervalMs = 15000, bool showNavBarMinimized = false)
        {
            _greenButton.Enable();

            base.EnableUserInput(timeOutIntervalMs, false);
        }

        public override void DisableUserInput(bool hideNavBar = true)
        {
            // Unhighlights and disables the green button before the base call applies the rest of
            // the input lock.
            GreenButton.Unhighlight();
            _greenButton.Disable();
            base.DisableUserInput(hideNavBar);
        }
    }
}
