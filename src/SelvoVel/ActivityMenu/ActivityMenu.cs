/*
 * Shows a navigable menu tree from ActivityMenuDataProvider and either launches the activity a
 * user picks or adds it to a queue to run later. State 1 builds the shared sprites, then
 * LoadMenuData chooses the starting item by replaying a breadcrumb saved in the session. State 2
 * rebuilds the whole view for _currentDisplayItem: it sets the background colour, disposes the old
 * tiles, builds new ones in DownloadIcons, then lays them out in PrepareView. State 3 plays a
 * click sound, then ProcessClick either starts an activity or pushes the current item onto
 * _displayItemHistory and returns to State 2. A 20 ms polling timer drives the arrow, track and
 * nav-bar scrolling, and the panel and scrollbar box stay in proportion through _draggableYPixels
 * and the panel's drag rectangle.
 */
using SelvoVel;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.Effects;
using QuaviTix.Extensions;
using QuaviTix.Web;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using Lanvania.Framework;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Color = QuaviTix.Color;

namespace SelvoVel.ActivityMenu
{
    /// <summary>
    /// The menu moves through states 1 to 3 by number with StateManager. Most fields hold sprites
    /// that are created once in State 1 and reused, while the two icon panels and the tile lists
    /// are replaced on every menu change.
    /// </summary>
    [ProductFeature(Product.LanvaniaIL)]
    [ActivityVisibility(ReleaseLevel.Stable, ReleaseVisibility.Visible)]
    public class ActivityMenu : Activity
    {
        #region Initialization Methods

        /// <summary>
        /// Dependencies are stored for later use. The simple-sequence preference is read once here
        /// into a readonly field, so changing it later has no effect on an instance that already
        /// exists.
        /// </summary>
        public ActivityMenu(
            ActivityDependencies dependencies, 
            IProtectedKeysManager protectedKeysManager, 
            IPreferences preferences, 
            ITeacherSessionData teacherSessionData,
            ActivitySpecificDataBuilder activitySpecificDataBuilder,
            ICloudDetector cloudDetector,
            ICloudSiteCodeProvider cloudSiteCodeProvider,
            IActivityNameMap activityNameMap)
            : base(dependencies)
        {
            _protectedKeysManager = protectedKeysManager;
            _activitySpecificDataBuilder = activitySpecificDataBuilder;
            _preferences = preferences;
            _teacherSessionData = teacherSessionData;
            _cloudDetector = cloudDetector;
            _cloudSiteCodeProvider = cloudSiteCodeProvider;
            // The handler is attached here at construction. From then on, toggling protected keys
            // can send the menu to State 2.
            _protectedKeysManager.Toggled += ProtectedKeysManager_OnToggled;
            _activityNameMap = activityNameMap;

            // The preference is written as false the first time so later reads always find a
            // value.
            if (!preferences.HasKey("SimpleSequenceEnabled"))
            {
                preferences.SetBoolean("SimpleSequenceEnabled", false);
            }
            // Because the field is readonly, PrepareView and InitializeMenuBars check the
            // simple-sequence button's visibility against this one value for the whole life of the
            // menu.
            _simpleSequenceEnabled = preferences.GetBoolean("SimpleSequenceEnabled");
        }

        protected override void Init()
        {
            // LoadMenuData reads Root from this provider in State 1, interaction 3, so the
            // provider must exist before that step runs.
            _activityMenuData = new ActivityMenuDataProvider(DynamicDataProvider, _activityNameMap);
        }

        /// <summary>
        /// The check compares keys, not references. A toggle while a submenu is open therefore
        /// leaves the view as it is until the next navigation rebuilds it.
        /// </summary>
        private void ProtectedKeysManager_OnToggled(object sender, ProtectedKeysToggledEventArgs e)
        {
            // Toggling protected keys rebuilds the view, but only while the root is shown.
            if (_currentDisplayItem.Key == _root.Key)
                StateManager.GoToState(2);
        }

        #endregion

        #region Private/Protected Fields

        /// <summary>
        /// This is the source of the display-item tree. Its Root becomes both _root and the
        /// starting _currentDisplayItem.
        /// </summary>
        protected ActivityMenuDataProvider _activityMenuData;

        private IRectangleSprite _sBackgroundBack;
        /// <summary>
        /// PrepareView uses these three heights to grow the top bar when a secondary nav bar is
        /// shown: 50 + 50 - 3 = 97 px tall.
        /// </summary>
        private const int TopBarHeight = 50;
        private const int SecondaryNavBarHeight = 50;
        private const int SecondaryNavBarCollapsedHeight = 3;
        /// <summary>
        /// These are the gap between nav-bar buttons and the starting button width, before
        /// PlaceSecondaryNavBarButtons shrinks buttons for large counts.
        /// </summary>
        private const int DefaultSecondaryNavBarPadding = 15;
        private const int DefaultSecondaryNavBarButtonWidth = 160;
        private const int TopBarHeadingIconMargin = 5;
        private const int HeadingFontSie = 34;
        /// <summary>
        /// This is the text of the full-screen overlay shown while State 2 rebuilds the tiles.
        /// </summary>
        private const string LoadingText = "Loading";
        protected IRectangleSprite _sidebar;
        private IRectangleSprite _sidebarShadow;
        protected IGraphic _sidebarBoomerangBoy;
        private IGraphic _sidebarBack;
        protected IGraphic _sidebarMuseumButton;
        protected IGraphic _sidebarSettingsButton;
        protected IGraphic _sidebarReportsButton;
        protected IGraphic _sidebarManagerButton;
        protected IGraphic _sidebarLogoutButton;
        private IRectangleSprite _sIconsPanel;
        private IRectangleSprite _sPlacedIconsPanel;
        private IText _header;
        /// <summary>
        /// These are grid tiles for items with no fixed Point, laid out by SimpleGridLayout in
        /// PrepareView. The list is replaced by DownloadIcons on every menu change.
        /// </summary>
        private List<ActivityMenuItem> _icons = new List<ActivityMenuItem>();
        /// <summary>
        /// These are tiles for items with a fixed Point, placed on _sPlacedIconsPanel. Like _icons,
        /// they are disposed in State 2 and rebuilt.
        /// </summary>
        private List<ActivityMenuItem> _rootMenuIcons = new List<ActivityMenuItem>();
        /// <summary>
        /// These are nav-bar buttons built by PlaceSecondaryNavBarButtons. PrepareView unhooks,
        /// disposes and clears them before each rebuild.
        /// </summary>
        private readonly List<IRectangleSprite> _secondaryNavBarButtons = new List<IRectangleSprite>();
        /// <summary>
        /// This is the button drawn in the scheme's main colour. The rest use the dark colour.
        /// </summary>
        private IRectangleSprite _activeSecondaryNavBarButton;

        private IRectangleSprite _topBar;
        private IRectangleSprite _topBarShadow;
        private IGraphic _topBarSectionIcon;

        private IGraphic _simpleSequence;
        private IGraphic _redSequenceCirle;
        private IRectangleSprite _simpleSequenceClear;

        private IGraphic _verticalLanguage;
        private IGraphic _verticalLiteracy;
        private IGraphic _verticalMore;

        /// <summary>
        /// Keys are background names. Each entry's Color tints the top bar, LightColor fills the
        /// full-screen background, and DarkColor shades the top-bar shadow and the inactive nav
        /// buttons. The key itself also prefixes tile icon media names, e.g. "green" +
        /// "_mask_button".
        /// </summary>
        private readonly Dictionary<string, ColorTrio> ColorScheme = new Dictionary<string, ColorTrio>
        {
            { "green", new ColorTrio(new Color(123, 170, 65), new Color(227, 241, 207), new Color(139, 197, 64)) },
            { "orange", new ColorTrio(new Color(202, 126, 41), new Color(250, 228, 200), new Color(246, 147, 32)) },
            { "blue", new ColorTrio(new Color(56, 155, 208), new Color(207, 226, 242), new Color(40, 144, 203)) },
            { "yellow", new ColorTrio(new Color(240, 188, 20), new Color(254, 245, 195), new Color(255, 207, 14)) },
            { "red", new ColorTrio(new Color(180, 48, 49), new Color(244, 199, 200), new Color(225, 31, 38)) },
            { "purple", new ColorTrio(new Color(104, 69, 128), new Color(222, 209, 231), new Color(129, 76, 157)) },
            { "turquoise", new ColorTrio(new Color(38, 203, 181), new Color(214, 244, 240), new Color(40, 233, 221)) },
        };

        /// <summary>
        /// These are the current tile size and gap. DownloadIcons overwrites them for each tile
        /// type it builds, and PrepareView reads them for layout and nav-bar scroll targets.
        /// </summary>
        private int _itemHeight = 150;
        private int _itemWidth = 175;
        private int _itemSpacing = 15;

        /// <summary>
        /// These are fixed sidebar slots at x 12. InitializeMenuBars uses index 3 for settings,
        /// index 2 for reports or the cloud manager, index 1 for the manager, and index 0 for the
        /// museum.
        /// </summary>
        private readonly Point[] SidebarIconLocations =
        {
            new Point(12, 489), 
            new Point(12, 436), 
            new Point(12, 380), 
            new Point(12, 324)
        };

        private readonly Color _sidebarColor = new Color(40, 141, 202);
        private readonly Color _sidbarShadowColor = new Color(48, 111, 150);

        private IRectangleSprite _managerUnavailableBackground;
        private IRectangleSprite _managerUnavailableWindow;
        private IText _managerUnavailableText;
        private IButtonSprite _managerUnavailableExitButton;

        /// <summary>
        /// This is the item whose children are on screen. PrepareView, DownloadIcons and the
        /// breadcrumb all read it.
        /// </summary>
        private ActivityMenu_DisplayItem _currentDisplayItem;
        /// <summary>
        /// Items are pushed on forward navigation and popped by Back. A non-empty stack is what
        /// makes the top bar and back arrow visible.
        /// </summary>
        private readonly Stack<ActivityMenu_DisplayItem> _displayItemHistory = new Stack<ActivityMenu_DisplayItem>();
        /// <summary>
        /// ProcessClick reads this to decide whether to push history. PrepareForProcessClick sets
        /// it on each click.
        /// </summary>
        private ClickStatus _clickStatus = ClickStatus.Forward;
        private ActivityMenu_DisplayItem _root;

        /// <summary>
        /// This is the parent of both icon panels and sits just right of the sidebar. State 2 moves
        /// it offscreen while tiles are rebuilt, then puts it back.
        /// </summary>
        private IRectangleSprite _dynamicArea;

        protected IText _loadingIndicator;

        private IAudio _clickAudio;
        /// <summary>
        /// This is true only between LoadMenuData and the first State 2 pass, so only that pass
        /// reuses the saved background colour.
        /// </summary>
        private bool _newSession;
        /// <summary>
        /// This records whether press handlers are attached to one of the new panels. It is reset
        /// whenever DownloadIcons disposes a panel.
        /// </summary>
        private bool _isPanelPressedAdded;
        /// <summary>
        /// PrepareForProcessClick sets this item, and State 3 hands it to ProcessClick after the
        /// click sound finishes.
        /// </summary>
        private ActivityMenu_DisplayItem _menuItemToProcess;
        /// <summary>
        /// This is where the last panel press began. It starts offscreen so it never matches a real
        /// release point before the first press.
        /// </summary>
        private Point _pressPoint;

        private readonly IProtectedKeysManager _protectedKeysManager;
        private readonly ActivitySpecificDataBuilder _activitySpecificDataBuilder;
        private readonly IPreferences _preferences;
        private readonly ITeacherSessionData _teacherSessionData;
        private readonly ICloudDetector _cloudDetector;
        private readonly ICloudSiteCodeProvider _cloudSiteCodeProvider;
        protected readonly IActivityNameMap _activityNameMap;

        /// <summary>
        /// This is true between the first and second presses of the simple-sequence button. While
        /// it is set, LoadActivity queues activities instead of launching them.
        /// </summary>
        private bool _queuingActive;
        private IParticleSystem _itemQueuedAnimation;
        /// <summary>
        /// This is the release point of the last accepted panel press. It is used for hit testing
        /// and as the start of the queue animation.
        /// </summary>
        private Point _lastPressPoint;
        private IText _activitiesQueuedText;
        private IText _simpleSequenceClearText;
        private readonly bool _simpleSequenceEnabled;
        private string _currentSection;
        protected string _currentColorSchemeColor;

        /// <summary>
        /// The regex captures the digits after "FontSize=". For example, a Style of
        /// "Outline;FontSize=18" gives 18.
        /// </summary>
        private readonly Regex _fontSizeStyle = new Regex("FontSize=(\\d+)");

        #endregion

        #region Scrollbar Elements

        private IRectangleSprite _scrollbarBackground;
        private readonly Color _scrollbarBackgroundColor = new Color(200, 200, 200, 128);

        private IRectangleSprite _scrollbarDraggableBox;
        private readonly Color _scrollbarDraggableBoxColor = new Color(175, 175, 175, 128);
        private readonly Color _scrollbarDraggableBoxDarkColor = new Color(100, 100, 100, 128);
        private readonly Color _scrollbarDraggableBoxTabletColor = new Color(100, 100, 100, 128);

        private IGraphic _scrollbarUpArrow;
        private readonly Point _scrollbarUpArrowInitialLocation = new Point(0, 0);

        private IGraphic _scrollbarDownArrow;
        /// <summary>
        /// The down arrow's resting Y when there is no top bar. PrepareView subtracts the top-bar
        /// height from it when the bar is shown.
        /// </summary>
        private readonly Point _scrollbarDownArrowInitialLocation = new Point(0, 580);

        private IActivityTimer _scrollbarPollingTimer;
        private const int ScrollbarPollingMilliseconds = 20;
        /// <summary>
        /// These are the largest and smallest Y the draggable box may take. HighestY is the top
        /// limit, just under the up arrow, and LowestY is that plus _draggableYPixels.
        /// </summary>
        private double _scrollbarLowestY;
        private double _scrollbarHighestY;
        /// <summary>
        /// This is the screen Y of a track press. The polling handler keeps scrolling until the box
        /// passes it.
        /// </summary>
        private double _scrollbarBackgroundPressY;
        /// <summary>
        /// This is the target content offset of a nav-bar jump, taken from the pressed button's
        /// stored "yPos".
        /// </summary>
        private double _secondaryNavBarScrollToY;
        /// <summary>
        /// Besides being the jump step per tick, this 50 is also used as the collapsed top-bar
        /// height and as the expanded shadow height.
        /// </summary>
        private const double SecondaryNavBarDeltaPerTick = 50.0;
        /// <summary>
        /// At 20 px per 20 ms tick, holding an arrow scrolls at about 1000 px per second.
        /// </summary>
        private const double ScrollbarButtonPressDeltaPerTick = 20.0;
        /// <summary>
        /// The wheel delta is multiplied by this value. A wheel delta of 1 gives an offset of -500,
        /// which ScrollPanelByOffset turns into moving the panel 500 px down, toward the top of the
        /// content.
        /// </summary>
        private const double ScrollbarScrollWheelDeltaPerTick = -500.0;

