/*
 * Shows a scrolling grid of mission tiles, lets the learner open one mission's details, and
 * records the chosen mission's identifier before leaving the activity. The activity is a state
 * machine: each [State] method runs once per interaction with StateManager.Interaction as its step
 * index, and StateManager.WaitFor holds the next step until an audio clip, a media load or a slide
 * animation completes. MissionSelection loads the "DeloreanUI" media set and builds the menu. A
 * selectable tile stores its mission in _selectedMission and enters MissionDetailsState, which
 * slides two modal bars and a strip of reading graphics over the menu. Back runs
 * BackToMissionSelectionState, which undoes that and disposes the per-mission sprites, while Start
 * runs Exit; the modal bars, their buttons and the detail audio are created once and reused on
 * every later visit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.DeLoreanLessonSelection
{
    [ActivityVisibility(ReleaseLevel.Academy, ReleaseVisibility.Hidden)]
    // ReSharper disable once InconsistentNaming
    public class DeLoreanLessonSelection : Activity
    {
        /// <summary>
        /// Creates the vertical scroll pane in CreateMenu that holds the rows of mission tiles.
        /// </summary>
        private readonly IVerticalScrollPaneFactory _verticalScrollPaneFactory;
        /// <summary>
        /// Receives the chosen mission's Identifier in Exit, the only place it is written.
        /// </summary>
        private readonly IPreviousActivityData _previousActivityData;
        private IGraphic _background;
        private IGraphic _backgroundOverlay;
        /// <summary>
        /// 800 by 600 rectangle under the background; parent of the menu, the modal bars, the book
        /// strip and the tile rows.
        /// </summary>
        private IRectangleSprite _content;
        private IVerticalScrollPane _scrollPane;
        private IGraphic _scrollBar;
        private IGraphic _scrollHandle;
        private IRectangleSprite _scrollButton;
        /// <summary>
        /// Missions in display order, each turned into one tile by CreateMenu; filled by the
        /// constructor from the data provider or from the built-in list.
        /// </summary>
        private List<MissionData> _missionSelectionData;
        private const int SelectedItem = 0;

        // States
        protected const int MissionSelectionState = 200;
        /// <summary>
        /// These numbers are passed to StateManager.GoToState by the tile and button handlers; 200
        /// is also reused as the ZIndex of both modal bars.
        /// </summary>
        protected const int BackToMissionSelectionState = 201;
        protected const int MissionDetailsState = 300;
        protected const int MissionOverviewState = 400;
        protected const int MissionLocationState = 500;
        protected const int MissionCompleationState = 700;
        protected const int ExitState = 800;

        // Select a Mission State
        private MissionData _selectedMission;
        /// <summary>
        /// Holds the title bar, the title text and the scroll pane; hidden while the modal bars
        /// cover it and shown again on Back.
        /// </summary>
        private IRectangleSprite _menu;
        private IText _missionTitle;
        private IText _missionItemTitle;
        /// <summary>
        /// Created gray in SetupMissionItems and ungrayed when the "you will do" audio reaches its
        /// cue point; disposed on Back and recreated on the next visit.
        /// </summary>
        private IGraphic _missionItem;
        private IText _selectAMissionText;
        private IGraphic _backgroundTopBar;
        private readonly Color TitleFontColor = Colors.LightBlue;
        private IAudio _selectAMissionAudio;

        // Booster Select State
        private IGraphic _detailTopModal;
        private IGraphic _detailBottomModal;
        private IButtonSprite _startButton;
        private IButtonSprite _backButton;
        private IText _startButtonText;
        private IText _backButtonText;
        private IText _whatYouLearnText;
        private const int TitleFontSize = 32;
        /// <summary>
        /// Strip that starts off-screen and holds the reading graphics; recreated on each detail
        /// visit and disposed on Back.
        /// </summary>
        private IRectangleSprite _bookSlideIn;
        private IAudio _youWillDoAudio;
        private IAudio _learnAboutThisAudio;
        private IAudio _acceptMissionAudio;
        private IMediaSet _deloreanUiMediaset;
        /// <summary>
        /// Graphics inside _bookSlideIn for the current mission; cleared on Back so the next
        /// mission's layout starts from an empty list.
        /// </summary>
        private List<IGraphic> _readingGraphics = new List<IGraphic>();
        /// <summary>
        /// Set in MissionSelection step 0 and read in step 1, after StateManager.WaitFor has let
        /// the load finish.
        /// </summary>
        private TaskWaitEvent<IMediaSet> _deloreanUiMediasetWaitEvent;

        /// <summary>
        /// Throws ArgumentNullException for any null service; the data provider is only used here,
        /// so it is not kept in a field.
        /// </summary>
        public DeLoreanLessonSelection(ActivityDependencies dependencies, IVerticalScrollPaneFactory verticalScrollPaneFactory, IDynamicDataProvider dynamicDataProvider,IPreviousActivityData previousActivityData)
            : base(dependencies)
        {
            if (verticalScrollPaneFactory == null) throw new ArgumentNullException("verticalScrollPaneFactory");
            if (dynamicDataProvider == null) throw new ArgumentNullException("dynamicDataProvider");
            if (previousActivityData == null) throw new ArgumentNullException("previousActivityData");
            _verticalScrollPaneFactory = verticalScrollPaneFactory;
            _previousActivityData = previousActivityData;
            // When ActivitySpecific exists, its "missionData" entry is parsed into missions.
            // Otherwise a fixed list of eleven missions is used: two selectable ones, then nine
            // entries for one mission that repeat Selectable, Locked, Satisfied three times. Those
            // nine share one Identifier, so any of their tiles stores the same value in Exit.
            if (ActivitySpecific != null)
            {
                LoggingManager.Debug("Activity Specific: "+ActivitySpecific["missionData"]);
                var dataProvider = new DeLoreanLessonSelectionDataProvider(ActivitySpecific["missionData"],dynamicDataProvider);
                _missionSelectionData = dataProvider.GetData();
            }
            else
                _missionSelectionData = new List<MissionData>() {
                    new MissionData()
                    {
                        Identifier = "0186d01f-4d09-4564-bbb7-d5db9230cf48",
                        Zone = "Fisherman's Wharf",
                        State = MissionState.Selectable,
                        ThemeTitle = "Helping Others",
                        ThemeIcon = "ThemeIcon_Helping_others",
                        ThemeIconGilded = "ThemeIcon_Helping_others_gilded",
                        MissionItemName = "The Declaration of Independence",
                        MissionItemBrief = "MissionItem_HelpingOthers_Brief",
                        MissionItemDebrief = "MissionItem_HelpingOthers_Debrief",
                        ReadingGraphics = new List<string>() {"ActivityIcon_TheCanDance","ActivityIcon_BensBigIdeas","ActivityIcon_GeckoGloves","ActivityIcon_SurpriseMillionaire"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4}
                    },
                    new MissionData()
                    {
                        Identifier = "53b670e1-f7be-4304-b814-70fb32bd8b64",
                        Zone = "Windmill Valley",
                        State = MissionState.Selectable,
                        ThemeTitle = "Performances And Missing Things",
                        ThemeIcon = "ThemeIcon_Performances_and_missing_things",
                        ThemeIconGilded = "ThemeIcon_Performances_and_missing_things_gilded",
                        MissionItemName = "The Talking Parrot",
                        MissionItemBrief = "MissionItem_PerformancesAndMissingThings_Brief",
                        MissionItemDebrief = "MissionItem_PerformancesAndMissingThings_Debrief",
                        ReadingGraphics = new List<string> { "ActivityIcon_IDontUnderstand", "ActivityIcon_DontFenceMeIn", "ActivityIcon_MitchellsBasketballJourney", "ActivityIcon_CoupleVisitsEveryCountry" },
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    },
                    new MissionData()
                    {
                        Identifier = "d637291e-6697-4f75-a1ef-b56f0fe1e0de",
                        Zone = "Frontier Settlement",
                        State = MissionState.Selectable,
                        ThemeTitle = "New Places",
                        ThemeIcon = "ThemeIcon_New_Places",
                        ThemeIconGilded = "ThemeIcon_New_Places_gilded",
                        MissionItemName = "The Pioneer’s Wagon",
                        MissionItemBrief = "MissionItem_NewPlaces_Brief",
                        MissionItemDebrief = "MissionItem_NewPlaces_Debrief",
                        ReadingGraphics = new List<string> {"ActivityIcon_IDontUnderstand"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    },
                    new MissionData()
                    {
                        Identifier = "d637291e-6697-4f75-a1ef-b56f0fe1e0de",
                        Zone = "Frontier Settlement",
                        State = MissionState.Locked,
                        ThemeTitle = "New Places",
                        ThemeIcon = "ThemeIcon_New_Places",
                        ThemeIconGilded = "ThemeIcon_New_Places_gilded",
                        MissionItemName = "The Pioneer’s Wagon",
                        MissionItemBrief = "MissionItem_NewPlaces_Brief",
                        MissionItemDebrief = "MissionItem_NewPlaces_Debrief",
                        ReadingGraphics = new List<string> {"ActivityIcon_IDontUnderstand"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    },
                    new MissionData()
                    {
                        Identifier = "d637291e-6697-4f75-a1ef-b56f0fe1e0de",
                        Zone = "Frontier Settlement",
                        State = MissionState.Satisfied,
                        ThemeTitle = "New Places",
                        ThemeIcon = "ThemeIcon_New_Places",
                        ThemeIconGilded = "ThemeIcon_Naturesartwork_gilded",
                        MissionItemName = "The Pioneer’s Wagon",
                        MissionItemBrief = "MissionItem_NewPlaces_Brief",
                        MissionItemDebrief = "MissionItem_NewPlaces_Debrief",
                        ReadingGraphics = new List<string> {"ActivityIcon_IDontUnderstand"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    },
                    new MissionData()
                    {
                        Identifier = "d637291e-6697-4f75-a1ef-b56f0fe1e0de",
                        Zone = "Frontier Settlement",
                        State = MissionState.Selectable,
                        ThemeTitle = "New Places",
                        ThemeIcon = "ThemeIcon_New_Places",
                        ThemeIconGilded = "ThemeIcon_New_Places_gilded",
                        MissionItemName = "The Pioneer’s Wagon",
                        MissionItemBrief = "MissionItem_NewPlaces_Brief",
                        MissionItemDebrief = "MissionItem_NewPlaces_Debrief",
                        ReadingGraphics = new List<string> {"ActivityIcon_IDontUnderstand"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    },
                    new MissionData()
                    {
                        Identifier = "d637291e-6697-4f75-a1ef-b56f0fe1e0de",
                        Zone = "Frontier Settlement",
                        State = MissionState.Locked,
                        ThemeTitle = "New Places",
                        ThemeIcon = "ThemeIcon_New_Places",
                        ThemeIconGilded = "ThemeIcon_New_Places_gilded",
                        MissionItemName = "The Pioneer’s Wagon",
                        MissionItemBrief = "MissionItem_NewPlaces_Brief",
                        MissionItemDebrief = "MissionItem_NewPlaces_Debrief",
                        ReadingGraphics = new List<string> {"ActivityIcon_IDontUnderstand"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    },
                    new MissionData()
                    {
                        Identifier = "d637291e-6697-4f75-a1ef-b56f0fe1e0de",
                        Zone = "Frontier Settlement",
                        State = MissionState.Satisfied,
                        ThemeTitle = "New Places",
                        ThemeIcon = "ThemeIcon_New_Places",
                        ThemeIconGilded = "ThemeIcon_Naturesartwork_gilded",
                        MissionItemName = "The Pioneer’s Wagon",
                        MissionItemBrief = "MissionItem_NewPlaces_Brief",
                        MissionItemDebrief = "MissionItem_NewPlaces_Debrief",
                        ReadingGraphics = new List<string> {"ActivityIcon_IDontUnderstand"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    },
                    new MissionData()
                    {
                        Identifier = "d637291e-6697-4f75-a1ef-b56f0fe1e0de",
                        Zone = "Frontier Settlement",
                        State = MissionState.Selectable,
                        ThemeTitle = "New Places",
                        ThemeIcon = "ThemeIcon_New_Places",
                        ThemeIconGilded = "ThemeIcon_New_Places_gilded",
                        MissionItemName = "The Pioneer’s Wagon",
                        MissionItemBrief = "MissionItem_NewPlaces_Brief",
                        MissionItemDebrief = "MissionItem_NewPlaces_Debrief",
                        ReadingGraphics = new List<string> {"ActivityIcon_IDontUnderstand"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    },
                    new MissionData()
                    {
                        Identifier = "d637291e-6697-4f75-a1ef-b56f0fe1e0de",
                        Zone = "Frontier Settlement",
                        State = MissionState.Locked,
                        ThemeTitle = "New Places",
                        ThemeIcon = "ThemeIcon_New_Places",
                        ThemeIconGilded = "ThemeIcon_New_Places_gilded",
                        MissionItemName = "The Pioneer’s Wagon",
                        MissionItemBrief = "MissionItem_NewPlaces_Brief",
                        MissionItemDebrief = "MissionItem_NewPlaces_Debrief",
                        ReadingGraphics = new List<string> {"ActivityIcon_IDontUnderstand"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    },
                    new MissionData()
                    {
                        Identifier = "d637291e-6697-4f75-a1ef-b56f0fe1e0de",
                        Zone = "Frontier Settlement",
                        State = MissionState.Satisfied,
                        ThemeTitle = "New Places",
                        ThemeIcon = "ThemeIcon_New_Places",
                        ThemeIconGilded = "ThemeIcon_Naturesartwork_gilded",
                        MissionItemName = "The Pioneer’s Wagon",
                        MissionItemBrief = "MissionItem_NewPlaces_Brief",
                        MissionItemDebrief = "MissionItem_NewPlaces_Debrief",
                        ReadingGraphics = new List<string> {"ActivityIcon_IDontUnderstand"},
                        SizeOfItemInGraphic = new Dimension() {H = 270, W = 274},
                        TopLeftCornerOfItemInGraphic = new Point(){X= 280,Y=4},
                    }
                };
        }

        #region Select a Booster States

        /// <summary>
        /// Step 0 starts the media set load and waits on it. Step 1 must come after the load
        /// because CreateMenu builds the tile icons from _deloreanUiMediaset. Step 2 turns input
        /// back on once the menu exists.
        /// </summary>
        [State(MissionSelectionState)]
        public void MissionSelection()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    CreateBackground();
                    _selectAMissionAudio = InitializeAudio("Booster_SelectAMission", AudioType.Instruction);
                    _deloreanUiMediasetWaitEvent = LoadMediaSet("DeloreanUI");
                    StateManager.WaitFor(_deloreanUiMediasetWaitEvent);
                    break;
                case 1:
                    _deloreanUiMediaset = _deloreanUiMediasetWaitEvent.Value;
                    AudioManager.PlayInstruction(_selectAMissionAudio);
                    CreateMenu();
                    break;
                case 2:
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Entered only from a selectable tile's Pressed handler, so _selectedMission is set before
        /// any step reads it.
        /// </summary>
        [State(MissionDetailsState)]
        public void MissionDetail()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input is switched off until step 4, so no tile or button acts while the
                    // detail view is being built.
                    DisableUserInput(true);
                    SetupModalsIfNeeded();
                    SetupAudioIfNeeded();
                    break;
                case 1:
                    // Creates the title texts and item graphic for the newly selected mission on
                    // the top bar, which is still off-screen at this point.
                    SetupMissionItems();

                    break;
                case 2:
                    LayoutMissionItemGraphic();
                    break;
                case 3:
                    // Closing the bars covers the menu, and the book strip built here starts left
                    // of the screen, so neither is seen half-built.
                    SlideModalsClosed();
                    SetupBooks();
                    break;
                case 4:
                    // Hidden only now, after step 3's slide brought the bars together over it, so
                    // the swap cannot be seen.
                    _menu.Visible = false;
                    LayoutBooks();
                    SlideModalsHalf();
                    // Step 5 begins after this audio ends; while it plays, its cue point ungrays
                    // the mission item.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_youWillDoAudio));
                    EnableUserInput(15000);
                    break;
                case 5:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_learnAboutThisAudio));
                    // The strip slides in during the second instruction, and step 6 waits for both
                    // the slide and the audio.
                    SlideInBooks();
                    break;
                case 6:
                    AudioManager.PlayInstruction(_acceptMissionAudio);
                    // Start is enabled only at this last step; SetupModalsIfNeeded enables only
                    // the Back button.
                    _startButton.Enable();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Reverses the detail sequence. Step 1 swaps the menu back in and removes the book strip
        /// while the bars are closed over them. Step 3 disposes the titles and item graphic only
        /// after step 2 has slid the bars off-screen, and SetupMissionItems creates fresh ones on
        /// the next visit.
        /// </summary>
        [State(BackToMissionSelectionState)]
        public void BackToMissionSelectState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput(true);
                    SlideModalsClosed();
                    break;
                case 1:
                    _menu.Visible = true;
                    _bookSlideIn.Dispose();
                    _readingGraphics.Clear();
                    break;
                case 2:
                    SlideModalsOpen();
                    break;
                case 3:
                    _missionTitle.Dispose();
                    _missionItemTitle.Dispose();
                    _missionItem.Dispose();
                    AudioManager.PlayInstruction(_selectAMissionAudio);
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ExitState)]
        public void Exit()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // _selectedMission is always set here, because Start can only be reached
                    // through MissionDetailsState, which a selectable tile enters after storing
                    // its mission.
                    _previousActivityData.StudentLessonChoice = _selectedMission.Identifier;
                    LetsGo();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// The null check loads the three clips and attaches the cue-point handler on the first
        /// detail visit only. The handler reads the _missionItem field when the cue fires, so it
        /// ungrays whichever item the current visit created.
        /// </summary>
        private void SetupAudioIfNeeded()
        {
            if (_youWillDoAudio == null)
            {
                _youWillDoAudio = InitializeAudio("Booster_YouWillDo_Find", AudioType.Instruction);
                _youWillDoAudio.CuePointReached += (sender, args) => _missionItem.Ungray();
                _learnAboutThisAudio = InitializeAudio("Booster_LearnAboutThis", AudioType.Instruction);
                _acceptMissionAudio = InitializeAudio("Booster_AcceptMission", AudioType.Instruction);
            }
        }

        private void SlideInBooks()
        {
            // Moves the strip from x -800 to 0 over 1000 and keeps its Y of 236; the wait is
            // registered so the next interaction follows the slide.
            StateManager.WaitFor(_bookSlideIn.SlideTo(new Point(0, _bookSlideIn.Y), 1000));
        }

        /// <summary>
        /// Sizes each graphic to 152 by 114 and spaces them 167 apart from x 75, using X = 152*i +
        /// 15*i + 75. Four graphics sit at 75, 242, 409 and 576, the last ending at 728 inside the
        /// 800-wide strip. With no graphics nothing moves and the heading keeps its default
        /// location.
        /// </summary>
        private void LayoutBooks()
        {
            if (_readingGraphics.Count > 0)
            {
                _readingGraphics[0].X = 75;
                // Aligns the heading with the first graphic's left edge, at y 5 above the
                // graphics, which SetupBooks placed at y 40.
                _whatYouLearnText.Location = new Point(_readingGraphics[0].X, 5);
                for (var i = 0; i < _readingGraphics.Count; i++)
                {
                    _readingGraphics[i].Height = 114;
                    _readingGraphics[i].Width = 152;
                    if (i != 0)
                        _readingGraphics[i].X = (_readingGraphics[i].Width*i) + (15*i) + _readingGraphics[0].X;
                }
            }
        }

        private void SetupBooks()
        {
            // The 800 by 170 strip at x -800 lies entirely left of the visible area until
            // SlideInBooks moves it to x 0.
            _bookSlideIn = InitializeRectangleSprite(new Rect(-800, 236, 800, 170), _content);
            _bookSlideIn.ZIndex = 100;
            foreach (var graphicIdentifier in _selectedMission.ReadingGraphics)
            {
                var graphic = InitializeGraphic(_deloreanUiMediaset, graphicIdentifier, _bookSlideIn);
                // Every graphic starts at (0, 40); LayoutBooks spreads them horizontally one
                // interaction later.
                graphic.Location = new Point(0, 40);
                _readingGraphics.Add(graphic);
            }
            _whatYouLearnText = InitializeText("What you'll learn", _bookSlideIn);
            _whatYouLearnText.SetColor(Colors.White);
        }

        /// <summary>
        /// Brings the top bar down to y 0 and the bottom bar up to 600 minus the top bar's height.
        /// Both slide waits are handed to StateManager, so the next interaction follows the
        /// animations. Used to cover the menu on the way in and on the way back.
        /// </summary>
        private void SlideModalsClosed()
        {
            StateManager.WaitFor(_detailTopModal.SlideTo(Point.Origin, 500));
            StateManager.WaitFor(_detailBottomModal.SlideTo(new Point(0, 600 - _detailTopModal.Height), 500));
        }
        private void SlideModalsHalf()
        {
            // The fixed positions -62 and 402 leave the middle of the 600-high screen open for the
            // mission item and the book strip.
            StateManager.WaitFor(_detailTopModal.SlideTo(new Point(0, -62), 500));
            StateManager.WaitFor(_detailBottomModal.SlideTo(new Point(0, 402), 500));
        }

        private void SlideModalsOpen()
        {
            // Sends each bar fully off-screen, the top one above by its own height and the bottom
            // one to y 600, the same positions SetupModalsIfNeeded gives them.
            StateManager.WaitFor(_detailTopModal.SlideTo(new Point(0, -_detailTopModal.Height), 500));
            StateManager.WaitFor(_detailBottomModal.SlideTo(new Point(0, 600), 500));
        }

        private void LayoutMissionItemGraphic()
        {
            // Resizes the brief graphic to 170 square at (515, 105) inside the top bar, one
            // interaction after SetupMissionItems creates it.
            _missionItem.Height = 170;
            _missionItem.Width = 170;
            _missionItem.Location = new Point(515, 105);
        }

        private void SetupMissionItems()
        {
            // A null ThemeTitle becomes an empty text rather than reaching InitializeText as null.
            _missionTitle = InitializeText(_selectedMission.ThemeTitle??"", _detailTopModal);
            _missionTitle.Location= new Point(50, 100);
            _missionTitle.FontSize = TitleFontSize;
            _missionTitle.Width = 400;
            _missionTitle.WordWrap = true;
            _missionTitle.TextAlignment = TextAlignment.Justify;
            _missionTitle.SetColor(Colors.LightBlue);

            _missionItemTitle = InitializeText("Find " + (_selectedMission.MissionItemName??""), _detailTopModal);
            _missionItemTitle.Width = 400;
            _missionItemTitle.FontFamily = FontFamily.Segoe;
            _missionItemTitle.FontSize = 24;
            _missionItemTitle.TextAlignment = TextAlignment.Justify;
            _missionItemTitle.WordWrap = true;
            // Placed 5 below the title's bottom edge, so a wrapped title pushes it down: a title
            // at Y 100 with height 80 puts this line at 185.
            _missionItemTitle.Location = new Point(50,_missionTitle.Height+_missionTitle.Y+5);
            _missionItemTitle.SetColor(Colors.White);
            // The graphic is named by MissionItemBrief and taken from the media set; it stays gray
            // until the audio cue point ungrays it.
            _missionItem = InitializeGraphic(_deloreanUiMediaset, _selectedMission.MissionItemBrief??"",_detailTopModal);
            _missionItem.Gray();
        }

        private void SetupModalsIfNeeded()
        {
            // Each bar is created only while its field is null, so later visits reuse the bars,
            // their buttons and the Pressed handlers already attached.
            if (_detailTopModal == null)
            {
                _detailTopModal = InitializeGraphic("UI_BackgroundTopBar", _content);
                // Starts just above the screen, the same spot SlideModalsOpen returns it to.
                _detailTopModal.Location = new Point(0, -_detailTopModal.Height);
                _detailTopModal.ZIndex = MissionSelectionState;
            }
            if (_detailBottomModal == null)
            {
                _detailBottomModal = InitializeGraphic("UI_BackgroundBottomBar", _content);
                _detailBottomModal.Location = new Point(0, 600);
                _detailBottomModal.ZIndex = MissionSelectionState;

                // Start is a child of the bottom bar and is not enabled here; MissionDetail
                // enables it at its last step.
                _startButton = InitializeButtonSprite("UI_Button_Play", null, "UI_Button_Play_Down", _detailBottomModal);
                _startButtonText = InitializeText("Start", _startButton);
                // The label passes events through, so presses on it are not taken by the text
                // itself.
                _startButtonText.PassthroughEvents = true;
                _startButtonText.CenterRegPoint();
                _startButtonText.SetColor(Colors.White);
                // With its reg point centered, x at half the button's width and y 20 past the
                // button's height places the label centered under the button.
                _startButtonText.Location = new Point(_startButton.Width / 2, _startButton.Height + 20);
                _startButton.Location = new Point(435, 47);
                _startButton.Pressed += (sender, args) => StateManager.GoToState(ExitState);

                _backButton = InitializeButtonSprite("UI_Button_Back", null, "UI_Button_Back_Down", _detailBottomModal);
                _backButtonText = InitializeText("Back", _backButton);
                _backButtonText.PassthroughEvents = true;
                _backButtonText.CenterRegPoint();
                _backButtonText.SetColor(Colors.White);
                _backButtonText.Location = new Point(_backButton.Width / 2, _backButton.Height + 20);
                _backButton.Location = new Point(274, 47);
                _backButton.Pressed += (sender, args) => StateManager.GoToState(BackToMissionSelectionState);
                // Back is usable as soon as the bars exist, unlike Start.
                _backButton.Enable();
            }
        }

        private void CreateBackground()
        {
            // Built in MissionSelection step 0, before the media set loads, because these graphics
            // are not taken from _deloreanUiMediaset.
            _background = InitializeGraphic("UI_Background");
            _background.Location = Point.Origin;
            _content = InitializeRectangleSprite(new Rect(0, 0, 800, 600), _background);
            _content.Location = new Point(0, 0);
            _backgroundOverlay = InitializeGraphic("UI_BackgroundFrame", _background);
            _backgroundOverlay.Location = Point.Origin;
            // The frame's ZIndex of 600 is above the modal bars at 200 and the book strip at 100.
            _backgroundOverlay.ZIndex = 600;
        }

        private void CreateMenu()
        {
            // Fills _content, so hiding _menu hides the title bar, the title and all tile rows
            // together.
            _menu = InitializeRectangleSprite(new Rect(0, 0, _content.Width, _content.Height), _content);
            _backgroundTopBar = InitializeGraphic("UI_BackgroundTopBar", _menu);
            _selectAMissionText = InitializeText("Select a Mission", _menu);
            _selectAMissionText.Location = new Point(35, 29);
            _selectAMissionText.FontSize = TitleFontSize;
            _selectAMissionText.SetColor(TitleFontColor);

            //create scrollpane related objects
            _scrollBar = InitializeGraphic("UI_ScrollBar");
            _scrollHandle = InitializeGraphic("UI_ScrollHandle");
            // A zero-height rectangle as wide as the scroll handle, passed twice to the factory.
            _scrollButton = InitializeRectangleSprite(new Rect(0, 0, _scrollHandle.Width, 0));

            _scrollPane = _verticalScrollPaneFactory.Create(740, 490, _scrollButton, _scrollButton, _scrollHandle,_scrollBar);
            _scrollPane.ChangeParentTo(_menu);
            _scrollPane.PaneBackgroundColor = Colors.Transparent;
            _scrollPane.MaskColor = Colors.Transparent;
            // The 740 by 490 pane sits at x 25, directly below the bottom edge of the "Select a
            // Mission" text.
            _scrollPane.Location = new Point(25, _selectAMissionText.Height + _selectAMissionText.Y);
            _scrollPane.TouchScrollEnabled = true;

            var missionButtonGraphics = new List<MissionButton>();
            // Each mission gives one tile chosen by its State, and a State outside the three cases
            // below gives no tile.
            foreach (var mission in _missionSelectionData)
            {
                switch (mission.State)
                {
                    case MissionState.Selectable:
                        var missionButtonModule = CreateSelectableMissionButton(mission.ThemeTitle, mission.ThemeIcon);
                        // The lambda captures the foreach variable mission; since C# 5 each
                        // iteration has its own variable, so each tile selects its own mission.
                        missionButtonModule.Button.Pressed += ((sender, args) =>
                        {
                            _selectedMission = mission;
                            StateManager.GoToState(MissionDetailsState);
                        });
                        // ClickableArea reaches 5 past the button on every side, and its press
                        // events are re-fired as the button's own, so a press near the tile edge
                        // still triggers Pressed.
                        missionButtonModule.ClickableArea.PressBegan +=
                     (sender, args) => missionButtonModule.Button.FirePressBegan(sender, args);
                 missionButtonModule.ClickableArea.PressEnded +=
                     (sender, args) => missionButtonModule.Button.FirePressEnded(sender, args);
                 missionButtonModule.ClickableArea.Pressed +=
                     (sender, args) => missionButtonModule.Button.FirePressed(sender, args);

                        missionButtonGraphics.Add(missionButtonModule);
                        break;
                    case MissionState.Locked:
                        // Locked tiles show the lock icon and are left disabled.
                        missionButtonGraphics.Add(CreateLockedMissionButton(mission.ThemeTitle));
                        break;
                    case MissionState.Satisfied:
                        // Completed tiles use the gilded icon rather than ThemeIcon.
                        missionButtonGraphics.Add(CreateCompletedMissionButton(mission.ThemeTitle, mission.ThemeIconGilded));
                        break;
                }
            }
            // Runs after every tile exists, because the row layout reads each tile's final size.
            PositionMissionButtonsInRows(missionButtonGraphics);
        }

        /// <summary>
        /// Groups tiles four to a row and adds each row to the scroll pane. The loop runs to Count
        /// inclusive so its extra last pass adds the unfinished row. With eleven tiles, rows are
        /// added at i = 4, 8 and 11, holding tiles 0–3, 4–7 and 8–10. An empty list makes First
        /// throw InvalidOperationException before anything is laid out.
        /// </summary>
        private void PositionMissionButtonsInRows(List<MissionButton> missionButtonGraphics)
        {
            // Every row takes the height of the first tile's clickable area, and its width is
            // _content's width minus 50.
            var rowHeight = missionButtonGraphics.First().ClickableArea.Height;
            var rowWidth = _content.Width - 50;
            var xOffSet = 10.0;
            var yOffset = 15.0;
            var missionButtonGraphicOffset = 10.0;
            var rowContainer = InitializeRectangleSprite(new Rect(0, 0, rowWidth, rowHeight), _content);

            for (var i = 0; i <= missionButtonGraphics.Count; i++)
            {
                if (i == 0)
                {
                    // The first tile opens the first row at its origin.
                    missionButtonGraphics[i].ButtonBackground.ChangeParentTo(rowContainer);
                    missionButtonGraphics[i].ButtonBackground.Location = Point.Origin;
                }
                else if (i == missionButtonGraphics.Count)
                {
                    // The final pass only adds the last row, however many tiles it holds.
                    _scrollPane.AddItem(rowContainer, xOffSet, yOffset);
                }
                else if (i % 4 == 0)
                {
                    // Every fourth index closes the current row and opens a new one, which this
                    // tile starts at the origin.
                    _scrollPane.AddItem(rowContainer, xOffSet, yOffset);
                    rowContainer = InitializeRectangleSprite(new Rect(0, 0, rowWidth, rowHeight), _content);

                    missionButtonGraphics[i].ButtonBackground.ChangeParentTo(rowContainer);
                    missionButtonGraphics[i].ButtonBackground.Location = Point.Origin;
                }
                else
                {
                    missionButtonGraphics[i].ButtonBackground.ChangeParentTo(rowContainer);
                    // Each later tile starts 10 past the previous tile's right edge: a previous
                    // tile at X 0 with width 170 puts this one at 180.
                    missionButtonGraphics[i].ButtonBackground.Location = new Point((missionButtonGraphics[i - 1].ButtonBackground.X + missionButtonGraphics[i - 1].ButtonBackground.Width) + missionButtonGraphicOffset, 0);
                }
            }
        }

        private MissionButton CreateSelectableMissionButton(string buttonText, string iconGraphicName, ISprite parent = null)
        {
            // Selectable tiles have a pressed graphic, black text and are enabled; null icon or
            // title names become empty strings.
            return CreateMissionButton("UI_MissionTile", "UI_MissionTile_Clicked", "UI_MissionTile_Background", iconGraphicName??"", buttonText??"",Colors.Black, true, parent);
        }

        private MissionButton CreateCompletedMissionButton(string buttonText, string iconGraphicName, ISprite parent = null)
        {
            // Completed tiles use the gilded graphics and goldenrod text, have no pressed graphic,
            // and are not enabled.
            return
                CreateMissionButton("UI_MissionTile_Gilded", null, "UI_MissionTile_Gilded_Background", iconGraphicName??"", buttonText??"",Colors.Goldenrod, false, parent);
        }

        private MissionButton CreateLockedMissionButton(string buttonText, ISprite parent = null)
        {
            // Locked tiles always show "ActivityIcon_Locked" whatever the mission's icon, and are
            // not enabled.
            return
                CreateMissionButton("UI_MissionTile_Locked", null, "UI_MissionTile_Locked_Background", "ActivityIcon_Locked", buttonText??"",Colors.Black, false, parent);
        }

        /// <summary>
        /// Builds one tile in layers: background, centered icon, button, label and an enlarged
        /// clickable area. Only the background is attached to parent, and
        /// PositionMissionButtonsInRows later reparents it into a row.
        /// </summary>
        private MissionButton CreateMissionButton(string buttonGraphicName, string buttonDepressedGraphicName, string buttonBackgroundGraphicName, string iconGraphicName, string buttonText, Color textColor, bool enabled, ISprite parent = null)
        {
            var output = new MissionButton();
            output.ButtonBackground = InitializeGraphic(buttonBackgroundGraphicName, parent);
            output.Icon = InitializeGraphic(_deloreanUiMediaset,iconGraphicName, output.ButtonBackground);
            // Centers the icon horizontally and puts its vertical center at y 80: an icon 60 high
            // is placed at y 50.
            output.Icon.Location = new Point((output.ButtonBackground.Width - output.Icon.Width) / 2, (80 - output.Icon.Height / 2));
            // Passing events through keeps the icon from taking presses meant for the tile.
            output.Icon.PassthroughEvents = true;
            output.Button = InitializeButtonSprite(buttonGraphicName, null, buttonDepressedGraphicName, output.ButtonBackground);
            output.ButtonText = InitializeText(buttonText, output.Button);
            output.ButtonText.SetColor(textColor);
            // CenterOnParent sets the horizontal position; the Y of 65 set next replaces the
            // vertical one.
            output.ButtonText.CenterOnParent();
            output.ButtonText.FontSize = 18;
            output.ButtonText.Y = 65;
            // NaturalWidth is measured at size 18; labels wider than 140 drop to size 16.
            if (output.ButtonText.NaturalWidth > 140)
            {
                output.ButtonText.FontSize = 16;
            }
            // Offset by -5, -5 and 10 larger in each dimension, so the area extends 5 past the
            // button on every side.
            output.ClickableArea = InitializeRectangleSprite(
                new Rect(-5, -5, output.Button.Width + 10,
                    output.Button.Height + 10), output.Button);
            // Only selectable tiles pass true; the others stay unresponsive to presses.
            if (enabled)
            {
                output.ClickableArea.Enable();
                output.Button.Enable();
            }

            return output;
        }

        // ReSharper disable once InconsistentNaming
        private class MissionButton
        {
            /// <summary>
            /// ButtonBackground is the root of the tile and the only part that is moved between
            /// containers; the other parts are its children.
            /// </summary>
            public IGraphic ButtonBackground { get; set; }
            public IButtonSprite Button { get; set; }
            public IGraphic Icon { get; set; }
            public IText ButtonText { get; set; }
            public IRectangleSprite ClickableArea { get; set; }
        }
    }
}
