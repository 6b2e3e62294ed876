/*
 * Runs a three-word vocabulary activity as a chain of numbered states. Each state is a switch on
 * StateManager.Interaction: the cases run in order, a WaitFor holds the next case until its event
 * ends, and the default case repeats the current interaction. First a jack-in-the-box is cranked
 * once per word to pop out its icon and speak the word and its article. Next each icon is colored
 * by dragging the matching crayon onto it, and then the colored icons are dragged into gray boxes
 * that stand for the target words of a sentence. Last, the sentence is narrated while cue points
 * light words and icons in turn. The shared index _dataSetNum selects the current word in every
 * phase and is reset to 0 between phases, and press handlers on sprites move the machine forward
 * with GoToState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.PalabrasYSorpresas
{
    /// <summary>
    /// Activity whose states are registered through the State attribute on each state method.
    /// Graphics, audio and counters live in fields so that later interactions, later states and the
    /// press handlers can all reach them.
    /// </summary>
    [ProductFeature(Product.Lanvania)]
    [ActivityVisibility(ReleaseLevel.Internal, ReleaseVisibility.Active)]
    public class PalabrasYSorpresas : Activity
    {
      #region Member Variables

        /// <summary>
        /// Built in the constructor over the base DynamicDataProvider and used once, in Init, to
        /// fetch the dataset for DataSet.
        /// </summary>
        readonly PalabrasYSorpresasDataProvider _dataProvider;
        /// <summary>
        /// Dataset for this run. Every phase indexes Words 0, 1 and 2 directly, so it must hold at
        /// least three words, and its Sentence and SentenceAudio feed the rebus phase.
        /// </summary>
        private PalabrasYSorpresasDatasetData _data;

        /// <summary>
        /// State ids passed to GoToState; each one matches the State attribute on exactly one state
        /// method below.
        /// </summary>
        protected const int IntroState = 1;
        protected const int JackInTheBoxCrankState = 2;
        protected const int DrawingStateSetUp = 3;
        protected const int SelectIconDrawState = 4;
        protected const int DrawIconState = 5;
        protected const int RebusState = 6;
        protected const int SelectRebusState = 7;
        protected const int CorrectRebusState = 8;
        
        /// <summary>
        /// Interaction numbers used as GoToInteraction targets in Crank_State. 1 is the case that
        /// shows the next handle frame and 4 is the case that shows the next lid frame, so
        /// renumbering those cases means changing these values too.
        /// </summary>
        private const int CrankHandleInteraction = 1;
        private const int JackBoxLidInteraction = 4;

        private const int ColorTheIconInteraction = 1;
        /// <summary>
        /// Case label in Rebus_State; case 6 jumps back to it once for each of the three
        /// left-to-right icon highlights.
        /// </summary>
        private const int IconHighlightAndPlayAudio = 4;
        /// <summary>
        /// Delay in milliseconds between lid animation frames in Crank_State.
        /// </summary>
        private const int DistanceBetween = 25;
        /// <summary>
        /// Duration in milliseconds for most moves and fades in this activity.
        /// </summary>
        private const int FadeNum = 500;
        /// <summary>
        /// Bounds passed to RandomFactory.Next to choose how many full passes through the handle
        /// frames one crank runs.
        /// </summary>
        private const int CrankMin = 3;
        private const int CrankMax = 6;

        /// <summary>
        /// Jack-in-the-box pieces. They are created in InitializeGraphicsAndAudio, laid out in
        /// Intro_State, faded by FadeOutOfJackState and disposed by DisposeJackStateGraphics once
        /// the coloring phase starts.
        /// </summary>
        private IGraphic _backgroundJack;
        private IGraphic _frontOfJackBox;
        private IGraphic _backOfJackBox;
        private IGraphic _springOfJackBox;
        private IGraphic _springMask;
        /// <summary>
        /// Lid frames. _lidOfJackBox is the resting lid shown between cranks, and Crank_State steps
        /// through all eight in order to animate the opening.
        /// </summary>
        private IGraphic _lidOfJackBox;
        private IGraphic _lid2OfJackBox;
		private IGraphic _lid3OfJackBox;
		private IGraphic _lid4OfJackBox;
		private IGraphic _lid5OfJackBox;
		private IGraphic _lid6OfJackBox;
		private IGraphic _lid7OfJackBox;
		private IGraphic _lid8OfJackBox;
        /// <summary>
        /// Handle frames for the crank animation. _handle1HiOfJackBox is the highlighted version
        /// that BlinkAction alternates with _handle1OfJackBox while the activity waits for a press.
        /// </summary>
        private IGraphic _handle1OfJackBox;
        private IGraphic _handle1HiOfJackBox;
        private IGraphic _handle2OfJackBox;
        private IGraphic _handle3OfJackBox;
        private IGraphic _handle4OfJackBox;
        private IGraphic _handle5OfJackBox;
        private IGraphic _handle6OfJackBox;
        private IGraphic _handle7OfJackBox;

        /// <summary>
        /// Coloring-phase graphics, loaded in Draw_State from each word's Crayon and ColoringIcon
        /// entries.
        /// </summary>
        private IGraphic _backgroundDrawing;
        /// <summary>
        /// Jack-box icons from each word's JackBoxIcon entry. They pop out of the box, are resized
        /// and reused over the colored icons in the coloring phase, and are disposed in
        /// DisposeColoringObjects.
        /// </summary>
        private IGraphic _icon1Holder;
        private IGraphic _icon2Holder;
        private IGraphic _icon3Holder;
        /// <summary>
        /// Colored versions, placed at ZIndex 3 under the matching icon holder at ZIndex 4 so that
        /// clipping the holder in Draw_Icon_State uncovers them. They carry on into the rebus phase
        /// as the draggable pictures.
        /// </summary>
        private IGraphic _colorIcon1;
        private IGraphic _colorIcon2;
        private IGraphic _colorIcon3;
        private IGraphic _crayonHolder1;
        private IGraphic _crayonHolder2;
        private IGraphic _crayonHolder3;
        /// <summary>
        /// Blinking marker placed on the active crayon until that crayon is pressed.
        /// </summary>
        private IGraphic _crayonHighlight;

        /// <summary>
        /// Rebus-phase background and one mask per word. The masks sit behind the colored icons at
        /// opacity 0 and are shown in Rebus_State case 3.
        /// </summary>
        private IGraphic _backgroundRebus;
        private IGraphic _iconMask1;
        private IGraphic _iconMask2;
        private IGraphic _iconMask3;

        /// <summary>
        /// Gray placeholder boxes, one per target word, laid out inside the sentence by CreateBox;
        /// box i belongs to _data.Words[i].
        /// </summary>
        private IGraphic _box1;
        private IGraphic _box2;
        private IGraphic _box3;

        /// <summary>
        /// Lists built from the separate fields so loops can address graphics by index. In the
        /// icon, colored icon, crayon, mask and box lists the same index always refers to the same
        /// word.
        /// </summary>
        private List<IGraphic> _handleList;
        private List<IGraphic> _lidList;
        private List<IGraphic> _iconHolderList;
        private List<IGraphic> _coloredIconHolderList;
        private List<IGraphic> _crayonHolderList;
        private List<IGraphic> _iconMaskList;
        private List<IGraphic> _rebusBoxes;

        /// <summary>
        /// Counts icons already dropped on their boxes. Icons are placed in index order, so
        /// Select_Rebus_State re-enables only the indices from this value upward.
        /// </summary>
        private int _iconNumLeft;
        /// <summary>
        /// Current word index, 0 to 2, in every phase. It is incremented as each word is finished
        /// and reset to 0 before the next phase, and OnCuePointReached reuses it as its count of
        /// highlighted icons.
        /// </summary>
        private int _dataSetNum;
        /// <summary>
        /// _crankNum is the handle frame shown next, _crankCycleNum counts completed passes through
        /// all seven frames, and _randomCrankNum is the number of passes chosen for the current
        /// crank.
        /// </summary>
        private int _crankNum;
        private int _crankCycleNum;
        private int _randomCrankNum;
        /// <summary>
        /// Next lid frame to show. It runs from 0 to 8 during one opening and is reset to 0
        /// afterwards.
        /// </summary>
        private int _lidNum;
        /// <summary>
        /// _wordIndex counts text words and _cuePoints counts all cue entries, both advanced in
        /// OnCuePointReached. _highlightColoredIcon picks the left, middle or right bucket in
        /// HighlightRebusIcons.
        /// </summary>
        private int _wordIndex;
        private int _cuePoints;
        private int _highlightColoredIcon;

        /// <summary>
        /// Word labels under the three popped icons, filled one per crank at the current word
        /// index.
        /// </summary>
        IText[] _iconTextHolderList;

        /// <summary>
        /// Text sprites for the sentence tokens that are not target words, in sentence order.
        /// </summary>
        private List<IText> _sentenceWordList;

        /// <summary>
        /// Sentence tokens after splitting and punctuation removal, target words in dataset order,
        /// and the cue kinds, "word" or "graphic", in sentence order for OnCuePointReached to
        /// follow.
        /// </summary>
        private List<String> _sentenceList;
        private List<String> _targetWordList;
        private List<String> _cuePointList;

        /// <summary>
        /// Layout cursor shared by CreateSentence and CreateBox. It starts at the first line, moves
        /// right by each item's width plus 25, and wraps to x 60, y 280.
        /// </summary>
        private double _startX = 60;
        private double _startY = 140;

        /// <summary>
        /// Coloring animation state for Draw_Icon_State: _y is the height still left to reveal, and
        /// _x flips the crayon between the icon's left and right edges.
        /// </summary>
        private double _y;
        private double _x;

        /// <summary>
        /// Where the active crayon returns after a drop, and where a dragged rebus icon returns
        /// after a drop that does not count.
        /// </summary>
        Point _crayonOrigLocation;
        Point _coloredIconOrigLocation;

        /// <summary>
        /// Label centers under each popped icon, by word index.
        /// </summary>
        private readonly List<Point> _textHolderPoints = new List<Point>
        {
            new Point(160,250),
            new Point(410,230),
            new Point(640,250)
        };

        /// <summary>
        /// Resting spots above the box for each popped icon, by word index.
        /// </summary>
        private readonly List<Point> _iconJackHolderPoints = new List<Point>
        {
            new Point(160,130),
            new Point(410,110),
            new Point(660,130)
        };

        /// <summary>
        /// Rebus-phase icon spots, shuffled before use. Their X values of 200, 400 and 625 are what
        /// HighlightRebusIcons sorts on with its 250 and 600 thresholds.
        /// </summary>
        private readonly List<Point> _rebusStateIconLocs = new List<Point>
        {
            new Point(200,487),
            new Point(400,485),
            new Point(625,485)
        };

        /// <summary>
        /// Coloring-phase icon spots, shuffled in Draw_State so the icons land in a random order.
        /// </summary>
        private readonly List<Point> _colorStateIconLocs = new List<Point>
        {
           new Point(150,400),
           new Point(287,150),
           new Point(425,400)
        };

        /// <summary>
        /// Crayon spots in one column, shuffled in Draw_State so the crayon order changes between
        /// runs.
        /// </summary>
        private readonly List<Point> _crayonLocs = new List<Point>
        {
           new Point(675,150),
           new Point(675,300),
           new Point(675,450)
        };

        /// <summary>
        /// Instruction clips are loaded by localized name, while the word, article and color
        /// prompts are loaded as dynamic audio from the dataset.
        /// </summary>
        private IAudio _boxSound;
        private IAudio _icon1Word;
        private IAudio _icon1Article;
        private IAudio _icon2Word;
        private IAudio _icon2Article;
        private IAudio _icon3Word;
        private IAudio _icon3Article;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _instruct8;
        private IAudio _instruct9;
        private IAudio _useColorAudio;
        private IAudio _colorIconAudio;
        private IAudio _springSound;
        private IAudio _rebusSentenceAudio;
        private IAudio _letsGoAudio;

        /// <summary>
        /// Word and article clips, by word index.
        /// </summary>
        private List<IAudio> _iconWordAudioList;
        private List<IAudio> _iconArticleAudioList;

        /// <summary>
        /// Crayon prompt followed by the color instruction for the current word. It is rebuilt each
        /// time Select_Icon_Draw_State starts.
        /// </summary>
        private AudioSequence _colorSequence;

        /// <summary>
        /// Rectangle press target made in Intro_State at (575, 450). Its Pressed event starts each
        /// crank.
        /// </summary>
        private IRectangleSprite _buttonToClick;

        // Expose for testing
        protected List<IGraphic> test_iconHolderList { get { return _iconHolderList; } }
        protected List<Point> test_crayonLocs { get { return _crayonLocs; } }
        protected IRectangleSprite test_buttonToClick { get { return _buttonToClick; } }
        protected IGraphic test_colorIcon1 { get { return _colorIcon1; } }
        protected IGraphic test_colorIcon2 { get { return _colorIcon2; } }
        protected IGraphic test_colorIcon3 { get { return _colorIcon3; } }
        protected IGraphic test_box1 { get { return _box1; } }
        protected IGraphic test_box2 { get { return _box2; } }
        protected IGraphic test_box3 { get { return _box3; } }

      #endregion

      #region Constructor

      public PalabrasYSorpresas(ActivityDependencies dependencies) : base(dependencies)
      {
          // Wraps the base class's DynamicDataProvider; no data is fetched until Init runs.
          _dataProvider = new PalabrasYSorpresasDataProvider(DynamicDataProvider);
      }

      #endregion

      #region Activity Overrides

      // Called when activity first starts up.
      // This call is optional but recommended - by convention all data 
      // should be fetched in this function.
      protected override void Init()
      {
          // get all the datasets for this page
        _data = _dataProvider.GetDatasetData(DataSet);
      }

      #endregion

      #region State Methods

        //=================================================================
        // Intro State

        /*
         * DynamicData: 
         * 
         * Jack-In-The-Box Icon Words
         * First Word
         * First Image
         * First Article Audio
         * First Article Text
         * First Word Icon
         * 
         * Second Word
         * Second Image
         * Second Article Audio
         * Second Article Text
         * Second Word Icon
         * 
         * Third Word
         * Third Image
         * Third Article Audio
         * Third Article Text
         * Third Word Icon
         */
      [State(IntroState)]
      public void Intro_State()
      {
          // Steps: 0 loads assets, 1 lays out the box and loads the word audio, 2 starts the
          // handle blinking and creates the press target, 3 hooks the press to StartCranking and 4
          // enables input.
          switch (StateManager.Interaction)
          {
              case 0:

                  // Input stays off until case 4, so nothing can be pressed while assets load and
                  // the first two instructions play.
                  DisableUserInput(true);

                  // Must run before the lists below, because they are built from the fields it
                  // fills.
                  InitializeGraphicsAndAudio();

                  // Set up the lists of graphics
                  _handleList = new List<IGraphic>
                      {   //1st is Containing the interaction number and should not be altered in any way
                          _handle1OfJackBox,
                          _handle2OfJackBox,
                          _handle3OfJackBox,
                          _handle4OfJackBox,
                          _handle5OfJackBox,
                          _handle6OfJackBox,
                          _handle7OfJackBox,
                      };

                    // Eight lid frames. Crank_State shows them one at a time by index, and its
                    // check against 7 depends on this count.
                    _lidList = new List<IGraphic>
                    {
                        _lidOfJackBox,
                        _lid2OfJackBox,
                        _lid3OfJackBox,
                        _lid4OfJackBox,
                        _lid5OfJackBox,
                        _lid6OfJackBox,
                        _lid7OfJackBox,
                        _lid8OfJackBox,
                    };

                  // Setup the arrays of text
                  _iconTextHolderList = new IText[3];

                  break;

            case 1:
                  //Jackbox
                  _backgroundJack.Location = new Point(0, 0);
                  _backOfJackBox.Location = new Point(0, 0);
                  // The spring starts 300 pixels down and rises to y 40 when a crank finishes.
                  _springOfJackBox.Location = new Point(0, 300);
                  _frontOfJackBox.Location = new Point(0, 0);
                  _lidOfJackBox.Location = new Point(0, 0);

                  // Every icon starts hidden at the same spot inside the box and shrunk to a third
                  // of its size; Crank_State makes only the current one visible.
                  foreach (IGraphic g in _iconHolderList)
                  {
                      g.Location = new Point(410, 510);
                      g.RegPoint = new Point(g.Width / 2, g.Height / 2);
                      g.Visible = false;

                      // Resize the images
                      g.Width = g.Width / 3;
                      g.Height = g.Height / 3;

                      // ZIndex 4 keeps the icon under the front of the box, the spring mask and
                      // the resting lid, which are all at 5.
                      g.ZIndex = 4;
                  }

                  // All handle frames share the origin. Only the first stays visible here, and the
                  // rest are shown one at a time during a crank.
                  foreach (IGraphic g in _handleList)
                  {
                      g.Location = new Point(0, 0);
                      g.ZIndex = 5;

                      if (g != _handle1OfJackBox)
                      {
                          g.Visible = false;
                      }
                  }

                  // The highlight frame stays hidden until case 2, where BlinkAction starts
                  // trading places with the first handle.
                  _handle1HiOfJackBox.Location = new Point(0, 0);
                  _handle1HiOfJackBox.ZIndex = 5;
                  _handle1HiOfJackBox.Visible = false;

                  // Only the resting lid is visible between cranks.
                  foreach (IGraphic g in _lidList)
                  {
                      g.Location = new Point(0, 0);
                      if (g != _lidOfJackBox)
                      {
                          g.Visible = false;
                      }
                  }

                  _springMask.Location = new Point(0, 0);

                  // The word and article clips load while the instruction plays. They must exist
                  // before Crank_State reaches case 7.
                  StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));

                    // Load in audio
                    _icon1Word = InitializeAudio(_data.Words[0].WordAudio, AudioType.Dynamic);
                    _icon2Word = InitializeAudio(_data.Words[1].WordAudio, AudioType.Dynamic);
                    _icon3Word = InitializeAudio(_data.Words[2].WordAudio, AudioType.Dynamic);
                    _iconWordAudioList = new List<IAudio>
                    {
                        _icon1Word,
                        _icon2Word,
                        _icon3Word

                    };
                    _icon1Article = InitializeAudio(_data.Words[0].ArticleAudio, AudioType.Dynamic);
                    _icon2Article = InitializeAudio(_data.Words[1].ArticleAudio, AudioType.Dynamic);
                    _icon3Article = InitializeAudio(_data.Words[2].ArticleAudio, AudioType.Dynamic);
                    _iconArticleAudioList = new List<IAudio>
                    {
                        _icon1Article,
                        _icon2Article,
                        _icon3Article
                    };

                    // Load Spring Audio
                    _springSound = InitializeAudio("spring_sound");

                    break;

              case 2:

                  // With BlinkAction assigned, each blink tick alternates the handle and its
                  // highlight.
                  _handle1OfJackBox.BlinkAction = BlinkAction;

                  _handle1HiOfJackBox.Visible = true;
                  _handle1OfJackBox.StartBlinking();

                    // The press target is a plain 150 by 100 rectangle sprite made in code, not
                    // one of the handle images.
                    var r = new Rect(0, 0, 150, 100);

                    _buttonToClick = InitializeRectangleSprite(r);
                    _buttonToClick.Location = new Point(575, 450);
                    _buttonToClick.CenterRegPoint(false, true);
                    _buttonToClick.ZIndex = 5;
                    _buttonToClick.Enable();

                  StateManager.WaitFor(AudioManager.PlayInstruction(_instruct2));
                  break;

            case 3:
                // Attached only after the second instruction finishes. It stays attached for all
                // three cranks, so a press after Crank_State case 11 starts the next crank.
                _buttonToClick.Pressed += StartCranking;
                  break;

              case 4:
                  EnableUserInput(15000);
                  break;

              default:
                  StateManager.RepeatInteraction();
                  break;
          }
      }

        //=================================================================
        // Jack In The Box Crank State

        /*
         * DynamicData:
         * no data
         */
        [State(JackInTheBoxCrankState)]
        public void Crank_State()
        {
            // One crank per word: spin the handle a random number of passes, pop the spring and
            // icon, open the lid, then show and speak the word and its article before waiting for
            // the next press or moving to the coloring phase.
            switch (StateManager.Interaction)
            {
                case 0:
                    // _crankNum is not reset here. It is already 0, because a crank only ends
                    // straight after case 2 sets it back to 0.
                    _crankCycleNum = 0;

                    _handle1HiOfJackBox.Visible = false;
                    _handle1OfJackBox.StopBlinking();
                    _handle1OfJackBox.Opacity = 1;

                    DisableUserInput(true);

                    AudioManager.Play(_boxSound);

                    // Only the current word's icon becomes visible; the other icons stay hidden
                    // inside the box.
                    _iconHolderList[_dataSetNum].Visible = true;

                    // determines the number of times to cycle through the handle graphics in a random way
                    _randomCrankNum = RandomFactory.Next(CrankMin, CrankMax);
                    break;

                case 1:
                    // Loop through the handle graphics
                    for (int i = 0; i < _handleList.Count; i++)
                    {
                        if (_crankNum == i)
                        {
                            _handleList[i].Visible = true;
                        }
                        else
                        {
                            _handleList[i].Visible = false;
                        }
                    }
                    // After the last frame, index 6, _crankNum becomes 7, which case 2 detects.
                    // Each frame lasts 125 ms.
                    _crankNum++;
                    StateManager.WaitFor(Delay(125));
                    break;

              case 2:
                  // after cycling through all the handle graphics, reset the number
                  if (_crankNum > 6)
                  {
                      _crankCycleNum++;
                      _crankNum = 0;
                  }
                  // repeat previous step until handle graphics have been cycled through a random amount of times
                  if (_crankCycleNum < _randomCrankNum)
                  {
                      // _crankCycleNum only changes at a reset, so the loop can stop only straight
                      // after one. Example with _randomCrankNum 3: frames 0 to 6 show three times,
                      // 21 frames of 125 ms. The third reset makes _crankCycleNum 3, so the state
                      // falls through to case 3 with _crankNum at 0.
                      StateManager.GoToInteraction(CrankHandleInteraction);
                  }
                  break;

              case 3:
                  // The last frame shown was index 6, so hiding it and showing index 0 puts the
                  // handle back at rest.
                  _handleList[6].Visible = false;
                  _handleList[0].Visible = true;
                  // Spring and icon rise together without a wait, so the lid frames in case 4 play
                  // while they move.
                  _springOfJackBox.MoveTo(new Point(0, 40), FadeNum);
                  _iconHolderList[_dataSetNum].MoveTo(new Point(410, 250), FadeNum);
                  AudioManager.Play(_springSound);
                  break;

              // Lid opening interaction
              case 4:

                  for (int i = 0; i < _lidList.Count; i++)
                  {

                      if (_lidNum == i)
                      {
                          _lidList[i].Visible = true;
                      }
                      else
                      {
                          _lidList[i].Visible = false;
                      }

                  }

                  // Each lid frame lasts DistanceBetween, which is 25 ms.
                  _lidNum++;
                  StateManager.WaitFor(Delay(DistanceBetween));
                  
                  break;

              case 5:
                  // With eight frames, _lidNum is 8 after the last one and the loop ends, leaving
                  // the final open-lid frame visible.
                  if (_lidNum <= 7)
                  {
                      StateManager.GoToInteraction(JackBoxLidInteraction);
                  }
                  break;

              case 6:
                  _lidNum = 0;
                  // Waits for the icon to glide to this word's resting spot before its label
                  // appears.
                  StateManager.WaitFor(_iconHolderList[_dataSetNum].MoveTo(_iconJackHolderPoints[_dataSetNum], FadeNum));
                  break;


                case 7:
                    // The label first shows the word; case 9 reuses the same text object for the
                    // article.
                    _iconTextHolderList[_dataSetNum] = InitializeText(_data.Words[_dataSetNum].Word);
                    _iconTextHolderList[_dataSetNum].FontSize = 25;
                    _iconTextHolderList[_dataSetNum].SetColor(0, 0, 0, 255);
                    // A registration point at the text's center puts the label's middle on its
                    // point in _textHolderPoints.
                    _iconTextHolderList[_dataSetNum].RegPoint = new Point(_iconTextHolderList[_dataSetNum].Width/2,
                        _iconTextHolderList[_dataSetNum].Height/2);
                    _iconTextHolderList[_dataSetNum].Location = _textHolderPoints[_dataSetNum];
                    _iconTextHolderList[_dataSetNum].ZIndex = 3;
                    StateManager.WaitFor(AudioManager.Play(_iconWordAudioList[_dataSetNum]));

                  break;

                case 8:
                    StateManager.WaitFor(_iconTextHolderList[_dataSetNum].FadeOut(250));

                  break;

              case 9:
                  // After the fade-out the label's text becomes the article and is recentered,
                  // since the article can differ in width from the word.
                  _iconTextHolderList[_dataSetNum].SetText(_data.Words[_dataSetNum].Article);
                  _iconTextHolderList[_dataSetNum].CenterRegPoint(false, true);
                  StateManager.WaitFor(_iconTextHolderList[_dataSetNum].FadeIn(250));
                  break;

              case 10:
                  StateManager.WaitFor(AudioManager.Play(_iconArticleAudioList[_dataSetNum]));
                  break;

              case 11:
                // After this code is executed, we go onto the next step
                    _dataSetNum++;

                    // Example: after the first word _dataSetNum becomes 1, so the box is reset
                    // (spring down, open lid hidden, resting lid shown, handle blinking) and input
                    // waits for the next press. After the third word it becomes 3, so the index
                    // goes back to 0 and the coloring phase starts.
                    if (_dataSetNum <= 2)
                    {
                        _springOfJackBox.Location = new Point(0, 300);

                        // Index 7 is the last lid frame shown and the only one still visible after
                        // the opening.
                        _lidList[7].Visible = false;
                        _lidOfJackBox.Visible = true;

                        _handle1HiOfJackBox.Visible = true;
                        _handle1OfJackBox.StartBlinking();

                        AudioManager.SetLastInstruction(_instruct2);

                        EnableUserInput(15000);
                    }
                    else
                    {
                        // set the dataSetNum back to 0 so we repeat the function
                        _dataSetNum = 0;
                        StateManager.GoToState(DrawingStateSetUp);
                    }
                  break;

                default:
                  StateManager.RepeatInteraction();
                  break;
            }

        }

        //=================================================================
        // Drawing Set up State

        /*
         * DynamicData is used to fill jackbox icon holder sprites with the correct
         * sprites
         */
        [State(DrawingStateSetUp)]
        public void Draw_State()
        {

            // Sets up the coloring phase: loads crayons and colored icons, lays out the crayons,
            // fades out and disposes the jack box, fades the icons back in at new spots, and
            // places each colored icon under its icon.
            switch (StateManager.Interaction)
            {

              case 0:
                    // Initial graphics/audio
                _instruct3 = InitializeAudio("PYS_instruct_3_esp", AudioType.Localize);

                    _backgroundDrawing = InitializeGraphic("background_color");

                  // Crayon i and colored icon i come from the same dataset word, so crayon i
                  // always goes with icon i.
                  _crayonHolder1 = InitializeGraphic(_data.Words[0].Crayon);
                  _crayonHolder2 =InitializeGraphic(_data.Words[1].Crayon);
                  _crayonHolder3 =InitializeGraphic(_data.Words[2].Crayon);

                  _colorIcon1 = InitializeGraphic(_data.Words[0].ColoringIcon);
                  _colorIcon2 = InitializeGraphic(_data.Words[1].ColoringIcon);
                  _colorIcon3 = InitializeGraphic(_data.Words[2].ColoringIcon);

                  _crayonHighlight = InitializeGraphic("crayon_hilight");
                  // The highlight stays invisible until Select_Icon_Draw_State case 3 starts it
                  // blinking.
                  _crayonHighlight.Opacity = 0;

                  // Create the list of the colored Icon graphics
                  _coloredIconHolderList = new List<IGraphic>
                  {
                      _colorIcon1,
                      _colorIcon2,
                      _colorIcon3
                  };

                  // Create the list of the crayon graphics
                  _crayonHolderList = new List<IGraphic>
                  {
                      _crayonHolder1,
                      _crayonHolder2,
                      _crayonHolder3
                  };


                  break;

              case 1:

                  StateManager.WaitFor(AudioManager.Play(_instruct3));
                  break;

              case 2:

                  // Switching out the background
                  _backgroundDrawing.Location = new Point(0, 0);
                  _backgroundDrawing.ZIndex = 1;

                  // Set up the icons with random Locations
                  _crayonLocs.Shuffle(RandomFactory);

                  // After the shuffle crayon i takes slot i, so the crayon order on screen is
                  // random while each crayon keeps its word index. All crayons start at 0.25
                  // opacity, and the active one is raised to 1 later.
                  for (int i = 0; i < _crayonHolderList.Count; i++)
                  {
                      _crayonHolderList[i].Location = _crayonLocs[i];
                      _crayonHolderList[i].CenterRegPoint(false, true);
                      _crayonHolderList[i].ZIndex = 1;
                      _crayonHolderList[i].Opacity = .25;
                  }

                  // Waits for the labels, lids, handles, box pieces and icons to fade out
                  // together.
                  StateManager.WaitFor(FadeOutOfJackState());
                  break;

              case 3:

                  // A fresh shuffle of the icon spots. Case 4 reuses the same order, so each
                  // colored icon lands on the spot of the icon with the same index.
                  _colorStateIconLocs.Shuffle(RandomFactory);

                  for (int i = 0; i < _iconHolderList.Count; i++)
                  {
                      // Resizing the icons to fit the parameters
                      _iconHolderList[i].Resize(190, 255, true, true);
                      _iconHolderList[i].Location = _colorStateIconLocs[i];
                  }

                  // Dispose of the jack state objects we are done with
                  DisposeJackStateGraphics();

                  // The jack graphics are disposed only after case 2 has waited for their fade.
                  // The icon holders faded out with them and now fade back in at their new spots.
                  StateManager.WaitFor(FadeInColoringIcons());
                  break;

              case 4:

                  for (int i = 0; i < _coloredIconHolderList.Count; i++)
                  {

                      // Resizing the Stroke drawings icons to fit the parameters
                      _coloredIconHolderList[i].Resize(190, 255, true, true);

                      /*
                      * This code is for fixing the odd pixel shift that
                      * happens when the icons are resized. Their positions change
                       * by a single pixel. This code fixes that by resizing them 
                       * again if there is a pixel difference.
                      */
                      if ((int)_coloredIconHolderList[i].Width != (int)_iconHolderList[i].Width ||
                          (int)_coloredIconHolderList[i].Height != (int)_iconHolderList[i].Height)
                      {
                          _coloredIconHolderList[i].Resize((int)_iconHolderList[i].Width, (int)_iconHolderList[i].Height);
                      }

                      // Same shuffled spot as the icon holder with the same index, so colored icon
                      // i sits under icon holder i.
                      _coloredIconHolderList[i].Location = _colorStateIconLocs[i];
                      _coloredIconHolderList[i].CenterRegPoint(false, true);
                      // ZIndex 3 puts the colored icon under the icon holders at 4, so clipping a
                      // holder in Draw_Icon_State uncovers it.
                      _coloredIconHolderList[i].ZIndex = 3;
                      // Stays disabled through coloring; Select_Rebus_State enables the colored
                      // icons for dragging.
                      _coloredIconHolderList[i].Disable();

                  }

                  break;

                case 5:
                    StateManager.GoToState(SelectIconDrawState);
                    break;

                default:
                  StateManager.RepeatInteraction();
                  break;
            }

        }

        //=================================================================
        // Select Icon, Crayon and State Highlighting State


        /*
         * DynamicData:
         * 
         * First Word
         * First Image
         * First Use Color Audio
         * First Color the Icon Audio
         * 
         * Second Word
         * Second Image
         * Second Use Color Audio
         * Second Color the Icon Audio
         * 
         * Third Word
         * Third Image
         * Third Use Color Audio
         * Third Color the Icon Audio
         */
        [State(SelectIconDrawState)]
        public void Select_Icon_Draw_State()
        {

            // Runs once per word. It brings the matching crayon to full opacity and marks it,
            // plays the crayon and color prompt, gives the target icon a glow and lets the child
            // drag the crayon; IconSelectedWithCrayon decides what a drop means.
            switch (StateManager.Interaction)
            {

                case 0:

                    // Store the crayon original location for when we want to move to that location
                    _crayonOrigLocation = _crayonHolderList[_dataSetNum].Location;

                    // Audio
                    _useColorAudio = InitializeAudio(_data.Words[_dataSetNum].CrayonAudio, AudioType.Dynamic);
                    // Both prompt clips are reloaded for each word and combined by
                    // CreateColorAudioSequence, which replaces _colorSequence.
                    _colorIconAudio = InitializeAudio(_data.Words[_dataSetNum].ColorInstruct, AudioType.Dynamic);

                    CreateColorAudioSequence();

                    // Fade out the unused Icons
                    for (int i = 0; i < _crayonHolderList.Count; i++)
                    {
                        // Only the crayon at the current word index is shown fully and gets the
                        // highlight. The others are dimmed and disabled.
                        if (_dataSetNum == i)
                        {
                            _crayonHolderList[i].Opacity = 1;
                            _crayonHighlight.Location = _crayonHolderList[i].Location;
                            _crayonHighlight.CenterRegPoint(false, true);
                            _crayonHighlight.ZIndex = 1;

                        }
                        else
                        {
                            _crayonHolderList[i].Opacity = .25;
                            _crayonHolderList[i].Disable();
                        }
                    }

                    break;

                case 1:

                    // The icons are enabled in the same step that starts the prompt, not after it
                    // ends.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_colorSequence));
                    foreach (IGraphic g in _iconHolderList)
                    {
                        g.Enable();
                    }
                    break;

                case 2:

                    // Only the target icon gets the yellow glow as its highlight effect.
                    _iconHolderList[_dataSetNum].HighlightEffect = new GlowEffect
                    {
                        GlowAmount = 0.009f,
                        GlowColor = Colors.Yellow
                    };

                    // This enables the crayon
                    _crayonHolderList[_dataSetNum].Enable();
                    _crayonHolderList[_dataSetNum].Dragging.IsEnabled = true;

                    // Handlers are attached to the current crayon only. Each word uses a different
                    // crayon, so each crayon receives them once.
                    _crayonHolderList[_dataSetNum].PressBegan += CrayonSelected;
                    _crayonHolderList[_dataSetNum].PressEnded += IconSelectedWithCrayon;
                    break;

                case 3:
                    _crayonHighlight.Opacity = 1;
                    _crayonHighlight.StartBlinking();
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;

            }

        }

        //=================================================================
        // Selecting and Coloring Icons State

        /*
         * DynamicData: No data
         */
        [State(DrawIconState)]
        public void Draw_Icon_State()
        {

            // Animates the coloring of the target icon. The holder is pushed down by its height
            // and then stepped back up 9 pixels at a time while its clip rectangle is rebuilt, and
            // the crayon zigzags between its edges. Afterwards the state returns for the next word
            // or, after the third word, sets up the rebus phase.
            switch (StateManager.Interaction)
            {
                case 0:

                    DisableUserInput(true);

                    _iconHolderList[_dataSetNum].StopFlashing();
                    
                    // Place the crayon at the bottom of the icon
                    _y = _iconHolderList[_dataSetNum].Height;
                    _x = 0;
                    _iconHolderList[_dataSetNum].Location = new Point(_iconHolderList[_dataSetNum].Location.X, _y + _iconHolderList[_dataSetNum].Location.Y);
                    _crayonHolderList[_dataSetNum].Location = new Point(_x + _iconHolderList[_dataSetNum].Location.X, _iconHolderList[_dataSetNum].Location.Y);
                    // The crayon takes the icon's registration point, so both are placed from the
                    // same reference point during the animation; case 3 recenters it.
                    _crayonHolderList[_dataSetNum].RegPoint = _iconHolderList[_dataSetNum].RegPoint;
                    
                    break;

                case 1:
                    // Move the icon and crayon up and to the right
                    _y -= 9;

                    // The clamp keeps the last step from asking for a negative remainder.
                    if (_y < 0)
                    {
                        _y = 0;
                    }

                    _iconHolderList[_dataSetNum].Location = new Point(_iconHolderList[_dataSetNum].Location.X, _iconHolderList[_dataSetNum].Location.Y - 9);
                    // The clip rectangle is anchored at the colored icon's height, and its height
                    // of -_y changes as _y shrinks. Example: a holder 255 pixels tall gives _y
                    // 246, 237 and so on down to 3, then 0, which is 29 steps of 50 ms crayon
                    // moves.
                    Rect r = new Rect(0, _coloredIconHolderList[_dataSetNum].Height, _iconHolderList[_dataSetNum].Width, -(_y));
                    _iconHolderList[_dataSetNum].Clip(r);
                    // _x flips between 0 and the icon width on each step (0, width, 0, width), so
                    // the crayon alternates edges.
                    _x = _iconHolderList[_dataSetNum].Width - _x;
                    StateManager.WaitFor(_crayonHolderList[_dataSetNum].MoveTo(new Point(_x + _iconHolderList[_dataSetNum].Location.X, 
                        _iconHolderList[_dataSetNum].Location.Y), 50));

                    break;

                case 2:
                    if (_y > 0)
                    {
                        // Repeats case 1 until nothing is left to reveal.
                        StateManager.GoToInteraction(1);
                    }

                    break;

                case 3:
                    // Place the crayon back to its original location
                    _crayonHolderList[_dataSetNum].CenterRegPoint(false, true);
                    _crayonHolderList[_dataSetNum].Location = _crayonOrigLocation;

                    // This controls whether or not we repeat the state or go to
                    // the next state
                    if (_dataSetNum <= 1)
                    {
                        // With _dataSetNum 0 or 1 the next word is colored. At 2 the state falls
                        // through to case 4 and the rebus setup.
                        _dataSetNum++;
                        StateManager.GoToState(SelectIconDrawState);
                    }

                    break;

                    case 4:
                      DisableUserInput(true);
                      // The word index restarts at 0 for the rebus phase.
                      _dataSetNum = 0;

                      //audio
                      _instruct4 = InitializeAudio("PYS_instruct_4_esp", AudioType.Localize);
                      _instruct5 = InitializeAudio("PYS_instruct_5_esp", AudioType.Localize);

                      _backgroundRebus = InitializeGraphic("background_sentence");

                      // One mask per word, by word index.
                      _iconMask1 = InitializeGraphic(_data.Words[0].Mask);
                      _iconMask2 = InitializeGraphic(_data.Words[1].Mask);
                      _iconMask3 = InitializeGraphic(_data.Words[2].Mask);

                      _iconMaskList = new List<IGraphic>
                          {
                              _iconMask1,
                              _iconMask2,
                              _iconMask3
                          };

                      break;

                    case 5:
                      StateManager.WaitFor(AudioManager.Play(_instruct4));
                      break;

                    case 6:
                      _backgroundRebus.Location = new Point(0, 0);
                      _backgroundRebus.ZIndex = 0;
                      StateManager.WaitFor(AudioManager.Play(_instruct5));
                      break;

                    case 7:
                      // Waits for the crayons, colored icons and drawing background to fade out;
                      // the icon holders are left for DisposeColoringObjects.
                      StateManager.WaitFor(FadeOutColoringIcons());
                      break;

                    case 8:

                      // Colored icon i and mask i share shuffled spot i. The mask sits at ZIndex 0
                      // behind the icon and stays hidden until Rebus_State shows it.
                      _rebusStateIconLocs.Shuffle(RandomFactory);

                      for (int i = 0; i < _coloredIconHolderList.Count; i++)
                      {
                          _coloredIconHolderList[i].Location = _rebusStateIconLocs[i];
                          _coloredIconHolderList[i].Resize(130, 120, true, true);
                      }

                      for (int i = 0; i < _iconMaskList.Count; i++)
                      {
                          _iconMaskList[i].Location = _rebusStateIconLocs[i];
                          _iconMaskList[i].Resize(130, 120, true, true);
                          _iconMaskList[i].CenterRegPoint(false, true);
                          _iconMaskList[i].ZIndex = 0;
                          _iconMaskList[i].Opacity = 0;
                      }

                      StateManager.GoToState(RebusState);

                      break;

              default:
                  StateManager.RepeatInteraction();
                  break;

          }

        }

        //=================================================================
        // Rebus State

        /*
         * DynamicData:
         * 
         * First Instruct
         * 
         * Sentence Audio
         * Sentence Text
         * 
         * Second Instruct
         * 
         * Icon Instruct
         */
        [State(RebusState)]
        public void Rebus_State()
        {
            // Builds the rebus. It makes three gray boxes, disposes the coloring leftovers, splits
            // the sentence into tokens, lays words and boxes out in reading order and fades them
            // in, then highlights and names each icon from left to right.
            switch (StateManager.Interaction)
            {

                case 0:

                    _box1 = InitializeGraphic("box_gray");
                    _box2 = InitializeGraphic("box_gray");
                    // Three separate box graphics; FindTargetWords and CreateBox tie box i to
                    // target word i.
                    _box3 = InitializeGraphic("box_gray");

                    _rebusBoxes = new List<IGraphic>
                        {
                            _box1,
                            _box2,
                            _box3
                        };

                    _instruct6 = InitializeAudio("PYS_instruct_6_esp", AudioType.Localize);

                    // The icon holders, crayons and drawing background are released here. The
                    // colored icons are kept as the rebus pictures.
                    DisposeColoringObjects();
                    // Target words must be known before CreateSentence runs, because it matches
                    // tokens against them.
                    FindTargetWords();
                    
                    break;

                case 1:
                    foreach (IGraphic g in _rebusBoxes)
                    {
                        // A white box becomes each gray box's highlight sprite;
                        // Correct_Rebus_State disposes both.
                        g.HighlightSprite = InitializeGraphic("box_white");
                    }
                    // Tokens are prepared one step before CreateSentence uses them in case 2.
                    BreakSentenceApart();

                    break;

                case 2:

                    // Words and boxes are created at opacity 0, so they only appear through
                    // FadeInRebusState.
                    CreateSentence();
                    StateManager.WaitFor(FadeInRebusState());

                    break;

                case 3:

                    StateManager.WaitFor(AudioManager.Play(_instruct6));

                    // Masks become visible only now, behind the icons.
                    foreach (IGraphic g in _iconMaskList)
                    {
                        g.Opacity = 1;
                    }

                    foreach (IGraphic g in _coloredIconHolderList)
                    {
                        g.HighlightEffect = new GlowEffect
                        {
                            GlowAmount = 0.013f,
                            GlowColor = Colors.Blue
                        };
                    }

                    break;

                    case IconHighlightAndPlayAudio:

                    // Highlights the icon in the current position bucket and plays its word; the
                    // wait is set inside HighlightRebusIcons.
                    HighlightRebusIcons();

                    break;

                    case 5:
                    StateManager.WaitFor(Delay(1000));
                    break;

                case 6:

                    foreach (IGraphic g in _coloredIconHolderList)
                    {
                        if (g.IsHighlighted)
                        {
                            g.Unhighlight();
                        }
                    }

                    // _highlightColoredIcon runs 0, 1, 2, so cases 4 to 6 repeat three times, once
                    // per position bucket, before the closing instruction loads.
                    if (_highlightColoredIcon < 2)
                    {
                        _highlightColoredIcon++;

                        StateManager.GoToInteraction(IconHighlightAndPlayAudio);
                    }
                    else
                    {
                        _instruct7 = InitializeAudio("PYS_instruct_7_esp", AudioType.Localize);
                    }

                    break;

                case 7:
                    StateManager.WaitFor(AudioManager.Play(_instruct7));
                    break;

                case 8:
                    StateManager.GoToState(SelectRebusState);

                    break;

              default:
                  StateManager.RepeatInteraction();
                  break;
          }

        }

        //=================================================================
        // Select Rebus State

        /*
         * DynamicData:
         * no data
         */

        [State(SelectRebusState)]
        public void Select_Rebus_State()
        {
            // Once per word, in index order: name the word, make the remaining icons draggable,
            // flash the target box and wait for a drop, which CorrectBoxIsChosen handles.
            switch (StateManager.Interaction)
            {
                 case 0:
                    // Names the word whose box is about to flash.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_iconWordAudioList[_dataSetNum]));
                     break; 

                 case 1:
                    DisableUserInput(true);

                    // This is for turning on the draggables and enabling all the Icons
                    for (int i = _iconNumLeft; i < _coloredIconHolderList.Count; i++)
                    {
                        _coloredIconHolderList[i].Enable();
                        _coloredIconHolderList[i].Dragging.IsEnabled = true;
                    }

                    for (int i = 0; i < _rebusBoxes.Count; i++)
                    {
                        // Only the current word's box is enabled, flashing and white; the other
                        // boxes are disabled.
                        if (i == _dataSetNum)
                        {
                            _rebusBoxes[_dataSetNum].Enable();
                            _rebusBoxes[_dataSetNum].StartFlashing();
                            _rebusBoxes[_dataSetNum].SetColor(Colors.White);
                        }
                        else
                        {
                            _rebusBoxes[i].Disable();
                        }
                    }

                    for (int i = _iconNumLeft; i < _coloredIconHolderList.Count; i++)
                    {
                        // Handlers are removed before they are added, because this state runs once
                        // per word and the same icons would otherwise collect duplicate handlers.
                        _coloredIconHolderList[i].PressBegan -= IconIsPickedUp;
                        _coloredIconHolderList[i].PressEnded -= CorrectBoxIsChosen;
                        _coloredIconHolderList[i].PressBegan += IconIsPickedUp;
                        _coloredIconHolderList[i].PressEnded += CorrectBoxIsChosen;
                    }

                     break;

                case 2:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //=================================================================
        // Correct Rebus State

        /*
         * DynamicData:
         * no data
         */
        [State(CorrectRebusState)]
      public void Correct_Rebus_State()
      {
          // Finishes a correct drop. After the third word it narrates the completed sentence with
          // cue points and offers the Let's Go button.
          switch (StateManager.Interaction)
            {

              case 0:
                  // This is to keep track of how many pictures are left to place
                  _iconNumLeft++;

                  DisableUserInput(true);
                  _rebusBoxes[_dataSetNum].CenterRegPoint(true, true);
                  // The box's registration point is centered first; then the icon snaps to the
                  // box's location and the box fades out beneath it.
                  _coloredIconHolderList[_dataSetNum].Location = _rebusBoxes[_dataSetNum].Location;

                  _rebusBoxes[_dataSetNum].StopFlashing();
                  
                  StateManager.WaitFor(_rebusBoxes[_dataSetNum].FadeOut(FadeNum));

                  break;

              case 1:
                  _rebusBoxes[_dataSetNum].Visible = false;

                  if (_dataSetNum < 2)
                  {
                      // Words 0 and 1 go back to the selection state for the next box; after word
                      // 2 the state moves on to the narration.
                      _dataSetNum++;
                      StateManager.GoToState(SelectRebusState);
                  }
                  else
                  {
                      _instruct8 = InitializeAudio("PYS_instruct_8_esp", AudioType.Localize);
                      // Reset so OnCuePointReached can use _dataSetNum to count highlighted icons
                      // from 0.
                      _dataSetNum = 0;
                  }
                  break;

              case 2:
                  StateManager.WaitFor(AudioManager.Play(_instruct8));
                    _rebusSentenceAudio = InitializeAudio(_data.SentenceAudio, AudioType.Dynamic);

                  break;

              case 3:
                  // The cue handler is attached one step before the sentence plays in case 4.
                  _rebusSentenceAudio.CuePointReached += OnCuePointReached;
                  break;

              case 4:
                  StateManager.WaitFor(AudioManager.Play(_rebusSentenceAudio));
                    _instruct9 = InitializeAudio("PYS_instruct_9_esp", AudioType.Localize);

                  break;

              case 5:
                  foreach (IGraphic g in _coloredIconHolderList)
                  {
                      if (g.IsHighlighted)
                          g.Unhighlight();
                  }
                  
                  // Clears whatever the last cue left lit: highlighted icons are released and blue
                  // words go back to black.
                  foreach (IText t in _sentenceWordList)
                  {
                      if (t.GetColor() == Colors.Blue)
                          t.SetColor(Colors.Black);
                  }

                  // The boxes are already faded out and hidden; the boxes and their white
                  // highlight sprites are disposed here.
                  foreach (IGraphic g in _rebusBoxes)
                  {
                      g.Dispose();
                      g.HighlightSprite.Dispose();
                  }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct9));
                    _letsGoAudio = InitializeAudio("PDP_letsgo_esp", AudioType.Localize);

                    break;

              case 6:
                  // This will start the long flash in the "let's go" button
                  AudioManager.PlayInstruction(_letsGoAudio);
                  NavBar.EnableButton(NavBarButton.LetsGo, false);
                  NavBar.StartFlashing(NavBarButton.LetsGo);
                  NavBar.LegacyShow(false, false);
                  break;

              case 7:
                  EnableUserInput(15000);
                  break;

              default:
                  StateManager.RepeatInteraction();
                  break;

        }

      }

        //=================================================================
        // Lets Go Button Method

        /*
         * Overriding the Lets Go Button so I can dispose of some extra graphics
         */
        public override void OnLetsGoButton()
        {
            // No state disposes the pictures, masks, sentence words or rebus background, so they
            // are released here before the base handler runs.
            foreach (IGraphic g in _coloredIconHolderList)
            {
                g.Dispose();
            }

            foreach (IGraphic g in _iconMaskList)
            {
                g.Dispose();
            }

            foreach (IText t in _sentenceWordList)
            {
                t.Dispose();
            }

            _backgroundRebus.Dispose();

            base.OnLetsGoButton();
        }

        //=================================================================
        // Jack State 

        private void StartCranking(object sender, PressEventArgs args)
        {
            // Attached to _buttonToClick in Intro_State; each press starts Crank_State for the
            // current word.
            StateManager.GoToState(JackInTheBoxCrankState);
        }

      #endregion

      #region Event Handlers

        // This is for selecting Crayons
        void CrayonSelected(object sender, PressEventArgs args)
        {
            // Stop the crayon from blinking
            _crayonHighlight.StopBlinking();
            // ZIndex 4 lifts the dragged crayon above the colored icons at 3.
            _crayonHighlight.Opacity = 0;
            _crayonHolderList[_dataSetNum].ZIndex = 4;
        }

        // This is for coloring the Icons
        void IconSelectedWithCrayon(object sender, PressEventArgs args)
        {
            // Elimination of the sender/handler pattern
            var selectedCrayon = sender as IGraphic;
            if (selectedCrayon == null) return;
            
            // A drop on the target icon starts the coloring. A drop on another icon that misses
            // the target flashes the target and replays the crayon prompt. Any other drop does
            // nothing more.
            for (int i = 0; i < _iconHolderList.Count; i++)
            {
                if (_dataSetNum == i)
                {
                    if (selectedCrayon.IsCollidingWith(_iconHolderList[i]))
                    {
                        StateManager.GoToState(DrawIconState);
                    }
                }
                else
                {
                    if (selectedCrayon.IsCollidingWith(_iconHolderList[i])
                        && !selectedCrayon.IsCollidingWith(_iconHolderList[_dataSetNum]))
                    {
                        _iconHolderList[_dataSetNum].StartFlashing();
                          AudioManager.Play(_colorSequence);
                    }
                }
            }
			
            // The crayon goes back to its saved spot in every case; when coloring starts,
            // Draw_Icon_State moves it again.
            selectedCrayon.Location = _crayonOrigLocation;

        }


        //This is what triggers when a cue-point reached in audioclip
        /*
         * Color one of the icons up above in the rebus state
         * Flip sentence word to show the translation at the same
         * as the icon is being colored
         */
      public void OnCuePointReached(object sender, CuePointReachedEventArgs cuePointReachedEventArgs)
      {
        // Each cue first clears what the previous cue lit, then lights the next entry in
        // _cuePointList.
        if (_cuePoints > 0)
        {
              // Example: for cues word, graphic, word, the first cue turns word 0 blue. The second
              // turns word 0 black and highlights icon 0, and the third unhighlights icon 0 and
              // turns word 1 blue.
              if (_cuePointList[_cuePoints - 1] == "word")
              {
                  _sentenceWordList[_wordIndex-1].SetColor(Colors.Black);
              }
              else
              {
                  _coloredIconHolderList[_dataSetNum - 1].Unhighlight();
              }
        }

        if (_cuePointList[_cuePoints] == "word")
        {
            _sentenceWordList[_wordIndex].SetColor(Colors.Blue);
            _wordIndex++;
        }
        else
        {
            // Icons light in index order 0, 1, 2, with _dataSetNum as the count;
            // Correct_Rebus_State reset it to 0.
            _coloredIconHolderList[_dataSetNum].Highlight();
            _dataSetNum++;
            
        }
        // _cuePointList needs one entry for every cue point the sentence audio reports.
        _cuePoints++;
      }

        private void IconIsPickedUp(object sender, PressEventArgs args)
        {
            // Elimination of the sender/handler pattern
            var selectedIcon = sender as IGraphic;
            if (selectedIcon == null) return;
            // Saved so that CorrectBoxIsChosen can send an icon back after a drop that does not
            // count.
            _coloredIconOrigLocation = selectedIcon.Location;
        }

        private void CorrectBoxIsChosen(object sender, PressEventArgs args)
        {
            // Elimination of the sender/handler pattern
            var selectedIcon = sender as IGraphic;
            if (selectedIcon == null) return;

            // Only the pass where i equals _dataSetNum can act. It compares the dropped icon with
            // the target icon for the current box.
            for (int i = 0; i < _coloredIconHolderList.Count; i++)
            {
                if (selectedIcon == _coloredIconHolderList[_dataSetNum])
                {
                    if (i == _dataSetNum && selectedIcon.IsCollidingWith(_rebusBoxes[_dataSetNum]))
                    {
                        selectedIcon.Disable();
                        _coloredIconHolderList[_dataSetNum].StopFlashing();
                        StateManager.GoToState(CorrectRebusState);
                        return;
                    }
                }
                else
                {
                    if (i == _dataSetNum && selectedIcon.IsCollidingWith(_rebusBoxes[_dataSetNum]))
                    {
                        // A wrong icon dropped on the target box disables every icon except the
                        // target, replays the target word and flashes the target.
                        // Select_Rebus_State enables the remaining icons again on its next visit.
                        DisableNonTargetIcons();
                          AudioManager.Play(_iconWordAudioList[_dataSetNum]);
                        _coloredIconHolderList[_dataSetNum].StartFlashing();
                        selectedIcon.Location = _coloredIconOrigLocation;   
                        return;
                    }
                }
            }

            // Any drop that is not on the target box sends the icon back to where it was picked
            // up.
            selectedIcon.Location = _coloredIconOrigLocation;

        }

        #endregion

      #region Private Methods

        // Use Initialize Graphics for Graphics and Initialize Audio for Audio
        void InitializeGraphicsAndAudio()
        {
            // Loads the intro instructions, the box tune and every jack graphic with its ZIndex.
            // It must run before Intro_State builds its lists from these fields.
            _instruct1 = InitializeAudio("PYS_instruct_1_esp", AudioType.Localize);
            _instruct2 = InitializeAudio("PYS_instruct_2_esp", AudioType.Localize);
            _boxSound = InitializeAudio("boxtune");

            _backgroundJack = InitializeGraphic("background_jack");
            _backgroundJack.ZIndex = 2;

            _backOfJackBox = InitializeGraphic("backofbox");
            _backOfJackBox.ZIndex = 2;

            _lid2OfJackBox = InitializeGraphic("lid2");
            _lid3OfJackBox = InitializeGraphic("lid3");
            _lid4OfJackBox = InitializeGraphic("lid4");
            _lid5OfJackBox = InitializeGraphic("lid5");
            _lid6OfJackBox = InitializeGraphic("lid6");
            _lid7OfJackBox = InitializeGraphic("lid7");
            _lid8OfJackBox = InitializeGraphic("lid8");

            // Lid frames 2 to 8 sit at ZIndex 4, below the resting lid at 5.
            _lid2OfJackBox.ZIndex = 4;
            _lid3OfJackBox.ZIndex = 4;
            _lid4OfJackBox.ZIndex = 4;
            _lid5OfJackBox.ZIndex = 4;
            _lid6OfJackBox.ZIndex = 4;
            _lid7OfJackBox.ZIndex = 4;
            _lid8OfJackBox.ZIndex = 4;

            _springOfJackBox = InitializeGraphic("spring");
            _springOfJackBox.ZIndex = 4;

            // Jack icons come from each word's JackBoxIcon. The list built from them serves every
            // later phase until DisposeColoringObjects.
            _icon1Holder = InitializeGraphic(_data.Words[0].JackBoxIcon);
            _icon2Holder = InitializeGraphic(_data.Words[1].JackBoxIcon);
            _icon3Holder = InitializeGraphic(_data.Words[2].JackBoxIcon);

            _iconHolderList = new List<IGraphic>
                {
                    _icon1Holder,
                    _icon2Holder,
                    _icon3Holder
                };

            _frontOfJackBox = InitializeGraphic("frontofbox");
            _frontOfJackBox.ZIndex = 5;

            _springMask = InitializeGraphic("springmask");
            _springMask.ZIndex = 5;

            _lidOfJackBox = InitializeGraphic("lid");
            _lidOfJackBox.ZIndex = 5;

            _handle1OfJackBox = InitializeGraphic("handle1");
            _handle1HiOfJackBox = InitializeGraphic("handle1_hilight");
            _handle2OfJackBox = InitializeGraphic("handle2");
            _handle3OfJackBox = InitializeGraphic("handle3");
            _handle4OfJackBox = InitializeGraphic("handle4");
            _handle5OfJackBox = InitializeGraphic("handle5");
            _handle6OfJackBox = InitializeGraphic("handle6");
            _handle7OfJackBox = InitializeGraphic("handle7");

        }

        void BlinkAction(bool b)
        {
            // Shows exactly one of the handle and its highlight in each blink phase.
            if (b)
            {
                _handle1OfJackBox.Opacity = 1;
                _handle1HiOfJackBox.Opacity = 0;
            }
            else
            {
                _handle1OfJackBox.Opacity = 0;
                _handle1HiOfJackBox.Opacity = 1;
            }
        }

        // Used to fade out all the graphics from the Intro state to make room for the next states graphics
        WaitEvent[] FadeOutOfJackState()
        {
            // Starts a FadeNum-millisecond fade on the jack labels, lids, handles, box pieces and
            // icons, and returns WaitEvents for Draw_State to wait on.
            WaitEvent[] fadeOutEvents = new WaitEvent[19];

            for (int i = 0; i < _iconTextHolderList.Length; i++)
            {
                fadeOutEvents[i] = (_iconTextHolderList[i].FadeOut(FadeNum));
            }

            for (int i = 0; i < _lidList.Count; i++)
            {
                fadeOutEvents[i + 3] = (_lidList[i].FadeOut(FadeNum));
            }

            for (int i = 0; i < _handleList.Count; i++)
            {
                fadeOutEvents[i + 6] = (_handleList[i].FadeOut(FadeNum));
            }
            fadeOutEvents[10] = _backgroundJack.FadeOut(FadeNum);
            fadeOutEvents[11] = _backOfJackBox.FadeOut(FadeNum);
            fadeOutEvents[12] = _springOfJackBox.FadeOut(FadeNum);
            fadeOutEvents[13] = _frontOfJackBox.FadeOut(FadeNum);
            fadeOutEvents[14] = _springMask.FadeOut(FadeNum);
            fadeOutEvents[15] = _handle1HiOfJackBox.FadeOut(FadeNum);

            for (int i = 0; i < _iconHolderList.Count; i++)
            {
                fadeOutEvents[i + 16] = _iconHolderList[i].FadeOut(FadeNum);
            }

            return fadeOutEvents;
        }

        void DisposeJackStateGraphics()
        {

            // Texts must exist at all three word indices; each crank fills one in Crank_State case
            // 7. The icon holders are not released here because the coloring phase reuses them.
            foreach (IText t in _iconTextHolderList)
            {
                t.Dispose();
            }

            foreach (IGraphic g in _lidList)
            {
                g.Dispose();
            }

            foreach (IGraphic g in _handleList)
            {
                g.Dispose();
            }

            _backgroundJack.Dispose();
            _backOfJackBox.Dispose();
            _springOfJackBox.Dispose();
            _frontOfJackBox.Dispose();
            _springMask.Dispose();
            _handle1HiOfJackBox.Dispose();
            // The crank press target is disposed together with the box graphics.
            _buttonToClick.Dispose();
        }

        void CreateColorAudioSequence()
        {
            // Combine Audio
            var sequence = new[]
                {
                    _useColorAudio,
                    _colorIconAudio
                };

            // Plays the crayon prompt and then the color instruction as one sequence.
            _colorSequence = new AudioSequence(sequence);
        }

        WaitEvent[] FadeInColoringIcons()
        {
            // Three slots, one for each icon holder.
            WaitEvent[] fadeinEvents = new WaitEvent[3];

            for (int i = 0; i < _iconHolderList.Count; i++)
            {
                fadeinEvents[i] = _iconHolderList[i].FadeIn(FadeNum);
            }

            return fadeinEvents;
        }

        WaitEvent[] FadeOutColoringIcons()
        {
            // Seven slots: the three crayons at 0 to 2, the three colored icons at 3 to 5 and the
            // drawing background at 6.
            WaitEvent[] fadeoutEvents = new WaitEvent[7];

            for (int i = 0; i < _crayonHolderList.Count; i++)
            {
                fadeoutEvents[i] = _crayonHolderList[i].FadeOut(FadeNum);
            }

            for (int i = 0; i < _coloredIconHolderList.Count; i++)
            {
                fadeoutEvents[i + 3] = _coloredIconHolderList[i].FadeOut(FadeNum);
            }

            fadeoutEvents[6] = _backgroundDrawing.FadeOut(FadeNum);

            return fadeoutEvents;
        }

        // This is used to remove all the graphics from the last state
        // making room for the next state
        void DisposeColoringObjects()
        {
            foreach (IGraphic g in _crayonHolderList)
            {
                g.Dispose();
            }

            // The jack icons end here; the colored icons stay for the rebus.
            foreach (IGraphic g in _iconHolderList)
            {
                g.Dispose();
            }
            
            _backgroundDrawing.Dispose();
            _crayonHighlight.Dispose();
        }

        void DisableNonTargetIcons()
        {
            // Disables every colored icon except the one for the current word.
            foreach (IGraphic g in _coloredIconHolderList)
            {
                if (g != _coloredIconHolderList[_dataSetNum])
                {
                    g.Disable();
                }
            }
        }

        void FindTargetWords()
        {
            // Target words in dataset order, so index t matches box t and icon t.
            _targetWordList = new List<string>();

            foreach (var t in _data.Words)
            {
                _targetWordList.Add(t.Word);
            }
        }

        //This method is for parsing apart the sentence in Word Data Set
        void BreakSentenceApart()
        {
            _sentenceList = new List<string>();
            string punctuation = "";

            // Splits on single whitespace characters; the empty tokens left by repeated spaces are
            // dropped below.
            string [] temp = Regex.Split(_data.Sentence, @"[\s]");
            foreach (var s in temp)
            {
                if (s.Trim() != "")
                {
                    _sentenceList.Add(s);   
                }
            }

            // Every ., ! and ? is stripped from each token, and the last one found is appended as
            // a final token, even when none was found. Example: tokens A, B, C! become A, B, C, !.
            for (int i = 0; i < _sentenceList.Count; i++)
            {
                const string puncObj = ".!?";

                foreach (var punc in puncObj)
                {
                    if (_sentenceList[i].Contains(punc.ToString()))
                    {
                        _sentenceList[i] = _sentenceList[i].Replace(punc.ToString(), "");
                        punctuation = punc.ToString();
                    }
                }
            }

            _sentenceList.Add(punctuation);
        }

        // Creates the sentence said through narration
        void CreateSentence()
        {
            _cuePointList = new List<string>();
            _sentenceWordList = new List<IText>();

            // Tokens are matched exactly against the target words. A match becomes a box through
            // CreateBox and adds a graphic cue. Any other token becomes a 30-point text word at
            // opacity 0 and adds a word cue, and both kinds use the shared layout cursor.
            for (int i = 0; i < _sentenceList.Count; i++)
            {
                var boxCreated = true;

                for (int t = 0; t < _targetWordList.Count; t++)
                {
                    if (_sentenceList[i] == _targetWordList[t])
                    {
                        CreateBox(t);
                        boxCreated = false;
                    }
                }

                if (boxCreated)
                {
                    var sentenceWord = InitializeText(_sentenceList[i]);
                    sentenceWord.FontSize = 30;
                    sentenceWord.SetColor(Colors.Black);

                    // Wrap example: with _startX at 650 and a word 100 wide, 750 exceeds 730, so
                    // the word starts the second line at (60, 280).
                    if ((_startX + sentenceWord.Width) > 730)
                    {
                        _startY = 280;
                        _startX = 60;
                    }

                    sentenceWord.Location = new Point(_startX, _startY);
                    sentenceWord.Opacity = 0;
                    _startX += sentenceWord.Width + 25;
                    _cuePointList.Add("word");
                    _sentenceWordList.Add(sentenceWord);

                }
            }
        }

        // Creates the gray boxes for the rebus state
        void CreateBox(int i)
        {
            if ((_startX + _rebusBoxes[i].Width) > 730)
            {
                _startY = 280;
                _startX = 60;
            }

            _rebusBoxes[i].Location = new Point(_startX, _startY);
            // Registration point at the left edge and half height, so the box's location marks its
            // left middle.
            _rebusBoxes[i].RegPoint = new Point(0, _rebusBoxes[i].Height / 2);
            _startX += _rebusBoxes[i].Width + 25;
            _rebusBoxes[i].Disable();
            _rebusBoxes[i].Opacity = 0;
            _cuePointList.Add("graphic");
        }


        // This is to highlight the Coloring Icons in the Rebus State
        void HighlightRebusIcons()
        {

            // Picks icons by X: bucket 0 below 250, bucket 1 between 250 and 600, bucket 2 above
            // 600. With the rebus spots at 200, 400 and 625, exactly one icon matches each bucket;
            // it is highlighted and its word plays while the state waits.
            for (int i = 0; i < _coloredIconHolderList.Count; i++)
            {
                if (_highlightColoredIcon == 0)
                {
                    if (_coloredIconHolderList[i].Location.X < 250)
                    {
                        _coloredIconHolderList[i].Highlight();
                          StateManager.WaitFor(AudioManager.Play(_iconWordAudioList[i]));

                    }

                }
                else if (_highlightColoredIcon == 1)
                {
                    if (_coloredIconHolderList[i].Location.X > 250 && _coloredIconHolderList[i].Location.X < 600)
                    {
                        _coloredIconHolderList[i].Highlight();
                        StateManager.WaitFor(AudioManager.Play(_iconWordAudioList[i]));
                    }
                }
                else
                {
                    if (_coloredIconHolderList[i].Location.X > 600)
                    {
                        _coloredIconHolderList[i].Highlight();

                        StateManager.WaitFor(AudioManager.Play(_iconWordAudioList[i]));
                    }
                }
            }
        }

        WaitEvent[] FadeInRebusState()
        {
            // Slots run icons first, then sentence words, then boxes. Example: 3 icons, 5 words
            // and 3 boxes fill 11 slots, with the boxes at 8 to 10.
            int numWaitEvents = _coloredIconHolderList.Count + _sentenceWordList.Count + _rebusBoxes.Count;

            WaitEvent[] fadeInEvents = new WaitEvent[numWaitEvents];

            for (int i = 0; i < _coloredIconHolderList.Count; i++)
            {
                fadeInEvents[i] = _coloredIconHolderList[i].FadeIn(FadeNum);
            }

            for (int i = 0; i < _sentenceWordList.Count; i++)
            {
                fadeInEvents[i + _coloredIconHolderList.Count] = _sentenceWordList[i].FadeIn(FadeNum);
            }

            for (int i = 0; i < _rebusBoxes.Count; i++)
            {
                fadeInEvents[i + _coloredIconHolderList.Count + _sentenceWordList.Count] = _rebusBoxes[i].FadeIn(FadeNum);
            }
            return fadeInEvents;
        }


        #endregion
    
  }
}