        private bool _isScrollbarDownArrowFiring;
        private bool _isScrollbarUpArrowFiring;
        private bool _isScrollbarBeingPressedAboveBox;
        private bool _isScrollbarBeingPressedBelowBox;
        private bool _isSecondaryNavBarScrolling;

        /// <summary>
        /// These hold the previous box and panel Y. The drag and momentum handlers turn movement
        /// into deltas against them, so any code that moves either sprite must refresh them.
        /// </summary>
        private double _lastYPositionOfScrollbarBox;
        /// <summary>
        /// This is how far the box can travel along the track. It is set in PrepareView and maps to
        /// the panel's drag-rectangle height.
        /// </summary>
        private double _draggableYPixels;
        private double _lastYPositionOfPanel;

        #endregion

        #region Static Fields

        public static readonly Color HeadingFontColor = new Color(255, 255, 255); 
        public static readonly Color ItemFontColor = new Color(56, 145, 201);
        public static readonly Color SubHeadingColor = new Color(222, 35, 46);

        public static readonly int SubHeaderFontSize = 28;
        public static readonly int HeaderFontSize = 22;

        public static readonly int SecondaryNavBarFontSize = 14;

        public static readonly int ActivityTileNameFontSize = 14;
        public static readonly int ActivityTileTypeFontSize = 16;

        #endregion

        #region Properties

        /// <summary>
        /// This is the union of both panels' children, or an empty array before both panels exist.
        /// </summary>
        protected IEnumerable<ISprite> ChildIcons
        {
            get
            {
                return _sIconsPanel != null && _sPlacedIconsPanel != null
                    ? _sIconsPanel.Children.Union(_sPlacedIconsPanel.Children)
                    : new ISprite[] { };
            }
        }

        protected List<ActivityMenuItem> Icons
        {
            get { return _icons; }
        }

        protected ActivityMenu_DisplayItem CurrentDisplayItem
        {
            get { return _currentDisplayItem; }
        }

        protected IGraphic Back
        {
            get { return _sidebarBack; }
        }

        protected IGraphic Home
        {
            get { return _sidebarBoomerangBoy; }
        }

        protected IText Header
        {
            get { return _header; }
        }

        protected IRectangleSprite PlacedIconsPanel
        {
            get { return _sPlacedIconsPanel; }
        }

        protected IRectangleSprite IconPanel
        {
            get { return _sIconsPanel; }
        }

        protected ActivityMenu_DisplayItem Root
        {
            get { return _root; }
        }

        /// <summary>
        /// This is 48 + 4 = 52 once InitializeMenuBars has sized the sidebar, and 0 before the
        /// sidebar sprites exist.
        /// </summary>
        protected int _sidebarWidth
        {
            get
            {
                if (_sidebar != null && _sidebarShadow != null)
                    return (int)(_sidebar.Width + _sidebarShadow.Width);
                return 0;
            }
        }

        private int _topbarWidth
        {
            get
            {
                // With the 52 px sidebar this gives 748, the width of the top bar and of its
                // shadow.
                return 800 - _sidebarWidth;
            }
        }

        private int _menuWidth
        {
            get
            {
                // This reads _scrollbarBackground, so it is valid only after DownloadMenuBars. For
                // example, 800 - 52 - 21 = 727 on desktop, or 800 - 52 - 5 = 743 on touch.
                return 800 - _sidebarWidth - (int)_scrollbarBackground.Width;
            }
        }

        private int _visibleMenuHeight
        {
            get
            {
                return CalculateVisibleMenuHeight();
            }
        }

        private bool _isTouchScreen
        {
            get
            {
                return IsTouchScreen;
            }
        }

        #endregion

        #region Primary State Loop

