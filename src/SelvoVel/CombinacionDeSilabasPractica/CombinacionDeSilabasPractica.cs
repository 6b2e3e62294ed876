/*
 * Runs a syllable-blending exercise as a state machine. Each [State] method switches on
 * StateManager.Interaction, and each case either starts animations, audio or moves and passes the
 * ones to wait on to StateManager.WaitFor, or jumps with GoToInteraction or GoToState.
 * ActivityStart loads the shared media, and early passes then go through TutorialA and TutorialB.
 * Each word runs RecordSetup, RecordStart, AssessmentStart and AssessmentFinish, which loops back
 * to RecordSetup until the words run out, and then ActivityEnd follows. _wordsSeen picks the
 * current word and _syllablesPlayed is one loop counter shared by every state, so each loop resets
 * it. Press handlers wired in ActivityStart move the machine between states.
 */
using System.Collections.Generic;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.CombinacionDeSilabasPractica
{
    [ActivityVisibility(ReleaseLevel.Hidden, ReleaseVisibility.Hidden)]
    [ProductFeature(Product.Espanol)]
    public class CombinacionDeSilabasPractica: Activity
    {
        /// <summary>
        /// State identifiers used by the State attributes and by GoToState. The run order comes
        /// from the GoToState calls, not from these numbers: ActivityStart goes to TutorialA or
        /// RecordSetup, and AssessmentFinish returns to RecordSetup for every word after the first.
        /// </summary>
        protected const int ActivityStart = 1;
        protected const int TutorialA = 2;
        protected const int TutorialB = 3;
        protected const int RecordSetup = 4;
        protected const int RecordStart = 5;
        protected const int AssessmentStart = 6;
        protected const int AssessmentFinish = 7;
        protected const int ActivityEnd = 8;
        
        /// <summary>
        /// Index into _audioBtnList of the learner's current choice. It is set by AudioBtnOnPressed
        /// and is -1 while nothing is chosen for the current word.
        /// </summary>
        private int _btnSelected = -1;

        /// <summary>
        /// Protected read-only views of private fields, so a subclass can inspect buttons, the
        /// correct index, the current choice and the word counter without being able to replace
        /// them.
        /// </summary>
        protected ValneRex.Sprites.IGraphic test_checkbtn
        {
            get
            {
                return _checkbtn;
            }
        }
        protected ValneRex.Sprites.IGraphic test_recordbtn
        {
            get
            {
                return _recordbtn;
            }
        }
        protected ValneRex.Sprites.IGraphic[] test_audioBtnList
        {
            get
            {
                return _audioBtnList;
            }
        }
        protected int test_correctBtn
        {
            get
            {
                return _correctBtn;
            }
        }
        protected int test_btnSelected
        {
            get
            {
                return _btnSelected;
            }
        }
        protected int test_wordsSeen
        {
            get
            {
                return _wordsSeen;
            }
        }

        /// <summary>
        /// Protected so a subclass can change them. Fontsize is used for every syllable and word
        /// label created in InitializeTutorial and SetTrains.
        /// </summary>
        protected int Fontsize = 70;
        /// <summary>
        /// Cars and word trains are first placed this many pixels below their rest points and then
        /// slide up by the same amount. At the end of a word they drop back by it. For example, car
        /// 0 of a two-syllable word is placed at (100, 462) and rises to (100, 312).
        /// </summary>
        protected int DistanceToMoveDown = 150;
        /// <summary>
        /// TutorialA step 5 uses it to pick row NumOfTrainsInTutorial-2 of TrainLocations, so the
        /// value 2 selects row 0, which is the same row InitializeTutorial places the cars on.
        /// </summary>
        protected int NumOfTrainsInTutorial = 2;

        private const int MoveUpTime = 1000;
        /// <summary>
        /// Besides timing the drop of the record button, this is the 500 ms pause after each
        /// highlighted syllable or played choice before the next one.
        /// </summary>
        private const int MoveDownTime = 500;
        private const int OffsetFromParentOntrains = -15;
        /// <summary>
        /// Delay, in milliseconds, for the timer created in TutorialB step 3. When it fires,
        /// TutorialTimer raises the tutorial word train while animation index 8 plays.
        /// </summary>
        private const int TutorialTimerTime = 3000;

        /// <summary>
        /// Loaded once in Init for the current DataSet. Each per-word step reads
        /// Data.Words[_wordsSeen].
        /// </summary>
        protected QuaviTix.DynamicDataPOCOs.CombinacionDeSilabasPracticaDatasetData Data;

        /// <summary>
        /// Applied in RecordSetup step 4, just after the icon's registration point is re-centred
        /// with CenterRegPoint(false, true).
        /// </summary>
        private readonly Point _iconLocation = new Point(399.5, 74);
        /// <summary>
        /// Train-car start positions, one row per syllable count minus two. Cars are placed
        /// DistanceToMoveDown below these points, then rise to them.
        /// </summary>
        protected Point[][] TrainLocations = new Point[][]
        {
            new Point[] 
            { 
                new Point(100, 312), 
                new Point(525, 312)
            },
            new Point[] 
            { 
                new Point(75, 312), 
                new Point(315, 312), 
                new Point(550, 312)
            },
            new Point[] 
            { 
                new Point(15, 312), 
                new Point(215, 312), 
                new Point(415, 312), 
                new Point(615, 312)
            }
        };
        /// <summary>
        /// Where the syllable cars slide to when they join into the word in AssessmentFinish,
        /// indexed as [syllables-2][car].
        /// </summary>
        private readonly Point[][] _combiningTrainsLocation = new Point[][]
        {
            new Point[] 
            { 
                new Point(230, 501), 
                new Point(395, 501)
            },
            new Point[] 
            { 
                new Point(150, 501), 
                new Point(315, 501),
                new Point(480, 501)
            },
            new Point[] 
            { 
                new Point(69, 501), 
                new Point(233, 501),
                new Point(397, 501), 
                new Point(561, 501)
            }
        };
        /// <summary>
        /// Tutorial join positions. TutorialB indexes them with _syllablesPlayed-6, so only counts
        /// 6 and 7 are valid.
        /// </summary>
        private readonly Point[] _combiningTrainsLocationTutorial = new Point[]{new Point(230,312),new Point(395,312)};
        /// <summary>
        /// Rest point of the tutorial word train. Step 5 of TutorialA places it DistanceToMoveDown
        /// lower, TutorialTimer raises it here, and TutorialB step 6 lowers it again.
        /// </summary>
        private readonly Point _wordTrainLocationTutorial = new Point(250,312);
        /// <summary>
        /// Word-train rest positions indexed by syllables minus two. Four-syllable words use the
        /// same point as two-syllable ones.
        /// </summary>
        private readonly Point[] _wordTrainLocation = new Point[]{new Point(250,501),new Point(182,501),new Point(250,501)};
        /// <summary>
        /// One position per choice button, copied in ActivityStart step 3. Button i always plays
        /// entry i of _wordAndDistractorsList, so these three points, the three buttons and the
        /// three audios must stay the same length.
        /// </summary>
        private readonly Point[] _audioBtnLocations = new Point[] 
        {
            new Point(137, 353), 
            new Point(339, 353), 
            new Point(539, 353)
        };

        /// <summary>
        /// One dot per word. AssessmentFinish sets the dot at index _wordsSeen to Pass or Fail.
        /// </summary>
        private ValneRex.Sprites.IProgressDots _progressDots;
        /// <summary>
        /// Kept as a field because the dots cannot be created in the constructor: their count
        /// depends on Data, which is only read in ActivityStart step 0.
        /// </summary>
        protected IProgressDotsFactory ProgressDotsFactory;
        /// <summary>
        /// Keyed by each word's SkillName. It is only filled when DataSet is above 13, and it is
        /// handed to SetMasteryScoresData in ActivityEnd.
        /// </summary>
        private readonly Dictionary<string,bool> _scoring = new Dictionary<string, bool>();
        /// <summary>
        /// The field numbers do not match the asset names. InitializeStartingMedia loads
        /// _background2 from "background1", _background3 from "background2", _background4 from
        /// "background3" and _background5 from "background4".
        /// </summary>
        private ValneRex.Sprites.IGraphic _background1;
        private ValneRex.Sprites.IGraphic _background2;
        private ValneRex.Sprites.IGraphic _background3;
        /// <summary>
        /// _background5 is the only background that moves. AssessmentStart slides it to Y 200 when
        /// the choices appear, and AssessmentFinish returns it to the origin.
        /// </summary>
        private ValneRex.Sprites.IGraphic _background4;
        private ValneRex.Sprites.IGraphic _background5;
        private ValneRex.Sprites.IGraphic _stationDoorBackground;
        /// <summary>
        /// The two station doors open by 100 px each in AssessmentFinish step 6 and close again in
        /// step 7.
        /// </summary>
        private ValneRex.Sprites.IGraphic _stationDoorRight;
        private ValneRex.Sprites.IGraphic _stationDoorLeft;
        /// <summary>
        /// Parked at Y 600. It rises to Y 355 in RecordSetup step 8 and returns to 600 in
        /// RecordStart step 5.
        /// </summary>
        private ValneRex.Sprites.IGraphic _recordbtn;
        /// <summary>
        /// Shown only between RecordStart steps 4 and 5, while the learner's recording plays back.
        /// </summary>
        private ValneRex.Sprites.IGraphic _recordbtnPlay;
        /// <summary>
        /// Parked at Y 815. It is grayed at the start of each word, raised to Y 515 in
        /// AssessmentStart and dropped 300 px back to 815 in AssessmentFinish.
        /// </summary>
        private ValneRex.Sprites.IGraphic _checkbtn;
        /// <summary>
        /// Rotated about its bottom edge: it sits at -90 degrees and turns to 0 while the choices
        /// are open, with the crossing-arm sounds.
        /// </summary>
        private ValneRex.Sprites.IGraphic _listenbar;
        private ValneRex.Sprites.IGraphic _icon;
        private ValneRex.Sprites.IGraphic _splash;
        /// <summary>
        /// Three instances of the same highlight graphic. Opacity 100 marks the choice that is
        /// playing or selected, and 0 hides it.
        /// </summary>
        private ValneRex.Sprites.IGraphic[] _audioBtnList;
        /// <summary>
        /// Rebuilt for each word in SetTrains (and once in TutorialA step 0), and disposed when the
        /// word or tutorial ends.
        /// </summary>
        protected ValneRex.Sprites.IGraphic WordTrain;
        /// <summary>
        /// One button sprite per syllable, created once per word. Its order matches _syllables,
        /// _syllableAudio, _syllableAudioLong and SyllableTrainText, which all index by syllable
        /// position.
        /// </summary>
        protected List<IButtonSprite> TrainList;
        /// <summary>
        /// _instruct1 only plays on passes with TimesThrough of 4 or more. _instruct8 also drives
        /// the check-button flashing in the audio event overrides.
        /// </summary>
        private ValneRex.Sprites.IAudio _instruct1;
        private ValneRex.Sprites.IAudio _instruct4;
        private ValneRex.Sprites.IAudio _instruct5;
        private ValneRex.Sprites.IAudio _instruct6;
        private ValneRex.Sprites.IAudio _instruct7;
        private ValneRex.Sprites.IAudio _instruct8;
        private ValneRex.Sprites.IAudio _instruct9;
        private ValneRex.Sprites.IAudio _instruct10;
        private ValneRex.Sprites.IAudio _distractor1;
        private ValneRex.Sprites.IAudio _distractor2;
        private ValneRex.Sprites.IAudio _correct;
        private ValneRex.Sprites.IAudio _incorrect;
        /// <summary>
        /// The target word's audio. Its object identity is what AssessmentStart step 9 looks for
        /// after the shuffle.
        /// </summary>
        private ValneRex.Sprites.IAudio _wordAudio;
        private ValneRex.Sprites.IAudio _letsgo;
        private ValneRex.Sprites.IAudio _splashAudio;
        private ValneRex.Sprites.IAudio _popUpSfx;
        private ValneRex.Sprites.IAudio _trainClickSfx;
        private ValneRex.Sprites.IAudio _doorOpenSfx;
        private ValneRex.Sprites.IAudio _doorCloseSfx;
        private ValneRex.Sprites.IAudio _crossingArmUpSfx;
        private ValneRex.Sprites.IAudio _crossingArmDownSfx;
        /// <summary>
        /// Built in SetTrains as target, then distractor 1, then distractor 2, and shuffled in
        /// AssessmentStart step 5. After the shuffle, position i is what choice button i plays.
        /// </summary>
        private List<ValneRex.Sprites.IAudio> _wordAndDistractorsList;
        /// <summary>
        /// Rebuilt per word in SetTrains. The short versions play while the cars are highlighted
        /// and when a car is pressed, and the long versions play while the cars join in
        /// AssessmentFinish.
        /// </summary>
        private List<IAudio> _syllableAudio;
        private List<IAudio> _syllableAudioLong;
        /// <summary>
        /// Ten tutorial audios. Entry k holds TutorialAnimationAudio k+1, so it pairs with entry k
        /// of _tutorialAnimations.
        /// </summary>
        private List<IAudio> _animationAudios;
        protected ValneRex.Sprites.IText WordTrainWord;
        protected List<ValneRex.Sprites.IText> SyllableTrainText;
        /// <summary>
        /// Grows one entry at a time through the tutorial. Disposed animations stay in the list, so
        /// each index keeps pointing at the same animation until the end.
        /// </summary>
        private List<IAnimation> _tutorialAnimations;
        private IActivityTimer _tutorialTimer;
        private string _animationsLanguage;
        /// <summary>
        /// Between 2 and 4. Every location table is indexed by _numOfSyllables-2, which gives rows
        /// 0 to 2.
        /// </summary>
        private int _numOfSyllables;
        private int _syllablesPlayed;
        /// <summary>
        /// Index of the button that plays _wordAudio after the shuffle, found in AssessmentStart
        /// step 9 and compared with _btnSelected in AssessmentFinish.
        /// </summary>
        private int _correctBtn;
        /// <summary>
        /// Zero-based index of the current word. Media names use _wordsSeen+1.
        /// </summary>
        private int _wordsSeen;
        /// <summary>
        /// Car artwork variant from 1 to 3, drawn again for the tutorial and for every word.
        /// </summary>
        private int _randomNumber;
        private List<string> _syllables;
        /// <summary>
        /// Set by subclasses. When true, SetTrains uses the two-car word graphic even for three- or
        /// four-syllable words.
        /// </summary>
        protected bool IsPhoneme;

        public CombinacionDeSilabasPractica(ActivityDependencies dependencies, IProgressDotsFactory progressDotsFactory) : base(dependencies)
        {
            // Only stored here. The dots themselves are created in ActivityStart step 0, once the
            // word count is known.
            ProgressDotsFactory = progressDotsFactory;
        }

        protected override void Init()
        {
            // ActivityStart step 0 reads Data.Words.Count, so this load has to have happened
            // before then.
            Data = new CombinacionDeSilabasPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        [State(ActivityStart)]
        public void ActivityStart_State()
        {
            // Each case is one interaction. Work passed to StateManager.WaitFor is what the state
            // waits on; calls not passed to it run alongside.
            switch (StateManager.Interaction)
            {
                case 0:
                    // One progress dot per word in the dataset. All word indexing depends on
                    // Data.Words being non-empty.
                    _progressDots = ProgressDotsFactory.Create(Data.Words.Count,5);
                    // The dots download while InitializeStartingMedia creates every sprite and
                    // sound that lasts for the whole activity.
                    StateManager.WaitFor(_progressDots.Download());
                    InitializeStartingMedia();
                    break;
                case 1:
                    // The splash sits at ZIndex 10, above everything placed in this step, while
                    // its audio plays and the scene is laid out beneath it.
                    _splash.Location = Point.Origin;
                    _splash.ZIndex = 10;
                    StateManager.WaitFor(AudioManager.Play(_splashAudio));
                    _progressDots.Initialize();
                    _progressDots.CenterOnScreenAtY(555);
                   
                    _background1.Location = Point.Origin;
                    _stationDoorBackground.Location = new Point(285,0);
                    _stationDoorRight.Location = Point.Origin;
                    _stationDoorLeft.Location = Point.Origin;
                    _background2.Location = Point.Origin;
                    _background3.Location = Point.Origin;
                    _background4.Location = Point.Origin;
                    _background5.Location = Point.Origin;
                    // The layering puts backgrounds 1 and 3 and the door backdrop behind, and
                    // _background4 and _background5 at 2 and 3. Cars use 0 to 2 and the choice
                    // buttons use 3.
                    _background1.ZIndex = -1;
                    _stationDoorBackground.ZIndex = -1;
                    _background3.ZIndex = -1;
                    _background4.ZIndex = 2;
                    _background5.ZIndex = 3;

                    _recordbtn.Location = new Point(343,600);
                    _recordbtn.ZIndex = 2;
                    _recordbtn.HighlightSprite.Location = new Point(_recordbtn.X - 2, _recordbtn.Y - 2);
                    _recordbtnPlay.Location = new Point(341,353);
                    _recordbtnPlay.Visible = false;
                    _recordbtnPlay.ZIndex = 2;
                    // The listen bar's registration point moves to its bottom edge and the bar is
                    // turned to -90. AssessmentStart later rotates it to 0 about that point.
                    _listenbar.Location = new Point(-60,511);
                    _listenbar.RegPoint = new Point(_listenbar.RegPoint.X,_listenbar.Height);
                    _listenbar.ZIndex = 3;
                    _listenbar.Rotation = -90;
                    break;
                case 2:
                    StateManager.WaitFor(_splash.FadeOut(500));
                    break;
                case 3:
                    // Handlers are subscribed once for the whole activity and unsubscribed in
                    // ActivityEnd. Train handlers are added per word in RecordSetup instead.
                    _splash.Dispose();
                    _recordbtn.Pressed += RecordbtnOnPressed;
                    for (int i = 0; i < _audioBtnList.Length; i++)
                    {
                        _audioBtnList[i].Location = new Point(_audioBtnLocations[i].X,_audioBtnLocations[i].Y);
                        _audioBtnList[i].ZIndex = 3;
                        _audioBtnList[i].Pressed += AudioBtnOnPressed;
                        // The choice buttons are invisible until a choice is played or pressed.
                        _audioBtnList[i].Opacity = 0;
                    }
                    _checkbtn.Location = new Point(351,815);
                    _checkbtn.ZIndex = 3;
                    _checkbtn.Pressed += CheckbtnOnPressed;
                    
                    // This replaces the centred position set in step 1 now that the splash is
                    // gone.
                    _progressDots.Location= new Point(50,550);
                    // Students who have been through fewer than four times get the tutorial
                    // instead of instruction 1.
                    if (TimesThrough < 4)
                        break;
                    StateManager.WaitFor(AudioManager.Play(_instruct1));
                    break;
                case 4:
                    // Uses the same threshold as step 3. TutorialA and TutorialB end by going to
                    // RecordSetup, so both branches reach the first word.
                    if (TimesThrough < 4)
                    {
                        StateManager.GoToState(TutorialA);
                    }
                    else
                    {
                        StateManager.GoToState(RecordSetup);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(TutorialA)]
        public void TutorialA_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Starts at 3 because animations 0 to 2 are already played by steps 3 to 6.
                    // The step 7 loop indexes animations and audios from this value.
                    _syllablesPlayed = 3;
                    // Picks the car artwork for the two tutorial cars. The tutorial word train
                    // uses the matching two-car graphic.
                    _randomNumber = RandomFactory.Next(1, 4);
                    for (int i = 0; i < NumOfTrainsInTutorial; i++)
                    {
                        IButtonSprite train = InitializeButtonSprite("car"+_randomNumber);
                        TrainList.Add(train);
                    }
                    WordTrain = InitializeGraphic("twoCar"+_randomNumber);
                    break;
                case 1:
                    foreach (IButtonSprite train in TrainList)
                        train.ButtonHighlight = InitializeGraphic("car"+_randomNumber+"high");
                    break;
                case 2:
                    // Needs TrainList and WordTrain from step 0 and the highlights from step 1.
                    // InitializeTutorialAnimations also sets _animationsLanguage before any later
                    // step appends an animation.
                    InitializeTutorial();
                    InitializeTutorialAnimations();
                    break;
                case 3:
                    _tutorialAnimations[0].ZIndex = 5;
                    _tutorialAnimations[0].Location = Point.Origin;
                    _tutorialAnimations[0].Visible = true;
                    StateManager.WaitFor(_tutorialAnimations[0].Play(true));
                    AudioManager.Play(_animationAudios[0]);
                    // Each step appends the next animation just before it is needed.
                    // TutorialAnimation N always lands at index N-1, so index k pairs with
                    // _animationAudios[k]. Here TutorialAnimation3 becomes index 2.
                    _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation" + 3 + _animationsLanguage));
                    break;
                case 4:
                    // Each animation step follows the same order: hide, stop and dispose the
                    // previous animation, then show and play the next one above the scene at
                    // ZIndex 5.
                    _tutorialAnimations[0].Visible = false;
                    _tutorialAnimations[0].Stop();
                    _tutorialAnimations[0].Dispose();
                    _tutorialAnimations[1].ZIndex = 5;
                    _tutorialAnimations[1].Location = Point.Origin;
                    _tutorialAnimations[1].Visible = true;
                    StateManager.WaitFor(_tutorialAnimations[1].Play(true));
                    AudioManager.Play(_animationAudios[1]);
                    _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation" + 4 + _animationsLanguage));
                    break;
                case 5:
                    // The tutorial labels are created in InitializeTutorial, so they can be
                    // centred now.
                    CenterTextOnTrains();
                    // Registration point at the bottom of the word train, as for the cars, so the
                    // tutorial rest point refers to its bottom edge.
                    WordTrain.RegPoint = new Point(0, WordTrain.Height);
                    WordTrain.Location = new Point(_wordTrainLocationTutorial.X,_wordTrainLocationTutorial.Y+DistanceToMoveDown);
                    WordTrain.ZIndex = 0;
                    for (int i = 0; i < TrainList.Count; i++)
                    {
                        // Each car rises from its lowered start to its row-0 point. For example,
                        // car 1 goes from (525, 462) to (525, 312).
                        StateManager.WaitFor(TrainList[i].MoveTo(TrainLocations[NumOfTrainsInTutorial-2][i], 1000, EaseType.QuinticEaseOut));
                    }
                    AudioManager.PlaySfx(_popUpSfx, 0.5f);
                    _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation" + 5 + _animationsLanguage));
                    break;
                case 6:
                    _tutorialAnimations[1].Visible = false;
                    _tutorialAnimations[1].Stop();
                    _tutorialAnimations[1].Dispose();
                    _tutorialAnimations[2].ZIndex = 5;
                    _tutorialAnimations[2].Location = Point.Origin;
                    _tutorialAnimations[2].Visible = true;
                    StateManager.WaitFor(_tutorialAnimations[2].Play(true));
                    AudioManager.Play(_animationAudios[2]);
                    _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation" + 6 + _animationsLanguage));
                    break;
                case 7:
                    // Steps 7 to 9 loop with _syllablesPlayed at 3 and then 4. Animation N-1 is
                    // disposed while animation N plays, and TrainList[_syllablesPlayed-3] picks
                    // car 0 and then car 1.
                    _tutorialAnimations[_syllablesPlayed-1].Visible = false;
                    _tutorialAnimations[_syllablesPlayed-1].Stop();
                    _tutorialAnimations[_syllablesPlayed-1].Dispose();
                    _tutorialAnimations[_syllablesPlayed].ZIndex = 5;
                    _tutorialAnimations[_syllablesPlayed].Location = Point.Origin;
                    _tutorialAnimations[_syllablesPlayed].Visible = true;
                    StateManager.WaitFor(_tutorialAnimations[_syllablesPlayed].Play(true));
                    AudioManager.Play(_animationAudios[_syllablesPlayed]);
                    // Animation 4 (TutorialAnimation7) must be appended before the second pass so
                    // that index 4 exists when _syllablesPlayed becomes 4.
                    if(_syllablesPlayed==3)
                        _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation"+7+_animationsLanguage));
                    // Lights the car whose syllable the current animation is about. The 500 ms
                    // pause in step 8 keeps it lit before step 9 turns it off.
                    TrainList[_syllablesPlayed-3].Highlight();
                    break;
                case 8:
                    StateManager.WaitFor(Delay(MoveDownTime));
                    break;
                case 9:
                    TrainList[_syllablesPlayed-3].Unhighlight();
                    // Runs for 3 and 4 only, which matches NumOfTrainsInTutorial being 2. A
                    // different count would need this bound to change.
                    if (_syllablesPlayed < 4)
                    {
                        _syllablesPlayed++;
                        StateManager.GoToInteraction(7);
                    }
                    else
                    {
                        // Runs after the second car is done, raising both cars to ZIndex 2.
                        // TutorialB step 0 lowers them to 0 again.
                        foreach (IButtonSprite train in TrainList)
                            train.ZIndex = 2;
                    }
                    break;
                case 10:
                    StateManager.GoToState(TutorialB);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(TutorialB)]
        public void TutorialB_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Hides animation index 4 (TutorialAnimation5) and plays index 5
                    // (TutorialAnimation6). The two appends here become indices 7 and 8.
                    _tutorialAnimations[4].Visible = false;
                    _tutorialAnimations[4].Stop();
                    _tutorialAnimations[4].Dispose();
                    _tutorialAnimations[5].ZIndex = 5;
                    _tutorialAnimations[5].Location = Point.Origin;
                    _tutorialAnimations[5].Visible = true;
                    StateManager.WaitFor(_tutorialAnimations[5].Play(true));
                    AudioManager.Play(_animationAudios[5]);
                    _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation" + 8 + _animationsLanguage));
                    _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation" + 9 + _animationsLanguage));
                    // Moves the counter from 4 to 6, the index of the next animation. Animations 6
                    // and 7 were just appended, so 6 is in range.
                    _syllablesPlayed+=2;
                    // Both cars drop to ZIndex 0 before they slide together in step 1.
                    TrainList[0].ZIndex = 0;
                    TrainList[1].ZIndex = 0;
                    break;
                case 1:
                    // Loops for 6 and 7. Animation 5 and then animation 6 are disposed, and trains
                    // 0 and 1 slide to the join points.
                    _tutorialAnimations[_syllablesPlayed-1].Visible = false;
                    _tutorialAnimations[_syllablesPlayed-1].Stop();
                    _tutorialAnimations[_syllablesPlayed-1].Dispose();
                    _tutorialAnimations[_syllablesPlayed].ZIndex = 5;
                    _tutorialAnimations[_syllablesPlayed].Location = Point.Origin;
                    _tutorialAnimations[_syllablesPlayed].Visible = true;
                    StateManager.WaitFor(_tutorialAnimations[_syllablesPlayed].Play(true));
                    AudioManager.Play(_animationAudios[_syllablesPlayed]);
                    // The car slide is not passed to WaitFor, so it runs while the animation
                    // plays. With _syllablesPlayed at 6, car 0 goes to (230, 312), and with 7, car
                    // 1 goes to (395, 312).
                    TrainList[_syllablesPlayed-6].MoveTo(_combiningTrainsLocationTutorial[_syllablesPlayed - 6],600);
                    // Appends animation 8 (TutorialAnimation10) once, on the first pass. Step 4
                    // later plays index 8.
                    if (_syllablesPlayed == 6)
                        _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation" + 10 + _animationsLanguage));
                    AudioManager.PlaySfx(_trainClickSfx, 0.5f);
                    break;
                
                case 2:
                    // When the counter is already 7, nothing happens here and the state goes on to
                    // step 3.
                    if (_syllablesPlayed < 7)
                    {
                        _syllablesPlayed++;
                        StateManager.GoToInteraction(1);
                    }
                    break;
                case 3:
                    // Reset here because RecordSetup and the assessment loops start counting
                    // syllables from 0.
                    _syllablesPlayed = 0;
                    for (int i = 0; i < TrainList.Count; i++)
                    {
                        // Each car drops DistanceToMoveDown below where it stopped, so both cars
                        // leave the join row at Y 312 for Y 462.
                        StateManager.WaitFor(TrainList[i].MoveTo(new Point(TrainList[i].X,TrainList[i].Y+DistanceToMoveDown), 500));
                    }
                    // The timer callback slides the word train up while animation 8 plays. It is
                    // started in step 4 and disposed in step 7.
                    _tutorialTimer = InitializeActivityTimer(TutorialTimerTime, TutorialTimer);
                    break;
                case 4:
                    // Index 7 is the last animation shown by the step 1 loop. Indices 0 to 6 were
                    // already disposed, so only 7 and later are still live here.
                    _tutorialAnimations[7].Visible = false;
                    _tutorialAnimations[7].Stop();
                    _tutorialAnimations[7].Dispose();
                    _tutorialAnimations[8].ZIndex = 5;
                    _tutorialAnimations[8].Location = Point.Origin;
                    _tutorialAnimations[8].Visible = true;
                    // The timer started below fires TutorialTimerTime later, raising the word
                    // train while this animation is still playing.
                    StateManager.WaitFor(_tutorialAnimations[8].Play(true));
                    AudioManager.Play(_animationAudios[8]);
                    _tutorialTimer.Start();
                    break;
                case 5:
                    _tutorialAnimations[8].Visible = false;
                    _tutorialAnimations[8].Stop();
                    _tutorialAnimations[8].Dispose();
                    _tutorialAnimations[9].ZIndex = 5;
                    _tutorialAnimations[9].Location = Point.Origin;
                    _tutorialAnimations[9].Visible = true;
                    StateManager.WaitFor(_tutorialAnimations[9].Play(true));
                    AudioManager.Play(_animationAudios[9]);
                    break;
                 case 6:
                    // Animation 9 moves off and is disposed in step 7 without being hidden first.
                    _tutorialAnimations[9].MoveTo(new Point(0,400), 500);
                    // Returns the word train to the lowered point it started from, 150 px below
                    // its tutorial rest point.
                    StateManager.WaitFor(WordTrain.MoveTo(new Point(_wordTrainLocationTutorial.X,_wordTrainLocationTutorial.Y+DistanceToMoveDown ), 500));
                    break;
                case 7:
                    // The timer is disposed here, after it has already fired during steps 4 to 6.
                    _tutorialTimer.Dispose();
                    _tutorialAnimations[9].Stop();
                    _tutorialAnimations[9].Dispose();
                    WordTrain.Dispose();
                    foreach (IButtonSprite train in TrainList)
                    {
                        train.Dispose();
                        // Each highlight was attached as a separate graphic, so it is disposed
                        // separately from its car.
                        train.ButtonHighlight.Dispose();
                    }
                    TrainList.Clear();
                    // Clearing this list drops the text references only. The texts are parented to
                    // the trains that were disposed above.
                    SyllableTrainText.Clear();
                    break;
                case 8:
                    StateManager.GoToState(RecordSetup);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(RecordSetup)]
        public void RecordSetup_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The check button is grayed at the start of each word. AudioBtnOnPressed
                    // ungrays and enables it on the first choice pressed for this word.
                    _checkbtn.Gray();
                    // Picks car artwork variant 1 to 3. The upper bound of Next is exclusive. The
                    // same number selects the matching word-train graphic in SetTrains.
                    _randomNumber = RandomFactory.Next(1, 4);
                    // Each word rebuilds _syllables from the dataset fields in order, so
                    // _syllables[i] is the text for car i.
                    _syllables = new List<string>();
                    // Up to four syllables are read from fields One to Four. NumOfSyllables must
                    // be between 2 and 4, or the location arrays below go out of range.
                    _numOfSyllables = Data.Words[_wordsSeen].NumOfSyllables;
                    _syllables.Add(Data.Words[_wordsSeen].One);
                    _syllables.Add(Data.Words[_wordsSeen].Two);
                    if(_numOfSyllables>2)
                        _syllables.Add(Data.Words[_wordsSeen].Three);
                    if(_numOfSyllables>3)
                        _syllables.Add(Data.Words[_wordsSeen].Four);
                    // One car per syllable, all with the same artwork variant. A three-syllable
                    // word gives three cars.
                    for (int i = 0; i < _numOfSyllables; i++)
                    {
                        IButtonSprite train = InitializeButtonSprite("car" + _randomNumber);
                        TrainList.Add(train);
                    }
                    break;
                case 1:
                    foreach (IButtonSprite train in TrainList)
                        train.ButtonHighlight = InitializeGraphic("car" + _randomNumber + "high");
                    break;
                case 2:
                    foreach (IButtonSprite train in TrainList)
                    {
                        train.ZIndex = 1;
                        // Pressing a car plays its syllable and lights it, and releasing it turns
                        // the light off. These handlers are removed in AssessmentFinish step 8
                        // before the cars are disposed.
                        train.PressBegan += TrainOnPressBegan;
                        train.PressEnded += TrainOnPressedEnded;
                        train.Enable();
                    }
                    // SetTrains needs the cars and their highlights from steps 0 and 1, and it
                    // creates the labels, icon, word train and per-word audio that later steps
                    // use.
                    SetTrains();
                    break;
                case 3:
                    CenterTextOnTrains();
                    _icon.ZIndex = -1;
                    WordTrain.RegPoint = new Point(0, WordTrain.Height);
                    // The word train starts DistanceToMoveDown below its rest point and only rises
                    // in AssessmentFinish step 4. For a three-syllable word it starts at (182,
                    // 651).
                    WordTrain.Location = new Point(_wordTrainLocation[_numOfSyllables-2].X,_wordTrainLocation[_numOfSyllables-2].Y+DistanceToMoveDown);
                    WordTrain.ZIndex = 2;
                    for (int i = 0; i < _numOfSyllables; i++)
                    {
                        // Cars rise from the lowered positions set in SetTrains. For a
                        // three-syllable word, car 2 goes from (550, 462) to (550, 312).
                        StateManager.WaitFor(TrainList[i].MoveTo(new Point(TrainList[i].X,TrainList[i].Y-DistanceToMoveDown), 1000, EaseType.QuinticEaseOut));
                    }
                    AudioManager.PlaySfx(_popUpSfx, 0.5f);
                    break;
                case 4:
                    // The icon was created in SetTrains. Its ZIndex of -1 from step 3 keeps it
                    // behind the cars.
                    _icon.CenterRegPoint(false,true);
                    _icon.Location = _iconLocation;
                    StateManager.WaitFor(AudioManager.Play(_instruct4));
                    break;
                case 5:
                    // The counter is 0 here on every word, because TutorialB step 3 or the
                    // previous word's AssessmentFinish step 3 reset it.
                    StateManager.WaitFor(AudioManager.Play(_syllableAudio[_syllablesPlayed]));
                    TrainList[_syllablesPlayed].Highlight();
                    break;
                case 6:
                    StateManager.WaitFor(Delay(MoveDownTime));
                    break;
                case 7:
                    TrainList[_syllablesPlayed].Unhighlight();
                    // Highlights each syllable car in turn while its audio plays. _syllablesPlayed
                    // must start at 0 here; each state resets it when it finishes.
                    if (_syllablesPlayed < _numOfSyllables - 1)
                    {
                        _syllablesPlayed++;
                        StateManager.GoToInteraction(5);
                    }
                    break;
                case 8:
                    // Reset once the highlight loop ends, so AssessmentStart can reuse the counter
                    // from 0.
                    _syllablesPlayed = 0;
                    StateManager.WaitFor(_recordbtn.MoveTo(new Point(_recordbtn.X,355), 1000, EaseType.QuinticEaseOut));
                    AudioManager.PlaySfx(_popUpSfx, 0.5f);
                    break;
                case 9:
                    // The two instructions play back to back, and _instruct10 is registered as the
                    // last instruction.
                    AudioManager.Play(new AudioSequence(_instruct5,_instruct10));
                    AudioManager.SetLastInstruction(_instruct10);
                    _recordbtn.StartFlashing();
                    _recordbtn.Enable();
                    break;
                case 10:
                    // The record button's Pressed handler moves to RecordStart. The 15-second
                    // value is passed through to the base activity.
                    EnableUserInput(15000, false);
                    break;
                // Interactions after the last case repeat. This is how RecordSetup waits until the
                // record button's handler calls GoToState(RecordStart).
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(RecordStart)]
        public void RecordStart_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input is turned off and any instruction still playing is cut off before
                    // recording starts, so the learner cannot press again.
                    DisableUserInput(true);
                    AudioManager.InterruptAllAudio();
                    _recordbtn.StopFlashing();
                    break;
                case 1:
                    // Recordings are keyed by the word with accents removed. The same
                    // RemoveAccents call must be used for Start, Contains, Play and
                    // GetRawAudioData, or the lookups miss.
                    RecordingManager.Start(RemoveAccents(Data.Words[_wordsSeen].TargetWord));
                    break;
                case 2:
                    // The recording length is fixed at 4 seconds. The learner cannot stop it
                    // early.
                    StateManager.WaitFor(Delay(4000));
                    break;
                case 3:
                    RecordingManager.Stop();
                    // A 500 ms pause after stopping, before the recording is played back.
                    StateManager.WaitFor(Delay(MoveDownTime));
                    break;
                case 4:
                    _recordbtnPlay.Visible = true;
                    // The recording may be missing, so playback and storage are both guarded by
                    // Contains.
                    if (RecordingManager.Contains(RemoveAccents(Data.Words[_wordsSeen].TargetWord)))
                        StateManager.WaitFor(RecordingManager.PlayRecording(RemoveAccents(Data.Words[_wordsSeen].TargetWord)));
                    break;
                case 5:
                    if (RecordingManager.Contains(RemoveAccents(Data.Words[_wordsSeen].TargetWord)))
                    {
                        // The recording is looked up with the accent-stripped key but stored under
                        // the word as written in the dataset.
                        StoreAudioRecording();
                    }
                    _recordbtnPlay.Visible = false;
                    // The record button goes back to its parked Y of 600 while the playback sprite
                    // is hidden.
                    StateManager.WaitFor(_recordbtn.MoveTo(new Point(_recordbtn.X,600), 500));
                    break;
                case 6:
                    StateManager.GoToState(AssessmentStart);
                    break;
                
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(AssessmentStart)]
        public void AssessmentStart_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The word train stays hidden during the choice and is shown again in
                    // AssessmentFinish step 1.
                    WordTrain.Visible = false;
                    for (int i = 0; i < _audioBtnList.Length; i++)
                    {
                        // The choice buttons are enabled for each word here and disabled again in
                        // AssessmentFinish step 0.
                        _audioBtnList[i].Enable();
                    }
                    // Only the listen bar's rotation is awaited. The check button and background
                    // moves run alongside it.
                    StateManager.WaitFor(_listenbar.RotateTo(0, 1500, EaseType.QuinticEaseOut));
                    _checkbtn.MoveTo(new Point(_checkbtn.X, 515), 750, EaseType.QuinticEaseOut);
                    _background5.MoveTo(new Point(0, 200), 750);
                    AudioManager.PlaySfx(_crossingArmDownSfx, 0.5f);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct6));
                    break;
                case 2:
                    // Replays the syllables with each car highlighted, the same loop as
                    // RecordSetup steps 5 to 7, with _syllablesPlayed starting at 0.
                    StateManager.WaitFor(AudioManager.Play(_syllableAudio[_syllablesPlayed]));
                    TrainList[_syllablesPlayed].Highlight();
                    break;
                case 3:
                    StateManager.WaitFor(Delay(MoveDownTime));
                    break;
                case 4:
                    TrainList[_syllablesPlayed].Unhighlight();
                    if (_syllablesPlayed < _numOfSyllables - 1)
                    {
                        _syllablesPlayed++;
                        StateManager.GoToInteraction(2);
                    }
                    else 
                    {
                        // After the last syllable, the cars rise to ZIndex 2 for the rest of the
                        // word.
                        foreach (IButtonSprite train in TrainList)
                            train.ZIndex = 2;
                    }
                    break;
                case 5:
                    // Reset so the choice loop in steps 6 to 8 starts at button 0.
                    _syllablesPlayed = 0;
                    
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct7));
                    // The target word and two distractors are shuffled once per word. Step 9 finds
                    // the target's new index by reference equality.
                    _wordAndDistractorsList.Shuffle(RandomFactory);
                    break;
                case 6:
                    // Plays the shuffled entry for button _syllablesPlayed and lights that button.
                    // Step 8 hides it again before moving to the next button.
                    StateManager.WaitFor(AudioManager.Play(_wordAndDistractorsList[_syllablesPlayed]));
                    _audioBtnList[_syllablesPlayed].Opacity = 100;
                    break;
                case 7:
                    StateManager.WaitFor(Delay(MoveDownTime));
                    break;
                case 8:
                    _audioBtnList[_syllablesPlayed].Opacity = 0;
                    // Plays the three choices in button order, lighting each button while its
                    // audio plays.
                    if (_syllablesPlayed < _audioBtnList.Length-1)
                    {
                        _syllablesPlayed++;
                        StateManager.GoToInteraction(6);
                    }
                    break;
                case 9:
                    for (int i = 0; i < _wordAndDistractorsList.Count; i++)
                    {
                        // Reference comparison. It works because _wordAudio is the same object
                        // that was placed into the list in SetTrains.
                        if (_wordAndDistractorsList[i] == _wordAudio)
                            _correctBtn = i;
                    }
                    // The counter goes back to 0 so AssessmentFinish can reuse it for the join
                    // loop.
                    _syllablesPlayed = 0;
                    break;
                case 10:
                    // Starting _instruct8 triggers AudioManager_AudioStarted, which flashes the
                    // check button. A press on the check button after a choice moves to
                    // AssessmentFinish.
                    AudioManager.Play(_instruct8);
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(AssessmentFinish)]
        public void AssessmentFinish_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // All input is shut off before scoring so no second choice or check can arrive
                    // during the feedback.
                    _checkbtn.Disable();
                    for (int i = 0; i < _audioBtnList.Length; i++)
                    {
                       _audioBtnList[i].Disable();
                       _audioBtnList[i].Opacity = 0;
                    }
                    DisableUserInput(true);
                    // _btnSelected is -1 until a choice is pressed, and CheckbtnOnPressed only
                    // advances after a choice, so a -1 never reaches this comparison.
                    if (_btnSelected == _correctBtn)
                    {
                        AudioManager.PlaySfx(_correct, 0.5f);
                        _progressDots.SetStatus(ProgressStatus.Pass, _wordsSeen);
                        // Scores are kept only for datasets above 13. Dictionary.Add throws if two
                        // words in a dataset share a SkillName.
                        if(DataSet>13)
                            _scoring.Add(Data.Words[_wordsSeen].SkillName,true);
                    }
                    else
                    {
                        AudioManager.PlaySfx(_incorrect, 0.5f);
                        _progressDots.SetStatus(ProgressStatus.Fail, _wordsSeen);
                        if(DataSet>13)
                            _scoring.Add(Data.Words[_wordsSeen].SkillName, false);
                    }
                    
                    // The listen bar swings back up, the check button drops from 515 to 815 and
                    // _background5 returns to the origin. Only the rotation is waited on.
                    StateManager.WaitFor(_listenbar.RotateTo(-90, 1000, EaseType.QuinticEaseOut));
                    _checkbtn.MoveTo(new Point(_checkbtn.X, _checkbtn.Y+300), 500);
                    _background5.MoveTo(Point.Origin, 500);
                    AudioManager.PlaySfx(_crossingArmUpSfx, 0.5f);
                    break;
                case 1:
                    WordTrain.Visible = true;
                    // Reset so the next word's check button ignores presses until a new choice is
                    // made.
                    _btnSelected = -1;
                    // Long syllable audio plays while car _syllablesPlayed slides to its join
                    // point. For a three-syllable word, car 1 goes to (315, 501).
                    StateManager.WaitFor(AudioManager.Play(_syllableAudioLong[_syllablesPlayed]));
                    // Cars slide to the join row while their long syllable audio plays. The loop
                    // stops at the last syllable in step 2.
                    TrainList[_syllablesPlayed].MoveTo(_combiningTrainsLocation[_numOfSyllables-2][_syllablesPlayed],600);
                    AudioManager.PlaySfx(_trainClickSfx, 0.5f);
                    break;
                case 2:
                    if (_syllablesPlayed < _numOfSyllables - 1)
                    {
                        _syllablesPlayed++;
                        StateManager.GoToInteraction(1);
                    }
                    break;
                case 3:
                    _syllablesPlayed = 0;
                    foreach (IButtonSprite train in TrainList)
                    {
                        // Every move is passed to WaitFor, so the state waits for all cars to
                        // drop.
                        StateManager.WaitFor(train.MoveTo(new Point(train.X,train.Y+DistanceToMoveDown), 500));
                    }
                    break;
                case 4:
                    // The word train rises from 150 px below to its rest row at Y 501. For a
                    // two-syllable word that is (250, 501).
                    StateManager.WaitFor(WordTrain.MoveTo(_wordTrainLocation[_numOfSyllables - 2], 1000, EaseType.QuinticEaseOut));
                    AudioManager.PlaySfx(_popUpSfx, 0.5f);
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;
                case 6:
                    // The 2-second delay is passed to WaitFor, while the door moves are not, so
                    // the doors open during the pause.
                    StateManager.WaitFor(Delay(2000));
                    // The doors open by 100 px each way, and step 7 closes them by the same amount
                    // so they return to their original positions.
                    _stationDoorLeft.MoveTo(new Point(_stationDoorLeft.X-100,_stationDoorLeft.Y), 1000);
                    _stationDoorRight.MoveTo(new Point(_stationDoorRight.X+100,_stationDoorRight.Y), 1000);
                    AudioManager.PlaySfx(_doorOpenSfx, 0.5f);
                    break;
                case 7:
                    // The word train drops back 150 px as the doors close, leaving the station
                    // empty before the per-word sprites are disposed.
                    StateManager.WaitFor(WordTrain.MoveTo(new Point(_wordTrainLocation[_numOfSyllables - 2].X,_wordTrainLocation[_numOfSyllables - 2].Y+DistanceToMoveDown), 1000));
                    _stationDoorLeft.MoveTo(new Point(_stationDoorLeft.X+100,_stationDoorLeft.Y), 1000);
                    _stationDoorRight.MoveTo(new Point(_stationDoorRight.X-100,_stationDoorRight.Y), 1000);
                    AudioManager.PlaySfx(_doorCloseSfx, 0.5f);
                    break;
                case 8:
                    // Disposes everything SetTrains and RecordSetup created for this word. The
                    // shared sprites stay until OnLetsGoButton.
                    _icon.Dispose();
                    WordTrain.Dispose();
                    foreach (IButtonSprite train in TrainList)
                    {
                        train.PressBegan -= TrainOnPressBegan;
                        train.PressEnded -= TrainOnPressedEnded;
                        train.Dispose();
                        train.ButtonHighlight.Dispose();
                    }
                    TrainList.Clear();
                    // The labels were parented to the cars disposed above, so the list only needs
                    // its references dropped.
                    SyllableTrainText.Clear();
                    break;
                case 9:
                    // _wordsSeen also selects the progress dot and the per-word media names (word
                    // N+1), so it must only be increased here.
                    if (_wordsSeen < Data.Words.Count - 1)
                    {
                        _wordsSeen++;
                        StateManager.GoToState(RecordSetup);
                    }
                    else
                        StateManager.GoToState(ActivityEnd);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ActivityEnd)]
        public void ActivityEnd_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Removes the handlers that ActivityStart step 3 added, so no late press can
                    // move the finished activity.
                    _recordbtn.Pressed -= RecordbtnOnPressed;
                    _checkbtn.Pressed -= CheckbtnOnPressed;
                    for (int i = 0; i < _audioBtnList.Length; i++)
                    {
                        _audioBtnList[i].Pressed -= AudioBtnOnPressed;
                    }
                    // _letsgo is created here, right before it is needed, and played as an
                    // instruction in step 1.
                    _letsgo = InitializeAudio("SW_lets_go_esp"); 
                    StateManager.WaitFor(AudioManager.Play(_instruct9));
                    // Matches the DataSet>13 check used when scores are added. Below 14 the
                    // dictionary stays empty and nothing is sent.
                    if (DataSet >= 14)
                        SetMasteryScoresData(_scoring);
                    break;
                case 1:
                    // The Let's Go button is enabled and flashing, and OnLetsGoButton cleans up
                    // when it is used.
                    EnableUserInput(15000,false);
                    AudioManager.PlayInstruction(_letsgo);
                    NavBar.EnableButton(NavBarButton.BtnLetsGo,false);
                    NavBar.LegacyShow(false,false);
                    NavBar.StartFlashing(NavBarButton.BtnLetsGo);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Disposes the persistent sprites created in InitializeStartingMedia, including the
        /// highlight and gray sprites, which are separate graphics.
        /// </summary>
        public override void OnLetsGoButton()
        {
            // _icon, WordTrain and the cars are not disposed here, because AssessmentFinish step 8
            // already disposed them at the end of the last word.
            _background1.Dispose();
            _background2.Dispose();
            _background3.Dispose();
            _background4.Dispose();
            _background5.Dispose();
            _stationDoorBackground.Dispose();
            _stationDoorRight.Dispose();
            _stationDoorLeft.Dispose();
            _recordbtn.Dispose();
            _recordbtn.HighlightSprite.Dispose();
            _recordbtnPlay.Dispose();
            _listenbar.Dispose();
            _checkbtn.Dispose();
            _checkbtn.HighlightSprite.Dispose();
            _checkbtn.GraySprite.Dispose();
            foreach (var graphic in _audioBtnList)
                graphic.Dispose();
            _progressDots.Dispose();
            // Calls the base method after the sprites above are disposed.
            base.OnLetsGoButton();
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // The check button flashes only while instruction 8 plays. If the button is not yet
            // enabled, it is ungrayed during the audio and grayed again afterwards.
            if (e.Audio == _instruct8)
            {
                // Before the learner's first choice, the check button is still grayed and
                // disabled. It is ungrayed only for the length of this instruction and grayed
                // again in AudioManager_AudioStopped.
                if(_checkbtn.IsEnabled == false)
                    _checkbtn.Ungray();
                _checkbtn.StartFlashing();
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            // Matches on the same audio object as AudioManager_AudioStarted. If a choice has
            // enabled the button in the meantime, it stays ungrayed and only the flashing stops.
            if (e.Audio == _instruct8)
            {
                if(_checkbtn.IsEnabled == false)
                    _checkbtn.Gray();
                _checkbtn.StopFlashing();
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        private void TutorialTimer(object sender, ActivityTimerEventArgs activityTimerEventArgs)
        {
            // Raises the tutorial word train from its lowered start to _wordTrainLocationTutorial.
            WordTrain.MoveTo(_wordTrainLocationTutorial, 1000, EaseType.QuinticEaseOut);
            AudioManager.PlaySfx(_popUpSfx, 0.5f);
        }

        private void CheckbtnOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Ignores presses before any answer is chosen.
            if(_btnSelected != -1)
                StateManager.GoToState(AssessmentFinish); 
        }

        /// <summary>
        /// Only one choice is lit at a time. The first pick enables the check button and makes
        /// instruction 8 the replayable last instruction.
        /// </summary>
        private void AudioBtnOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // The sender is matched against the three buttons by reference. The loop lights only
            // the pressed one, plays its audio and records its index.
            var btnPressed = sender as IGraphic;
            if (btnPressed == null) return;
            for (int i = 0; i < _audioBtnList.Length; i++)
            {
                if (btnPressed != _audioBtnList[i])
                    _audioBtnList[i].Opacity = 0;
                else
                {
                    AudioManager.Play(_wordAndDistractorsList[i]);
                    btnPressed.Opacity = 100;
                    _btnSelected = i;
                    // Because RecordSetup grays the check button at the start of every word, this
                    // block runs on the first choice of each word and is skipped for later
                    // choices.
                    if (_checkbtn.IsGrayed)
                    {
                        _checkbtn.Enable();
                        _checkbtn.Ungray();
                        _checkbtn.StopFlashing();
                        AudioManager.SetLastInstruction(_instruct8);
                    }
                }
            }
        }

        private void TrainOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            // Any sender that is not a button sprite is ignored.
            var btnPressed = sender as IButtonSprite;
            if (btnPressed == null) return;
            btnPressed.Highlight();
            // The index of the train in TrainList matches the index of its syllable audio, because
            // both are built in the same order in SetTrains.
            AudioManager.Play(_syllableAudio[TrainList.IndexOf(btnPressed)]);
        }

        private void TrainOnPressedEnded(object sender, PressEventArgs pressEventArgs)
        {
            var btnPressed = sender as IButtonSprite;
            if (btnPressed == null) return;
            btnPressed.Unhighlight();
        }
        private void RecordbtnOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            StateManager.GoToState(RecordStart);
        }

        private void CenterTextOnTrains()
        {
            // Called after the labels exist, in TutorialA step 5 and RecordSetup step 3. Each
            // label is centred horizontally on its car before its Y is set.
            foreach (IText text in SyllableTrainText)
            {
                text.CenterOnParent();
                // Text Y is relative to the parent train, so every label sits 15 px above its
                // car's origin.
                text.Y = OffsetFromParentOntrains;
            }
            WordTrainWord.CenterOnParent();
            WordTrainWord.Y = OffsetFromParentOntrains;
        }

        /// <summary>
        /// Builds the fixed "me" + "sa" = "mesa" example.
        /// </summary>
        protected virtual void InitializeTutorial()
        {
            // Each car gets its registration point at its bottom edge and its highlight is placed
            // 5 px left and 6 px above that point. The car is then lowered by DistanceToMoveDown,
            // so car 0 ends at (100, 462) with its highlight at (95, 306).
            for (int i = 0; i < NumOfTrainsInTutorial; i++)
            {
                TrainList[i].RegPoint = new Point(0, TrainList[i].Height);
                TrainList[i].Location = TrainLocations[0][i];
                TrainList[i].ButtonHighlight.RegPoint = new Point(0, TrainList[i].Height);
                TrainList[i].ButtonHighlight.Location = new Point(TrainList[i].Location.X - 5,
                    TrainList[i].Location.Y - 6);
                TrainList[i].ButtonHighlight.Visible = false;
                TrainList[i].Y += DistanceToMoveDown;
                TrainList[i].ZIndex = 1;
            }
            // Labels are parented to the cars and to WordTrain, so they move and are disposed with
            // them.
            var text1 = InitializeText("me", Fontsize, TrainList[0]);
            var text2 = InitializeText("sa", Fontsize, TrainList[1]);
            SyllableTrainText.Add(text1);
            SyllableTrainText.Add(text2);
            WordTrainWord = InitializeText("mesa", Fontsize, WordTrain);
        }

        /// <summary>
        /// Starts the tutorial's animation list with entries 0 and 1, for the syllables and the
        /// sounds alike; later steps append one animation at a time, just before each is needed.
        /// </summary>
        private void InitializeTutorialAnimations()
        {
            // English animation variants are used only for English-L1 students who are still
            // within the fade-L1 pass count. Otherwise the name has no suffix.
            if (Student.L1 == Language.English)
                if (TimesThrough < AudioManager.GetFadeL1TimesThrough())
                    _animationsLanguage = "_eng";
            // Only indices 0 and 1 are added here. TutorialA and TutorialB append indices 2 to 9,
            // one per step.
            _tutorialAnimations = new List<IAnimation>(10);
            _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation" + 1 + _animationsLanguage));
            _tutorialAnimations.Add(InitializeAnimation("TutorialAnimation" + 2 + _animationsLanguage));
            _animationAudios = new List<IAudio>();
            for (int i = 1; i < 11; i++)
            {
                // All ten audios are created up front, TutorialAnimationAudio1 to
                // TutorialAnimationAudio10, at list indices 0 to 9.
                IAudio audio = InitializeAudio("TutorialAnimationAudio" + i, AudioType.Instruction, AudioRequirement.Mandatory, true);
                _animationAudios.Add(audio);
            }
        }

        /// <summary>
        /// Only the first accented letter that is found gets replaced, because the checks form an
        /// else-if chain. Ñ is mapped to n as well.
        /// </summary>
        private string RemoveAccents(string word)
        {
            // Replace changes every occurrence of the chosen letter. "compañía" has ñ, so it
            // becomes "compania" with the í left as is.
            string fixedWord = word;
            if (fixedWord.Contains("ñ"))
                fixedWord = fixedWord.Replace("ñ","n");
            else if (fixedWord.Contains("é"))
                fixedWord = fixedWord.Replace("é","e");
            else if (fixedWord.Contains("ú"))
                fixedWord = fixedWord.Replace("ú","u");
            else if (fixedWord.Contains("á"))
                fixedWord = fixedWord.Replace("á","a");
            else if (fixedWord.Contains("í"))
                fixedWord = fixedWord.Replace("í","i");
            else if (fixedWord.Contains("ó"))
                fixedWord = fixedWord.Replace("ó","o");
            return fixedWord;
        }

        private void StoreAudioRecording()
        {
            // The raw audio is read with the accent-stripped key, the same one used by Start and
            // Contains, while RecordingName keeps the written form of the word.
            StoreRecordings(new RecordingInfo
                {
                    RawAudioData = RecordingManager.GetRawAudioData(RemoveAccents(Data.Words[_wordsSeen].TargetWord)),
                    RecordingName = Data.Words[_wordsSeen].TargetWord
                });
        }

        private void SetTrains()
        {
            // Per-word icon, 1-based: the first word uses "icon1".
            _icon = InitializeGraphic("icon" + (_wordsSeen + 1));
            // Words with more than two syllables use the three-car graphic, unless IsPhoneme is
            // set.
            if (_numOfSyllables > 2 && IsPhoneme == false)
                WordTrain = InitializeGraphic("threeCar"+_randomNumber);
            else
                WordTrain = InitializeGraphic("twoCar"+_randomNumber);
            // The full word label is parented to WordTrain and is centred later by
            // CenterTextOnTrains.
            WordTrainWord = InitializeText(Data.Words[_wordsSeen].TargetWord, Fontsize, WordTrain);
            for (int i = 0; i < _numOfSyllables; i++)
            {
                var tempText = InitializeText(_syllables[i], Fontsize, TrainList[i]);
                SyllableTrainText.Add(tempText);
                TrainList[i].RegPoint = new Point(0, TrainList[i].Height);
                // Each car is placed DistanceToMoveDown below its row point. The highlight
                // subtracts that distance again, so it already sits at the rest point, 5 px left
                // and 6 px up. For two syllables, car 0 is at (100, 462) and its highlight at (95,
                // 306).
                TrainList[i].Location = new Point(TrainLocations[_numOfSyllables-2][i].X,TrainLocations[_numOfSyllables-2][i].Y+DistanceToMoveDown);
                TrainList[i].ButtonHighlight.RegPoint = new Point(0, TrainList[i].Height);
                TrainList[i].ButtonHighlight.Location = new Point(TrainList[i].Location.X - 5,
                    TrainList[i].Location.Y - DistanceToMoveDown - 6);
                TrainList[i].ButtonHighlight.Visible = false;
            }
            _syllableAudio = new List<IAudio>();
            _syllableAudioLong = new List<IAudio>();
            // x runs alongside i as the 1-based syllable number in the media names.
            int x = 1;
            for (int i = 0; i < _numOfSyllables; i++)
            {
                // Media names are 1-based: syllable1word1 is the first syllable of the first word.
                var audio = InitializeAudio("syllable" + x + "word" + (_wordsSeen + 1));
                var audioLong = InitializeAudio("syllablelong" + x + "word" + (_wordsSeen + 1));
                _syllableAudio.Add(audio);
                _syllableAudioLong.Add(audioLong);
                x++;
            }
            _distractor1 = InitializeAudio("distractor1word" + (_wordsSeen + 1));
            _distractor2 = InitializeAudio("distractor2word" + (_wordsSeen + 1));
            _wordAudio = InitializeAudio("targetword" + (_wordsSeen + 1));
            // Target first, then distractors. The order here does not matter for scoring, because
            // AssessmentStart step 9 finds the target by reference after the shuffle.
            _wordAndDistractorsList = new List<IAudio>()
            {
                _wordAudio,
                _distractor1,
                _distractor2
            };
        }

        private void InitializeStartingMedia()
        {
            // Called in ActivityStart step 0. Everything created here lasts the whole activity,
            // and most of it is disposed in OnLetsGoButton.
            _splash = InitializeGraphic("splash");
            _splashAudio = InitializeAudio("splashAudio");
            // Instructions are created with AudioType.Instruction and AudioRequirement.Mandatory,
            // except _instruct9, which uses the default overload.
            _instruct1 = InitializeAudio("SW_instruct_1", AudioType.Instruction,AudioRequirement.Mandatory,true);
            _instruct4 = InitializeAudio("SW_instruct_4", AudioType.Instruction, AudioRequirement.Mandatory, true);
            _instruct5 = InitializeAudio("SW_instruct_5", AudioType.Instruction, AudioRequirement.Mandatory, true);
            _instruct6 = InitializeAudio("SW_instruct_6", AudioType.Instruction, AudioRequirement.Mandatory, true);
            _instruct7 = InitializeAudio("SW_instruct_7", AudioType.Instruction, AudioRequirement.Mandatory, true);
            _instruct8 = InitializeAudio("SW_instruct_8", AudioType.Instruction, AudioRequirement.Mandatory, true);
            _instruct9 = InitializeAudio("SW_instruct_9");
            _instruct10 =InitializeAudio("SW_instruct_10", AudioType.Instruction, AudioRequirement.Mandatory, true);
            _correct = InitializeAudio("correct", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _incorrect = InitializeAudio("incorrect", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _popUpSfx = InitializeAudio("popUp_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _trainClickSfx = InitializeAudio("trainClick_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _doorOpenSfx = InitializeAudio("doorOpen_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _doorCloseSfx = InitializeAudio("doorClose_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _crossingArmUpSfx = InitializeAudio("crossingArmUp_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);
            _crossingArmDownSfx = InitializeAudio("crossingArmDown_sfx", AudioType.Sfx, AudioRequirement.Mandatory, true);

            _background1 = InitializeGraphic("background");
            _background3 = InitializeGraphic("background2");
            _stationDoorBackground = InitializeGraphic("stationDoorBackground");
            _stationDoorRight = InitializeGraphic("stationDoorRight");
            _stationDoorLeft = InitializeGraphic("stationDoorleft");
            _background2 = InitializeGraphic("background1");
            _background4 = InitializeGraphic("background3");
            _background5 = InitializeGraphic("background4");
            _recordbtn = InitializeGraphic("recordbtn");
            // Highlight and gray sprites are separate graphics attached to their buttons, and
            // OnLetsGoButton disposes each one.
            _recordbtn.HighlightSprite = InitializeGraphic("recordbtnHighlight");
            _recordbtnPlay = InitializeGraphic("recordbtnGreen");
            _listenbar = InitializeGraphic("listenbar");
            // There are always three choice buttons, matching the target word plus two distractors
            // and the three entries in _audioBtnLocations.
            _audioBtnList = new IGraphic[3];
            for (int i = 0; i < _audioBtnList.Length; i++)
            {
                _audioBtnList[i] = InitializeGraphic("listenbarHighlight");
            }
            _checkbtn = InitializeGraphic("checkmark");
            _checkbtn.HighlightSprite = InitializeGraphic("checkmarkHi");
            _checkbtn.GraySprite = InitializeGraphic("checkmarkDepressed");
            // Created once and reused by the tutorial and by every word. The tutorial and
            // AssessmentFinish clear them, and RecordSetup fills them again.
            TrainList = new List<IButtonSprite>();
            SyllableTrainText = new List<IText>();
        }
    }
}
