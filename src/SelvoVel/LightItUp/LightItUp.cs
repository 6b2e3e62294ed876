/*
 * Runs a five-round matching activity in which the learner drags one of three point cards onto a
 * reason card, or drags the reason card onto a point card, until both glow, then releases to
 * answer. Each state method is a step machine driven by StateManager.Interaction. Intro builds the
 * first round and plays a tutorial, and Play hooks the press handlers. Those handlers route a
 * release through AnswerHandler into Correct or Incorrect. Correct lights up the joined sentence,
 * scores the round, and either builds the next round from _leData[_timesThru] or moves on to Fin,
 * which reports the score and the response history. The round counter, the wrong-try counter and
 * the card structs are shared by every state and handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;
using SelvoVel.Extensions;
using ValneRex.Manager;

namespace SelvoVel.LightItUp
{
    [ActivityVisibility(ReleaseLevel.Verified)]
    [ProductFeature(Product.Curriculum)]
    public class LightItUp : Activity
    {
        /// <summary>
        /// PointCard is a struct, so copies such as _selectedCard, _lastTouchedCard or a foreach
        /// variable hold their own Correct and OriginPoint values. A change to those fields must go
        /// through the array element, as PlaceTheCards does, or it is lost. The graphic, text,
        /// audio and box references in a copy still point at the shared objects.
        /// </summary>
        public struct PointCard
        {
            /// <summary>
            /// True only for the card built from the first entry of the round's PointList; the
            /// reason card leaves it false.
            /// </summary>
            public bool Correct;
            public IGraphic TheCard { get; set; }
            public IText TheText { get; set; }
            /// <summary>
            /// Center-based location recorded by PlaceTheCards; a released card whose glow stayed
            /// too low snaps back here.
            /// </summary>
            public Point OriginPoint { get; set; }
            public IAudio TheAudio { get; set; }
            /// <summary>
            /// Transparent child strip of a point card. When it collides with the reason card
            /// during a drag, that card becomes _lastTouchedCard and the strip is made visible as
            /// the marker of the current pairing.
            /// </summary>
            public IRectangleSprite TrigBox { get; set; }
            public IGraphic Glow { get; set; }
        }
        #region States
        /// <summary>
        /// Step numbers for the State attributes below; each state method switches on
        /// StateManager.Interaction and repeats the interaction for any step it does not list.
        /// </summary>
        protected const int IntroState = 1;
        protected const int PlayState = 2;
        protected const int CorrectState = 3;
        protected const int IncorrectState = 4;
        protected const int FinState = 5;
        #endregion

        private readonly LightItUpDataProvider _dynamicDataProvider;
        private readonly IProgressDotsFactory _progressDotsFactory;
        /// <summary>
        /// Shuffled once in Intro and then indexed by _timesThru, so each of the five rounds gets a
        /// different glow, and Correct picks its lit-up animation from the chosen name.
        /// </summary>
        private readonly List<string> _glows = new List<string>{ "Glow_Blue", "Glow_Green", "Glow_Orange", "Glow_Pink", "Glow_Yellow"};
        /// <summary>
        /// Top-left corners of the three point-card slots. This list is never modified; it refills
        /// _originList after cards are placed.
        /// </summary>
        private readonly List<Point> _originalOriginPoints = new List<Point>{new Point(2, 52), new Point(2, 218), new Point(2, 382)};
        /// <summary>
        /// Rounds answered correctly so far. It indexes _leData and _glows when a round is built,
        /// and the activity ends when it reaches 5.
        /// </summary>
        private int _timesThru = 0;
        /// <summary>
        /// Wrong releases in the current round, reset to 0 when the next round is placed; it
        /// selects the reward tier and whether a try counts toward the score.
        /// </summary>
        private int _timesIncorrect = 0;
        /// <summary>
        /// Score pair reported in Fin. A correct answer adds to both counters only when fewer than
        /// two wrong tries preceded it, and each of a round's first two wrong tries adds to
        /// _quesPoss alone, so one miss and then a success gives 1 of 2.
        /// </summary>
        private int _quesCor = 0;
        private int _quesPoss = 0;
        private IProgressDots _progressBar;
        private IGraphic _backgroundGraphic;
        private IGraphic _sentenceBox;
        private IAnimation _litUpAnimation;
        private IAnimation _cardFlip;
        private IAudio _rightAudio;
        private IAudio _wrongAudio;
        private IAudio _letsGoAudio;
        private IAudio _greatJobAudio;
        private IAudio _wayToLightUpAudio;
        private IAudio _correctSFX;
        private IAudio _incorrectSFX;
        private IAudio _glowSFX;
        private IAudio[] _instructAudios;
        private AudioSequence _correctAnswerSequence;
        private IText _correctSentence;
        private IVideo _introVid;
        private IParticleSystem _sentenceSparks;
        private IParticleSystem _sentenceStars;
        private IRectangleSprite _whiteFlash;
        private Point _lastTouchPoint;
        private PointCard[] _thePointCards;
        private PointCard _reasonCard;
        private PointCard _selectedCard;
        /// <summary>
        /// The point card currently paired with the reason card, either because it is being dragged
        /// or because the reason card hit its TrigBox; a default struct with a null TheCard means
        /// no pairing.
        /// </summary>
        private PointCard _lastTouchedCard;
        /// <summary>
        /// Every card released as an answer, in order: the touched wrong card on each miss and the
        /// correct card on each success. SetResponses later turns this list into response records.
        /// </summary>
        private List<PointCard> _choiceOrder = new List<PointCard>();
        /// <summary>
        /// Set once a release has been handled and cleared on the next press, so only the first
        /// PressEnded after a press acts on the glow.
        /// </summary>
        private bool _justPressed;
        private Dictionary<string, ActivityPercentageData> _skillDict = new Dictionary<string, ActivityPercentageData>();
        /// <summary>
        /// Static, so all instances share it and each constructor replaces it with its own data
        /// set; it holds one entry per round.
        /// </summary>
        private static List<LightItUpPointData> _leData;
        /// <summary>
        /// Working copy of the free slots, consumed by PlaceTheCards and refilled from
        /// _originalOriginPoints after each placement.
        /// </summary>
        private List<Point> _originList = new List<Point>{new Point(2, 52), new Point(2, 218), new Point(2, 382)};
        
        public LightItUp(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory) : base(dependencies)
        {
            _progressDotsFactory = progressDotsFactory;
            // Round data is loaded once here; Intro sizes the progress dots from its count.
            _dynamicDataProvider = new LightItUpDataProvider(DynamicDataProvider);
            _leData = _dynamicDataProvider.GetDatasetData(DataSet);
        }
        /// <summary>
        /// Read-only protected views of the current point cards, the reason card, the selection and
        /// the round counter.
        /// </summary>
        protected PointCard[] test_thePointCards
        {
            get { return _thePointCards; }
        }
        protected PointCard test_reasonCard
        {
            get { return _reasonCard; }
        }
        protected PointCard test_selectedCard
        {
            get { return _selectedCard; }
        }
        protected int test_timesThru
        {
            get { return _timesThru; }
        }
        [State(IntroState)]
        public void Intro_State1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Loads shared media and shuffles the glow order before any card is built. The
                    // progress dots get one dot per data entry, and the next step waits for their
                    // download.
                    _backgroundGraphic = InitializeGraphic("background");
                    _sentenceBox = InitializeGraphic("box_complete");
                    _introVid = InitializeVideo("intro_vid1");
                    _instructAudios = SetInstructAudios();
                    _glows.Shuffle(RandomFactory);
                    _glowSFX = InitializeAudio("Glow_SFX", AudioType.Sfx);
                    _progressBar = _progressDotsFactory.Create(_leData.Count, 3);
                    StateManager.WaitFor(_progressBar.Download());
                    break;
                case 1:
                    _introVid.Location = Point.Origin;
                    _progressBar.Initialize();
                    // The first round's cards are built with their own text hidden, and a separate
                    // Point or Reason label is added on top of each card for the intro video; at
                    // this point that label is the card's last child.
                    _thePointCards = SetTheCards(false);
                    _reasonCard = SetTheReason(false);
                    foreach (var theCard in _thePointCards)
                    {
                        var wText = InitializeText("Point", theCard.TheCard);
                        wText.ZIndex = 3;
                    }
                    var reaText = InitializeText("Reason", _reasonCard.TheCard);
                    reaText.ZIndex = 3;
                    StateManager.WaitFor(_introVid.Play());
                    break;
                case 2:
                    foreach (var theCard in _thePointCards)
                    {
                        // Finds the label added in step 1 by taking the card's last child, which
                        // holds only until PlaceTheCards appends the TrigBox.
                        var wText = (IText) theCard.TheCard.Children[theCard.TheCard.Children.Count - 1];
                        wText.FontSize = 72;
                        wText.Location = new Point(70, 40);
                    }
                    var reasonText = (IText) _reasonCard.TheCard.Children[_reasonCard.TheCard.Children.Count - 1];
                    reasonText.FontSize = 72;
                    reasonText.Location = new Point(35, 40);
                    break;
                case 3:
                    // The background moves to the origin only after the video has been disposed.
                    _introVid.Disposed += (sender, args) => { _backgroundGraphic.Location = Point.Origin; };
                    _introVid.Dispose();
                    PlaceTheCards(false);
                    PlaceTheCards(true);
                    // The closing sentence is prepared from the first round's reason and
                    // _thePointCards[0], the correct point; ShowSentence sets it again in later
                    // rounds.
                    _correctSentence = InitializeText(GetSentence(_reasonCard, _thePointCards[0]));
                    _correctSentence.Width = 600;
                    // The third and fourth instruction clips flash the point cards and then the
                    // reason card while they play. When the fourth stops, TutorialMovement slides
                    // a random point card toward the reason card.
                    _instructAudios[2].Started += (sender, args) =>
                    {
                        foreach(PointCard theCard in _thePointCards)
                            HighlightableHelperMethods.StartFlashing(theCard.TheCard);
                    };
                    _instructAudios[2].Stopped += (sender, args) =>
                    {
                        foreach (PointCard theCard in _thePointCards)
                            HighlightableHelperMethods.StopFlashing(theCard.TheCard);
                    };
                    _instructAudios[3].Started += (sender, args) =>
                    {
                        HighlightableHelperMethods.StartFlashing(_reasonCard.TheCard);
                    };
                    _instructAudios[3].Stopped += (sender, args) =>
                    {
                        HighlightableHelperMethods.StopFlashing(_reasonCard.TheCard);
                        TutorialMovement();
                    };
                    // Plays the second instruction clip; step 4 then plays the remaining three
                    // clips as one sequence.
                    StateManager.WaitFor(AudioManager.Play(_instructAudios[1]));
                    break;
                case 4:
                    _progressBar.Location = new Point(315, 560);
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instructAudios[2], _instructAudios[3], _instructAudios[4])));
                    break;
                case 5:
                    // Undoes the tutorial. Every point card returns to its recorded origin at full
                    // opacity, with its glow and marker strip hidden. Its Point label is now
                    // second-to-last because the TrigBox was appended after it, and it is disposed
                    // so the card's own text shows.
                    _sentenceBox.Visible = false;
                    foreach(PointCard theCard in _thePointCards)
                    {
                        HighlightableHelperMethods.Unhighlight(theCard.TheCard);
                        theCard.TrigBox.Visible = false;
                        theCard.TheCard.Opacity = 1;
                        theCard.TheCard.Location = theCard.OriginPoint;
                        theCard.TheCard.Visible = true;
                        theCard.Glow.Opacity = 0;
                        theCard.TheCard.ZIndex = 1;
                        theCard.TheCard.Children[theCard.TheCard.Children.Count - 2].Dispose();
                        theCard.TheText.Visible = true;
                    }
                    // The reason card has no TrigBox, so its Reason label is still its last child.
                    _reasonCard.TheCard.Children[_reasonCard.TheCard.Children.Count - 1].Dispose();
                    _reasonCard.TheCard.Visible = true;
                    _reasonCard.TheText.Visible = true;
                    // The fifth clip is registered as the instruction to replay. Play is then
                    // entered with 1 passed alongside; Play's step 0 only unhooks press handlers,
                    // and these cards have none yet.
                    AudioManager.SetLastInstruction(_instructAudios[4]);
                    StateManager.GoToState(PlayState, 1);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        [State(PlayState)]
        public void Play_State2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Handlers are removed before step 3 adds them again, so cards that keep their
                    // handlers when Play is re-entered from Incorrect are not hooked twice.
                    // Removing a handler that is not attached does nothing.
                    foreach (PointCard theCard in _thePointCards)
                    {
                        if (theCard.TheCard != null)
                        {
                            theCard.TheCard.PressBegan -= Card_PressBegan;
                            theCard.TheCard.PressMoved -= Card_PressMoved;
                            theCard.TheCard.PressEnded -= Card_PressEnded;
                        }
                    }
                    _reasonCard.TheCard.PressBegan -= Card_PressBegan;
                    _reasonCard.TheCard.PressMoved -= Card_PressMoved;
                    _reasonCard.TheCard.PressEnded -= Card_PressEnded;
                    // After a wrong try the reason prompt is skipped and input goes straight back
                    // to the cards.
                    if (_timesIncorrect != 0)
                    {
                        StateManager.GoToInteraction(3);
                    }
                    break;
                case 1:
                    // Cards are enabled, and the reason card flashes while its audio plays; step 2
                    // stops the flashing.
                    foreach(PointCard theCard in _thePointCards)
                        theCard.TheCard.Enable();
                    _reasonCard.TheCard.Enable();
                    HighlightableHelperMethods.StartFlashing(_reasonCard.TheCard);
                    StateManager.WaitFor(AudioManager.Play(_reasonCard.TheAudio));
                    break;
                case 2:
                    HighlightableHelperMethods.StopFlashing(_reasonCard.TheCard);
                    break;
                case 3:
                    foreach (PointCard theCard in _thePointCards)
                    {
                        if (theCard.TheCard != null)
                        {
                            theCard.TheCard.PressBegan += Card_PressBegan;
                            theCard.TheCard.PressMoved += Card_PressMoved;
                            theCard.TheCard.PressEnded += Card_PressEnded;
                        }
                    }
                    _reasonCard.TheCard.PressBegan += Card_PressBegan;
                    _reasonCard.TheCard.PressMoved += Card_PressMoved;
                    _reasonCard.TheCard.PressEnded += Card_PressEnded;
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        [State(CorrectState)]
        public void Correct_State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The right clip, the correct sound and both particle systems are created on
                    // the first success only and reused in later rounds.
                    if (_timesThru == 0)
                    {
                        _rightAudio = InitializeAudio("Right", AudioType.Vo);
                        _correctSFX = InitializeAudio("Correct_SFX", AudioType.Sfx);
                        _sentenceSparks = InitializeParticleSystem("manaFlash");
                        _sentenceStars = InitializeParticleSystem("basicStars");
                    }
                    // The reward sequence replays the pairing: the right clip, the paired point's
                    // audio, then the reason's audio.
                    _correctAnswerSequence = new AudioSequence(_rightAudio, _lastTouchedCard.TheAudio, _reasonCard.TheAudio);
                    // After this increment, _timesThru - 1 is the index of the round just solved,
                    // which is the dot the progress bar marks below.
                    _timesThru++;
                    // Chooses the lit-up animation from the glow name; SetTheReason gave the
                    // reason card the round's glow from _glows.
                    switch (_reasonCard.Glow.MediaName)
                    {
                        case "Glow_Blue" :
                            _litUpAnimation = InitializeAnimation("light_up_anim1");
                            break;
                        case "Glow_Green" :
                            _litUpAnimation = InitializeAnimation("light_up_anim2");
                            break;
                        case "Glow_Orange" :
                            _litUpAnimation = InitializeAnimation("light_up_anim3");
                            break;
                        case "Glow_Pink" :
                            _litUpAnimation = InitializeAnimation("light_up_anim5");
                            break;
                        case "Glow_Yellow" :
                            _litUpAnimation = InitializeAnimation("light_up_anim4");
                            break;
                    }
                    DisableUserInput(true);
                    // Logs the round's correct card, index 0, which is reported as response 1.
                    _choiceOrder.Add(_thePointCards[0]);
                    // Example: with one earlier miss, _quesPoss gains 1 from that miss and 1 here,
                    // and _quesCor gains 1; after two misses this success adds nothing.
                    if (_timesIncorrect < 2)
                    {
                        _quesPoss++;
                        _quesCor++;
                    }
                    break;
                case 1:
                    PlaceTheStars(_sentenceStars);
                    break;
                case 2:
                    // The reward tier follows the wrong-try count. With 0 misses it is gold and
                    // Correct, with 1 it is silver and CorrectAfterOneTry, and with 2 or more it
                    // is bronze and CorrectAfterTwoTry.
                    if (_timesIncorrect == 0)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Gold);
                        _progressBar.SetStatus(ProgressStatus.Correct, _timesThru - 1);
                    }
                    else if (_timesIncorrect == 1)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Silver);
                        _progressBar.SetStatus(ProgressStatus.CorrectAfterOneTry, _timesThru - 1);
                    }
                    else if (_timesIncorrect > 1)
                    {
                        RewardManager.AddBoosterBit(BoosterBitColor.Bronze);
                        _progressBar.SetStatus(ProgressStatus.CorrectAfterTwoTry, _timesThru - 1);
                    }
                    // The sentence is hidden and moved into place before ShowSentence(0) slides
                    // the reason card beside the paired point.
                    _correctSentence.Opacity = 0;
                    _correctSentence.Visible = false;
                    _correctSentence.Location = new Point(100, 250);
                    _litUpAnimation.Visible = false;
                    AudioManager.PlaySfx(_correctSFX);
                    StateManager.WaitFor(ShowSentence(0));
                    break;
                case 3:
                    // The stars start when the lit-up animation that ShowSentence(1) plays begins.
                    _litUpAnimation.Started += (sender, args) => _sentenceStars.Play();
                    StateManager.WaitFor(ShowSentence(1));
                    break;
                case 4:
                    // When the sequence ends, the sentence and the animation are cleared only if
                    // another round follows; after the fifth round they stay on screen into Fin.
                    _correctAnswerSequence.Stopped += (sender, args) =>
                    {
                        if (_timesThru < 5)
                        {
                            _correctSentence.Visible = false;
                            _litUpAnimation.Dispose();
                        }
                        _sentenceSparks.Stop();
                        _whiteFlash.Dispose();
                    };
                    StateManager.WaitFor(AudioManager.Play(_correctAnswerSequence));
                    break;
                // Builds the next round with its text visible, indexed by the already advanced
                // _timesThru; after the fifth round it jumps straight to the state change.
                case 5:
                    if (_timesThru < 5)
                    {
                        _thePointCards = SetTheCards(true);
                        _reasonCard = SetTheReason(true);
                    }
                    else
                        StateManager.GoToInteraction(7);
                    break;
                // Places the new cards and clears the pairing and the wrong-try count, so the next
                // round starts fresh.
                case 6:
                    PlaceTheCards(false);
                    PlaceTheCards(true);
                    _lastTouchedCard = new PointCard();
                    _timesIncorrect = 0;
                    break;
                case 7:
                    StateManager.GoToState(_timesThru < 5
                        ? PlayState
                        : FinState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        [State(IncorrectState)]
        public void Incorrect_State4()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Wrong-answer media is created on the first miss of each round, since
                    // _timesIncorrect is reset per round.
                    if (_timesIncorrect == 0)
                    {
                        _wrongAudio = InitializeAudio("Wrong", AudioType.Vo);
                        _incorrectSFX = InitializeAudio("Incorrect_SFX", AudioType.Sfx);
                    }
                    _timesIncorrect++;
                    // The flip animation is built from the missed card before input is disabled.
                    // The miss is logged, and only the first two misses of a round count toward
                    // _quesPoss.
                    _cardFlip = SetCardFlip(_lastTouchedCard);
                    DisableUserInput(true);
                    _choiceOrder.Add(_lastTouchedCard);
                    if (_timesIncorrect <= 2)
                        _quesPoss++;
                    break;
                case 1:
                    // When the wrong clip starts, the missed card is hidden behind the flip
                    // animation, which plays the incorrect sound as it begins and is disposed when
                    // the clip stops. Meanwhile the card's text fades out over 500 ms.
                    _wrongAudio.Started += (sender, audioEventArgse) =>
                    {
                        _lastTouchedCard.TheCard.Visible = false;
                        _cardFlip.Visible = true;
                        _cardFlip.Play(true);
                    };
                    _cardFlip.Started += (sender, args) => AudioManager.PlaySfx(_incorrectSFX);
                    _wrongAudio.Stopped += (sender, args) => _cardFlip.Dispose();
                    StateManager.WaitFor(_lastTouchedCard.TheText.FadeOut(500));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_wrongAudio));
                    break;
                case 3:
                    // Clears the pairing so the next drag starts with no touched card.
                    _lastTouchedCard = new PointCard();
                    break;
                case 4:
                    // Play is re-entered from step 0; because _timesIncorrect is now nonzero, it
                    // skips ahead to rehooking the press handlers.
                    StateManager.GoToState(PlayState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        [State(FinState)]
        public void Fin_State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Loads the closing clips and hides the progress dots.
                    _greatJobAudio = InitializeAudio("Finished1", AudioType.Vo);
                    _wayToLightUpAudio = InitializeAudio("Finished2", AudioType.Vo);
                    _letsGoAudio = InitializeAudio("lets_go", AudioType.Vo);
                    _progressBar.Hide();
                    break;
                case 1:
                    // Reports one skill entry, keyed by the first data entry's skill, with the
                    // score pair cast to short and the answer history attached; Add throws if that
                    // key is already present.
                    _skillDict.Add(_leData[0].Skill, new ActivityPercentageData
                    {
                        NumCorrect = (short) _quesCor,
                        NumPossible = (short) _quesPoss,
                        Responses = SetResponses(_choiceOrder)
                    });
                    // Keeps LetsGo disabled while the closing clips play.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_greatJobAudio,
                        _wayToLightUpAudio)));
                    break;
                case 2:
                    // Submits the scores and makes LetsGo flash only while the final clip plays.
                    SetPercentageScoresData(_skillDict);
                    _letsGoAudio.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
                    _letsGoAudio.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGo);
                    break;
                case 3:
                    _progressBar.Dispose();
                    NavBar.LegacyShow(false, false);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGoAudio));
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        /// <summary>
        /// Sets the star emitter below the sentence and above the cards.
        /// </summary>
        private void PlaceTheStars(IParticleSystem theStars)
        {
            theStars.Location = new Point(400, 650);
            theStars.ZIndex = 5;
        }
        /// <summary>
        /// Places a hidden card-flip animation over the missed card. When the point card itself was
        /// dragged, _lastTouchPoint holds its center, giving x = 456 - X and y = Y - 139; for
        /// example, a center of (250, 300) puts it at (206, 161). When the reason card was dragged,
        /// only the missed card's origin row is used: x = -40 and y = origin Y - 135.
        /// </summary>
        private IAnimation SetCardFlip(PointCard cardToFlip)
        {
            var flipAnimation = InitializeAnimation("card_flip");
            flipAnimation.ZIndex = 2;
            flipAnimation.Visible = false;

            if (_selectedCard.TheCard == _lastTouchedCard.TheCard)
            {
                var xDist = _lastTouchPoint.X - 456;
                var theX = 0 - xDist;
                flipAnimation.Location = new Point(theX, _lastTouchPoint.Y - 139);
            }
            else
            {
                flipAnimation.Location = new Point(-40, cardToFlip.OriginPoint.Y - 135);
            }
            return flipAnimation;
        }
        /// <summary>
        /// Starts the visual steps of a correct answer and returns their wait events. Stage 0
        /// slides the reason card next to the paired point. Stage 1 clears the cards behind a white
        /// flash and fades in the sentence with the lit-up animation. Stage 2 replays the animation
        /// alone.
        /// </summary>
        private WaitEvent[] ShowSentence(int eventStage)
        {
            var waitArray = new List<WaitEvent>();
            switch (eventStage)
            {
                case 0:
                {
                    double theMove = 0;
                    // Subtracting diffY from the reason card's Y lands it on the paired card's
                    // row.
                    var diffY = _reasonCard.TheCard.Location.Y - _lastTouchedCard.TheCard.Location.Y;
                    if (_selectedCard.TheCard == _reasonCard.TheCard)
                    {
                        // When the reason card was dragged, subtracting theMove leaves its X at
                        // exactly the paired card's TrigBox X plus half that card's width.
                        theMove = _reasonCard.TheCard.Location.X -
                                  (_lastTouchedCard.TrigBox.Location.X + (_lastTouchedCard.TheCard.Width / 2));
                        waitArray.Add(_reasonCard.TheCard.MoveTo(
                            new Point(_reasonCard.TheCard.Location.X - theMove,
                                _reasonCard.TheCard.Location.Y - diffY), 500, EaseType.none, 0));
                    }
                    else
                    {
                        // Otherwise the gap between the reason card's X and the paired card's X
                        // plus width is taken as a positive amount, and the reason card moves left
                        // by it. For example, a reason X of 700, a point X of 330 and a width of
                        // 300 give a move of 70 and a final X of 630.
                        theMove = _reasonCard.TheCard.Location.X -
                                  (_lastTouchedCard.TheCard.Location.X + _lastTouchedCard.TheCard.Width);
                        if (theMove < 0)
                        {
                            theMove *= -1;
                        }
                        waitArray.Add(_reasonCard.TheCard.MoveTo(
                            new Point(_reasonCard.TheCard.Location.X - theMove,
                                _reasonCard.TheCard.Location.Y - diffY), 500, EaseType.none, 0));
                    }
                    break;
                }
                case 1:
                {
                    // The flash covers an 800 by 600 area. All cards are disposed here, so later
                    // steps must not touch them until SetTheCards rebuilds the round.
                    _whiteFlash = InitializeRectangleSprite(new Rect(0, 0, 800, 600));
                    _litUpAnimation.Location = Point.Origin;
                    _whiteFlash.SetColor(Colors.White);
                    _whiteFlash.Visible = false;
                    foreach (PointCard theCard in _thePointCards)
                    {
                        theCard.TheCard.Dispose();
                        theCard.TheText.Dispose();
                        theCard.TrigBox.Dispose();
                    }
                    _reasonCard.TheCard.Dispose();
                    _reasonCard.TheText.Dispose();
                    // In the first round the sentence was already set in Intro; later rounds
                    // rebuild it from the reason and the paired point.
                    if (_timesThru > 1)
                    {
                        _correctSentence.SetText(GetSentence(_reasonCard, _lastTouchedCard));
                    }
                    // Centers the sparks on the sentence.
                    _sentenceSparks.Location = new Point(_correctSentence.Location.X + (_correctSentence.Width / 2),
                        _correctSentence.Location.Y + (_correctSentence.Height / 2));
                    _correctSentence.FontSize = 28;
                    _correctSentence.Visible = true;
                    _whiteFlash.ZIndex = 4;
                    _whiteFlash.Visible = true;
                    // The flash fades out while the sentence fades in over the same 3000 ms, with
                    // the sparks layered below the sentence.
                    waitArray.Add(_whiteFlash.FadeOut(3000));
                    waitArray.Add(_correctSentence.FadeIn(3000));
                    _sentenceSparks.ZIndex = 2;
                    _correctSentence.ZIndex = 3;
                    _sentenceSparks.Play();
                    _litUpAnimation.Visible = true;
                    waitArray.Add(_litUpAnimation.Play(true));
                    break;
                }
                case 2 :
                {
                    _correctSentence.ZIndex = 2;
                    _litUpAnimation.Visible = true;
                    waitArray.Add(_litUpAnimation.Play(true));
                    break;
                }
            }
            return waitArray.ToArray();
        }
        /// <summary>
        /// Demonstrates a drag. A random point card is raised and highlighted, and the other two
        /// are dimmed to half opacity with their glows and strips hidden. The chosen card then
        /// slides over 760 ms to 300 px left of the reason card's center, on the same row. Intro
        /// step 5 restores all three cards.
        /// </summary>
        private WaitEvent TutorialMovement()
        {
            int chosenCard = Random(0, 3);
            _thePointCards[chosenCard].TheCard.ZIndex = 2;
            HighlightableHelperMethods.Highlight(_thePointCards[chosenCard].TheCard);
            foreach (var card in _thePointCards)
            {
                if (card.TheCard != _thePointCards[chosenCard].TheCard)
                {
                    card.TrigBox.Visible = false;
                    card.TheCard.Opacity = .5;
                    card.Glow.Opacity = 0;
                }
            }
            var theMove =
                _thePointCards[chosenCard].TheCard.MoveTo(
                    new Point(_reasonCard.TheCard.Location.X - 300, _reasonCard.TheCard.Location.Y), 760, EaseType.none,
                    0);
            return theMove;
        }
        /// <summary>
        /// Joins the point text and the reason text with a space. For data set "1" the point's last
        /// character is dropped first, so "Dogs run." becomes "Dogs run"; an empty point text would
        /// make Remove throw.
        /// </summary>
        private string GetSentence(PointCard theReason, PointCard thePoint)
        {
            var firstThought = thePoint.TheText.GetText();
            var secondThought = theReason.TheText.GetText();
            if (_leData[0].Dataset == 1.ToString())
            {
                int lesSize = firstThought.Length;
                firstThought = firstThought.Remove(lesSize - 1);
            }
            return firstThought + " " + secondThought;
        }
        /// <summary>
        /// Turns the answer history into numbered attempts. The attempt number rises with each
        /// entry and resets after a correct card, which also advances the question number; the
        /// response is the card's Index plus one. Example: wrong card 2, then correct card 0, then
        /// correct card 0 give (question 1, attempt 1, response 3), (question 1, attempt 2,
        /// response 1) and (question 2, attempt 1, response 1).
        /// </summary>
        private List<ActivityQuestionInfo> SetResponses(List<PointCard> responseList)
        {
            var responses = new List<ActivityQuestionInfo>();
            int qNum = 1;
            int attmpNum = 0;
            for (int response = 0; response < responseList.Count; response++)
            {
                attmpNum++;
                responses.Add(new ActivityQuestionInfo()
                {
                    AttemptNumber = (short)attmpNum,
                    QuestionNumber = (short)qNum,
                    Response = (short)((int)responseList[response].TheCard.Vars["Index"] + 1)
                });
                if (responseList[response].Correct)
                {
                    qNum++;
                    attmpNum = 0;
                }
            }
            return responses;
        }
        /// <summary>
        /// Judges a release that glowed enough. A dragged point card becomes the pairing, while a
        /// dragged reason card keeps the pairing found by the collision check. A correct pairing
        /// goes to Correct. Otherwise the touch point is saved for the flip animation, and the
        /// dragged card is reset before going to Incorrect.
        /// </summary>
        private void AnswerHandler(PointCard cardSelected)
        {
            if (cardSelected.TheCard != _reasonCard.TheCard)
            {
                _lastTouchedCard = cardSelected;
            }
            if (_lastTouchedCard.Correct)
            {
                StateManager.GoToState(CorrectState);
            }
            else
            {
                _lastTouchPoint = cardSelected.TheCard.Location;
                if (cardSelected.TheCard == _lastTouchedCard.TheCard)
                {
                    // A wrong point card that was dragged is taken out of play: its strip and the
                    // card are disabled, so it cannot be paired again this round.
                    HighlightableHelperMethods.Unhighlight(cardSelected.TheCard);
                    _reasonCard.Glow.Opacity = 0;
                    cardSelected.TheCard.ZIndex = 1;
                    cardSelected.TrigBox.Disable();
                    cardSelected.TrigBox.Visible = false;
                    cardSelected.TheCard.Disable();
                    StateManager.GoToState(IncorrectState);
                }
                else
                {
                    // When the reason card was dragged onto a wrong point, only the reason card
                    // snaps back, and that point's strip is disabled.
                    _reasonCard.TheCard.Location = _reasonCard.OriginPoint;
                    _reasonCard.Glow.Opacity = 0;
                    HighlightableHelperMethods.Unhighlight(_reasonCard.TheCard);
                    _reasonCard.TheCard.ZIndex = 1;
                    _lastTouchedCard.TrigBox.Disable();
                    StateManager.GoToState(IncorrectState);
                }
            }
        }
        /// <summary>
        /// Handles the first release after a press. Below a reason glow of 0.8, the dragged card
        /// snaps back to its origin with its glows cleared; at 0.8 or more, the glow sound is cut
        /// and the release is judged. Afterwards, other still-enabled point cards return to full
        /// opacity with glows and strips hidden, undoing the dimming applied during a point drag.
        /// </summary>
        private void Card_PressEnded(object sender, PressEventArgs e)
        {
            if (_selectedCard.TheCard != null)
            {
                if (!_justPressed)
                {
                    _selectedCard.TheCard.Dragging.IsEnabled = false;
                    if (_reasonCard.Glow.Opacity < .8)
                    {
                        _selectedCard.TheCard.Location = _selectedCard.OriginPoint;
                        HighlightableHelperMethods.Unhighlight(_selectedCard.TheCard);
                        _selectedCard.Glow.Opacity = 0;
                        _reasonCard.Glow.Opacity = 0;
                        _selectedCard.TheCard.ZIndex = 1;
                        if (_lastTouchedCard.TheCard != null)
                        {
                            _lastTouchedCard.Glow.Opacity = 0;
                        }
                        _justPressed = true;
                    }
                    else if (_reasonCard.Glow.Opacity >= .8)
                    {
                        AudioManager.InterruptSfxChannel();
                        AnswerHandler(_selectedCard);
                        _justPressed = true;
                    }
                }
            }
            if (_selectedCard.TheCard != null)
            {
                if (_selectedCard.TheCard != _reasonCard.TheCard)
                {
                    foreach (PointCard theCard in _thePointCards)
                    {
                        if (theCard.TheCard != null && theCard.TheCard.IsEnabled)
                        {
                            if (theCard.TheCard != _selectedCard.TheCard)
                            {
                                theCard.TheCard.Opacity = 1;
                                theCard.Glow.Opacity = 0;
                                theCard.TrigBox.Visible = false;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs on each drag step. It enables dragging and raises and highlights the selected card.
        /// It then sets the glow of the reason card and its partner from their distance and keeps
        /// the card on its own side. Finally it loops the glow sound above 0.8 and updates the
        /// collision pairing.
        /// </summary>
        private void Card_PressMoved(object sender, PressEventArgs e)
        {
            double diffX;
            double diffY;
            double totalDiff;
            if (_selectedCard.TheCard != null)
            {
                _selectedCard.TheCard.Dragging.IsEnabled = true;
                HighlightableHelperMethods.Highlight(_selectedCard.TheCard);
                _selectedCard.TheCard.ZIndex = 2;

                if (_selectedCard.TheCard == _reasonCard.TheCard)
                {
                    if (_lastTouchedCard.TheCard != null && _lastTouchedCard.TheCard.Visible)
                    {
                        // Locations are centers, because RegPoint is set to the middle. So diffX
                        // is the gap from the partner's right edge to the reason card's left edge,
                        // in hundreds of pixels, and diffY is the vertical offset in the same
                        // unit.
                        diffX = (_reasonCard.TheCard.Location.X -
                                 (_reasonCard.TheCard.Width / 2) -
                                 (_lastTouchedCard.TheCard.Location.X + (_lastTouchedCard.TheCard.Width / 2))) /
                                100;
                        diffY = (_reasonCard.TheCard.Location.Y - _lastTouchedCard.TheCard.Location.Y) / 100;
                        if (diffY < 0)
                        {
                            diffY *= -1;
                        }
                        // totalDiff is clamped to 0.2 to 1.2, so the glow opacity 1.2 - totalDiff
                        // runs from 1 when the cards touch or overlap down to 0 at 120 px apart.
                        // For example, a 30 px gap and a 10 px offset give 0.4 and a glow of 0.8,
                        // which is enough to answer on release but not enough to start the glow
                        // sound.
                        totalDiff = diffX + diffY;
                        if (totalDiff < .2)
                        {
                            totalDiff = .2;
                        }
                        if (totalDiff > 1.2)
                        {
                            totalDiff = 1.2;
                        }
                        _reasonCard.Glow.Opacity = 1.2 - totalDiff;
                        _lastTouchedCard.Glow.Opacity = 1.2 - totalDiff;
                    }
                    // The reason card cannot be dragged left of x 470, and point cards cannot go
                    // right of x 330.
                    if (_selectedCard.TheCard.Location.X < 470)
                    {
                        _selectedCard.TheCard.Location = new Point(470, _selectedCard.TheCard.Location.Y);
                    }
                }
                else
                {
                    // Same measure as above, with the dragged point card as the partner.
                    diffX = (_reasonCard.TheCard.Location.X -
                             (_reasonCard.TheCard.Width / 2) -
                             (_selectedCard.TheCard.Location.X + (_selectedCard.TheCard.Width / 2))) /
                            100;
                    diffY = (_selectedCard.TheCard.Location.Y - _reasonCard.TheCard.Location.Y) / 100;
                    if (diffY < 0)
                    {
                        diffY *= -1;
                    }
                    totalDiff = diffX + diffY;
                    if (totalDiff < .2)
                    {
                        totalDiff = .2;
                    }
                    if (totalDiff > 1.2)
                    {
                        totalDiff = 1.2;
                    }
                    _reasonCard.Glow.Opacity = 1.2 - totalDiff;
                    _selectedCard.Glow.Opacity = 1.2 - totalDiff;
                    if (_selectedCard.TheCard.Location.X > 330)
                    {
                        _selectedCard.TheCard.Location = new Point(330, _selectedCard.TheCard.Location.Y);
                    }
                }
                if (_reasonCard.Glow.Opacity > .8)
                {
                    AudioManager.PlaySfx(_glowSFX, 1, true);
                }
                else
                {
                    AudioManager.InterruptSfxChannel();
                }
                // The first visible point card whose TrigBox touches the reason card becomes
                // _lastTouchedCard and stays paired while its strip is visible. Strips that are
                // not touching are hidden, which frees the pairing on the next move.
                foreach (PointCard card in _thePointCards)
                {
                    if (card.TheCard != null && card.TheCard.Visible)
                    {
                        if (card.TrigBox.IsCollidingWith(_reasonCard.TheCard))
                        {
                            if (_lastTouchedCard.TheCard == null || !_lastTouchedCard.TrigBox.Visible)
                            {
                                _lastTouchedCard = card;
                                _lastTouchedCard.TrigBox.SetColor(new Color());
                                _lastTouchedCard.TrigBox.Visible = true;
                            }
                        }
                        else
                        {
                            card.TrigBox.SetColor(new Color(0, 0, 0, 0));
                            card.TrigBox.Visible = false;
                        }
                    }
                    // Glows are cleared on every card that is neither paired nor being dragged.
                    if (card.TheCard != _lastTouchedCard.TheCard && card.TheCard != _selectedCard.TheCard)
                    {
                        card.Glow.Opacity = 0;
                    }
                }
            }
            // Contains compares the structs by value, which matches the selected copy to its array
            // element; while a point card is dragged, the others are dimmed to half opacity.
            if (_thePointCards.Contains(_selectedCard))
            {
                foreach (PointCard card in _thePointCards)
                {
                    if (card.TheCard != null)
                    {
                        if (card.TheCard != _selectedCard.TheCard)
                        {
                            card.TrigBox.Visible = false;
                            card.TheCard.Opacity = .5;
                            card.Glow.Opacity = 0;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Identifies the pressed graphic: the reason card by reference, or a point card by the
        /// Index stored in its Vars. It then plays that card's audio and arms the next release.
        /// </summary>
        private void Card_PressBegan(object sender, PressEventArgs e)
        {
            var theCard = (IGraphic) sender;
            if (theCard == _reasonCard.TheCard)
            {
                _selectedCard = _reasonCard;
            }
            else
                _selectedCard = _thePointCards[(int)theCard.Vars["Index"]];
            AudioManager.Play(_selectedCard.TheAudio);
            _justPressed = false;
        }
        /// <summary>
        /// Loads Instruct1 to Instruct5 into indexes 0 to 4.
        /// </summary>
        private IAudio[] SetInstructAudios()
        {
            var instructArry = new List<IAudio>();
            for (int audio = 0; audio < 5; audio++)
            {
                instructArry.Add(InitializeAudio("Instruct" + (audio + 1), AudioType.Vo));
            }
            return instructArry.ToArray();
        }
        /// <summary>
        /// Builds the current round's point cards from _leData[_timesThru].PointList. The array has
        /// three fixed slots, so the list is expected to hold three entries. Entry 0 is always the
        /// correct card, with audio Correct plus the round number; the others use Incorrect plus
        /// their index and the round. Each card gets its highlight, its hidden glow and its text as
        /// children, and stores its array index in Vars for the press handlers.
        /// </summary>
        private PointCard[] SetTheCards(bool showTheText)
        {
            var pointCardArray =  new PointCard[3];
            var tempList = new List<string>(_leData[_timesThru].PointList);
            for (int card = 0; card < tempList.Count; card++)
            {
                if (card == 0)
                {
                    pointCardArray[card].Correct = true;
                    pointCardArray[card].TheAudio = InitializeAudio("Correct" + (_timesThru + 1), AudioType.Vo);
                }
                else
                {
                    pointCardArray[card].Correct = false;
                    pointCardArray[card].TheAudio = InitializeAudio("Incorrect" + card + "_" + (_timesThru + 1), AudioType.Vo);
                }
                pointCardArray[card].TheCard = InitializeGraphic("point_box");
                pointCardArray[card].TheCard.Vars = new Dictionary<string, object> { { "Index", card } };
                var pointHigh = InitializeGraphic("point_box_high", pointCardArray[card].TheCard);
                pointCardArray[card].Glow = InitializeGraphic(_glows[_timesThru], pointCardArray[card].TheCard);
                pointCardArray[card].Glow.Opacity = 0;
                pointCardArray[card].Glow.ZIndex = 2;
                pointCardArray[card].TheText = InitializeText(tempList[card], pointCardArray[card].TheCard);
                pointCardArray[card].TheCard.HighlightSprite = pointHigh;
                // Texts of up to 52 characters start at y 25; longer ones start higher, at y 12.
                pointCardArray[card].TheText.Location = pointCardArray[card].TheText.GetText().Length <= 52
                ? new Point(25, 25)
                : new Point(25, 12);
                pointCardArray[card].TheText.Width = 250;
                pointCardArray[card].TheText.ZIndex = 2;
            }
            if (!showTheText)
            {
                foreach (PointCard theText in pointCardArray)
                {
                    theText.TheText.Visible = false;
                }
            }
            // Resets the free slots so PlaceTheCards can choose from all three.
            _originList = new List<Point>(_originalOriginPoints);
            return pointCardArray;
        }
        /// <summary>
        /// Builds the round's reason card the same way, from _leData[_timesThru].Reason with audio
        /// Reason plus the round number. It has no Index or TrigBox, and its text starts higher
        /// only when it is longer than 55 characters.
        /// </summary>
        private PointCard SetTheReason(bool showTheTxt)
        {
            PointCard reasonThought;
            reasonThought = new PointCard();
            reasonThought.TheCard = InitializeGraphic("point_box");
            var reasonHigh = InitializeGraphic("point_box_high", reasonThought.TheCard);
            reasonThought.Glow = InitializeGraphic(_glows[_timesThru], reasonThought.TheCard);
            reasonThought.Glow.Opacity = 0;
            reasonThought.Glow.ZIndex = 2;
            reasonThought.TheCard.HighlightSprite = reasonHigh;
            reasonThought.TheText = InitializeText(_leData[_timesThru].Reason, reasonThought.TheCard);
            reasonThought.TheText.Location = reasonThought.TheText.GetText().Length <= 55
            ? new Point(25, 25)
            : new Point(25, 12);
            reasonThought.TheText.Width = 250;
            reasonThought.TheText.ZIndex = 2;
            reasonThought.TheAudio = InitializeAudio("Reason" + (_timesThru + 1), AudioType.Vo);
            if (!showTheTxt)
            {
                reasonThought.TheText.Visible = false;
            }
            return reasonThought;
        }
        /// <summary>
        /// Lays out the cards. Each point card takes a random free slot, which is removed from
        /// _originList so no two cards share one. With RegPoint at the center, the slot becomes the
        /// card's top-left corner: slot (2, 52) and a 300 by 150 card give a location of (152,
        /// 127), which is saved as OriginPoint.
        /// </summary>
        private void PlaceTheCards(bool isReason)
        {
            if (!isReason)
            {
                for(int theCard = 0; theCard < _thePointCards.Length; theCard++)
                {
                    _thePointCards[theCard].TheText.FontSize = 28;
                    var theWord = _thePointCards[theCard].TheCard;
                    var chosenPoint = Random(0, _originList.Count);
                    theWord.RegPoint = new Point(theWord.Width / 2, theWord.Height / 2);
                    theWord.Location = new Point(_originList[chosenPoint].X + theWord.RegPoint.X,_originList[chosenPoint].Y + theWord.RegPoint.Y);
                    _thePointCards[theCard].OriginPoint = theWord.Location;
                    _originList.RemoveAt(chosenPoint);
                    // The pairing strip is a transparent child starting 310 px into the card and a
                    // quarter of the card's height down, 180 px wide and a tenth of the height
                    // tall.
                    _thePointCards[theCard].TrigBox =
                        InitializeRectangleSprite(new Rect(310, theWord.Height/4, 180, theWord.Height/10),theWord);
                    _thePointCards[theCard].TrigBox.SetColor(new Color(0, 0, 0, 0));
                    _thePointCards[theCard].Glow.Location = new Point(theWord.Width - 30, -2);
                }
                _originList = new List<Point>(_originalOriginPoints);
            }
            else
            {
                // The reason card and its highlight are mirrored, and the card is placed 480 px
                // from the left on the middle slot's row. Its glow goes to (-10, -2), whereas
                // point glows sit at width minus 30.
                _reasonCard.TheCard.FlipHorizontally();
                _reasonCard.TheCard.HighlightSprite.FlipHorizontally();
                _reasonCard.TheText.FontSize = 28;
                var reason = _reasonCard.TheCard;
                reason.RegPoint = new Point(reason.Width/2, reason.Height/2);
                reason.Location = new Point(480 + reason.RegPoint.X, _originalOriginPoints[1].Y + reason.RegPoint.Y);
                _reasonCard.OriginPoint = reason.Location;
                _reasonCard.Glow.Location = new Point(-10, -2);
            }
        }
    }
}