        /// <summary>
        /// The numbered interactions run in order. Creating sprites and laying them out are split
        /// across separate steps, with downloads processed in between.
        /// </summary>
        [State(1)]
        public void State1_LoadMenu()
        {
            switch (StateManager.Interaction)
            {
                // Each case is one interaction step run in order; steps after 4 repeat until the
                // state changes.
                case 0: //Create Core Elements and start async loading
                    // The overlay covers the whole 800 by 600 area at ZIndex 100, in translucent
                    // white. It stays hidden until State 2 shows it during a rebuild.
                    _loadingIndicator = InitializeText(LoadingText);
                    _loadingIndicator.Location = Point.Origin;
                    _loadingIndicator.SetColor(Colors.White.R, Colors.White.G, Colors.White.B, 150);
                    _loadingIndicator.FontSize = 40;
                    _loadingIndicator.Width = 800;
                    _loadingIndicator.Height = 600;
                    _loadingIndicator.VerticalContentAlignment = VerticalContentAlignment.MIDDLE;
                    _loadingIndicator.TextAlignment = TextAlignment.Center;
                    _loadingIndicator.Visible = false;
                    _loadingIndicator.ZIndex = 100;

                    _pressPoint = SpriteConstants.OffscreenLocation;
                    _clickAudio = InitializeAudio("Click", AudioType.Ui);
                    // The timer handler is ScrollbarPollingHandler. It is not started until
                    // interaction 3.
                    _scrollbarPollingTimer = InitializeActivityTimer(ScrollbarPollingMilliseconds, ScrollbarPollingHandler, true);
                    break;

                case 1: //Process Async Downloads
                    // This creates the bar, sidebar, scrollbar and overlay sprites. They are sized
                    // and wired only later, in InitializeInterface.
                    DownloadInterface();
                    break;

                case 2: //Initialize a background and enable the dynamic area
                    // This area is the parent of both icon panels, which DownloadIcons creates
                    // fresh on every menu change.
                    _dynamicArea = InitializeRectangleSprite();
                    _dynamicArea.Location = new Point(_sidebarWidth, 0);
                    _dynamicArea.SpriteController.Name = "Sprite_RectangleSprite_DynamicArea";
                    break;

                case 3:
                    // InitializeInterface must come first, because LoadMenuData only sets data
                    // while the bars, header and scrollbar it leaves for State 2 must already be
                    // laid out.
                    InitializeInterface();
                    LoadMenuData();
                    // Marks the first State 2 pass of this session, so the saved background colour
                    // can be reused.
                    _newSession = true;
                    // Polling starts only after the scrollbar sprites and menu data exist.
                    _scrollbarPollingTimer.Start();
                    break; 

                case 4:
                    // This leaves the loading state for the next one, which builds the first view
                    // from the item LoadMenuData chose.
                    StateManager.GoToNextState();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(2)]
        public void State2_MenuChange()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    string screenColor;

                    // On the first menu change of a session the saved background colour is reused
                    // unless the view is the root.
                    if (_newSession && SessionVariables.ContainsKey("ActivityMenuBackground") && _currentDisplayItem != Root)
                    {
                        screenColor = (string)SessionVariables["ActivityMenuBackground"];
                    }
                    else
                    {
                        // Assumes every displayed item here is an ActivityMenu_SubMenu; another
                        // type would throw an InvalidCastException.
                        screenColor = ((ActivityMenu_SubMenu)_currentDisplayItem).Background;
                    }

                    // This sets _currentColorSchemeColor. Tiles built in DownloadIcons and the
                    // nav-bar buttons read it, so it must run before interaction 3.
                    HandleBackgroundCreation(screenColor);

                    if (_currentDisplayItem == Root) {
                        _currentSection = null;
                    }
                    // The section title is taken only when the item is a direct child of the root,
                    // so deeper items keep their parent's section.
                    if (Root.Children.Contains(_currentDisplayItem)) {
                        _currentSection = _currentDisplayItem.Title;
                    }

                    // The section icon follows _currentSection. A null section at the root
                    // disposes it.
                    SetHeaderIconForSection(_currentSection);

                    // After this pass, later rebuilds take the background from the display item
                    // itself.
                    _newSession = false;
                    break;

                case 1:
                    // The section icon is shrunk to the bar height less the shadow and 10 px
                    // margin, keeping its width.
                    if (_topBarSectionIcon != null && _topBarSectionIcon.Height > _topBar.Height - _topBarShadow.Height - 10)
                    {
                        _topBarSectionIcon.Resize(_topBarSectionIcon.Width, _topBar.Height - _topBarShadow.Height - 10);
                    }
                    // The content area is moved offscreen while tiles rebuild, and the loading
                    // text shows instead.
                    _dynamicArea.Location = SpriteConstants.OffscreenLocation;
                    _loadingIndicator.Visible = true;
                    break;

                case 2:
                    // The old tiles are disposed before DownloadIcons replaces both lists with new
                    // ones.
                    foreach (var item in _icons)
                        item.Dispose();
                    foreach (var item in _rootMenuIcons)
                        item.Dispose();
                    break;

                case 3: //process downloads
                    // New tiles register their WaitEvents with StateManager, so the next
                    // interaction waits for their media.
                    DownloadIcons();
                    break;

                case 4:
                    // PrepareView lays out the tiles just built and sizes the panels and
                    // scrollbar.
                    PrepareView();
                    break;

                case 5:
                    // Placed icons start at the top; grid content starts under the top bar.
                    if (_sPlacedIconsPanel.Children.Count > 0) {
                        _dynamicArea.Location = new Point(_sidebarWidth, 0);
                    } else {
                        _dynamicArea.Location = new Point(_sidebarWidth, _topBar.Height);
                    }
                    
                    // Inside each section, texts below the top edge are shrunk to fit a 50 px
                    // height. Every text, with its index, is then passed to HandleActivityType.
                    foreach (var item in _icons)
                    {
                        var section = item as ActivitySection;
                        if (section != null)
                        {
                            foreach (var activity in section.Activities)
                            {
                                for (var i = 0; i < activity.Texts.Count; i++)
                                {
                                    if (activity.Texts[i].Y > 0)
                                    {
                                        activity.Texts[i].FitTextToHeight(50);
                                    }

                                    HandleActivityType(activity.Texts[i], i);
                                }
                            }
                        }

                        // Each item sets its own dragging rectangle only after layout and text
                        // fitting are done.
                        item.ApplyDraggingRectangle();
                    }
                    break;

                case 6:
                    // Input is turned back on here. ProcessClick turned it off when the navigation
                    // started.
                    _loadingIndicator.Visible = false;
                    UserInput.Enable();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        // Handles menu generation.  This should primarily be overwritten with base.
        protected virtual void HandleActivityType(IText text, int i) { }

        /// <summary>
        /// Interaction 0 waits for the click sound to finish, and interaction 1 acts on
        /// _menuItemToProcess. ProcessClick then leaves this state by going to State 2 or loading
        /// an activity.
        /// </summary>
        [State(3)]
        public void State3_HandleClick()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    StateManager.WaitFor(AudioManager.PlaySfx(_clickAudio));
                    break;
                case 1:
                    ProcessClick(_menuItemToProcess);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region State2 Methods

        /// <summary>
        /// This is the height left for scrolling content. For example, 600 with no top bar, 550
        /// under a 50 px bar, or 503 under a 97 px bar.
        /// </summary>
        private int CalculateVisibleMenuHeight()
        {
            int height = 600;

            if (_topBar != null && _topBar.Visible)
            {
                height -= (int)_topBar.Height;
            }

            return height;
        }


        /// <summary>
        /// Creates the shared sprites. The three vertical labels are used only on the root view.
        /// </summary>
        protected virtual void DownloadInterface()
        {
            DownloadMenuBars();
            _verticalLanguage = InitializeGraphic("vertical_language", null, false, true);
            _verticalLiteracy = InitializeGraphic("vertical_literacy", null, false, true);
            _verticalMore = InitializeGraphic("vertical_more", null, false, true);
        }

        /// <summary>
        /// Only creates the sprites and sets their parents. Sizes, positions and handlers are set
        /// in InitializeMenuBars. The arrows exist only on non-touch screens, so every later use of
        /// them is guarded by the touch check.
        /// </summary>
        protected void DownloadMenuBars()
        {
            _topBar = InitializeRectangleSprite();
            _topBarShadow = InitializeRectangleSprite(_topBar);
            _simpleSequence = InitializeGraphic("manualSequence", _topBar, false, true);
            _simpleSequenceClear = InitializeRectangleSprite(_simpleSequence);
            _simpleSequenceClearText = InitializeText("Clear", 14, _simpleSequenceClear);
            _redSequenceCirle = InitializeGraphic("redCircle", _simpleSequence, false, true);

            _sidebar = InitializeRectangleSprite();
            _sidebarShadow = InitializeRectangleSprite(_sidebar);
            _sidebarBoomerangBoy = InitializeGraphic("white_boomerang_boy", _sidebar);
            _sidebarBack = InitializeGraphic("white_back_arrow", _sidebar);
            _sidebarMuseumButton = InitializeGraphic("white_museum", _sidebar);
            _sidebarSettingsButton = InitializeGraphic("white_settings", _sidebar);
            _sidebarReportsButton = InitializeGraphic("white_reports", _sidebar);
            _sidebarManagerButton = InitializeGraphic("white_manager", _sidebar);
            _sidebarLogoutButton = InitializeGraphic("white_logout", _sidebar);
            _managerUnavailableBackground = InitializeRectangleSprite();
            _managerUnavailableWindow = InitializeRectangleSprite(_managerUnavailableBackground);
            _managerUnavailableText = InitializeText("You must use a PC or Mac workstation to access Lanvania Manager.", _managerUnavailableWindow);
            _managerUnavailableExitButton = InitializeButtonSprite("exit_icon", null, null, _managerUnavailableWindow);
            _managerUnavailableExitButton.ButtonDepressed = InitializeGraphic("exit_icon", _managerUnavailableExitButton, false, true);

            _scrollbarBackground = InitializeRectangleSprite();
            _scrollbarDraggableBox = InitializeRectangleSprite(_scrollbarBackground);

            if (!_isTouchScreen)
            {
                _scrollbarUpArrow = InitializeGraphic("scrollbar_arrow_up", _scrollbarBackground);
                _scrollbarDownArrow = InitializeGraphic("scrollbar_arrow_down", _scrollbarBackground);
            }
        }
        
        /// <summary>
        /// The vertical labels start hidden, and PrepareView shows them only at the root.
        /// HideSidebarIcons is a hook for subclasses.
        /// </summary>
        protected virtual void InitializeInterface()
        {
            InitializeMenuBars();
            _verticalLanguage.Visible = false;
            _verticalLiteracy.Visible = false;
            _verticalMore.Visible = false;
            HideSidebarIcons();
        }

        /// <summary>
        /// An empty hook in this class. InitializeInterface calls it after the bars are set up.
        /// </summary>
        protected virtual void HideSidebarIcons()
        {
        }

        /// <summary>
        /// Sizes, colours and places every bar sprite and attaches their handlers. It runs once, in
        /// State 1, interaction 3.
        /// </summary>
        protected void InitializeMenuBars()
        {
            _sidebar.Width = 48;
            _sidebar.Height = 600;
            _sidebar.SetColor(_sidebarColor);
            _sidebar.SpriteController.Name = "Sprite_RectangleSprite_SideBar";

            _sidebarShadow.Width = 4;
            _sidebarShadow.Height = 600;
            _sidebarShadow.Location = new Point(48, 0);
            _sidebarShadow.SetColor(_sidbarShadowColor);

            _sidebarBoomerangBoy.Location = new Point(5, 30);
            _sidebarBoomerangBoy.Enable();
            
            _sidebarBack.Location = new Point(7, 82);
            _sidebarBack.Visible = false;

            _sidebar.Location = Point.Origin;

            _sidebarSettingsButton.Location = SidebarIconLocations[3];
            _sidebarSettingsButton.Enable();

            // With cloud use, reports are hidden and moved offscreen, and the manager button takes
            // the reports slot.
            if (_cloudDetector != null && _cloudDetector.UseCloud)
            {
                _sidebarReportsButton.Disable();
                _sidebarReportsButton.Visible = false;
                _sidebarReportsButton.Location = new Point(-1000, -1000);
                _sidebarManagerButton.Location = SidebarIconLocations[2];
                _sidebarManagerButton.Enable();
            }
            else
            {
                _sidebarReportsButton.Location = SidebarIconLocations[2];
                _sidebarReportsButton.Enable();
                _sidebarManagerButton.Location = SidebarIconLocations[1];
                // WebGL builds hide the manager button, moved offscreen so it cannot be hit.
                if (!Application.IsWebGL)
                {
                    _sidebarManagerButton.Enable();
                }
                else
                {
                    _sidebarManagerButton.Disable();
                    _sidebarManagerButton.Visible = false;
                    _sidebarManagerButton.Location = new Point(-1000, -1000);
                }
            }

            // The museum button is shown only for cloud use off Chromebooks. Otherwise it is
            // disabled and hidden but keeps its location.
            _sidebarMuseumButton.Resize(30, 30, true, true);

            if (!Application.IsChromeBook && _cloudDetector != null && _cloudDetector.UseCloud)
            {
                _sidebarMuseumButton.Location = SidebarIconLocations[0];
                _sidebarMuseumButton.Enable();
            }
            else
            {
                _sidebarMuseumButton.Disable();
                _sidebarMuseumButton.Visible = false;
            }

            _sidebarLogoutButton.Location = new Point(9, 551);
            _sidebarLogoutButton.Enable();

            // Unavailable Window Hidden by Default
            _managerUnavailableBackground.Visible = false;
            // ZIndex 1000 puts the manager-unavailable overlay above all menu content, including
            // the loading text.
            _managerUnavailableBackground.ZIndex = 1000;
            _managerUnavailableBackground.Height = 600;
            _managerUnavailableBackground.Width = 800;
            _managerUnavailableBackground.SetColor(new Color(225, 225, 225, 150));
            _managerUnavailableBackground.Location = Point.Origin;
            _managerUnavailableWindow.Height = 315;
            _managerUnavailableWindow.Width = 540;
            _managerUnavailableWindow.SetColor(Colors.White);
            _managerUnavailableWindow.Location = new Point(131, 135);
            _managerUnavailableText.Width = 540;
            _managerUnavailableText.Height = 315;
            _managerUnavailableText.SetColor(new Color(50, 81, 102));
            _managerUnavailableText.Location = Point.Origin;
            _managerUnavailableText.TextAlignment = TextAlignment.Center;
            _managerUnavailableText.VerticalContentAlignment = VerticalContentAlignment.MIDDLE;
            _managerUnavailableText.FontSize = 24;
            _managerUnavailableText.FontFamily = FontFamily.Monospace;

            _managerUnavailableExitButton.Location = new Point(504, 0);
            // The pressed image is 90% size and nudged 1.8 px to look pushed in. It stays hidden
            // until the button is pressed.
            _managerUnavailableExitButton.ButtonDepressed.Resize(0.9);
            _managerUnavailableExitButton.ButtonDepressed.Visible = false;
            _managerUnavailableExitButton.ButtonDepressed.Location = new Point(1.8, 1.8);
            _managerUnavailableExitButton.Enable();

            // Adding Event Handlers
            _sidebarBack.Pressed += BackPressed;
            _sidebarBoomerangBoy.Pressed += BoomerangBoyPressed;
            _sidebarMuseumButton.Pressed += MuseumButtonPressed;
            _sidebarSettingsButton.Pressed += SettingsButtonPressed;
            _sidebarReportsButton.Pressed += ReportsButtonPressed;
            _sidebarManagerButton.Pressed += ManagerButtonPressed;
            _sidebarLogoutButton.Pressed += LogoutPressed;

            _managerUnavailableExitButton.Pressed += CloseManagerUnavailableWindow;

            // Scrollbar
            if (_isTouchScreen)
            {
                _scrollbarBackground.Width = 5;
                _scrollbarDraggableBox.Width = 3;
                _scrollbarDraggableBox.Height = 30;

                _scrollbarBackground.SetColor(new Color(0, 0, 0, 0));
                _scrollbarDraggableBox.SetColor(_scrollbarDraggableBoxTabletColor);
                _scrollbarDraggableBox.Opacity = 0;

                _scrollbarDraggableBox.Location = Point.Origin;
            }
            else
            {
                _scrollbarBackground.Width = 21;
                _scrollbarDraggableBox.Width = 13;
                _scrollbarDraggableBox.Height = 300;

                _scrollbarBackground.SetColor(_scrollbarBackgroundColor);
                _scrollbarDraggableBox.SetColor(_scrollbarDraggableBoxColor);

                _scrollbarDraggableBox.Location = new Point(4, 0);
            }

            _scrollbarBackground.Height = 600;
            // The scrollbar hugs the right edge: 800 - 21 = 779 on desktop, or 795 on touch.
            _scrollbarBackground.Location = new Point(800 - _scrollbarBackground.Width, 0);

            if (!_isTouchScreen)
            {
                _scrollbarDownArrow.HighlightEffect = new TintEffect
                {
                    TintColor = _scrollbarDraggableBoxDarkColor
                };
                _scrollbarUpArrow.HighlightEffect = new TintEffect
                {
                    TintColor = _scrollbarDraggableBoxDarkColor
                };

                _scrollbarDownArrow.Location = _scrollbarDownArrowInitialLocation;
                _scrollbarUpArrow.Location = _scrollbarUpArrowInitialLocation;

                // The arrows only set flags here. ScrollbarPollingHandler reads the flags every
                // tick and does the actual scrolling.
                _scrollbarDownArrow.PressBegan += (s, e) =>
                {
                    _isScrollbarDownArrowFiring = true;
                    (s as IGraphic).Highlight();
                };
                _scrollbarDownArrow.PressEnded += (s, e) =>
                {
                    _isScrollbarDownArrowFiring = false;
                    (s as IGraphic).Unhighlight();
                };

                _scrollbarUpArrow.PressBegan += (s, e) =>
                {
                    _isScrollbarUpArrowFiring = true;
                    (s as IGraphic).Highlight();
                };
                _scrollbarUpArrow.PressEnded += (s, e) =>
                {
                    _isScrollbarUpArrowFiring = false;
                    (s as IGraphic).Unhighlight();
                };

                // A track press above or below the box steps the panel until the box reaches the
                // press point.
                _scrollbarBackground.PressBegan += ScrollbarBackgroundPressBegan;
                _scrollbarBackground.PressEnded += ScrollbarBackgroundPressEnded;

                _scrollbarDraggableBox.PressBegan += ScrollbarBoxPressBegan;
                _scrollbarDraggableBox.PressEnded += ScrollbarBoxPressEnded;
                _scrollbarDraggableBox.PressMoved += ScrollbarBoxMoved;
                _scrollbarDraggableBox.ScrollWheelMoved += ScrollbarBoxScrollWheelMoved;

                // Wheel events on any scrollbar part feed the same handler, which moves whichever
                // panel has content.
                _scrollbarBackground.ScrollWheelMoved += ScrollbarBoxScrollWheelMoved;
                _scrollbarDownArrow.ScrollWheelMoved += ScrollbarBoxScrollWheelMoved;
                _scrollbarUpArrow.ScrollWheelMoved += ScrollbarBoxScrollWheelMoved;
            }

            // The top bar starts hidden. PrepareView shows it only when there is navigation
            // history.
            _topBar.Width = _topbarWidth;
            _topBar.Height = SecondaryNavBarDeltaPerTick;
            _topBar.Location = new Point(_sidebarWidth, 0);
            _topBar.ZIndex = 2;
            _topBarShadow.Width = _topbarWidth;
            _topBarShadow.Height = 3;
            _topBarShadow.Location = new Point(0, 47);
            _topBar.Visible = false;
            
            _simpleSequence.Location = new Point(665, 7);
            _simpleSequence.Resize(60, 60, true, false);
            _simpleSequence.Pressed += SimpleSequenceOnPressed;
            _simpleSequence.Visible = false;
            // The button is enabled according to the preference but stays hidden until PrepareView
            // shows it below the root.
            if (_simpleSequenceEnabled)
            {
                _simpleSequence.Enable();
            }
            else
            {
                _simpleSequence.Disable();
            }

            _simpleSequenceClear.Location = new Point(2, 53);
            _simpleSequenceClear.Width = 48;
            _simpleSequenceClear.Height = 15;
            _simpleSequenceClear.SetColor(Colors.White);
            _simpleSequenceClear.Pressed += SimpleSequenceClearOnPressed;
            _simpleSequenceClear.Disable();
            _simpleSequenceClear.Visible = false;

            _simpleSequenceClearText.Location = new Point(5, -1);
            _simpleSequenceClearText.Visible = false;


            _redSequenceCirle.Location = new Point(38, -3);
            _redSequenceCirle.Resize(15, 15, true, true);
            _redSequenceCirle.Visible = false; // Enabling of this icon is handled functionally in queuing sequence in code.
            // The counter text is a child of the red circle, so it moves and hides with the
            // circle.
            _activitiesQueuedText = InitializeText("0", _redSequenceCirle);
            _activitiesQueuedText.Location = new Point(5, 1);
            _activitiesQueuedText.FontSize = 10;
            _activitiesQueuedText.SetColor(Colors.White);
            _activitiesQueuedText.Visible = false;

            // The header spans the bar and is re-placed after the section icon in PrepareView.
            _header = Factory.TextFactory.Create(_topBar);
            _header.ZIndex = 2;
            _header.Width = _topBar.Width;
            _header.Location = Point.Origin;
            _header.TextAlignment = TextAlignment.Center;
            _header.VerticalContentAlignment = VerticalContentAlignment.MIDDLE;
            _header.SetColor(HeadingFontColor);
            _header.FontSize = 34;

            // Standalone macOS without cloud also hides the manager button, overriding the setup
            // above.
            if (Application.IsStandaloneOSX && _cloudDetector != null && !_cloudDetector.UseCloud)
            {
                _sidebarManagerButton.Disable();
                _sidebarManagerButton.Visible = false;
                _sidebarManagerButton.Location = new Point(-1000, -1000);
            }
        }

        /// <summary>
        /// Back pops the previous item and marks the click as Back, so ProcessClick does not push
        /// the item being left.
        /// </summary>
        private void BackPressed(object sender, PressEventArgs e)
        {
            LoggingManager.Debug("Back button clicked");
            if (_displayItemHistory.Any())
            {
                PrepareForProcessClick(_displayItemHistory.Pop(), ClickStatus.Back);
            }
        }

        /// <summary>
        /// Home clears all history before going to the root, so the top bar and back arrow hide
        /// afterwards.
        /// </summary>
        private void BoomerangBoyPressed(object sender, PressEventArgs e)
        {
            if (_root != null)
            {
                _displayItemHistory.Clear();
                PrepareForProcessClick(_root, ClickStatus.Home);
            }
        }

        private void MuseumButtonPressed(object sender, PressEventArgs e)
        {
            RewardManager.ShowMuseumMenu();
        }

        private void SettingsButtonPressed(object sender, PressEventArgs e)
        {
            PreferenceScreen.Show();
        }

        /// <summary>
        /// Builds the reports URL from the synced engine address and the session token. Any missing
        /// piece logs a warning and does nothing.
        /// </summary>
        private void ReportsButtonPressed(object sender, PressEventArgs e)
        {
            LoggingManager.Debug("Reports button clicked");
            var engineAddress = _preferences.GetString("EngineAddress_sync").ToUrl();
            if (engineAddress == null)
            {
                LoggingManager.WarnFormat("engineAddress is invalid. Unable to launch reports.");
                return;
            }

            if (_teacherSessionData.Token == null)
            {
                LoggingManager.WarnFormat("not logged in as a teacher. Unable to launch reports.");
                return;
            }

            // The token uses URL-safe Base64 with a trailing count of padding characters. The
            // manager links instead use URL-encoded standard Base64.
            string encodedToken = UrlTokenEncode(_teacherSessionData.Token);
            // Because the relative part starts with '/', it replaces any path in the engine
            // address and keeps only its scheme, host and port.
            Uri manangerUrl = new Uri(engineAddress, string.Format("/ilreports/Home?token={0}", encodedToken));

            // GetLeftPart(UriPartial.Path) drops the query, so the logged text leaves out the
            // token.
            LoggingManager.Debug("Launching reports Url: " + manangerUrl.GetLeftPart(UriPartial.Path));
            Application.OpenUrl(manangerUrl.AbsoluteUri);
        }

        /// <summary>
        /// Throws on a null array; the callers check the session token for null before calling.
        /// </summary>
        private string UrlTokenEncode(byte[] input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // An empty array gives an empty string rather than the single digit '0'.
            if (input.Length < 1)
            {
                return string.Empty;
            }
            
            // Padding is trimmed before the copy loop, so endPos counts only the data characters
            // and the '=' case below never runs.
            string base64Str = Convert.ToBase64String(input);
            int endPos = base64Str.Length;
            while (endPos > 0 && base64Str[endPos - 1] == '=')
            {
                endPos--;
            }

            // The output is one char longer than the unpadded text; the last char records how many
            // '=' were stripped as a digit, e.g. "QUJD" (no padding) ends in '0', "QUI=" becomes
            // "QUI1". An empty input returns "" with no trailing digit.
            char[] chArray = new char[endPos + 1];
            chArray[endPos] = (char)(0x30 + (base64Str.Length - endPos));
            
            for (int i = 0; i < endPos; i++)
            {
                char ch = base64Str[i];
                // '+' and '/' become '-' and '_' so the token survives in a URL query without
                // escaping; every other character is copied unchanged.
                switch (ch)
                {
                    case '+':
                        chArray[i] = '-';
                        break;
                    case '/':
                        chArray[i] = '_';
                        break;
                    case '=':
                        chArray[i] = ch;
                        break;
                    default:
                        chArray[i] = ch;
                        break;
                }
            }

            return new string(chArray);
        }

        /// <summary>
        /// The button is enabled only on some platforms in InitializeMenuBars. This check decides,
        /// on press, between opening a browser and showing the overlay.
        /// </summary>
        private void ManagerButtonPressed(object sender, PressEventArgs e)
        {
            LoggingManager.Debug("Manager button clicked");
            // Only these platforms open the manager in a browser; the rest get the overlay and a
            // disabled menu.
            if (Application.IsWebPlayer || Application.IsEditor || Application.IsStandaloneOSX || Application.IsStandaloneWindows || (Application.IsMetro && !Application.IsTouchScreen) || Application.IsWebGL)
            {
                if (_cloudDetector != null && _cloudDetector.UseCloud)
                {
                    LaunchManagerUsingCloud();
                }
                else
                {
                    LaunchManagerUsingEngineAddress();
                }
            }
            else
            {
                // The menu is disabled before the overlay appears. CloseManagerUnavailableWindow
                // undoes both steps through EnableMenu.
                DisableMenu();
                _managerUnavailableBackground.Visible = true;
            }
        }

        /// <summary>
        /// The site code is checked for null only. The address is built from the cloud environment
        /// prefix and the token alone.
        /// </summary>
        private void LaunchManagerUsingCloud()
        {
            var siteCode = _preferences.GetString("CloudSiteCode_sync");
            if (siteCode == null)
            {
                LoggingManager.WarnFormat("cloud site code is invalid. Unable to launch manager.");
                return;
            }

            if (_teacherSessionData.Token == null)
            {
                LoggingManager.WarnFormat("not logged in as a teacher. Unable to launch manager.");
                return;
            }

            // Unlike the reports link, the manager links send standard Base64 run through URL
            // encoding, so the token formats differ between the two endpoints.
            var base64Token = HttpUtility.UrlEncode(Convert.ToBase64String(_teacherSessionData.Token));
            // A non-empty prefix gets a trailing dot so it forms a subdomain, e.g. "qa" becomes
            // "qa.". An empty or null prefix leaves the host as it is.
            var environmentPrefix = _cloudSiteCodeProvider.EnvironmentPrefix;
            if (!string.IsNullOrEmpty(environmentPrefix))
            {
                environmentPrefix += ".";
            }

            var url = string.Format("https://{0}my.manager.example/?token={1}", environmentPrefix, base64Token).ToUrl();
            Uri managerUrl = new Uri(url, "");

            // Only the path is logged, so the token in the query never reaches the log.
            LoggingManager.Debug("Launching manager Url: " + managerUrl.GetLeftPart(UriPartial.Path));
            Application.OpenUrl(managerUrl.AbsoluteUri);
        }

        /// <summary>
        /// The same engine-address path as reports, but with the URL-encoded standard Base64 token
        /// and the "/Manager" path.
        /// </summary>
        private void LaunchManagerUsingEngineAddress()
        {
            var engineAddress = _preferences.GetString("EngineAddress_sync").ToUrl();
            if (engineAddress == null)
            {
                LoggingManager.WarnFormat("engineAddress is invalid. Unable to launch manager.");
                return;
            }

            if (_teacherSessionData.Token == null)
            {
                LoggingManager.WarnFormat("not logged in as a teacher. Unable to launch manager.");
                return;
            }

            var base64Token = HttpUtility.UrlEncode(Convert.ToBase64String(_teacherSessionData.Token));
            // The leading '/' again replaces any path the engine address carries.
            Uri managerUrl = new Uri(engineAddress, string.Format("/Manager?token={0}", base64Token));

            LoggingManager.Debug("Launching manager Url: " + managerUrl.GetLeftPart(UriPartial.Path));
            Application.OpenUrl(managerUrl.AbsoluteUri);
        }

        /// <summary>
        /// Disables only the parts that are visible now, and pauses the scroll timer so arrows and
        /// jumps stop. EnableMenu mirrors each step.
        /// </summary>
        private void DisableMenu()
        {
            _scrollbarPollingTimer.Pause();

            if (_scrollbarBackground != null && _scrollbarBackground.Visible)
            {
                _scrollbarBackground.Disable();

                if (_scrollbarUpArrow != null && _scrollbarUpArrow.Visible)
                {
                    _scrollbarUpArrow.Disable();

                }
                if (_scrollbarDownArrow != null && _scrollbarDownArrow.Visible)
                {
                    _scrollbarDownArrow.Disable();
                }
                if (_scrollbarDraggableBox != null && _scrollbarDraggableBox.Visible)
                {
                    _scrollbarDraggableBox.Disable();
                }
            }

            if (_sidebar != null && _sidebar.Visible)
            {
                _sidebar.Disable();
                if (_sidebarBoomerangBoy != null && _sidebarBoomerangBoy.Visible)
                {
                    _sidebarBoomerangBoy.Disable();
                }
                if (_sidebarBack != null && _sidebarBack.Visible)
                {
                    _sidebarBack.Disable();
                }
                if (_sidebarReportsButton != null && _sidebarReportsButton.Visible)
                {
                    _sidebarReportsButton.Disable();
                }
                if (_sidebarManagerButton != null && _sidebarManagerButton.Visible)
                {
                    _sidebarManagerButton.Disable();
                }
                if (_sidebarLogoutButton != null && _sidebarLogoutButton.Visible)
                {
                    _sidebarLogoutButton.Disable();
                }
            }

            if (_topBar != null && _topBar.Visible)
            {
                _topBar.Disable();

                if (_secondaryNavBarButtons.Count > 0)
                {
                    for (int i = 0; i < _secondaryNavBarButtons.Count; i++)
                    {
                        _secondaryNavBarButtons[i].Disable();
                    }
                }
            }

            // The icon panels are disabled only when they hold content, matching EnableMenu.
            if (_sIconsPanel.Height > 0)
            {
                _sIconsPanel.Disable();
            }
            if (_sPlacedIconsPanel.Height > 0)
            {
                _sPlacedIconsPanel.Disable();
            }
        }

        /// <summary>
        /// Re-enables the parts that are visible at the time of the call. Anything hidden while the
        /// overlay was up stays as it was.
        /// </summary>
        private void EnableMenu()
        {
            // Resuming the timer lets held arrows and pending nav-bar jumps continue.
            _scrollbarPollingTimer.Resume();

            if (_scrollbarBackground != null && _scrollbarBackground.Visible)
            {
                _scrollbarBackground.Enable();

                if (_scrollbarUpArrow != null && _scrollbarUpArrow.Visible)
                {
                    _scrollbarUpArrow.Enable();

                }
                if (_scrollbarDownArrow != null && _scrollbarDownArrow.Visible)
                {
                    _scrollbarDownArrow.Enable();
                }
                if (_scrollbarDraggableBox != null && _scrollbarDraggableBox.Visible)
                {
                    _scrollbarDraggableBox.Enable();
                }
            }

            if (_sidebar != null && _sidebar.Visible)
            {
                _sidebar.Enable();
                if (_sidebarBoomerangBoy != null && _sidebarBoomerangBoy.Visible)
                {
                    _sidebarBoomerangBoy.Enable();
                }
                if (_sidebarBack != null && _sidebarBack.Visible)
                {
                    _sidebarBack.Enable();
                }
                if (_sidebarReportsButton != null && _sidebarReportsButton.Visible)
                {
                    _sidebarReportsButton.Enable();
                }
                if (_sidebarManagerButton != null && _sidebarManagerButton.Visible)
                {
                    _sidebarManagerButton.Enable();
                }
                if (_sidebarLogoutButton != null && _sidebarLogoutButton.Visible)
                {
                    _sidebarLogoutButton.Enable();
                }
            }

            if (_topBar != null && _topBar.Visible)
            {
                _topBar.Enable();

                if (_secondaryNavBarButtons.Count > 0)
                {
                    for (int i = 0; i < _secondaryNavBarButtons.Count; i++)
                    {
                        _secondaryNavBarButtons[i].Enable();
                    }
                }
            }

            if (_sIconsPanel.Height > 0)
            {
                _sIconsPanel.Enable();
            }
            if (_sPlacedIconsPanel.Height > 0)
            {
                _sPlacedIconsPanel.Enable();
            }
        }

        /// <summary>
        /// The reset happens before LetsGo, so the initial activity starts with no teacher token.
        /// </summary>
        private void LogoutPressed(object sender, PressEventArgs e)
        {
            LoggingManager.Debug("Logout button clicked");
            _teacherSessionData.Reset();
            _teacherSessionData.ForceLogin = true;
            // The teacher session is cleared and a fresh login is forced before returning to the
            // initial activity.
            LetsGo("Initial");
        }

        /// <summary>
        /// The order of these two lines matters little, but both must run, or the menu stays
        /// disabled under a hidden overlay.
        /// </summary>
        private void CloseManagerUnavailableWindow(object sender, PressEventArgs e)
        {
            EnableMenu();
            _managerUnavailableBackground.Visible = false;
        }

        private void ScrollbarPollingHandler(object sender, ActivityTimerEventArgs e)
        {
            // The timer fires every 20 ms; it does nothing unless an arrow, the track or a nav-bar
            // jump is active.
            if (!_isScrollbarDownArrowFiring && !_isScrollbarUpArrowFiring && 
                !_isScrollbarBeingPressedBelowBox && !_isScrollbarBeingPressedAboveBox && !_isSecondaryNavBarScrolling)
            {
                return;
            }

            // A positive deltaY moves the content up, because ScrollPanelByOffset subtracts it
            // from the panel Y. Zero leaves it in place.
            double deltaY = 0;

            // Holding the track only scrolls until the box reaches the press point, then stops by
            // itself.
            if (_isScrollbarDownArrowFiring || (_isScrollbarBeingPressedBelowBox && _scrollbarBackgroundPressY > _scrollbarDraggableBox.ScreenY + _scrollbarDraggableBox.Height))
            {
                // The down arrow adds 20 px per tick. Holding it for one second therefore scrolls
                // about 1000 px.
                deltaY = ScrollbarButtonPressDeltaPerTick;
            }
            else if (_isScrollbarUpArrowFiring || (_isScrollbarBeingPressedAboveBox && _scrollbarBackgroundPressY < _scrollbarDraggableBox.ScreenY))
            {
                deltaY = -ScrollbarButtonPressDeltaPerTick;
            }
            else if (_isSecondaryNavBarScrolling)
            {
                // Input stays disabled for the whole animated jump and is re-enabled only when it
                // ends or hits a panel limit.
                UserInput.Disable();
                // The target is a positive content offset while panel Y is negative, so
                // -_sIconsPanel.Y is the current offset being compared.
                if (_secondaryNavBarScrollToY < -_sIconsPanel.Y)
                {
                    // The target lies above the current offset, so the panel moves back toward the
                    // top.
                    deltaY = -SecondaryNavBarDeltaPerTick;

                    //This section makes it so the menu speeds up the longer the user holds down the button.
                    if ((-_sIconsPanel.Y - _secondaryNavBarScrollToY) > _visibleMenuHeight)
                    {
                        // Speed scales with remaining distance in screens, e.g. 1100 px left with
                        // 550 visible doubles the 50 px step to 100.
                        deltaY *= (-_sIconsPanel.Y - _secondaryNavBarScrollToY) / _visibleMenuHeight;
                    }
                }
                else if (_secondaryNavBarScrollToY > -_sIconsPanel.Y)
                {
                    deltaY = SecondaryNavBarDeltaPerTick;

                    //This section makes it so the menu speeds up the longer the user holds down the button.
                    if ((_secondaryNavBarScrollToY + _sIconsPanel.Y) > _visibleMenuHeight)
                    {
                        deltaY *= (_secondaryNavBarScrollToY + _sIconsPanel.Y) / _visibleMenuHeight;
                    }
                }

                if (_sIconsPanel.Height > 0)
                {
                    // The last step is trimmed so the panel lands exactly on the target instead of
                    // overshooting.
                    if (deltaY < 0 && -_sIconsPanel.Y + deltaY < _secondaryNavBarScrollToY)
                    {
                        // For example, at offset 480 with target 500 and step 50, the step would
                        // reach 530. It becomes 500 + (-480) = 20 instead.
                        deltaY = _secondaryNavBarScrollToY + _sIconsPanel.Y;
                    }
                    else if (deltaY > 0 && -_sIconsPanel.Y + deltaY > _secondaryNavBarScrollToY)
                    {
                        deltaY = _secondaryNavBarScrollToY + _sIconsPanel.Y;
                    }

                    ScrollPanelByOffset(deltaY, _sIconsPanel);

                    // Equality is tested within 0.001 because the offsets are doubles built from
                    // scaled steps.
                    if (-_sIconsPanel.Y > _secondaryNavBarScrollToY - 0.001 && -_sIconsPanel.Y < _secondaryNavBarScrollToY + 0.001)
                    {
                        _isSecondaryNavBarScrolling = false;
                        UserInput.Enable();
                    }
                }

                // Returning here stops a nav-bar jump from also going through the general panel
                // move below.
                return;
            }

            // Only one panel scrolls: the grid panel when it has content, otherwise the
            // placed-icons panel.
            if (_sIconsPanel.Height > 0)
            {
                // The grid panel is moved when it has content. The placed-icons panel is the
                // fallback.
                ScrollPanelByOffset(deltaY, _sIconsPanel);
            }
            else if (_sPlacedIconsPanel.Height > 0)
            {
                ScrollPanelByOffset(deltaY, _sPlacedIconsPanel);
            }
        }

        /// <summary>
        /// A press on the box itself sets neither flag, so only dragging moves the box then. The
        /// screen Y is compared with the box's ScreenY.
        /// </summary>
        private void ScrollbarBackgroundPressBegan(object sender, PressEventArgs e)
        {
            _scrollbarBackgroundPressY = e.Point.Y;
            if (e.Point.Y < _scrollbarDraggableBox.ScreenY)
            {
                _isScrollbarBeingPressedAboveBox = true;
            }
            else if (e.Point.Y > _scrollbarDraggableBox.ScreenY + _scrollbarDraggableBox.Height)
            {
                _isScrollbarBeingPressedBelowBox = true;
            }
        }

        /// <summary>
        /// Releasing anywhere on the track clears both flags, so the polling handler stops on the
        /// next tick.
        /// </summary>
        private void ScrollbarBackgroundPressEnded(object sender, PressEventArgs e)
        {
            _isScrollbarBeingPressedAboveBox = false;
            _isScrollbarBeingPressedBelowBox = false;
            _scrollbarBackgroundPressY = 0;
        }

        /// <summary>
        /// Darkening marks the box as held. ScrollbarBoxPressEnded restores the normal colour.
        /// </summary>
        private void ScrollbarBoxPressBegan(object sender, PressEventArgs e)
        {
            _scrollbarDraggableBox.SetColor(_scrollbarDraggableBoxDarkColor);
        }

        private void ScrollbarBoxPressEnded(object sender, PressEventArgs e)
        {
            _scrollbarDraggableBox.SetColor(_scrollbarDraggableBoxColor);
        }

        private void ScrollbarBoxMoved(object sender, PressEventArgs e)
        {
            HandleScrollbarBoxMovement(sender as ISprite);
        }

        /// <summary>
        /// Moves a panel by an offset and then moves the box by the matching share of its travel.
        /// It also updates both remembered positions, so drag deltas start from the new state.
        /// </summary>
        private void ScrollPanelByOffset(double offset, IRectangleSprite panel)
        {
            var scrollbarBoxYLocation = _scrollbarDraggableBox.Y;
            var panelYLocation = panel.Y - offset;

            // The panel Y is clamped to [-drag height, 0]; hitting either end also stops any
            // nav-bar jump and re-enables input it had disabled.
            if (panelYLocation > 0)
            {
                panelYLocation = 0;
                _isSecondaryNavBarScrolling = false;
                UserInput.Enable();
            }

            if (panelYLocation < -panel.Dragging.Rect.Height)
            {
                panelYLocation = -panel.Dragging.Rect.Height;
                _isSecondaryNavBarScrolling = false;
                UserInput.Enable();
            }

            panel.Location = new Point(panel.X, panelYLocation);
            _lastYPositionOfPanel = panel.Y;

            // Panel and box move in proportion: the panel's drag range maps onto
            // _draggableYPixels, so an offset of the full range moves the box its full travel.
            scrollbarBoxYLocation += offset * _draggableYPixels / panel.Dragging.Rect.Height;

            // The box is clamped to the range between the up-arrow bottom and the lowest Y, even
            // when the panel clamp above has already cut the move short.
            if (scrollbarBoxYLocation < _scrollbarHighestY)
            {
                scrollbarBoxYLocation = _scrollbarHighestY;
            }
            if (scrollbarBoxYLocation > _scrollbarLowestY)
            {
                scrollbarBoxYLocation = _scrollbarLowestY;
            }

            _lastYPositionOfScrollbarBox = scrollbarBoxYLocation;
            _scrollbarDraggableBox.Location = new Point(_scrollbarDraggableBox.X, scrollbarBoxYLocation);
        }

        /// <summary>
        /// This is the reverse of ScrollPanelByOffset. For example, a 29 px box move with a 550 px
        /// drag height and 290 px of travel moves the panel 29 * 550 / 290 = 55 px up.
        /// </summary>
        private void HandleScrollbarBoxMovement(ISprite source)
        {
            var deltaY = source.Y - _lastYPositionOfScrollbarBox;

            if (_sIconsPanel.Height > 0)
            {
                _sIconsPanel.Location = new Point(_sIconsPanel.X, _sIconsPanel.Y - deltaY * _sIconsPanel.Dragging.Rect.Height / _draggableYPixels);
                _lastYPositionOfPanel = _sIconsPanel.Y;
            }
            else if (_sPlacedIconsPanel.Height > 0)
            {
                _sPlacedIconsPanel.Location = new Point(_sPlacedIconsPanel.X, _sPlacedIconsPanel.Y - deltaY * _sPlacedIconsPanel.Dragging.Rect.Height / _draggableYPixels);
                _lastYPositionOfPanel = _sPlacedIconsPanel.Y;
            }

            _lastYPositionOfScrollbarBox = source.Y;
        }

        /// <summary>
        /// A disabled box means the content fits or the menu is disabled, so wheel input is dropped
        /// then.
        /// </summary>
        private void ScrollbarBoxScrollWheelMoved(object sender, ScrollWheelEventArgs e)
        {
            if (!_scrollbarDraggableBox.IsEnabled)
            {
                return;
            }

            // A positive wheel delta gives a negative offset, which scrolls toward the top of the
            // content.
            double delta = ScrollbarScrollWheelDeltaPerTick * e.Delta;

            if (_sIconsPanel.Height > 0)
            {
                ScrollPanelByOffset(delta, _sIconsPanel);
            }
            else if (_sPlacedIconsPanel.Height > 0)
            {
                ScrollPanelByOffset(delta, _sPlacedIconsPanel);
            }
        }

        /// <summary>
        /// During momentum the box is shown at half opacity, and any running fade is stopped first.
        /// </summary>
        private void PanelMovedByMomentum(object sender, LocationArgs e)
        {
            if (_scrollbarDraggableBox.Visible)
            {
                _scrollbarDraggableBox.StopFading();
                _scrollbarDraggableBox.Opacity = 0.5;
            }
            HandleScrollbarBoxMovementByMomentum(e.Location.Y, (sender as IDragging).Rect.Height);
        }

        /// <summary>
        /// The last position is applied before the fade starts, so the box ends where the panel
        /// stopped.
        /// </summary>
        private void PanelMomentumEnded(object sender, LocationArgs e)
        {
            HandleScrollbarBoxMovementByMomentum(e.Location.Y, (sender as IDragging).Rect.Height);
            _scrollbarDraggableBox.StopFading();
            _scrollbarDraggableBox.FadeTo(200, 0, 500);
        }

        /// <summary>
        /// The box moves opposite to the panel: when the panel Y rises by d, the box Y falls by d *
        /// _draggableYPixels / drag height.
        /// </summary>
        private void HandleScrollbarBoxMovementByMomentum(double panelYPosition, double panelDraggingRectHeight)
        {
            var deltaY = panelYPosition - _lastYPositionOfPanel;

            if (_scrollbarDraggableBox.Visible)
            {
                _scrollbarDraggableBox.Location = new Point(_scrollbarDraggableBox.X, _scrollbarDraggableBox.Y - deltaY * _draggableYPixels / panelDraggingRectHeight);
            }

            _lastYPositionOfPanel = panelYPosition;
            _lastYPositionOfScrollbarBox = _scrollbarDraggableBox.Y;
        }

        /// <summary>
        /// Touch drags of a panel move the box the same way momentum does and show it at half
        /// opacity. Both remembered positions are updated afterwards.
        /// </summary>
        private void PanelDragged(object sender, PressEventArgs e)
        {
            var deltaY = (sender as ISprite).Y - _lastYPositionOfPanel;

            if (_scrollbarDraggableBox.Visible)
            {
                _scrollbarDraggableBox.StopFading();
                _scrollbarDraggableBox.Opacity = 0.5;
                _scrollbarDraggableBox.Location = new Point(_scrollbarDraggableBox.X, _scrollbarDraggableBox.Y - deltaY * _draggableYPixels / (sender as ISprite).Dragging.Rect.Height);
            }



            _lastYPositionOfPanel = (sender as ISprite).Y;
            _lastYPositionOfScrollbarBox = _scrollbarDraggableBox.Y;
        }

        /// <summary>
        /// Empties the queue and resets the counter. Queuing mode itself stays active.
        /// </summary>
        private void SimpleSequenceClearOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            Persistent.QueuedActivites.Clear();
            _activitiesQueuedText.SetText("0");
        }

