using System.Collections.Generic;
using SelvoVel.CognadosIntroduccion;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.CognadosIntroduccion
{
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.ActivityBrowser)]
    [ProductFeature(Product.LanvaniaSpanish)]
    public class CognadosIntroduccion : Activity
    {
        #region States

        /// <summary>
        /// State ids for the [State] methods below; every move between them goes through
        /// StateManager.GoToState, and each method switches on the interaction it is at.
        /// </summary>
        protected const int Intro = 1;
        protected const int Demo = 2;
        protected const int Play = 3;
        protected const int FlippedCard = 4;
        protected const int Correct = 5;
        protected const int Incorrect = 6;
        protected const int Shuffle = 7;
        protected const int Transition = 8;
        protected const int Review = 9;
        protected const int End = 10;
        /// <summary>
        /// Served by PlayCardAudio_State, entered from the press handlers of the End screen's four
        /// areas.
        /// </summary>
        protected const int PlayEndCardAudio = 11;

        #endregion

        #region Private Fields

        /// <summary>
        /// The dataset's cognates, read by index 0 to 3 throughout, so the dataset must supply at
        /// least four.
        /// </summary>
        readonly CognadosIntroduccionDatasetData _data;

        #region Card Background Visuals

        /// <summary>
        /// _background1 sits behind the card game, _background2 behind the End screen and
        /// _background3 behind Review; _background3 is created only when Review runs.
        /// </summary>
        IGraphic _background1;
        IGraphic _background2;
        IGraphic _background3;
        /// <summary>
        /// _splashScreen covers the cards during the title and is disposed in Intro interaction 5;
        /// _cursor lives only during Demo.
        /// </summary>
        IGraphic _splashScreen;
        IGraphic _cursor;

        #endregion

        #region Images

        /// <summary>
        /// The four cognate pictures of the End screen; bottom left shows cognate 3 and bottom
        /// right cognate 2 (see InitEnd).
        /// </summary>
        IGraphic _topRightGraphic;
        IGraphic _topLeftGraphic;
        IGraphic _bottomRightGraphic;
        IGraphic _bottomLeftGraphic;

        #endregion

        #region Text

        // English Text //

        IText _topRightTextEng;
        /// <summary>
        /// The top-left pair is created in InitReview when Review runs, otherwise in InitEnd; the
        /// other six are created in InitEnd.
        /// </summary>
        IText _topLeftTextEng;
        IText _bottomRightTextEng;
        IText _bottomLeftTextEng;

        // Spanish Text //

        IText _topRightTextSp;
        IText _topLeftTextSp;
        IText _bottomRightTextSp;
        IText _bottomLeftTextSp;

        #endregion

        #region Audio

        // English Audio //

        IAudio _topLeftAudioEng;
        /// <summary>
        /// End-screen word audios, played by PlayCardAudio_State: Spanish first, then English.
        /// </summary>
        IAudio _topRightAudioEng;
        IAudio _bottomLeftAudioEng;
        IAudio _bottomRightAudioEng;

        // Spanish audio //

        IAudio _topLeftAudioSp;
        IAudio _topRightAudioSp;
        IAudio _bottomLeftAudioSp;
        IAudio _bottomRightAudioSp;

        // Introduction //

        IAudio _title;
        /// <summary>
        /// Created in groups as the states need them: 1 to 3 in Intro, 4 to 7 in Transition, 8 and
        /// 9 in Review, 10 to 12 in End.
        /// </summary>
        IAudio _instruct1;
        IAudio _instruct2;
        IAudio _instruct3;
        IAudio _instruct4;
        IAudio _instruct5;
        IAudio _instruct6;
        IAudio _instruct7;
        IAudio _instruct8;
        IAudio _instruct9;

        /// <summary>
        /// _instruct10 is followed by _letsGo as the End screen's instruction; the name of _letsGo
        /// is what the audio handlers watch to make the Let's Go button flash.
        /// </summary>
        IAudio _instruct10;
        IAudio _instruct11;
        IAudio _instruct12;

        IAudio _letsGo;
        IAudio _correct;
        IAudio _incorrect;
        #endregion

        #region Flash objects

        #region Cards

        /// <summary>
        /// Cards ending in 1 show the Spanish word and cards ending in 2 the English word of the
        /// same cognate; _flippedCard is the card whose back was pressed last.
        /// </summary>
        Card _cardA1, _cardA2, _cardB1, _cardB2, _cardC1, _cardC2, _cardD1, _cardD2, _flippedCard;
        /// <summary>
        /// Read-only accessors that give a subclass the cards and the End screen's press areas.
        /// </summary>
        protected Card test_cardA1 { get { return _cardA1; } }
        protected Card test_cardA2 { get { return _cardA2; } }
        protected Card test_cardB1 { get { return _cardB1; } }
        protected Card test_cardB2 { get { return _cardB2; } }
        protected Card test_cardC1 { get { return _cardC1; } }
        protected Card test_cardC2 { get { return _cardC2; } }
        protected Card test_cardD1 { get { return _cardD1; } }
        protected Card test_cardD2 { get { return _cardD2; } }

        /// <summary>
        /// _flipCount counts the flips of the current attempt (0, 1 or 2) and _flipValue adds up
        /// the values of the flipped cards; both are reset in Play interaction 1. _round is 1 until
        /// Transition sets it to 2.
        /// </summary>
        int _flipCount = 0;
        int _flipValue = 0;
        int _round = 1;

        #endregion

        #region Card Positions & Location

        /// <summary>
        /// Two rows of four card slots, the top row at y 202 and the bottom at y 361, with columns
        /// 192 apart (25, 217, 409, 601).
        /// </summary>
        readonly Point _top1 = new Point(25, 202);
        readonly Point _top2 = new Point(217, 202);
        readonly Point _top3 = new Point(409, 202);
        readonly Point _top4 = new Point(601, 202);
        readonly Point _bottom1 = new Point(25, 361);
        readonly Point _bottom2 = new Point(217, 361);
        readonly Point _bottom3 = new Point(409, 361);
        readonly Point _bottom4 = new Point(601, 361);
        /// <summary>
        /// Far off screen, where Transition parks the side cards between rounds.
        /// </summary>
        readonly Point _hidePoint = new Point(-1000, -1000);

        /// <summary>
        /// The eight slots in layout order, filled in InitIntro; RandomizeCards shuffles this list
        /// in place each round and gives each card one entry.
        /// </summary>
        readonly List<Point> _cardLocations = new List<Point>();
        #endregion

        #region Side Cards

        /// <summary>
        /// Matched pairs show up as side cards on a row at y 14, in the order they were found;
        /// _sidePointIter is the next free slot there and also the number of matches made so far
        /// this round.
        /// </summary>
        SideCard _sideCardA, _sideCardB, _sideCardC, _sideCardD;
        readonly List<Point> _sidePoints = new List<Point>();
        int _sidePointIter = 0;

        #endregion

        #region End Card Rectangles

        /// <summary>
        /// The End screen's four press areas, in order top left, top right, bottom left, bottom
        /// right; _clickedRectangle holds the index of the one pressed last.
        /// </summary>
        readonly List<IRectangleSprite> _clickableRectangles = new List<IRectangleSprite>();
        protected List<IRectangleSprite> test_clickableRectangles { get { return _clickableRectangles; } }
        int _clickedRectangle = 0;

        #endregion
        #endregion
        #endregion

        #region CTOR

        /// <summary>
        /// The base constructor has set DataSet by the time the body runs, so the cognates read
        /// here belong to the dataset being loaded.
        /// </summary>
        public CognadosIntroduccion(ActivityDependencies dependencies)
            : base(dependencies)
        {
            _data = new CognadosIntroduccionDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        #endregion

        #region States

        /// <summary>
        /// Interaction 0 only creates the sprites and audio; because InitializeGraphic and
        /// InitializeAudio add download waits by default, interaction 1 places them only after
        /// their media has arrived.
        /// </summary>
        [State(Intro)]
        public void Intro_State()
        {
            // Interactions 2 and 3 run in order: the title finishes, the splash fades over half a
            // second, and then the first instruction plays to its end.
            switch (StateManager.Interaction)
            {
                case 0:
                    NavBar.LegacyHide();
                    InitIntro();
                    InitIntroAudio();
                    InitCards();
                    break;
                case 1:
                    SetUpIntro();
                    SetUpCards();
                    SetCardAudios();
                    StateManager.WaitFor(AudioManager.Play(_title));
                    break;
                case 2:
                    StateManager.WaitFor(_splashScreen.FadeOut(500));
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
                    break;
                case 4:
                    // Dataset 1 hears this instruction during Demo instead; in other datasets it
                    // is started here without a wait, so interaction 5 follows while it is still
                    // playing.
                    if (DataSet != 1)
                        AudioManager.PlayInstruction(_instruct2);

                    break;
                case 5:
                    // Makes this audio the last instruction for Listen and time-outs in every
                    // dataset, including dataset 1, where Demo plays it next.
                    AudioManager.SetLastInstruction(_instruct2);
                    // Adds the press handlers to the card backs once for the whole activity;
                    // calling it a second time would give every card a second handler.
                    SetFlipCardEvents();
                    _splashScreen.Dispose();
                    // Dataset 1 goes through the demo before the first shuffle; the others shuffle
                    // at once.
                    StateManager.GoToState(DataSet == 1 ? Demo : Shuffle);
                    break;
                // Never reached here, because interaction 5 always leaves the state; in the other
                // states this default keeps the state idle at its last interaction until a press
                // handler or a state change moves it on.
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Demo)]
        public void Demo_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Created in interaction 0, so its download wait holds back interaction 1,
                    // where it is first used.
                    _cursor = InitializeGraphic("CI_cursor");
                    break;

                case 1:
                    // The cursor starts below the screen at (-100, 850) and glides to (360, 290)
                    // over two seconds; only the instruction is waited for, not the move.
                    _cursor.Location = new Point(-100, 850);
                    _cursor.ZIndex = 2;
                    _cursor.MoveTo(new Point(360, 290), 2000);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                    break;

                case 2:
                    // Card B1 turns face up while the cursor starts moving down to the second row
                    // one second later and takes another second; the next instruction starts
                    // without holding the next interaction.
                    StateManager.WaitFor(_cardB1.TurnCardForward(_round));
                    StateManager.WaitFor(_cursor.MoveTo(new Point(360, 450), 1000, offsetInMs: 1000));
                    AudioManager.PlayInstruction(_instruct3);
                    break;

                case 3:
                    // B2 is the English partner of B1, so the demo ends with a matching pair face
                    // up, which stays visible for two seconds.
                    StateManager.WaitFor(_cardB2.TurnCardForward(_round));
                    StateManager.WaitFor(Delay(2000));
                    break;

                case 4:
                    // The cursor is not needed again; FlipCardsBack adds the waits for all eight
                    // cards, so interaction 5 follows after the turns and the one-second delay.
                    _cursor.Dispose();
                    FlipCardsBack();
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 5:
                    // Sets the instruction again before leaving, so Listen replays this one during
                    // play rather than the third demo instruction.
                    AudioManager.SetLastInstruction(_instruct2);
                    StateManager.GoToState(Shuffle);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Play)]
        public void Play_State()
        {
            switch (StateManager.Interaction)
            {
                // Coming back from Correct or Incorrect with two flips made, this polls every 100
                // ms until the second card's word has finished playing; on the first entry from
                // Shuffle, _flipCount is 0 and the check is skipped.
                case 0:
                    if (AudioManager.IsFinished == false && _flipCount == 2)
                    {
                        StateManager.WaitFor(Delay(100));
                        StateManager.GoToInteraction(0);
                    }
                    break;
                case 1:
                    // Starts a new attempt: both counters go back to 0, input comes on with a
                    // 15-second time-out, and every card is turned face down, matched ones
                    // included.
                    _flipValue = 0;
                    _flipCount = 0;
                    EnableUserInput(15000);
                    FlipCardsBack();
                    break;

                // Four matches end a round: round 1 clears the side slot count and moves to
                // Transition; round 2 moves to Review for dataset 1 and to End for the others.
                // With fewer matches the state falls to the default and idles until a card is
                // pressed.
                case 2:
                    if (_sidePointIter == 4 && _round == 1)
                    {
                        _sidePointIter = 0;
                        StateManager.GoToState(Transition);
                    }

                    else if (_sidePointIter == 4 && _round == 2)
                    {
                        var state = DataSet == 1 ? Review : End;
                        StateManager.GoToState(state);
                    }

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Shuffle)]
        public void Shuffle_State()
        {
            // Each of the first three interactions moves all eight card backs to a new arrangement
            // over 500 ms and waits for every move, so the arrangements follow one after another.
            // The first swaps the two rows of each column, the second swaps neighbouring columns
            // and the third mixes rows and columns.
            switch (StateManager.Interaction)
            {
                // First Shuffle
                case 0:
                    StateManager.WaitFor(_cardA1.CardBack.MoveTo(_bottom1, 500));
                    StateManager.WaitFor(_cardA2.CardBack.MoveTo(_top1, 500));
                    StateManager.WaitFor(_cardB1.CardBack.MoveTo(_bottom2, 500));
                    StateManager.WaitFor(_cardB2.CardBack.MoveTo(_top2, 500));
                    StateManager.WaitFor(_cardC1.CardBack.MoveTo(_bottom3, 500));
                    StateManager.WaitFor(_cardC2.CardBack.MoveTo(_top3, 500));
                    StateManager.WaitFor(_cardD1.CardBack.MoveTo(_bottom4, 500));
                    StateManager.WaitFor(_cardD2.CardBack.MoveTo(_top4, 500));
                    break;

                // Second Shuffle
                case 1:
                    StateManager.WaitFor(_cardA1.CardBack.MoveTo(_bottom2, 500));
                    StateManager.WaitFor(_cardA2.CardBack.MoveTo(_top2, 500));
                    StateManager.WaitFor(_cardB1.CardBack.MoveTo(_bottom1, 500));
                    StateManager.WaitFor(_cardB2.CardBack.MoveTo(_top1, 500));
                    StateManager.WaitFor(_cardC1.CardBack.MoveTo(_bottom4, 500));
                    StateManager.WaitFor(_cardC2.CardBack.MoveTo(_top4, 500));
                    StateManager.WaitFor(_cardD1.CardBack.MoveTo(_bottom3, 500));
                    StateManager.WaitFor(_cardD2.CardBack.MoveTo(_top3, 500));
                    break;

                // Third Shuffle
                case 2:
                    StateManager.WaitFor(_cardA1.CardBack.MoveTo(_bottom3, 500));
                    StateManager.WaitFor(_cardA2.CardBack.MoveTo(_top3, 500));
                    StateManager.WaitFor(_cardB1.CardBack.MoveTo(_top1, 500));
                    StateManager.WaitFor(_cardB2.CardBack.MoveTo(_bottom1, 500));
                    StateManager.WaitFor(_cardC1.CardBack.MoveTo(_top4, 500));
                    StateManager.WaitFor(_cardC2.CardBack.MoveTo(_bottom4, 500));
                    StateManager.WaitFor(_cardD1.CardBack.MoveTo(_bottom2, 500));
                    StateManager.WaitFor(_cardD2.CardBack.MoveTo(_top2, 500));
                    break;

                // Enable Cards
                case 3:
                    // Card flipping is turned on only after the three arrangements have finished.
                    EnableCards();
                    break;

                case 4:
                    // The animation moves only the card backs; here the whole cards take their
                    // real places from the shuffled slot list, one slot each.
                    RandomizeCards();
                    StateManager.GoToState(Play);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Correct)]
        public void Correct_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached only after a second flip, so the wait keeps both matching cards face
                    // up for a second before they leave.
                    DisableUserInput();
                    if (_flipCount > 1) StateManager.WaitFor(Delay(1000));
                    break;

                case 1:
                    _flippedCard.Unhighlight();
                    AudioManager.PlaySfx(_correct, 0.5f);
                    // Removes the matched pair from the board and shows its side card in the next
                    // slot; Play then counts the match through _sidePointIter.
                    SetCorrectCardOnSide();
                    break;

                case 2:
                    StateManager.GoToState(Play);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Incorrect)]
        public void Incorrect_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // As in Correct, the two wrong cards stay face up for a second; Play
                    // interaction 1 turns them back.
                    DisableUserInput();
                    if (_flipCount > 1) StateManager.WaitFor(Delay(1000));
                    break;

                case 1:
                    AudioManager.PlaySfx(_incorrect, 0.5f);
                    break;

                case 2:
                    StateManager.GoToState(Play);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Transition)]
        public void Transition_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Side cards are parked off screen and all eight cards turn face up; the
                    // transition audio is created here, so its download waits join the 600 ms
                    // delay before interaction 1.
                    DisableUserInput();

                    // Hide Side Cards
                    _sideCardA.SetLocation(_hidePoint);
                    _sideCardB.SetLocation(_hidePoint);
                    _sideCardC.SetLocation(_hidePoint);
                    _sideCardD.SetLocation(_hidePoint);

                    // Reset Cards
                    StateManager.WaitFor(_cardA1.TurnCardForward(round: _round));
                    StateManager.WaitFor(_cardA2.TurnCardForward(round: _round));
                    StateManager.WaitFor(_cardB1.TurnCardForward(round: _round));
                    StateManager.WaitFor(_cardB2.TurnCardForward(round: _round));
                    StateManager.WaitFor(_cardC1.TurnCardForward(round: _round));
                    StateManager.WaitFor(_cardC2.TurnCardForward(round: _round));
                    StateManager.WaitFor(_cardD1.TurnCardForward(round: _round));
                    StateManager.WaitFor(_cardD2.TurnCardForward(round: _round));

                    // Init Audio
                    InitTransAudio();
                    StateManager.WaitFor(Delay(600));
                    break;

                case 1:
                    // Move Cards Alternately
                    _cardA1.SetLocation(_top1);
                    _cardA2.SetLocation(_top2);
                    _cardB1.SetLocation(_top3);
                    _cardB2.SetLocation(_top4);
                    _cardC1.SetLocation(_bottom1);
                    _cardC2.SetLocation(_bottom2);
                    _cardD1.SetLocation(_bottom3);
                    _cardD2.SetLocation(_bottom4);
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct4, _instruct5)));
                    break;

                // Timer
                case 2:
                    // This instruction is not waited for; only the one-second delay holds the next
                    // interaction.
                    AudioManager.Play(_instruct6);
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 3:
                    // Remove Picture
                    StateManager.WaitFor(_cardA1.RemovePicture());
                    StateManager.WaitFor(_cardA2.RemovePicture());
                    StateManager.WaitFor(_cardB1.RemovePicture());
                    StateManager.WaitFor(_cardB2.RemovePicture());
                    StateManager.WaitFor(_cardC1.RemovePicture());
                    StateManager.WaitFor(_cardC2.RemovePicture());
                    StateManager.WaitFor(_cardD1.RemovePicture());
                    StateManager.WaitFor(_cardD2.RemovePicture());
                    // After the pictures are gone, the cards stay face up with words only for two
                    // and a half seconds before they turn over.
                    StateManager.WaitFor(Delay(2500));
                    break;

                case 4:
                    // Flip Cards to Back
                    StateManager.WaitFor(_cardA1.TurnCardBack());
                    StateManager.WaitFor(_cardA2.TurnCardBack());
                    StateManager.WaitFor(_cardB1.TurnCardBack());
                    StateManager.WaitFor(_cardB2.TurnCardBack());
                    StateManager.WaitFor(_cardC1.TurnCardBack());
                    StateManager.WaitFor(_cardC2.TurnCardBack());
                    StateManager.WaitFor(_cardD1.TurnCardBack());
                    StateManager.WaitFor(_cardD2.TurnCardBack());

                    // Reset
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 5:
                    // Stack Cards
                    _cardA1.SetLocation(_top1);
                    _cardA2.SetLocation(_bottom1);
                    _cardB1.SetLocation(_top2);
                    _cardB2.SetLocation(_bottom2);
                    _cardC1.SetLocation(_top3);
                    _cardC2.SetLocation(_bottom3);
                    _cardD1.SetLocation(_top4);
                    _cardD2.SetLocation(_bottom4);
                    break;

                case 6:
                    // Set Side Cart back face to English Text
                    _sideCardA.SetForNextRound();
                    _sideCardB.SetForNextRound();
                    _sideCardC.SetForNextRound();
                    _sideCardD.SetForNextRound();
                    break;

                case 7:
                    // Set before the reshuffle, so every card turned in round 2 gets round 2 in
                    // TurnCardForward.
                    _round = 2;
                    StateManager.GoToState(Shuffle);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FlippedCard)]
        public void FlippedCard_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off while the card turns; the card's value is added to the
                    // attempt and the flip is counted. Example: pressing A1 first gives _flipCount
                    // 1 and _flipValue 2.
                    UserInput.Disable();
                    _flippedCard.UserFlippedCard();
                    _flipValue += _flippedCard.Value;
                    _flipCount++;
                    StateManager.WaitFor(_flippedCard.TurnCardForward(round: _round));
                    break;
                case 1:
                    // On the second flip this polls every 100 ms until the first card's word has
                    // finished, so the two words do not overlap.
                    if (AudioManager.IsFinished == false && _flipCount == 2)
                    {
                        StateManager.WaitFor(Delay(100));
                        StateManager.GoToInteraction(1);
                    }
                    break;
                case 2:
                    // The card's word, set through SetCardAudios, starts without a wait, so
                    // interaction 3 follows while it plays.
                    UserInput.Enable();
                    AudioManager.Play(_flippedCard.Audio);
                    break;
                case 3:
                    // A pair adds up to twice its value: A gives 4, B 6, C 14, D 30. A mixed
                    // attempt can't reach these sums: A1 plus B2 gives 2 + 3 = 5, and the other
                    // mixes give 9, 17, 10, 18 and 22. After the first flip the state falls to the
                    // default and waits for the second press.
                    if (_flipCount == 2)
                    {
                        if (_flipValue == 4 || _flipValue == 6 || _flipValue == 14 || _flipValue == 30)
                        {
                            StateManager.GoToState(Correct);
                        }
                        else
                        {
                            StateManager.GoToState(Incorrect);
                        }
                    }

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Review)]
        public void Review_State()
        {
            switch (StateManager.Interaction)
            {
                // Init Review
                case 0:
                    // Reached only with dataset 1. The review media is created here, and its
                    // download waits join the delay; _instruct7 was created back in Transition.
                    DisableUserInput();
                    InitReview();
                    InitReviewAudio();
                    AudioManager.Play(_instruct7);
                    StateManager.WaitFor(Delay(1750));
                    break;

                case 1:
                    // The side cards are no longer needed once the review word is set up in the
                    // top-left position.
                    _sideCardA.Dispose();
                    _sideCardB.Dispose();
                    _sideCardC.Dispose();
                    _sideCardD.Dispose();
                    SetUpReview();
                    StateManager.WaitFor(AudioManager.Play(_instruct8));
                    break;
                case 2:
                    // Both words of the first cognate are marked while the last review instruction
                    // plays.
                    _topLeftTextSp.SetColor(203, 3, 221, 255); // Purple
                    _topLeftTextEng.SetColor(203, 3, 221, 255);
                    StateManager.WaitFor(AudioManager.Play(_instruct9));
                    break;
                case 3:
                    // The cards and the game background are released before End builds its own
                    // screen.
                    DisposeCards();
                    StateManager.GoToState(End);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        [State(End)]
        public void End_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Disable User Input
                    DisableUserInput();
                    // The top-left texts already exist after Review, so InitEnd creates them only
                    // when Review was skipped. Datasets 2 and up skipped Review, so they hear
                    // _instruct7 and lose their side cards here instead.
                    InitEndAudio();
                    // End Cards
                    InitEnd();
                    if (DataSet >= 2)
                    {
                        AudioManager.Play(_instruct7);
                        StateManager.WaitFor(Delay(1750));
                    }
                    break;

                case 1:
                    // Order matters: the texts get their font size and colour, then their 200 x 70
                    // centred boxes, and only then their locations, because SetEndLocations
                    // measures the finished text to line up each Spanish and English pair.
                    SetEndSizeAndColor();
                    SetEndTextSpecifics();
                    SetEndLocations();
                    // The press handlers are attached now, but the areas are enabled only in
                    // interaction 3, after the instructions.
                    SetClickableRectanglesClickEvents();
                    if (DataSet >= 2)
                    {
                        _sideCardA.Dispose();
                        _sideCardB.Dispose();
                        _sideCardC.Dispose();
                        _sideCardD.Dispose();
                        StateManager.WaitFor(AudioManager.Play(new AudioSequence(_instruct11, _instruct12)));
                    }
                    break;

                case 2:
                    // The instruction and the Let's Go prompt become one sequence, so Listen and
                    // time-outs replay both; the audio handlers below make the Let's Go button
                    // flash while the prompt plays.
                    EnableUserInput(15000);
                    // The Let's Go button is turned on for the end screen while the nav bar is
                    // shown again.
                    NavBar.EnableButton(NavBarButton.RepeatInstructions, false);

                    NavBar.LegacyShow();
                    AudioManager.PlayInstruction(new AudioSequence(_instruct10, _letsGo));
                    break;
                case 3:
                    // From here the state idles on the default until an area is pressed or Let's
                    // Go ends the activity.
                    EnableClickableRectangles();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PlayEndCardAudio)]
        public void PlayCardAudio_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input and all four areas are switched off while the words play, so another
                    // press can't re-enter this state partway through.
                    UserInput.Disable();
                    foreach (IRectangleSprite rect in _clickableRectangles)
                    {
                        rect.Disable();
                    }
                    // Indexes follow the order in which InitEnd added the areas: 0 top left, 1 top
                    // right, 2 bottom left, 3 bottom right. The Spanish word of the pressed
                    // quadrant is marked and played to its end.
                    if (_clickedRectangle == 0)
                    {
                        _topLeftTextSp.SetColor(203, 3, 221, 255); // Purple
                        StateManager.WaitFor(AudioManager.Play(_topLeftAudioSp));
                    }

                    else if (_clickedRectangle == 1)
                    {
                        _topRightTextSp.SetColor(203, 3, 221, 255);
                        StateManager.WaitFor(AudioManager.Play(_topRightAudioSp));
                    }

                    else if (_clickedRectangle == 2)
                    {
                        _bottomLeftTextSp.SetColor(203, 3, 221, 255);
                        StateManager.WaitFor(AudioManager.Play(_bottomLeftAudioSp));
                    }

                    else if (_clickedRectangle == 3)
                    {
                        _bottomRightTextSp.SetColor(203, 3, 221, 255);
                        StateManager.WaitFor(AudioManager.Play(_bottomRightAudioSp));
                    }

                    break;
                case 1:
                    // The Spanish word goes back to its normal colour and the English word is
                    // marked while its audio plays.
                    if (_clickedRectangle == 0)
                    {
                        _topLeftTextSp.SetColor(200, 77, 3, 255); // Orange
                        _topLeftTextEng.SetColor(203, 3, 221, 255); // Purple
                        StateManager.WaitFor(AudioManager.Play(_topLeftAudioEng));
                    }
                    else if (_clickedRectangle == 1)
                    {
                        _topRightTextSp.SetColor(200, 77, 3, 255);
                        _topRightTextEng.SetColor(203, 3, 221, 255);
                        StateManager.WaitFor(AudioManager.Play(_topRightAudioEng));
                    }
                    else if (_clickedRectangle == 2)
                    {
                        _bottomLeftTextSp.SetColor(200, 77, 3, 255);
                        _bottomLeftTextEng.SetColor(203, 3, 221, 255);
                        StateManager.WaitFor(AudioManager.Play(_bottomLeftAudioEng));
                    }

                    else if (_clickedRectangle == 3)
                    {
                        _bottomRightTextSp.SetColor(200, 77, 3, 255);
                        _bottomRightTextEng.SetColor(203, 3, 221, 255);
                        StateManager.WaitFor(AudioManager.Play(_bottomRightAudioEng));
                    }
                    break;

                case 2:
                    // Every English word is reset to green and the areas come back on; the Spanish
                    // words were already reset in interaction 1. The state then idles on the
                    // default, and a new press enters it again.
                    UserInput.Enable();
                    _topLeftTextEng.SetColor(56, 142, 115, 255); // Green
                    _topRightTextEng.SetColor(56, 142, 115, 255);
                    _bottomLeftTextEng.SetColor(56, 142, 115, 255);
                    _bottomRightTextEng.SetColor(56, 142, 115, 255);
                    foreach (IRectangleSprite rect in _clickableRectangles)
                    {
                        rect.Enable();
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Initialize Items

        /// <summary>
        /// The slot list is filled in the same order SetUpCards uses, and the four side slots share
        /// the card columns' x values on a row at y 14. This runs once, from Intro.
        /// </summary>
        void InitIntro()
        {
            _background1 = InitializeGraphic("CI_background1");
            _splashScreen = InitializeGraphic("CI_splash_screen");

            _cardLocations.Add(_top1);
            _cardLocations.Add(_top2);
            _cardLocations.Add(_top3);
            _cardLocations.Add(_top4);
            _cardLocations.Add(_bottom1);
            _cardLocations.Add(_bottom2);
            _cardLocations.Add(_bottom3);
            _cardLocations.Add(_bottom4);

            _sidePoints.Add(new Point(25, 14));
            _sidePoints.Add(new Point(217, 14));
            _sidePoints.Add(new Point(409, 14));
            _sidePoints.Add(new Point(601, 14));
        }

        /// <summary>
        /// The splash is given z-index 3 so it covers the cards placed in the same interaction
        /// until it fades.
        /// </summary>
        void SetUpIntro()
        {
            _background1.Location = Point.Origin;
            _splashScreen.Location = Point.Origin;
            _background1.Resize(800, 600);
            _splashScreen.Resize(800, 600);
            _splashScreen.ZIndex = 3;
        }

        void InitIntroAudio()
        {
            // The title is played as a vocabulary word, not as an instruction, so it is not what
            // Listen replays.
            _title = InitializeAudio("CI_title", AudioType.VocabularyWord);
            _instruct1 = InitializeAudio("CI_instruct_1");
            _instruct2 = InitializeAudio("CI_instruct_2");
            _instruct3 = InitializeAudio("CI_instruct_3");

            _correct = InitializeAudio("CI_Correct", AudioType.SoundEffect);
            _incorrect = InitializeAudio("CI_Incorrect", AudioType.SoundEffect);
        }

        /// <summary>
        /// _instruct7 is created here even though only Review and End use it; both come after round
        /// 2, which starts only through Transition.
        /// </summary>
        void InitTransAudio()
        {
            _instruct4 = InitializeAudio("CI_instruct_4");
            _instruct5 = InitializeAudio("CI_instruct_5");
            _instruct6 = InitializeAudio("CI_instruct_6");

            _instruct7 = InitializeAudio("CI_instruct_7");
        }

        void InitReviewAudio()
        {
            _instruct8 = InitializeAudio("CI_instruct_8");
            _instruct9 = InitializeAudio("CI_instruct_9");
        }

        void InitEndAudio()
        {
            _instruct11 = InitializeAudio("CI_instruct_11");
            _instruct12 = InitializeAudio("CI_instruct_12");
            _instruct10 = InitializeAudio("CI_instruct_10");
            _letsGo = InitializeAudio("CI_letsgo");
        }

        /// <summary>
        /// Index 0 to 3 is cognate A to D, as in InitCards; the Spanish cards get the Spanish
        /// recordings and the English cards the English ones.
        /// </summary>
        void SetCardAudios()
        {
            _cardA1.SetCardAudio(InitializeAudio(_data.Cognates[0].SpanishCognateAudio, AudioType.VocabularyWord));
            _cardB1.SetCardAudio(InitializeAudio(_data.Cognates[1].SpanishCognateAudio, AudioType.VocabularyWord));
            _cardC1.SetCardAudio(InitializeAudio(_data.Cognates[2].SpanishCognateAudio, AudioType.VocabularyWord));
            _cardD1.SetCardAudio(InitializeAudio(_data.Cognates[3].SpanishCognateAudio, AudioType.VocabularyWord));
            _cardA2.SetCardAudio(InitializeAudio(_data.Cognates[0].EnglishCognateAudio, AudioType.VocabularyWord));
            _cardB2.SetCardAudio(InitializeAudio(_data.Cognates[1].EnglishCognateAudio, AudioType.VocabularyWord));
            _cardC2.SetCardAudio(InitializeAudio(_data.Cognates[2].EnglishCognateAudio, AudioType.VocabularyWord));
            _cardD2.SetCardAudio(InitializeAudio(_data.Cognates[3].EnglishCognateAudio, AudioType.VocabularyWord));
        }

        /// <summary>
        /// Only the first cognate is reviewed; its two texts are kept and reused on the End screen.
        /// </summary>
        void InitReview()
        {
            _background3 = InitializeGraphic("CI_background3");
            _topLeftTextSp = InitializeText(_data.Cognates[0].SpanishCognate);
            _topLeftTextEng = InitializeText(_data.Cognates[0].EnglishCognate);
            _topLeftTextSp.ZIndex = 2;
            _topLeftTextEng.ZIndex = 2;
        }

        /// <summary>
        /// Both words are set in a 650 x 175 box at font size 100, left-aligned, with the Spanish
        /// word at y 120 and the English word 110 below it.
        /// </summary>
        void SetUpReview()
        {
            _topLeftTextSp.FontSize = 100;
            _topLeftTextEng.FontSize = 100;
            _topLeftTextSp.FontFamily = FontFamily.Lucida;
            _topLeftTextEng.FontFamily = FontFamily.Lucida;
            _topLeftTextSp.TextAlignment = TextAlignment.Left;
            _topLeftTextSp.Resize(650, 175);
            _topLeftTextEng.TextAlignment = TextAlignment.Left;
            _topLeftTextEng.Resize(650, 175);
            _topLeftTextSp.SetColor(200, 77, 3, 255); // orange
            _topLeftTextEng.SetColor(56, 142, 115, 255); // green

            _background3.Location = Point.Origin;
            _topLeftTextSp.Location = new Point(195, 120);
            _topLeftTextEng.Location = new Point(195, 230);
        }

        /// <summary>
        /// The quadrant order is not the cognate order: bottom left takes cognate 3 and bottom
        /// right cognate 2, for the pictures, texts and audios alike.
        /// </summary>
        void InitEnd()
        {
            _background2 = InitializeGraphic("CI_background2");
            _topLeftGraphic = InitializeGraphic(_data.Cognates[0].CognateIconFilename + "_med");
            _topRightGraphic = InitializeGraphic(_data.Cognates[1].CognateIconFilename + "_med");
            _bottomLeftGraphic = InitializeGraphic(_data.Cognates[3].CognateIconFilename + "_med");
            _bottomRightGraphic = InitializeGraphic(_data.Cognates[2].CognateIconFilename + "_med");
            _topRightTextSp = InitializeText(_data.Cognates[1].SpanishCognate);
            _bottomRightTextSp = InitializeText(_data.Cognates[2].SpanishCognate);
            _bottomLeftTextSp = InitializeText(_data.Cognates[3].SpanishCognate);
            _topRightTextEng = InitializeText(_data.Cognates[1].EnglishCognate);
            _bottomRightTextEng = InitializeText(_data.Cognates[2].EnglishCognate);
            _bottomLeftTextEng = InitializeText(_data.Cognates[3].EnglishCognate);
            _topLeftAudioSp = InitializeAudio(_data.Cognates[0].SpanishCognateAudio, AudioType.VocabularyWord);
            _topRightAudioSp = InitializeAudio(_data.Cognates[1].SpanishCognateAudio, AudioType.VocabularyWord);
            _bottomLeftAudioSp = InitializeAudio(_data.Cognates[3].SpanishCognateAudio, AudioType.VocabularyWord);
            _bottomRightAudioSp = InitializeAudio(_data.Cognates[2].SpanishCognateAudio, AudioType.VocabularyWord);
            _topLeftAudioEng = InitializeAudio(_data.Cognates[0].EnglishCognateAudio, AudioType.VocabularyWord);
            _topRightAudioEng = InitializeAudio(_data.Cognates[1].EnglishCognateAudio, AudioType.VocabularyWord);
            _bottomLeftAudioEng = InitializeAudio(_data.Cognates[3].EnglishCognateAudio, AudioType.VocabularyWord);
            _bottomRightAudioEng = InitializeAudio(_data.Cognates[2].EnglishCognateAudio, AudioType.VocabularyWord);

            // Null only when Review did not run; otherwise the review texts are reused and take on
            // their End size, colour and place.
            if (_topLeftTextSp == null && _topLeftTextEng == null)
            {
                _topLeftTextSp = InitializeText(_data.Cognates[0].SpanishCognate);
                _topLeftTextEng = InitializeText(_data.Cognates[0].EnglishCognate);
            }

            // Initializing Clickable Rectangles
            var rect = InitializeRectangleSprite(new Rect(101, 20, 303, 230)); // top left
            // The order of adding gives the indices 0 to 3 that the press handlers and
            // PlayCardAudio_State rely on.
            _clickableRectangles.Add(rect);
            rect = InitializeRectangleSprite(new Rect(410, 20, 303, 230)); // top right
            _clickableRectangles.Add(rect);
            rect = InitializeRectangleSprite(new Rect(101, 270, 303, 230)); // bottom left
            _clickableRectangles.Add(rect);
            rect = InitializeRectangleSprite(new Rect(410, 270, 303, 230)); // bottom right
            _clickableRectangles.Add(rect);
        }

        void SetEndSizeAndColor()
        {
            // Every word is set to font size 44 before its box and position are set.
            _topRightTextSp.FontSize = 44;
            _topLeftTextSp.FontSize = 44;
            _bottomRightTextSp.FontSize = 44;
            _bottomLeftTextSp.FontSize = 44;
            _topRightTextEng.FontSize = 44;
            _topLeftTextEng.FontSize = 44;
            _bottomRightTextEng.FontSize = 44;
            _bottomLeftTextEng.FontSize = 44;

            _topRightTextSp.SetColor(200, 77, 3, 255); // orange
            _bottomRightTextSp.SetColor(200, 77, 3, 255); // orange
            _bottomLeftTextSp.SetColor(200, 77, 3, 255); // orange
            _topLeftTextSp.SetColor(200, 77, 3, 255); // orange
            _topRightTextEng.SetColor(56, 142, 115, 255); // green
            _bottomRightTextEng.SetColor(56, 142, 115, 255); // green
            _bottomLeftTextEng.SetColor(56, 142, 115, 255); // green
            _topLeftTextEng.SetColor(56, 142, 115, 255); // green
        }

        void SetEndLocations()
        {
            _background2.Location = Point.Origin;

            // With the registration point at half the width and height, the locations below place
            // each picture by its middle.
            _topLeftGraphic.RegPoint = new Point(_topLeftGraphic.Width / 2, _topLeftGraphic.Height / 2);
            _topRightGraphic.RegPoint = new Point(_topRightGraphic.Width / 2, _topRightGraphic.Height / 2);
            _bottomLeftGraphic.RegPoint = new Point(_bottomLeftGraphic.Width / 2, _bottomLeftGraphic.Height / 2);
            _bottomRightGraphic.RegPoint = new Point(_bottomRightGraphic.Width / 2, _bottomRightGraphic.Height / 2);

            _topLeftGraphic.Location = new Point(238, 186);
            _topRightGraphic.Location = new Point(573, 186);
            _bottomLeftGraphic.Location = new Point(238, 441);
            _bottomRightGraphic.Location = new Point(573, 441);


            _topRightTextSp.Location = new Point(460, 30);
            _topLeftTextSp.Location = new Point(140, 30);
            _bottomRightTextSp.Location = new Point(460, 280);
            _bottomLeftTextSp.Location = new Point(140, 280);

            // Each English word sits 45 below its Spanish word; for example, the top-left Spanish
            // word at (140, 30) puts the English word at (140, 75).
            _topRightTextEng.Location = _topRightTextSp.Location + new Point(0, 45);
            _topLeftTextEng.Location = _topLeftTextSp.Location + new Point(0, 45);
            _bottomRightTextEng.Location = _bottomRightTextSp.Location + new Point(0, 45);
            _bottomLeftTextEng.Location = _bottomLeftTextSp.Location + new Point(0, 45);

            // Each pair is compared after both have their position, so the shorter word can be
            // lined up with the longer one.
            CenterLongestAndLeftJustifyShortest(_topRightTextSp, _topRightTextEng);
            CenterLongestAndLeftJustifyShortest(_topLeftTextSp, _topLeftTextEng);
            CenterLongestAndLeftJustifyShortest(_bottomRightTextSp, _bottomRightTextEng);
            CenterLongestAndLeftJustifyShortest(_bottomLeftTextSp, _bottomLeftTextEng);
        }

        /// <summary>
        /// The wider text keeps its centred alignment; the narrower one becomes left-aligned and
        /// moves right by the x that the wider text's first character position converts to, plus 5.
        /// For example, a value of 20 moves the narrower text from x 140 to x 165. When the two
        /// widths are equal, b counts as the longer.
        /// </summary>
        void CenterLongestAndLeftJustifyShortest(IText a, IText b)
        {
            var longer = b;
            var shorter = a;

            if (a.NaturalWidth > b.NaturalWidth)
            {
                longer = a;
                shorter = b;
            }

            double longerXChange = longer.ConvertPositionToLocation(0).X;

            shorter.TextAlignment = TextAlignment.Left;

            shorter.Location = shorter.Location + new Point(longerXChange + 5, 0);
        }

        void SetEndTextSpecifics()
        {
            // Each word gets a 200 x 70 centred box in Lucida; SetEndLocations needs these boxes
            // in place before it measures the words.
            _topRightTextSp.TextAlignment = TextAlignment.Center;
            _topRightTextSp.Resize(200, 70);
            _topRightTextSp.FontFamily = FontFamily.Lucida;

            _topLeftTextSp.TextAlignment = TextAlignment.Center;
            _topLeftTextSp.Resize(200, 70);
            _topLeftTextSp.FontFamily = FontFamily.Lucida;

            _bottomLeftTextSp.TextAlignment = TextAlignment.Center;
            _bottomLeftTextSp.Resize(200, 70);
            _bottomLeftTextSp.FontFamily = FontFamily.Lucida;

            _bottomRightTextSp.TextAlignment = TextAlignment.Center;
            _bottomRightTextSp.Resize(200, 70);
            _bottomRightTextSp.FontFamily = FontFamily.Lucida;

            _topLeftTextEng.TextAlignment = TextAlignment.Center;
            _topLeftTextEng.Resize(200, 70);
            _topLeftTextEng.FontFamily = FontFamily.Lucida;

            _topRightTextEng.TextAlignment = TextAlignment.Center;
            _topRightTextEng.Resize(200, 70);
            _topRightTextEng.FontFamily = FontFamily.Lucida;

            _bottomLeftTextEng.TextAlignment = TextAlignment.Center;
            _bottomLeftTextEng.Resize(200, 70);
            _bottomLeftTextEng.FontFamily = FontFamily.Lucida;

            _bottomRightTextEng.TextAlignment = TextAlignment.Center;
            _bottomRightTextEng.Resize(200, 70);
            _bottomRightTextEng.FontFamily = FontFamily.Lucida;
        }

        void EnableEndText()
        {
            _topLeftTextSp.Enable();
            _topLeftTextEng.Enable();
            _topRightTextSp.Enable();
            _topRightTextEng.Enable();
            _bottomLeftTextSp.Enable();
            _bottomLeftTextEng.Enable();
            _bottomRightTextSp.Enable();
            _bottomRightTextEng.Enable();
        }

        void EnableClickableRectangles()
        {
            // The areas come on only after the End instructions, so a press can't cut into them.
            foreach (IRectangleSprite rect in _clickableRectangles)
            {
                rect.Enable();
            }
        }

        void InitCards()
        {
            // Eight cards: iterations 0 to 3 make the Spanish cards A1 to D1 and 4 to 7 the
            // English cards A2 to D2, and i % 4 picks the cognate, so the two cards of a pair
            // share the picture. Each card gets its own back, front, highlighted front and
            // picture.
            for (var i = 0; i < 8; i++)
            {
                IGraphic cardBack = InitializeGraphic("CI_card_back");
                IGraphic cardFront = InitializeGraphic("CI_card_front");
                IGraphic cardFrontHighlighted = InitializeGraphic("CI_card_front_hi");
                IGraphic image = InitializeGraphic(_data.Cognates[i % 4].CognateIconFilename + "_sm");

                var spanish = _data.Cognates[i % 4].SpanishCognate;
                var english = _data.Cognates[i % 4].EnglishCognate;
                // frontText goes on the card and backText on its side card; both hold the word in
                // the card's language.
                IText frontText = (i < 4) ? InitializeText(spanish) : InitializeText(english);
                IText backText = (i < 4) ? InitializeText(spanish) : InitializeText(english);

                string imageFilename = _data.Cognates[i % 4].CognateIconFilename + "_sm";

                switch (i)
                {
                    case 0:
                        // The true or false argument separates the Spanish cards from the English
                        // ones; the last argument is the pair's value (2, 3, 7, 15 for A to D),
                        // whose doubles are the sums that FlippedCard and SetCorrectCardOnSide
                        // check.
                        _cardA1 = new Card(cardFront, cardBack, image, cardFrontHighlighted, frontText, true, 2);
                        // The side card starts with the Spanish word; iteration i + 4 gives it the
                        // English word of the same cognate.
                        _sideCardA = new SideCard(InitializeGraphic("CI_card_front"),
                            InitializeGraphic(imageFilename),
                            backText);
                        break;
                    case 1:
                        _cardB1 = new Card(cardFront, cardBack, image, cardFrontHighlighted, frontText, true, 3);
                        _sideCardB = new SideCard(InitializeGraphic("CI_card_front"),
                            InitializeGraphic(imageFilename),
                            backText);
                        break;
                    case 2:
                        _cardC1 = new Card(cardFront, cardBack, image, cardFrontHighlighted, frontText, true, 7);
                        _sideCardC = new SideCard(InitializeGraphic("CI_card_front"),
                            InitializeGraphic(imageFilename),
                            backText);
                        break;
                    case 3:
                        _cardD1 = new Card(cardFront, cardBack, image, cardFrontHighlighted, frontText, true, 15);
                        _sideCardD = new SideCard(InitializeGraphic("CI_card_front"),
                            InitializeGraphic(imageFilename),
                            backText);
                        break;
                    case 4:
                        _cardA2 = new Card(cardFront, cardBack, image, cardFrontHighlighted, frontText, false, 2);
                        // Side card A exists already, since iteration 0 created it.
                        _sideCardA.SetEnglishText(backText);
                        break;
                    case 5:
                        _cardB2 = new Card(cardFront, cardBack, image, cardFrontHighlighted, frontText, false, 3);
                        _sideCardB.SetEnglishText(backText);
                        break;
                    case 6:
                        _cardC2 = new Card(cardFront, cardBack, image, cardFrontHighlighted, frontText, false, 7);
                        _sideCardC.SetEnglishText(backText);
                        break;
                    case 7:
                        _cardD2 = new Card(cardFront, cardBack, image, cardFrontHighlighted, frontText, false, 15);
                        _sideCardD.SetEnglishText(backText);
                        break;
                }
            }
        }

        void SetUpCards()
        {
            // Spanish cards go on the top row and English cards on the bottom row, each pair in
            // one column.
            _cardA1.SetUp(_top1);
            _cardA2.SetUp(_bottom1);
            _cardB1.SetUp(_top2);
            _cardB2.SetUp(_bottom2);
            _cardC1.SetUp(_top3);
            _cardC2.SetUp(_bottom3);
            _cardD1.SetUp(_top4);
            _cardD2.SetUp(_bottom4);
        }

        #endregion

        #region User Flips Card

        /// <summary>
        /// The handler stores the pressed card and moves to FlippedCard, which reads _flippedCard
        /// at interaction 0.
        /// </summary>
        void FlipCardA1()
        {
            _cardA1.CardBack.Pressed += (sender, args) =>
            {
                _flippedCard = _cardA1;
                StateManager.GoToState(FlippedCard);
            };
        }

        void FlipCardA2()
        {
            _cardA2.CardBack.Pressed += (sender, args) =>
            {
                _flippedCard = _cardA2;
                StateManager.GoToState(FlippedCard);
            };
        }

        void FlipCardB1()
        {
            _cardB1.CardBack.Pressed += (sender, args) =>
            {
                _flippedCard = _cardB1;
                StateManager.GoToState(FlippedCard);
            };
        }

        void FlipCardB2()
        {
            _cardB2.CardBack.Pressed += (sender, args) =>
            {
                _flippedCard = _cardB2;
                StateManager.GoToState(FlippedCard);
            };
        }

        void FlipCardC1()
        {
            _cardC1.CardBack.Pressed += (sender, args) =>
            {
                _flippedCard = _cardC1;
                StateManager.GoToState(FlippedCard);
            };
        }

        void FlipCardC2()
        {
            _cardC2.CardBack.Pressed += (sender, args) =>
            {
                _flippedCard = _cardC2;
                StateManager.GoToState(FlippedCard);
            };
        }

        void FlipCardD1()
        {
            _cardD1.CardBack.Pressed += (sender, args) =>
            {
                _flippedCard = _cardD1;
                StateManager.GoToState(FlippedCard);
            };
        }

        void FlipCardD2()
        {
            _cardD2.CardBack.Pressed += (sender, args) =>
            {
                _flippedCard = _cardD2;
                StateManager.GoToState(FlippedCard);
            };
        }

        /// <summary>
        /// Run once from Intro interaction 5; the handlers stay for the whole activity, and
        /// EnableFlip and DisableFlip decide when a card can be turned.
        /// </summary>
        void SetFlipCardEvents()
        {
            FlipCardA1();
            FlipCardA2();
            FlipCardB1();
            FlipCardB2();
            FlipCardC1();
            FlipCardC2();
            FlipCardD1();
            FlipCardD2();
        }

        void EnableCards()
        {
            // All eight cards are enabled, the ones matched in round 1 included, which is what
            // round 2 needs.
            _cardA1.EnableFlip();
            _cardA2.EnableFlip();
            _cardB1.EnableFlip();
            _cardB2.EnableFlip();
            _cardC1.EnableFlip();
            _cardC2.EnableFlip();
            _cardD1.EnableFlip();
            _cardD2.EnableFlip();
        }

        void FlipCardsBack()
        {
            // Adds a wait for each card to the current interaction, so the caller's next
            // interaction starts once all eight have turned.
            StateManager.WaitFor(_cardA1.TurnCardBack());
            StateManager.WaitFor(_cardA2.TurnCardBack());
            StateManager.WaitFor(_cardB1.TurnCardBack());
            StateManager.WaitFor(_cardB2.TurnCardBack());
            StateManager.WaitFor(_cardC1.TurnCardBack());
            StateManager.WaitFor(_cardC2.TurnCardBack());
            StateManager.WaitFor(_cardD1.TurnCardBack());
            StateManager.WaitFor(_cardD2.TurnCardBack());
        }

        void RandomizeCards()
        {
            // The list is shuffled in place with the activity's random source, and each card takes
            // a different slot, so no two cards share a place.
            _cardLocations.Shuffle(RandomFactory);
            _cardA1.SetLocation(_cardLocations[0]);
            _cardA2.SetLocation(_cardLocations[1]);
            _cardB1.SetLocation(_cardLocations[2]);
            _cardB2.SetLocation(_cardLocations[3]);
            _cardC1.SetLocation(_cardLocations[4]);
            _cardC2.SetLocation(_cardLocations[5]);
            _cardD1.SetLocation(_cardLocations[6]);
            _cardD2.SetLocation(_cardLocations[7]);
        }

        void SetCorrectCardOnSide()
        {
            // Starts from pair A and is replaced when the sum shows another pair; a sum of 4 keeps
            // A. This is called only from Correct, so the sum is one of 4, 6, 14 or 30.
            var cardOne = _cardA1;
            var cardTwo = _cardA2;
            var side = _sideCardA;

            if (_flipValue == 6)
            {
                cardOne = _cardB1;
                cardTwo = _cardB2;
                side = _sideCardB;
            }

            if (_flipValue == 14)
            {
                cardOne = _cardC1;
                cardTwo = _cardC2;
                side = _sideCardC;
            }

            if (_flipValue == 30)
            {
                cardOne = _cardD1;
                cardTwo = _cardD2;
                side = _sideCardD;
            }

            // The pair can no longer be flipped and leaves the board; its side card takes the next
            // top slot, for example (25, 14) for the first match and (217, 14) for the second.
            cardOne.DisableFlip();
            cardTwo.DisableFlip();
            cardOne.Hide();
            cardTwo.Hide();
            side.SetLocation(_sidePoints[_sidePointIter]);
            _sidePointIter++;
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Called from Review, after which the cards and the game background are not used again.
        /// </summary>
        public void DisposeCards()
        {
            _cardA1.Dispose();
            _cardA2.Dispose();
            _cardB1.Dispose();
            _cardB2.Dispose();
            _cardC1.Dispose();
            _cardC2.Dispose();
            _cardD1.Dispose();
            _cardD2.Dispose();
            _background1.Dispose();
        }

        /// <summary>
        /// Releases the End screen's pictures and background when Let's Go is pressed; _background3
        /// exists only if Review ran.
        /// </summary>
        void DisposeGraphics()
        {
            _background2.Dispose();
            if (_background3 != null) _background3.Dispose();
            _topRightGraphic.Dispose();
            _topLeftGraphic.Dispose();
            _bottomRightGraphic.Dispose();
            _bottomLeftGraphic.Dispose();
        }

        #endregion

        #region End Card

        /// <summary>
        /// Each handler records its area's index and enters PlayEndCardAudio, which starts at
        /// interaction 0 and reads the index there.
        /// </summary>
        void SetClickableRectanglesClickEvents()
        {
            _clickableRectangles[0].PressBegan += (sender, args) =>
            {
                _clickedRectangle = 0;
                StateManager.GoToState(PlayEndCardAudio);
            };
            _clickableRectangles[1].PressBegan += (sender, args) =>
            {
                _clickedRectangle = 1;
                StateManager.GoToState(PlayEndCardAudio);
            };
            _clickableRectangles[2].PressBegan += (sender, args) =>
            {
                _clickedRectangle = 2;
                StateManager.GoToState(PlayEndCardAudio);
            };
            _clickableRectangles[3].PressBegan += (sender, args) =>
            {
                _clickedRectangle = 3;
                StateManager.GoToState(PlayEndCardAudio);
            };
        }

        /// <summary>
        /// The End screen's pictures are released first, and then the base ends the activity
        /// through LetsGo.
        /// </summary>
        public override void OnLetsGoButton()
        {
            DisposeGraphics();
            base.OnLetsGoButton();
        }

        /// <summary>
        /// Only the end of the Let's Go prompt matters here: it stops the button flashing. Any
        /// other name, or a null name, leaves the nav bar as it is.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            var audioName = e.Audio.AudioName;

            if (audioName != null)
            {
                switch (audioName)
                {
                    case "CI_letsgo":
                        NavBar.StopFlashing(NavBarButton.LetsGo);
                        break;
                    default:
                        return;
                }
            }
        }

        /// <summary>
        /// The Let's Go button flashes while the CI_letsgo audio plays; the stop handler above ends
        /// the flashing.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var audioName = e.Audio.AudioName;
            if (audioName == "CI_letsgo")
                NavBar.StartFlashing(NavBarButton.LetsGo);
        }
        #endregion
    }
}