        /// <summary>
        /// The first press starts queuing and shows the counter and Clear button. The second press
        /// either runs the queue or hides the controls.
        /// </summary>
        private void SimpleSequenceOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // The second press ends queuing: it starts the queued run, or hides the badge when
            // nothing was queued.
            if (_queuingActive)
            {
                _queuingActive = false;
                if (Persistent.QueuedActivites.Count > 0)
                {
                    // LetsGo with no arguments is called when activities are queued.
                    LetsGo();
                }
                else
                {
                    _redSequenceCirle.Visible = _simpleSequenceClear.Visible = _simpleSequenceClearText.Visible = false;
                    _simpleSequenceClear.Disable();
                }
            }
            else
            {
                if (_itemQueuedAnimation == null)
                {
                    // The particle system is created on the first queuing start and reused after
                    // that.
                    _itemQueuedAnimation = InitializeParticleSystem("Shockwave");
                    _itemQueuedAnimation.ZIndex = 50;
                }
                
                // Starting a queue always empties any earlier queue.
                if (Persistent.QueuedActivites != null)
                {
                    Persistent.QueuedActivites.Clear();
                }
                else
                {
                    Persistent.QueuedActivites = new Queue<ActivityInstance>();
                }

                _redSequenceCirle.Visible = _activitiesQueuedText.Visible = _simpleSequenceClear.Visible = _simpleSequenceClearText.Visible = true;
                _simpleSequenceClear.Enable();
                _queuingActive = true;
            }
        }

        #endregion

        #region States2/3 Processing
        
        //Load activity menu data using the dynamicDataProvider in the activity
        private void LoadMenuData()
        {
            // The root and the current item start as the same object. The breadcrumb replay below
            // walks down from there.
            _root = _currentDisplayItem = _activityMenuData.Root;
            _currentSection = null;
            // if we have already visited items in this menu before, load up the initial menu where the user left off
            if (SessionVariables.ContainsKey("ActivityMenuBradcrumb"))
            {
                // A value that is not a List<string> leaves the menu at the root.
                var breadcrumbTrail = SessionVariables["ActivityMenuBradcrumb"] as List<string>;
                if (breadcrumbTrail != null)
                {
                    // Duplicate keys are dropped before replay; the walk stops at the first key
                    // not found among children or section children.
                    breadcrumbTrail = breadcrumbTrail.Distinct().ToList();

                    foreach (var item in breadcrumbTrail)
                    {
                        if (item != null)
                        {
                            // History is pushed only once the key is found, so a key that is
                            // not found leaves the back stack as it was.
                            ActivityMenu_DisplayItem nextDirectory = null;
                            foreach (var tempDirectory in _currentDisplayItem.Children)
                            {
                                // Items inside an ActivitySection are searched before direct
                                // children.
                                if (tempDirectory.Type.Contains("ActivitySection"))
                                {
                                    nextDirectory = tempDirectory.Children.FirstOrDefault(x => x.Key == item);
                                    if (nextDirectory != null)
                                    {
                                        break;
                                    }
                                }
                            }

                            if (nextDirectory == null)
                            {
                                nextDirectory = _currentDisplayItem.Children.FirstOrDefault(x => x.Key == item);
                            }
                            if (nextDirectory == null)
                            {
                                break;
                            }
                            // Only direct children of the root set the section, matching State 2,
                            // so deeper steps keep their parent's section.
                            if (_root.Children.Contains(nextDirectory))
                            {
                                _currentSection = nextDirectory.Title;
                            }
                            _displayItemHistory.Push(_currentDisplayItem);
                            _currentDisplayItem = nextDirectory;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds both panels under the dynamic area and creates one tile per child of the current
        /// item. Each tile's WaitEvents are handed to StateManager, so State 2 waits for their
        /// media before PrepareView.
        /// </summary>
        protected virtual void DownloadIcons()
        {
            // Both panels are torn down and rebuilt on every menu change; handlers are detached
            // first so the old panels stop reaching this object.
            if (_sIconsPanel != null)
                _sIconsPanel.Visible = false;

            if (_sPlacedIconsPanel != null)
                _sPlacedIconsPanel.Visible = false;

            if (_sIconsPanel != null)
            {
                _isPanelPressedAdded = false;
                _sIconsPanel.PressBegan -= PanelPressBegan;
                _sIconsPanel.Pressed -= PanelPressed;
                _sIconsPanel.PressMoved -= PanelDragged;
                _sIconsPanel.Dragging.MomentumMoving -= PanelMovedByMomentum;
                _sIconsPanel.Dragging.MomentumEnded -= PanelMomentumEnded;
                _sIconsPanel.Dispose();
            }

            // The grid panel is always recreated, even when no child ends up on it. PrepareView
            // then gives it zero height.
            _sIconsPanel = Factory.RectangleFactory.Create(_dynamicArea);
            _sIconsPanel.SpriteController.Name = "Sprite_RectangleSprite_IconsPanel";

            if (_isTouchScreen)
            {
                // On touch screens the panel is dragged directly and passes events through to the
                // tiles. On desktop the wheel scrolls it instead.
                _sIconsPanel.PressMoved += PanelDragged;
                _sIconsPanel.Dragging.MomentumMoving += PanelMovedByMomentum;
                _sIconsPanel.Dragging.MomentumEnded += PanelMomentumEnded;
                _sIconsPanel.PassthroughEvents = true;
            }
            else
            {
                _sIconsPanel.ScrollWheelMoved += ScrollbarBoxScrollWheelMoved;
            }

            if (_sPlacedIconsPanel != null)
            {
                _isPanelPressedAdded = false;

                // The vertical labels are detached before the placed panel is disposed so they
                // survive and can be reparented in PrepareView.
                if (_verticalLanguage != null)
                    _verticalLanguage.ChangeParentTo(null);
                if (_verticalLiteracy != null)
                    _verticalLiteracy.ChangeParentTo(null);
                if (_verticalMore != null)
                    _verticalMore.ChangeParentTo(null);

                _sPlacedIconsPanel.PressBegan -= PanelPressBegan;
                _sPlacedIconsPanel.Pressed -= PanelPressed;
                _sPlacedIconsPanel.PressMoved -= PanelDragged;
                _sPlacedIconsPanel.Dragging.MomentumMoving -= PanelMovedByMomentum;
                _sPlacedIconsPanel.Dragging.MomentumEnded -= PanelMomentumEnded;
                _sPlacedIconsPanel.Dispose();
            }

            _sPlacedIconsPanel = Factory.RectangleFactory.Create(_dynamicArea);
            _sPlacedIconsPanel.Location = Point.Origin;
            _sPlacedIconsPanel.SpriteController.Name = "Sprite_RectangleSprite_PlacedIconsPanel";

            if (_isTouchScreen)
            {
                _sPlacedIconsPanel.PressMoved += PanelDragged;
                _sPlacedIconsPanel.Dragging.MomentumMoving += PanelMovedByMomentum;
                _sPlacedIconsPanel.Dragging.MomentumEnded += PanelMomentumEnded;
                _sPlacedIconsPanel.PassthroughEvents = true;
            }
            else
            {
                _sPlacedIconsPanel.ScrollWheelMoved += ScrollbarBoxScrollWheelMoved;
            }

            // Both lists are new objects. The old tiles were already disposed in State 2,
            // interaction 2.
            this._rootMenuIcons = new List<ActivityMenuItem>();

            _icons = new List<ActivityMenuItem>();
            // This holds the last subheading drawn. Consecutive sections that share a subheading
            // show it only once.
            string StringHeading = "";
            foreach (var child in _currentDisplayItem.Children)
            {
                // Children with no Point go into the grid panel; children with a Point are drawn
                // at fixed spots on the placed-icons panel.
                if (child.Point == null)
                {
                    ActivityMenuItem item = null;

                    // Header items carry only their heading text. They take no grid size change.
                    if (child.Type == "Header")
                    {
                        item = new Header(Factory.TextFactory, Factory.RectangleFactory);
                        (item as Header).SetHeadingText = child.Title;
                    }
                    else if (child.Type.Contains("ActivitySection"))
                    {
                        // Item size and spacing are shared fields, so the last tile type built
                        // sets the grid size for every tile on the screen.
                        _itemHeight = 150;
                        _itemSpacing = 15;
                        // The section fills the menu width minus a gap on each side: 727 - 30 =
                        // 697 on desktop.
                        _itemWidth = _menuWidth - _itemSpacing * 2;

                        item = new ActivitySection(Factory, MediaSet, _currentColorSchemeColor, _sIconsPanel);
                        ActivitySection temp = (ActivitySection)item;

                        // A title of "N/A" means no title. It skips the top offset, and a display
                        // text of "N/A" becomes empty below.
                        if (child.Title != "N/A")
                        {
                            temp.StartY = 10;
                        }

                        string displayText = "";
                        // "RedArrow" sections show the raw title, and keys containing "rhy" turn
                        // commas into tabs. Every other section gets the blue number colour and
                        // uses DisplayText, falling back to Title.
                        if (child.MediaName == "RedArrow")
                        {
                            displayText = child.Title;
                        }
                        else if (child.Key != null && child.Key.Contains("rhy"))
                        {
                            displayText = child.Title.Replace(",", "\t");
                        }
                        else
                        {
                            temp.NumberColor = new Color(0, 118, 163);
                            if (string.IsNullOrEmpty(child.DisplayText))
                            {
                                displayText = child.Title.Replace("\\n", "\n");
                                displayText = displayText == "N/A" ? string.Empty : displayText;
                            }
                            else
                            {
                                displayText = child.DisplayText.Replace("\\n", "\n");
                            }
                        }
                        // The subheading is drawn only where it changes from the previous section;
                        // a subheading over 40 chars pushes the body text lower.
                        if (!string.IsNullOrEmpty(child.Subheading) && child.Subheading != StringHeading && child.Subheading != child.Title)
                        {
                            item.AddText(new Point(5, 5), child.Subheading, SubHeadingColor, SubHeaderFontSize);
                            StringHeading = child.Subheading;
                            if (child.Subheading.Length > 40)
                            {
                                item.AddText(new Point(5, 65 + _itemSpacing), displayText, ItemFontColor, HeaderFontSize);
                            }
                            else
                            {
                                item.AddText(new Point(5, 30 + _itemSpacing), displayText, ItemFontColor, HeaderFontSize);
                            }
                        }
                        else if (!string.IsNullOrEmpty(child.Subheading) && child.Subheading == child.Title)
                        {
                            item.AddText(new Point(5, 5), child.Subheading, SubHeadingColor, SubHeaderFontSize);
                        }
                        else if(!string.IsNullOrEmpty(displayText))
                        {
                            item.AddText(new Point(5, 5), displayText, ItemFontColor, HeaderFontSize);
                        }
                    }
                    else if (child.Type == "WordTile") // New Tile Type for the updated menu (2016)
                    {
                        // Word tiles are 151 by 153 with a 30 px gap. SetUpWordTile chooses their
                        // background and corner graphics.
                        _itemWidth = 151;
                        _itemHeight = 153;
                        _itemSpacing = 30;

                        string extraGraphic;
                        string extraGraphic2;
                        string icon;
                        SetUpWordTile(child, out extraGraphic, out extraGraphic2, out icon);


                        item = new LessonItem(Factory, MediaSet, icon, extraGraphic, extraGraphic2, _sIconsPanel);
                        item.TextShadingCompensationRate = 0.075;

                        // Setting up Text by Type Here
                        if (child.Title != child.DisplayText)
                        {
                            if (child.Title != child.Key)
                            {
                                item.AddText(default(Point), child.Title, ItemFontColor, 11, TextAlignment.Center);
                            }

                            int fontSize = 13;

                            // The key sets the base size: 22 for "seg" or "comp", 20 for "bvocab",
                            // otherwise 13. Later checks on the display text win, so "comparative
                            // adjectives" ends at 10.
                            if (child.Key.Contains("seg") || child.Key.Contains("comp"))
                                fontSize = 22;
                            else if (child.Key.Contains("bvocab"))
                                fontSize = 20;
                            if (child.DisplayText.Contains("superlative adjectives") || child.DisplayText.Contains("contractions with"))
                                fontSize = 12;
                            if (child.DisplayText.Contains("comparative adjectives"))
                                fontSize = 10;

                            var location = new Point(0, 15);
                            // Keys with "avocab" or "editingPractice" drop the text to y 35, below
                            // the corner graphic those tiles get.
                            if (child.Key.Contains("avocab") || child.Key.Contains("editingPractice"))
                            {
                                location = new Point(0, 35);
                            }
                            // Comma-separated display text is shown one entry per line, spaces
                            // after commas removed.
                            var remapped = Regex.Replace(child.DisplayText, ",\\s+", ",");
                            item.AddText(location, remapped.Replace(",", "\n"), ItemFontColor, fontSize, TextAlignment.Center);
                        }
                        else
                        {
                            item.AddText(new Point(5, 15), child.DisplayText, ItemFontColor, 22, TextAlignment.Center);
                        }

                        if (extraGraphic != null)
                        {
                            // Shows Number up at the top left corner if available
                            string[] keyComponents = child.Key.Split(new [] { "_" }, StringSplitOptions.None);
                            string lastKeyComponent = keyComponents.Last();
                            var numberLocation = new Point(9, 5);
                            if (lastKeyComponent.Length > 1)
                            {
                                numberLocation = new Point(0, 5);
                            }
                            item.AddText(numberLocation, lastKeyComponent, Colors.White, 18);
                        }
                    }
                    else if (child.Type == "Tile") // New Optional Tile for Book Based Activities
                    {
                        // Book tiles share the word-tile size. The Style string decides the icon
                        // suffix and, optionally, the font size.
                        _itemWidth = 151;
                        _itemHeight = 153;
                        _itemSpacing = 30;

                        var style = child.Style;
                        int fSize = 20;
                        string stringIcon = "_solid";
                        if (style.Contains("Outline"))
                        {
                            stringIcon = "_outline";
                        }
                        // "Activity" is checked last, so a style with both words uses "_mask". For
                        // example, "green" gives "green_mask_button".
                        if (style.Contains("Activity"))
                        {
                            stringIcon = "_mask";
                        }

                        // A "FontSize=N" token in Style overrides the default tile font size.
                        var fontSize = _fontSizeStyle.Match(style);
                        if (fontSize.Success)
                        {
                            fSize = Int32.Parse(fontSize.Groups[1].ToString());
                        }

                        var icon = _currentColorSchemeColor + stringIcon + "_button";

                        item = new LessonItem(Factory, MediaSet, icon, child.MediaName, null, _sIconsPanel);
                        item.TextShadingCompensationRate = 0;
                        // The title is shown only when there is neither media nor display text. A
                        // display text, if present, is always drawn.
                        if (string.IsNullOrEmpty(child.MediaName) && string.IsNullOrEmpty(child.DisplayText))
                        {
                            if (child.Title != null)
                                item.AddText(new Point(10, 0), child.Title, ItemFontColor, fSize, TextAlignment.Center, VerticalContentAlignment.MIDDLE);
                        }
                        if (!string.IsNullOrEmpty(child.DisplayText))
                        {
                            item.AddText(new Point(10, 0), child.DisplayText, ItemFontColor, fSize, TextAlignment.Center, VerticalContentAlignment.MIDDLE);
                        }
                    }
                    else if (child.Type == "ActivityTile") // New Tile Type for the updated menu (2016)
                    {
                        // Activity tiles are 15 px taller. The upper-case type goes above the tile
                        // at y -20, and the name near the bottom at 168 - 65 = 103.
                        _itemWidth = 151;
                        _itemHeight = 168;
                        _itemSpacing = 30;

                        var stringIcon = "_mask";
                        var icon = _currentColorSchemeColor + stringIcon + "_button";

                        item = new LessonItem(Factory, MediaSet, icon, child.MediaName, null, _sIconsPanel);
                        item.TextShadingCompensationRate = 0;

                        var activityTile = child as ActivityMenu_ActivityInstance;
                        if (activityTile != null && !string.IsNullOrEmpty(activityTile.ActivityType))
                        {
                            item.AddText(new Point(8, -20), activityTile.ActivityType.ToUpper(), ItemFontColor, ActivityTileTypeFontSize, TextAlignment.Center);
                        }
                        item.AddText(new Point(8, _itemHeight - 65), child.Title, ItemFontColor, ActivityTileNameFontSize, TextAlignment.Center, VerticalContentAlignment.MIDDLE);
                    }
                    else if (child.Type == "BookTile") // New Book Tile for online books
                    {
                        // Online book tiles use the activity-tile layout. Unlike "Tile", their
                        // Style may be null, which keeps the 14 pt name size.
                        _itemWidth = 151;
                        _itemHeight = 168;
                        _itemSpacing = 30;

                        var stringIcon = "_mask";
                        var icon = _currentColorSchemeColor + stringIcon + "_button";

                        item = new LessonItem(Factory, MediaSet, icon, child.MediaName, null, _sIconsPanel);
                        item.TextShadingCompensationRate = 0;

                        var fSize = ActivityTileNameFontSize;
                        if (child.Style != null)
                        {
                            var fontSize1 = _fontSizeStyle.Match(child.Style);
                            if (fontSize1.Success)
                            {
                                fSize = Int32.Parse(fontSize1.Groups[1].ToString());
                            }
                        }

                        item.AddText(new Point(8, _itemHeight - 65), child.Title, ItemFontColor, fSize, TextAlignment.Center, VerticalContentAlignment.MIDDLE, FontFamily.Monospace);
                    }
                    else if (!String.IsNullOrEmpty(child.DisplayText)) //Old Tiles Converted from Lessons and Segmentation Subactivities
                    {
                        // Old-style tiles are 110 px squares. Display text with commas is drawn at
                        // 25 pt, and other display text at 50 pt.
                        _itemWidth = 110;
                        _itemHeight = 110;
                        _itemSpacing = 15;

                        item = new LessonItem(Factory, MediaSet, "LessonTile", null, null, _sIconsPanel);
                        item.TextShadingCompensationRate = 0.075;
                        item.AddText(new Point(0, 0), child.Title, ItemFontColor, 18, TextAlignment.Center);
                        item.AddText(new Point(0, 0), child.DisplayText.Replace("\\n", "\n"), ItemFontColor, (child.DisplayText.Contains(",")) ? 25 : 50, TextAlignment.Center, VerticalContentAlignment.MIDDLE);
                    }

                    if (item != null)
                    {
                        // The display item is attached so that PanelPressed and PrepareView can
                        // read the child back from the tile.
                        item.DisplayItem = child;
                        _icons.Add(item);
                        item.WaitEvents.ForEach(x => StateManager.WaitFor(x));
                    }

                    // The press handlers are attached once to the first panel that gets an item,
                    // so a screen mixing both kinds responds only on that one.
                    if (!_isPanelPressedAdded)
                    {
                        _sIconsPanel.PressBegan += PanelPressBegan;
                        _sIconsPanel.Pressed += PanelPressed;

                        _isPanelPressedAdded = true;
                    }
                }
                else
                {
                    // Placed tiles use the child's media as their whole look. A null media name
                    // becomes an empty string.
                    var paperBoy = new LessonItem(Factory, MediaSet, child.MediaName ?? "", null, null, _sPlacedIconsPanel);

                    if (paperBoy != null)
                    {
                        paperBoy.DisplayItem = child;
                        _rootMenuIcons.Add(paperBoy);
                        paperBoy.WaitEvents.ForEach(x => StateManager.WaitFor(x));
                    }

                    if (!_isPanelPressedAdded)
                    {
                        _sPlacedIconsPanel.PressBegan += PanelPressBegan;
                        _sPlacedIconsPanel.Pressed += PanelPressed;

                        _isPanelPressedAdded = true;
                    }
                }
            }
        }

        // This function determines the icon to be used for Word Tile type for some special cases
        protected virtual void SetUpWordTile(ActivityMenu_DisplayItem child, out string extraGraphic, out string extraGraphic2, out string icon)
        {
            // By default there are no extra graphics, and the icon is the child's media or
            // "LessonTile".
            extraGraphic = null;
            extraGraphic2 = null;
            icon = child.MediaName ?? "LessonTile";
            // Keys with "bvocab" are left out, since "bvocab" also contains "vocab".
            if ((child.Key.Contains("vocab") || child.Key.Contains("editingPractice")) && !child.Key.Contains("bvocab"))
            {
                // Vocabulary-style keys get an outline button in the scheme colour plus a corner
                // graphic. Plain vocab keys also get a coloured overlay, chosen by the first
                // colour word found in MediaName.
                icon = _currentColorSchemeColor + "_outline_button";
                extraGraphic = "blue_lesson_corner";
                if (!child.Key.Contains("avocab") && !child.Key.Contains("editingPractice"))
                {
                    if (child.MediaName.Contains("Red")) extraGraphic2 = "VocabularyTile_Red";
                    else if (child.MediaName.Contains("Yellow")) extraGraphic2 = "VocabularyTile_Yellow";
                    else if (child.MediaName.Contains("Blue")) extraGraphic2 = "VocabularyTile_Blue";
                    else if (child.MediaName.Contains("Purple")) extraGraphic2 = "VocabularyTile_Purple";
                    else if (child.MediaName.Contains("Green")) extraGraphic2 = "VocabularyTile_Green";
                }
            }
        }

        /// <summary>
        /// A null or empty name changes nothing, not even the saved session value. Any other name
        /// is saved so the next session's first State 2 pass can reuse it.
        /// </summary>
        protected virtual void HandleBackgroundCreation(string menuBackground)
        {
            if (string.IsNullOrEmpty(menuBackground)) return;
            // Only names in ColorScheme set a colour theme; any other value clears the scheme and
            // uses a white background.
            var isColor = ColorScheme.Keys.Contains(menuBackground);

            // The full-screen backing sprite is created once at ZIndex -1, behind everything, and
            // only recoloured after that.
            if (_sBackgroundBack == null)
            {
                _sBackgroundBack = InitializeRectangleSprite();
                _sBackgroundBack.Width = 800;
                _sBackgroundBack.Height = 600;
                _sBackgroundBack.Location = new Point(0, 0);
                _sBackgroundBack.ZIndex = -1;
            }

            if (isColor)
            {
                _currentColorSchemeColor = menuBackground;
                var color = ColorScheme[menuBackground].Color;
                var lightColor = ColorScheme[menuBackground].LightColor;
                var darkColor = ColorScheme[menuBackground].DarkColor;

                _sBackgroundBack.SetColor(lightColor);
                _topBar.SetColor(color);
                _topBarShadow.SetColor(darkColor);
                // The loading text is shown as soon as a scheme colour is applied. State 2 hides
                // it again in interaction 6.
                _loadingIndicator.Visible = true;
            }
            else
            {
                _currentColorSchemeColor = null;
                _sBackgroundBack.SetColor(new Color(255, 255, 255));
            }

            SessionVariables["ActivityMenuBackground"] = menuBackground;
        }

        /// <summary>
        /// The section icon is kept when the media name is unchanged, replaced when it differs, and
        /// disposed when there is no section.
        /// </summary>
        private void SetHeaderIconForSection(string section)
        {
            if (!string.IsNullOrEmpty(section))
            {
                // Section title becomes the media name, e.g. "Word Study" gives
                // "hdg_icon_word_study".
                var topBarIconMedia = "hdg_icon_" + section.ToLower().Replace(' ', '_');

                if (_topBarSectionIcon == null)
                {
                    _topBarSectionIcon = InitializeGraphic(topBarIconMedia, _topBar);
                }
                else if (_topBarSectionIcon.MediaName != topBarIconMedia)
                {
                    _topBarSectionIcon.Dispose();
                    _topBarSectionIcon = null;
                    _topBarSectionIcon = InitializeGraphic(topBarIconMedia, _topBar);
                }
            }
            else
            {
                if (_topBarSectionIcon != null)
                {
                    _topBarSectionIcon.Dispose();
                    _topBarSectionIcon = null;
                }
            }
        }

        #endregion

        #region State4/Prepare View

        /// <summary>
        /// Runs once per menu change, after DownloadIcons. It sets the top bar and heading, places
        /// the fixed and grid tiles, builds the nav bar, and sizes the panels and scrollbar.
        /// </summary>
        protected virtual void PrepareView()
        {
            foreach (var button in _secondaryNavBarButtons)
            {
                button.Pressed -= SecondaryNavBarButtonPressed;
                button.Dispose();
            }
            _secondaryNavBarButtons.Clear();

            string currentHeading = "";
            // A view that starts with a section takes its heading from that section's
            // ScreenHeading. Otherwise, or when that heading is null, it uses the item's title.
            if (_currentDisplayItem.Children.Count > 0 && _currentDisplayItem.Children[0].Type.Contains("ActivitySection"))
            {
                ActivityMenu_DisplayItem temp = _currentDisplayItem.Children[0];

                if (temp.Type.Contains("ActivitySection"))
                {
                    currentHeading = temp.ScreenHeading;
                }

                if (currentHeading == null)
                {
                    currentHeading = _currentDisplayItem.Title;
                }
            }
            else
            {
                currentHeading = _currentDisplayItem.Title;
            }

            // The back arrow and top bar show only below the root, when there is history to return
            // to.
            _sidebarBack.Visible = _topBar.Visible = _displayItemHistory.Any();
            if (_topBar.Visible)
            {
                _sidebarBack.Enable();

                if (_simpleSequenceEnabled)
                {
                    _simpleSequence.Visible = true;
                    _simpleSequence.Enable();
                }

                // Expects a section icon to exist whenever the top bar shows, so a visible top bar
                // needs a current section.
                _topBarSectionIcon.CenterRegPoint(false, true, false);
                // The icon sits 40 px in and is centred on the bar height minus the shadow: (50 -
                // 3) / 2 = 23.5.
                _topBarSectionIcon.Location = new Point(40, (_topBar.Height - _topBarShadow.Height) / 2);
                
                currentHeading = currentHeading.Replace("\n", " ");
                currentHeading = currentHeading.StripHtmlFormatting();
                // The header starts at the icon's horizontal centre and runs to the bar's right
                // edge, then shrinks to fit.
                _header.Location = new Point(_topBarSectionIcon.X + _topBarSectionIcon.Width / 2, 0);
                _header.Width = _header.ParentSprite.Width - _header.Location.X;
                _header.SetText(currentHeading);
                _header.FontSize = 34;
                _header.FitTextToWidth(_header.Width);

                if (_currentDisplayItem.IsSecondaryNavBarEnabled)
                {
                    // With a nav bar, the top bar is 97 px and the shadow becomes a 50 px strip
                    // that holds the buttons. Without one, the bar is 50 px and the shadow 3 px.
                    _topBar.Height = TopBarHeight + SecondaryNavBarHeight - SecondaryNavBarCollapsedHeight;
                    _topBarShadow.Height = SecondaryNavBarDeltaPerTick;
                }
                else
                {
                    _topBar.Height = SecondaryNavBarDeltaPerTick;
                    _topBarShadow.Height = SecondaryNavBarCollapsedHeight;
                }
            }
            else
            {
                _sidebarBack.Disable();

                if (_simpleSequenceEnabled)
                {
                    _simpleSequence.Visible = false;
                    _simpleSequence.Disable();
                }
            }

            // The placed panel is reset to the top for every new view.
            _sPlacedIconsPanel.Location = Point.Origin;
            double paperBoyMaxHeight = 0;

            //Displaying RootMenu
            foreach (var item in _rootMenuIcons)
            {
                if (item.DisplayItem.Point.HasValue)
                {
                    // Stored points are screen positions; the sidebar width is subtracted since
                    // the panel starts after it.
                    item.Location = item.DisplayItem.Point.Value - new Point(_sidebarWidth, 0);
                }
                item.Visible = true;

                // This records the lowest tile bottom plus the gap. It becomes the placed panel's
                // height and decides which panel the scrollbar follows.
                if (item.Location.Y + item.Height + _itemSpacing > paperBoyMaxHeight)
                {
                    paperBoyMaxHeight = item.Location.Y + item.Height + _itemSpacing;
                }

                if (item.DisplayItem.Children.Any())
                {
                    // Placed items that lead to submenus get an enlarged 241 by 174 background. It
                    // passes presses through to the panel's hit test.
                    item.BackgroundSprite.Resize(241, 174, true, true);
                    item.BackgroundSprite.PassthroughEvents = true;
                }
            }

            //Scrollable View Setup
            _sPlacedIconsPanel.Width = _menuWidth;
            _sPlacedIconsPanel.Height = paperBoyMaxHeight;
            _sPlacedIconsPanel.SpriteController.Name = "Sprite_RectangleSprite_PlacedIconsPanel";
            SetUpScrollingOnPanel(_sPlacedIconsPanel);
            _sPlacedIconsPanel.Enable();

            // The vertical labels are reparented onto the new panel at x 71 - 52 = 19 on the root
            // view only. They are hidden elsewhere.
            if (_currentDisplayItem.Key == _root.Key)
            {
                if (_verticalLiteracy != null)
                {
                    _verticalLiteracy.ChangeParentTo(_sPlacedIconsPanel);
                    _verticalLiteracy.Location = new Point(71 - _sidebarWidth, 46);
                    _verticalLiteracy.Visible = true;
                }

                if (_verticalLanguage != null)
                {
                    _verticalLanguage.ChangeParentTo(_sPlacedIconsPanel);
                    _verticalLanguage.Location = new Point(71 - _sidebarWidth, 500);
                    _verticalLanguage.Visible = true;
                }

                if (_verticalMore != null)
                {
                    _verticalMore.ChangeParentTo(_sPlacedIconsPanel);
                    _verticalMore.Location = new Point(71 - _sidebarWidth, 945);
                    _verticalMore.Visible = true;
                }
            }
            else
            {
                if (_verticalLiteracy != null)
                {
                    _verticalLiteracy.Visible = false;
                }

                if (_verticalLanguage != null)
                {
                    _verticalLanguage.Visible = false;
                }

                if (_verticalMore != null)
                {
                    _verticalMore.Visible = false;
                }
            }
            
            

            // The layout hands out grid positions in sequence. Its MaxHeight later sizes the grid
            // panel.
            var locationHandler = new SimpleGridLayout(_itemSpacing, 25, _itemSpacing);

            //Grid Based Children
            foreach (var item in _icons) 
            {
                item.Initialize(_itemWidth, _itemHeight);
                item.Visible = true;
                // Items with an empty title are laid out but stay hidden.
                item.Visible = !string.IsNullOrEmpty(item.DisplayItem.Title);
                item.Location = locationHandler.GetNextPosition(_itemWidth, item.Height);
                item.Location = new Point(item.Location.X, item.Location.Y);
                // Tiles do not handle clicks themselves. PanelPressed hit-tests the panel instead.
                item.IsClickable = false;
                // Disabled items are greyed here, and PanelPressed also ignores them.
                if (!item.DisplayItem.Enabled)
                {
                    item.Gray();
                }
                if (item is ActivitySection)
                {
                    item.Location = new Point(item.Location.X + 10, item.Location.Y);
                }
            }

            // Buttons are built after layout, because each one stores its section's laid-out Y as
            // a scroll target.
            if (_topBar.Visible && _currentDisplayItem.IsSecondaryNavBarEnabled)
            {
                PlaceSecondaryNavBarButtons(DefaultSecondaryNavBarPadding);
            }

            _sIconsPanel.Width = _menuWidth;
            _sIconsPanel.Height = locationHandler.MaxHeight;
            _sIconsPanel.SpriteController.Name = "Sprite_RectangleSprite_IconsPanel";
            SetUpScrollingOnPanel(_sIconsPanel);
            _sIconsPanel.Enable();

            //Setting Up Scrollbar Draggable Box
            double totalHeightOfIconPanel = paperBoyMaxHeight > 0 ? paperBoyMaxHeight : _sIconsPanel.Height;

            _scrollbarBackground.Height = _visibleMenuHeight;

            if (_topBar.Visible)
            {
                _scrollbarBackground.Location = new Point(_scrollbarBackground.X, _topBar.Height);
                if (!_isTouchScreen)
                {
                    // Below a 50 px top bar, the down arrow moves from 580 to 530 within the
                    // track. The up arrow keeps its spot at the track top.
                    _scrollbarDownArrow.Location = new Point(_scrollbarDownArrow.X, _scrollbarDownArrowInitialLocation.Y - _topBar.Height);
                }
            }
            else
            {
                _scrollbarBackground.Location = new Point(_scrollbarBackground.X, 0);
                if (!_isTouchScreen)
                {
                    _scrollbarDownArrow.Location = _scrollbarDownArrowInitialLocation;
                    _scrollbarUpArrow.Location = _scrollbarUpArrowInitialLocation;
                }
            }

            // On touch screens the track is the whole visible height; otherwise it runs between
            // the two arrows.
            double availableHeight = _isTouchScreen ? _visibleMenuHeight : (_scrollbarDownArrow.Y - _scrollbarUpArrow.Height);

            // Box travel shrinks as content grows: e.g. available 580, content 1100, visible 550
            // gives 580*550/1100 = 290 px of travel and a 290 px box.
            _draggableYPixels = availableHeight * (totalHeightOfIconPanel - _visibleMenuHeight) / totalHeightOfIconPanel;
            _scrollbarDraggableBox.Height = availableHeight - _draggableYPixels;
            // On desktop, travel starts below the up arrow. On touch, it starts at 0.
            _scrollbarLowestY = _isTouchScreen ? _draggableYPixels : _scrollbarUpArrow.Height + _draggableYPixels;
            _scrollbarHighestY = _isTouchScreen ? 0 : _scrollbarUpArrow.Height;

            // When the content fits (content <= visible height), travel is zero or negative, the
            // box fills or exceeds the track, and the scrollbar is hidden.
            if (_scrollbarDraggableBox.Height < availableHeight)
            {
                _scrollbarDraggableBox.Location = new Point(_scrollbarDraggableBox.X, 0);
                _scrollbarDraggableBox.Visible = true;
                _scrollbarBackground.Visible = true;

                if (!_isTouchScreen)
                {
                    _scrollbarDraggableBox.Location = new Point(_scrollbarDraggableBox.X, _scrollbarUpArrow.Height);
                    _scrollbarDraggableBox.Dragging.Rect = new Rect(_scrollbarDraggableBox.X, _scrollbarDraggableBox.Y, 0, _draggableYPixels);
                    _scrollbarDraggableBox.Dragging.IsEnabled = true;
                    
                    _scrollbarDraggableBox.Enable();
                    _scrollbarBackground.Enable();
                    _scrollbarDownArrow.Enable();
                    _scrollbarUpArrow.Enable();
                }

                _lastYPositionOfScrollbarBox = _scrollbarDraggableBox.Y;
                // The remembered positions are reset here so the first drag or momentum delta
                // starts at the new layout.
                _lastYPositionOfPanel = _sIconsPanel.Height > 0 ? _sIconsPanel.Y : _sPlacedIconsPanel.Y;
            }
            else
            {
                _scrollbarDraggableBox.Location = new Point(_scrollbarDraggableBox.X, 0);
                _scrollbarDraggableBox.Visible = false;
                _scrollbarBackground.Visible = false;

                if (!_isTouchScreen)
                {
                    _scrollbarDraggableBox.Dragging.IsEnabled = false;

                    _scrollbarDraggableBox.Disable();
                    _scrollbarBackground.Disable();
                    _scrollbarDownArrow.Disable();
                    _scrollbarUpArrow.Disable();
                }
            }

            // Input is enabled and the framework nav bar is disabled each time the view is
            // rebuilt.
            UserInput.Enable();
            NavBar.Disable();
        }

        /// <summary>
        /// Builds one button per distinct section label and centres the row in the top-bar shadow.
        /// For example, four buttons of 160 px with 15 px gaps start at 374 - 7.5 - 160 - 175 =
        /// 31.5 and end 31.5 px from the right edge.
        /// </summary>
        private void PlaceSecondaryNavBarButtons(int padding)
        {
            List<string> secondaryNavBarHeaderOptions = new List<string>();
            List<ActivityMenuItem> activitySections = new List<ActivityMenuItem>();
            foreach (ActivityMenuItem icon in _icons)
            {
                if (icon is ActivitySection)
                {
                    // A section's button label is its subheading, or for books its title, cut at
                    // the first '('; duplicate labels keep only the first section.
                    var header = icon.DisplayItem.Subheading.Split(new[] { "(" }, StringSplitOptions.None)[0];

                    if (icon.DisplayItem.Type.Contains("Book"))
                    {
                        header = icon.DisplayItem.Title.Split(new[] { "(" }, StringSplitOptions.None)[0];
                    }

                    if (!secondaryNavBarHeaderOptions.Contains(header))
                    {
                        secondaryNavBarHeaderOptions.Add(header);
                        activitySections.Add(icon);
                    }
                }
            }

            int buttonWidth = DefaultSecondaryNavBarButtonWidth;
            // The button height is the shadow height minus 7: with a 50 px shadow, buttons are 43
            // px tall at y 3.5.
            double buttonHeight = _topBarShadow.Height - 7;
            int secondaryNavBarFontSize = SecondaryNavBarFontSize;

            Point start;
            if (secondaryNavBarHeaderOptions.Count % 2 == 0)
            {
                if (secondaryNavBarHeaderOptions.Count > 4)
                {
                    // Above four buttons, each extra button takes 30 px off every button and every
                    // two extra shave a point off the font.
                    buttonWidth = DefaultSecondaryNavBarButtonWidth - 30 * (secondaryNavBarHeaderOptions.Count - 4);
                    // For example, six buttons become 160 - 60 = 100 px wide with a 14 - 1 = 13 pt
                    // font.
                    secondaryNavBarFontSize = secondaryNavBarFontSize - (secondaryNavBarHeaderOptions.Count - 4) / 2;
                }
                double startX = _topBarShadow.Width / 2 - padding / 2.0 - buttonWidth;
                if (secondaryNavBarHeaderOptions.Count > 2)
                {
                    // Buttons are centred: an even count straddles the centre with half the
                    // padding either side, an odd count puts the middle button on it.
                    startX -= (((double)secondaryNavBarHeaderOptions.Count) - 2) / 2 * (buttonWidth + padding);
                }
                start = new Point(startX, _topBarShadow.Height / 2 - (buttonHeight / 2));
            }
            else
            {
                if (secondaryNavBarHeaderOptions.Count > 3)
                {
                    buttonWidth = DefaultSecondaryNavBarButtonWidth - 30 * (secondaryNavBarHeaderOptions.Count - 3);
                    secondaryNavBarFontSize = secondaryNavBarFontSize - (secondaryNavBarHeaderOptions.Count - 3) / 2;
                }
                // An odd count centres its middle button. For example, three buttons start at 374
                // - 80 - 175 = 119.
                double startX = _topBarShadow.Width / 2 - buttonWidth / 2.0;
                if (secondaryNavBarHeaderOptions.Count > 1)
                {
                    startX -= (((double)secondaryNavBarHeaderOptions.Count) - 1) / 2 * (buttonWidth + padding);
                }
                start = new Point(startX, _topBarShadow.Height / 2 - (buttonHeight / 2));
            }

            foreach (ActivityMenuItem icon in activitySections)
            {
                var button = InitializeRectangleSprite(_topBarShadow);
                button.Width = buttonWidth;
                button.Height = buttonHeight;
                // Button colours look up the current scheme, so this needs a background name that
                // is a ColorScheme key.
                button.SetColor(ColorScheme[_currentColorSchemeColor].DarkColor);
                button.Location = start;
                // Each button stores its section's Y minus spacing as the scroll target for the
                // jump.
                button.Vars["yPos"] = icon.Location.Y - _itemSpacing;
                button.Pressed += SecondaryNavBarButtonPressed;
                button.Enable();
                _secondaryNavBarButtons.Add(button);

                start = new Point(start.X + buttonWidth + padding, start.Y);

                var header = icon.DisplayItem.Subheading.Split(new[] { "(" }, StringSplitOptions.None)[0];
                if (icon.DisplayItem.Type.Contains("Book"))
                {
                    header = icon.DisplayItem.Title.Split(new[] { "(" }, StringSplitOptions.None)[0];
                }
                var buttonText = InitializeText(header, button);
                buttonText.SetColor(HeadingFontColor);
                buttonText.FontSize = secondaryNavBarFontSize;
                buttonText.Width = buttonWidth;
                buttonText.Height = buttonHeight;
                buttonText.TextAlignment = TextAlignment.Center;
                buttonText.VerticalContentAlignment = VerticalContentAlignment.MIDDLE;
                buttonText.Location = Point.Origin;
            }

            // Called only when sections exist; with none, indexing the empty list would throw.
            _activeSecondaryNavBarButton = _secondaryNavBarButtons[0];
            _activeSecondaryNavBarButton.SetColor(ColorScheme[_currentColorSchemeColor].Color);
        }

        /// <summary>
        /// The drag rectangle limits the panel Y to between -dragHeight and 0. For example, 1100 px
        /// of content in a 550 px view allows Y from -550 to 0. Only touch screens enable direct
        /// dragging; desktop scrolls through the scrollbar.
        /// </summary>
        private void SetUpScrollingOnPanel(ISprite panel)
        {
            // Drag range is the content height beyond the visible area; none is set when the
            // content fits.
            int dragHeight = (int)panel.Height - _visibleMenuHeight;

            if (dragHeight < 0)
                dragHeight = 0;

            if (dragHeight > 0)
            {
                panel.Dragging.Rect = new Rect(panel.X, -dragHeight, 0, dragHeight);
                if (_isTouchScreen)
                {
                    panel.Dragging.IsEnabled = true;
                    panel.Dragging.HasMomentum = true;
                }
            }
        }

        /// <summary>
        /// The pressed button takes the main colour and the others the dark one. The jump itself
        /// runs in the polling handler.
        /// </summary>
        private void SecondaryNavBarButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            _activeSecondaryNavBarButton = sender as IRectangleSprite;

            foreach(var button in _secondaryNavBarButtons) 
            {
                button.SetColor(button == _activeSecondaryNavBarButton ? ColorScheme[_currentColorSchemeColor].Color : ColorScheme[_currentColorSchemeColor].DarkColor);
            }

            if (_activeSecondaryNavBarButton != null)
            {
                ScrollViewTo((double)_activeSecondaryNavBarButton.Vars["yPos"]);
            }
        }

        #endregion

        #region Prepare Processing

        /// <summary>
        /// The start point is recorded so PanelPressed can tell a tap from a drag.
        /// </summary>
        private void PanelPressBegan(object sender, PressEventArgs pressEventArgs)
        {
           _pressPoint = pressEventArgs.Point;
        }

        private void PanelPressed(object sender, PressEventArgs pressEventArgs)
        {
            //This makes it so if the user moves his finger significantly and stops on a link, the link will not trigger.
            if (_pressPoint != pressEventArgs.Point)
            {
                var panel = sender as IRectangleSprite;
                // The 10 px cancel applies only when the panel has no dragging enabled. On
                // draggable panels, sections decide for themselves through
                // DraggedTooFarToFirePressEvent.
                if (panel != null && !panel.Dragging.IsEnabled && _pressPoint.DistanceFrom(pressEventArgs.Point) > 10)
                {
                    return;
                }
            }

            _lastPressPoint = pressEventArgs.Point;

            // Grid icons are hit-tested before placed root icons, so a grid icon wins where both
            // overlap.
            var icon = _icons.FirstOrDefault(x => x.HitTest(_lastPressPoint)) ?? _rootMenuIcons.FirstOrDefault(x => x.HitTest(_lastPressPoint));
            if (icon != null)
            {
                var menuItem = icon.DisplayItem;
                if (menuItem.Type.Contains("ActivitySection"))
                {
                    var section = _icons.First(x => x.DisplayItem.Key == menuItem.Key) as ActivitySection;
                    // A section forwards the click to the activity under the point, unless it was
                    // dragged too far, which cancels the click.
                    menuItem = (section.DraggedTooFarToFirePressEvent) ? null : section.FindActivityPressed(_lastPressPoint);
                }
                // A null result, from a cancelled drag or a miss inside a section, and disabled
                // items are both ignored.
                if (menuItem != null && menuItem.Enabled)
                {
                    PrepareForProcessClick(menuItem, ClickStatus.Forward);
                }
            }
        }

        /// <summary>
        /// Only the target and flag are set here. ScrollbarPollingHandler moves the panel on later
        /// ticks.
        /// </summary>
        private void ScrollViewTo(double yPos)
        {
            _secondaryNavBarScrollToY = yPos;

            _isSecondaryNavBarScrolling = true;
        }

        /// <summary>
        /// The click is only recorded here. State 3 plays the sound and then processes it.
        /// </summary>
        private void PrepareForProcessClick(ActivityMenu_DisplayItem menuItem, ClickStatus clickStatus)
        {
            _clickStatus = clickStatus;
            _menuItemToProcess = menuItem;
            StateManager.GoToState(3);
        }

        /// <summary>
        /// Forward pushes history, Back has already popped it, and Home has already cleared it.
        /// </summary>
        private enum ClickStatus
        {
            Forward,
            Back,
            Home
        }

        #endregion

        #region State3 Processing

        private void ProcessClick(ActivityMenu_DisplayItem newDisplayItem)
        {
            // Clicks are ignored while the manager-unavailable overlay is open.
            if (_managerUnavailableBackground.Visible)
            {
                return;
            }

            // Activity instances are launched or queued. Items with children open as a new view,
            // and other items change nothing.
            var child = newDisplayItem as ActivityMenu_ActivityInstance;
            if (child != null)
            {
                UserInput.Disable();

                // The activity-specific data is turned into a string dictionary before it is
                // handed over.
                var activitySpecific = _activitySpecificDataBuilder.BuildActivitySpecificDictionary(child.ActivitySpecific);

                LoadActivity(child.ActivityName, child.DataSet, activitySpecific);
            }
            else if (newDisplayItem.Children.Any())
            {
                UserInput.Disable();
                // Back and Home already removed or cleared history, so only a forward click pushes
                // the current item.
                if (_clickStatus == ClickStatus.Forward)
                {
                    _displayItemHistory.Push(_currentDisplayItem);
                }

                // The new item becomes current before State 2, which rebuilds everything from it.
                _currentDisplayItem = newDisplayItem;
                
                StateManager.GoToState(2);
            }
        }

        /// <summary>
        /// Saves the breadcrumb, then either queues the activity with an animation or launches it
        /// with LetsGo.
        /// </summary>
        private void LoadActivity(string activity, int dataSet, Dictionary<string, string> activitySpecific = null, Guid? reviewableActivityNode = null)
        {
            // Breadcrumb keys run root-side first without the root itself, ending at the current
            // item; LoadMenuData replays them next session.
            SessionVariables["ActivityMenuBradcrumb"] = _displayItemHistory.Reverse().Skip(1).Union(new[] { _currentDisplayItem }).Select(x => x.Key).ToList();

            if (_queuingActive)
            {
                // When queuing, the activity is added instead of started and a shockwave flies
                // from the press point to the counter badge.
                _itemQueuedAnimation.Stop();
                // The queue is the one on Persistent, so it stays across menu instances until
                // cleared or run.
                Persistent.QueuedActivites.Enqueue(new ActivityInstance(activity, dataSet, activitySpecific));

                _itemQueuedAnimation.Location = _lastPressPoint;
                _itemQueuedAnimation.Play();

                _itemQueuedAnimation.MoveTo(new Point(_redSequenceCirle.ScreenX + _redSequenceCirle.Width / 2, _redSequenceCirle.ScreenY + _redSequenceCirle.Height / 2), 500);

                _activitiesQueuedText.SetText(Persistent.QueuedActivites.Count.ToString(CultureInfo.InvariantCulture));
                // The counter is re-centred inside the circle after each change, because its width
                // grows with more digits.
                _activitiesQueuedText.Location = new Point((_redSequenceCirle.Width - _activitiesQueuedText.Width) / 2, 1);

                UserInput.Enable();
            }
            else
            {
                LetsGo(activity, dataSet, activitySpecific, reviewableActivityNode);
            }

            
        }
        #endregion

        /// <summary>
        /// The polling timer is disposed here so it stops firing into a disposed menu.
        /// </summary>
        public override void Dispose()
        {
            if (_scrollbarPollingTimer != null)
            {
                _scrollbarPollingTimer.Dispose();
            }

            base.Dispose();
        }
    }
}
