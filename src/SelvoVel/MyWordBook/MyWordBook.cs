/*
 * Runs a timed picture-word activity in which the learner opens category tabs and clicks word
 * icons to hear sentences, some of which also play an animation. Each state method is a sequence
 * of steps selected by StateManager.Interaction; the default case calls RepeatInteraction. Intro
 * loads the assets, builds the tabs and gathers the icons. A tab press re-enters Intro at step 4,
 * which rebuilds, lays out and shows the icons for that tab. Icon clicks share _selectedIcon and
 * _itemsClickedCount, and the fifth click moves to the review state. A 60-second timer sets
 * _activityOver and ends the activity through ActivityOver, unless an animation is playing, in
 * which case AnimationItemClicked finishes first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;

namespace SelvoVel.MyWordBook
{
    [ActivityVisibility(ReleaseLevel.Released, ReleaseVisibility.Full)]
    [ProductFeature(Product.USofA)]
    public class MyWordBook : Activity
    {
        /// <summary>
        /// One Tab per category, added in the same order as _tabCategories; DisplayTabs relies on
        /// this and reads both lists by the same index.
        /// </summary>
        private readonly List<Tab> _tabsList = new List<Tab>();
        /// <summary>
        /// Frame rectangles of the selected tab's icons, split into rows of up to five;
        /// DisplayIconsForSelectedTab clears and refills these lists on every display.
        /// </summary>
        private readonly List<ISprite> _tabSpritesFirstRow = new List<ISprite>();
        private readonly List<ISprite> _tabSpritesSecondRow = new List<ISprite>();
        private readonly List<ISprite> _tabSpritesThirdRow = new List<ISprite>();
        /// <summary>
        /// Inset in pixels between an icon's background window and its picture or animation.
        /// SetupIcons sets it to 20 for ten icons or fewer and to 10 for more, and
        /// AnimationItemClicked reuses the current value.
        /// </summary>
        private int _borderSize = BorderSizeDefault;

        /// <summary>
        /// State numbers used by the State attributes and by GoToState; TabPressedIndex below is a
        /// step number inside the Intro state, not a state.
        /// </summary>
        protected const int IntroStateIndex = 1;
        protected const int GraphicItemClickedStateIndex = 2;
        protected const int AnimationItemClickedStateIndex = 3;
        protected const int ReviewMoreWordsStateIndex = 4;
        protected const int ActivityOverStateIndex = 5;

        /// <summary>
        /// Draw order: the bottom background is at 10, unselected tab rows at 10, the middle
        /// background at 15, selected-row tabs at 20, highlights at 25 and the top background at
        /// 30. Icon parts are stacked from 82 to 86.
        /// </summary>
        private const int TabZindex = 20;
        private const int HighlightTabZindex = 25;
        private const int BackgroundMidZindex = 15;
        private const int BackgroundBottomZindex = 10;
        private const int BackgroundTopZindex = 30;
        private const int IconZ = 82;
        private const int NumItemsToClick = 5;
        private const int SpaceUnderPicture = 5;
        private const int MaxNumFullSizedIcons = 10; //if there are more than 10 icons, need to resize them to the smaller size
        /// <summary>
        /// Intro step entered when a tab is pressed; steps 4 to 9 rebuild and show the icons for
        /// the pressed tab.
        /// </summary>
        private const int TabPressedIndex = 4;
        private const int BorderSizeDefault = 20;

        private readonly MyWordBookDataProvider _dynamicDataProvider;
        private readonly MyWordBookDatasetData _dataSetInfo;
        private readonly List<MyWordBookCategory> _tabCategories;
        private MyWordBookCategory _selectedCategory;
        private Tab _selectedTab;
        private Icon _selectedIcon;
        private bool _activityOver;

        private IActivityTimer _activityTimer;
        private IAudio _tabAudioToPlay;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct7;
        private IAudio _instruct14;
        private IAudio _instruct15;
        private IAudio _instruct16;
        private IAudio _instruct17;
        private IAudio _backgroundMusic;

        private IGraphic _splashScreen;
        private IGraphic _backgroundBottom;
        private IGraphic _backgroundMiddle;
        private IGraphic _backgroundTop;

        /// <summary>
        /// Counts icon clicks toward NumItemsToClick; it is never reset, so the review state is
        /// reached only once.
        /// </summary>
        private int _itemsClickedCount;
        /// <summary>
        /// Number of times Intro step 4 has run; the long spoken instructions play only when this
        /// is 1.
        /// </summary>
        private int _tabsShown;

        //for testing
        protected Tab Test_SelectedTab { get { return _selectedTab; } }
        protected List<Tab> Test_TabsList { get { return _tabsList; } }
        protected MyWordBookDataProvider Test_DynamicDataProvider { get { return _dynamicDataProvider; } }
        protected MyWordBookDatasetData Test_DataSetInfo { get { return _dataSetInfo; } }
        protected List<MyWordBookCategory> Test_TabCategories { get { return _tabCategories; } }
        protected bool test_activityOver { get { return _activityOver; } }
        protected int test_NumItemsToClick { get { return NumItemsToClick; } }
        protected int test_itemsClickedCount { get { return _itemsClickedCount; } }

        public MyWordBook(ActivityDependencies dependencies) : base(dependencies)
        {
            // The dataset description and the category list are fetched once here; Intro and the
            // layout methods read them afterwards without reloading.
            _dynamicDataProvider = new MyWordBookDataProvider(DynamicDataProvider);
            _dataSetInfo = _dynamicDataProvider.GetDatasetData(DataSet);
            _tabCategories = _dynamicDataProvider.GetCategories();
        }

        [State(IntroStateIndex)]
        public void Intro()
        {
            // Steps 0 to 3 run once at start-up. Steps 4 to 9 run both at start-up, after step 3,
            // and after every tab press, which jumps straight to step 4.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off while assets load and the splash instruction plays; step 9
                    // turns it back on.
                    DisableUserInput(true);
                    _backgroundBottom = InitializeGraphic("bgbottom");
                    _backgroundMiddle = InitializeGraphic("bgmiddle");
                    _backgroundTop = InitializeGraphic("bgtop");
                    _splashScreen = InitializeGraphic("splashScreen");
                    _instruct1 = InitializeAudio("Instruct1");
                    _instruct2 = InitializeAudio("Instruct2");
                    _instruct7 = InitializeAudio("Instruct7");
                    _instruct14 = InitializeAudio("Instruct14");
                    _instruct15 = InitializeAudio("Instruct15", AudioType.Narration);
                    _instruct16 = InitializeAudio("Instruct16");
                    _instruct17 = InitializeAudio("Instruct17");
                    _backgroundMusic = InitializeAudio("backgroundMusic", AudioType.Sfx);
                    CreateTabs();
                    break;
                case 1:
                    // Instruct14 and Instruct17 make the ReadAloud button flash while they play
                    // and stop when they end; both are played later by ReviewMoreWords and
                    // ActivityOver.
                    _instruct14.Started += ClickLetsGoOnStarted;
                    _instruct14.Stopped += ClickLetsGoOnStopped;
                    _instruct17.Started += ClickLetsGoOnStarted;
                    _instruct17.Stopped += ClickLetsGoOnStopped;
                    _splashScreen.Location = new Point(0, 0);
                    _splashScreen.Visible = true;
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct15));
                    break;
                case 2:
                    // Every tab starts grayed, and GetIconsForCurrentDataset ungrays and enables
                    // only the tabs that have words in datasets 1 through DataSet.
                    foreach (var tab in _tabsList) tab.Image.Gray();
                    GetStartingCategory();
                    GetIconsForCurrentDataset(DataSet);
                    break;
                case 3:
                    // The 60000 ms timer starts only after the icons exist. This means
                    // _selectedTab is already set when ActivityOver dereferences it.
                    _activityTimer = InitializeActivityTimer(60000, ActivityTimerEndedEvent);
                    _activityTimer.Start();
                    AudioManager.PlaySfx(_backgroundMusic, 1, true);
                    _backgroundBottom.Location = new Point(0, 0);
                    // The three background layers are stacked at y 0, 60 and 119, and their
                    // z-indices interleave them with the tabs.
                    _backgroundMiddle.Location = new Point(0, 60);
                    _backgroundTop.Location = new Point(0, 119);
                    _backgroundBottom.ZIndex = BackgroundBottomZindex;
                    _backgroundMiddle.ZIndex = BackgroundMidZindex;
                    _backgroundTop.ZIndex = BackgroundTopZindex;
                    _backgroundBottom.Visible = true;
                    _backgroundMiddle.Visible = true;
                    _backgroundTop.Visible = true;
                    _splashScreen.Visible = false;
                    break;
                case 4:
                    DisableUserInput(true);
                    // When reached at start-up, _selectedTab is the highlight tab chosen in step
                    // 2; after a press, it is the tab stored by that tab's Pressed handler.
                    _tabsShown++;
                    _tabAudioToPlay = _selectedTab.IAudio;
                    break;
                case 5:
                    GetIconsForSelectedTab();
                    break;
                case 6:
                    SetupIcons();
                    break;
                case 7:
                    DisplayTabs();
                    DisplayIconsForSelectedTab();
                    break;
                case 8:
                    // The combined instruction sequence plays only on the first pass; later tab
                    // presses skip it, but the last instruction is still set to Instruct7 each
                    // time.
                    if (_tabsShown == 1)
                        StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_instruct2, _instruct1, _instruct7)));
                    AudioManager.SetLastInstruction(_instruct7);
                    break;
                case 9:
                    // The tab's spoken category name plays without waiting, and input is enabled
                    // at the same time so the learner can click during it.
                    AudioManager.Play(_tabAudioToPlay);
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Wired in Intro step 1 to the Started event of Instruct14 and Instruct17.
        /// </summary>
        private void ClickLetsGoOnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.StartFlashing(NavBarButton.ReadAloud);
        }

        private void ClickLetsGoOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.StopFlashing(NavBarButton.ReadAloud);
        }

        [State(GraphicItemClickedStateIndex)]
        public void ItemClicked()
        {

            // Step 0 loads the sentence audio and step 1 blocks input while it plays. Step 2 hides
            // the click highlight, re-enables input and counts the click.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Sentence audio is loaded anew on each click, and GetIconsForSelectedTab
                    // disposes it when the tab is rebuilt.
                    _selectedIcon.Sentence1Audio = InitializeAudio(_selectedIcon.Sentence1AudioName, AudioType.Narration);
                    break;
                case 1:
                    DisableUserInput(true);
                    StateManager.WaitFor(AudioManager.Play(_selectedIcon.Sentence1Audio));
                    break;
                case 2:
                    _selectedIcon.FrameHighlight.Visible = false;
                    EnableUserInput();
                    CountItemsClicked();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }

        /// <summary>
        /// Clicks made after the timer has ended are ignored. Only the exact fifth click triggers
        /// review: clicks 1 to 4 just count, click 5 goes to ReviewMoreWords, and click 6 makes the
        /// count 6 without another transition.
        /// </summary>
        private void CountItemsClicked()
        {
            if (_activityOver) return;
            _itemsClickedCount++;
            if (_itemsClickedCount == NumItemsToClick) StateManager.GoToState(ReviewMoreWordsStateIndex);
        }

        [State(AnimationItemClickedStateIndex)]
        public void AnimationItemClicked()
        {
            // Step 0 loads the animation and both sentences, and step 1 fits the animation over
            // the still picture and hides the picture. Steps 2 and 3 each wait for a sentence plus
            // one animation play. Step 4 disposes the animation and restores the picture, and step
            // 5 ends the activity if the timer expired meanwhile.
            switch (StateManager.Interaction)
            {
                case 0:
                    _selectedIcon.IAnimation = InitializeAnimation(_selectedIcon.Name, _selectedIcon.FrameRectangle);
                    _selectedIcon.Sentence1Audio = InitializeAudio(_selectedIcon.Sentence1AudioName, AudioType.Narration);
                    // A second sentence name of "n/a" leaves Sentence2Audio null instead of
                    // loading audio.
                    _selectedIcon.Sentence2Audio = _selectedIcon.Sentence2AudioName == "n/a" ? null : InitializeAudio(_selectedIcon.Sentence2AudioName, AudioType.Narration);
                    // One level above the picture, which puts it below the frame (IconZ + 3) and
                    // the highlight (IconZ + 4).
                    _selectedIcon.IAnimation.ZIndex = _selectedIcon.Image.ZIndex + 1;
                    break;
                case 1:
                    // Same sizing and centring that SetupIcons applies to the still picture, using
                    // the current _borderSize, so the animation covers exactly the picture's area.
                    _selectedIcon.IAnimation.Resize(_selectedIcon.BackgroundGraphic.Width - _borderSize, _selectedIcon.BackgroundGraphic.Height - _borderSize, true, true);
                    _selectedIcon.IAnimation.CenterRegPoint();
                    _selectedIcon.IAnimation.Location = new Point(_selectedIcon.BackgroundGraphic.Width/2, _selectedIcon.BackgroundGraphic.Width/2);
                    _selectedIcon.Image.Visible = false;
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_selectedIcon.Sentence1Audio));
                    StateManager.WaitFor(_selectedIcon.IAnimation.Play());
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_selectedIcon.Sentence2Audio));
                    StateManager.WaitFor(_selectedIcon.IAnimation.Play());
                    break;
                case 4:
                    _selectedIcon.FrameHighlight.Visible = false;
                    // The animation is created per click and disposed here, and the field is
                    // cleared so a later rebuild in GetIconsForSelectedTab does not dispose it
                    // again.
                    _selectedIcon.IAnimation.Dispose();
                    _selectedIcon.IAnimation = null;
                    _selectedIcon.Image.Visible = true;
                    // CountItemsClicked returns early once _activityOver is set, so it does not
                    // send the state to review before step 5 can route to ActivityOver.
                    CountItemsClicked();
                    break;
                case 5:
                    EnableUserInput();
                    // ActivityTimerEndedEvent does not interrupt this state, so a timer that ended
                    // during the animation takes effect here.
                    if (_activityOver) StateManager.GoToState(ActivityOverStateIndex);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }

        }

        [State(ReviewMoreWordsStateIndex)]
        public void ReviewMoreWords()
        {
            switch (StateManager.Interaction)
            {
                // Input stays enabled and the ReadAloud button is turned off while Instruct16 and
                // then Instruct14 play. Instruct14 triggers the ReadAloud flashing set up in Intro
                // and the highlighting in AudioManager_AudioStarted.
                case 0:
                    EnableUserInput();
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(_instruct16,_instruct14)));
                    NavBar.EnableButton(NavBarButton.ReadAloud, false);
                    NavBar.LegacyShow(false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ActivityOverStateIndex)]
        public void ActivityOver()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The timer is stopped, disposed and cleared, so the ended event fires once
                    // and ActivityOver cannot be re-entered from it.
                    _activityTimer.Stop();
                    _activityTimer.Dispose();
                    _activityTimer = null;
                    // Icons and tabs are disabled so no further presses start a new state after
                    // the activity is over.
                    foreach (var icon in _selectedTab.Icons) icon.Image.Disable();
                    foreach (var tab in _tabsList) tab.Image.Disable();
                    // _selectedIcon is null if no icon was ever clicked.
                    if (_selectedIcon!=null)_selectedIcon.FrameHighlight.Visible = false;
                    EnableUserInput();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_instruct17));
                    NavBar.EnableButton(NavBarButton.ReadAloud, false);
                    NavBar.LegacyShow(false);
                    // Interrupts the sound-effect channel, where Intro step 3 started the
                    // background music.
                    AudioManager.InterruptSfxChannel();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Asset names are derived from the category name: "&lt;name&gt;tab" for the tab,
        /// "&lt;name&gt;tabhighlight" for its highlight and "&lt;name&gt;" for its spoken audio.
        /// </summary>
        private void CreateTabs()
        {
            foreach (var cat in _tabCategories)
            {
                _tabsList.Add(new Tab
                {
                    Category = cat,
                    Image = InitializeGraphic(cat.Name + "tab"),
                    HighlightImage = InitializeGraphic(cat.Name + "tabhighlight"),
                    IAudio = InitializeAudio(cat.Name, AudioType.Narration),
                    Icons = new List<Icon>()
                });
            }

            //this registers the event handler to go to the tab when it is pressed
            foreach (var tab in _tabsList)
            {
                // Each handler captures its own copy of the tab, so it selects the tab it was
                // attached to.
                Tab tab1 = tab;
                tab.Image.Pressed += (sender, args) =>
                {
                    _selectedTab = tab1;
                    _selectedCategory = tab1.Category;
                    tab1.HighlightImage.Visible = true;
                    // Showing the highlight at once gives immediate feedback; DisplayTabs in step
                    // 7 later recomputes every tab's highlight visibility.
                    StateManager.GoToState(IntroStateIndex, TabPressedIndex);
                };
            }
        }

        /// <summary>
        /// Collects icons cumulatively: datasets 1 through the given one are all read, so dataset 3
        /// yields the words of datasets 1, 2 and 3. This runs once, in Intro step 2; running it
        /// again would add duplicate icons.
        /// </summary>
        private void GetIconsForCurrentDataset(int dataset)
        {
            MyWordBookDatasetData currentDataSetInfo = null;
            for (int i = 1; i <= dataset; i++)
            {
                //get each form between current dataset and 1 
                currentDataSetInfo = _dynamicDataProvider.GetDatasetData(i);
                foreach (var myWordBookData in currentDataSetInfo.MyWordBookDatas)
                {
                    //make sure the tab that contains that category is ungrayed
                    Tab cat = _tabsList.Single(tab => tab.Category.Name == myWordBookData.Category);
                    cat.Image.Ungray();
                    cat.Image.Enable();

                    //add the icon to the list of icons for the category
                    bool b = myWordBookData.IsAnimation;
                    // Same lookup as above; it returns the tab that was just ungrayed.
                    Tab tab = _tabsList.Single(t => t.Category.Name == myWordBookData.Category);
                    tab.Icons.Add(new Icon
                    {
                        IsAnimation = b,
                        Name = myWordBookData.IconName,
                        DisplayTextString = myWordBookData.DisplayText,
                        Sentence1AudioName = myWordBookData.SentenceAudio1,
                        Sentence2AudioName = myWordBookData.SentenceAudio2
                    });
                }
            }

            //select the tab that is to be highlighted
            _selectedTab = _tabsList.First(tab => tab.Category.Name == currentDataSetInfo.MyWordBookDatas[0].HighlightCategory);
        }

        private void SetupIcons()
        {
            // The smaller layout moves the highlight up by 15 pixels and the larger layout by 23;
            // the icon and frame offsets are zero in both layouts.
            Point xOffsetFixForBiggerIcon = new Point(0, 0);
            Point iconYOffsetFixForBiggerIcon = new Point(0, 0);
            Point textYOffsetFixForBiggerIcon = new Point(-23, -23);

            Point xOffsetFixForSmallerIcon = new Point(0, 0);
            Point iconYOffsetFixForSmallerIcon = new Point(0, 0);
            Point textYOffsetFixForSmallerIcon = new Point(-15, -15);

            Point xOffset;
            Point iconYOffset;
            Point textYOffset;

            // More than ten icons switches to the small window graphics chosen in
            // GetIconsForSelectedTab and a 10-pixel border. For example, 11 icons give _borderSize
            // 10 and 10 icons give 20.
            if (_selectedTab.Icons.Count > MaxNumFullSizedIcons)
            {
                xOffset = xOffsetFixForSmallerIcon;
                iconYOffset = iconYOffsetFixForSmallerIcon;
                textYOffset = textYOffsetFixForSmallerIcon;
                _borderSize = MaxNumFullSizedIcons;
            }
            else
            {
                _borderSize = BorderSizeDefault;
                xOffset = xOffsetFixForBiggerIcon;
                iconYOffset = iconYOffsetFixForBiggerIcon;
                textYOffset = textYOffsetFixForBiggerIcon;
            }
            foreach (var icon in _selectedTab.Icons)
            {
                icon.FrameRectangle.Width = icon.BackgroundGraphic.Width;
                // The frame is as wide as the background window and as tall as the highlight plus
                // the label plus 5 pixels of gap.
                icon.FrameRectangle.Height = icon.FrameHighlight.Height + icon.DisplayText.Height + SpaceUnderPicture;

                icon.BackgroundGraphic.ChangeParentTo(icon.FrameRectangle);
                icon.BackgroundGraphic.Location = xOffset;

                icon.FrameGraphic.ChangeParentTo(icon.FrameRectangle);
                icon.FrameGraphic.Location = iconYOffset;

                icon.FrameHighlight.ChangeParentTo(icon.FrameRectangle);
                icon.FrameHighlight.Location = textYOffset;
                icon.FrameHighlight.Visible = false;

                icon.DisplayText.ChangeParentTo(icon.FrameRectangle);
                icon.DisplayText.Visible = true;

                icon.Image.Enable();
                icon.Image.ChangeParentTo(icon.FrameRectangle);
                // Fits the picture inside the window minus the border. For example, a 120×100
                // window with the default border of 20 gives a 100×80 area.
                icon.Image.Resize(icon.BackgroundGraphic.Width - _borderSize, icon.BackgroundGraphic.Height - _borderSize, 
                    true, true);
                icon.Image.CenterRegPoint();
                // After CenterRegPoint, the location is the picture's centre; both coordinates use
                // half the window width.
                icon.Image.Location = new Point(icon.BackgroundGraphic.Width/2, icon.BackgroundGraphic.Width/2);

                Icon icon1 = icon;
                // A new Pressed handler is attached on each rebuild. GetIconsForSelectedTab
                // creates a new Image every time, so each image carries one handler.
                icon.Image.Pressed += (sender, args) =>
                {
                    icon1.FrameHighlight.Visible = true;
                    DisableUserInput(true);
                    _selectedIcon = icon1;
                    // The icon's IsAnimation flag selects the state: animation icons go to
                    // AnimationItemClicked, and all others go to ItemClicked.
                    StateManager.GoToState(icon1.IsAnimation ? AnimationItemClickedStateIndex : GraphicItemClickedStateIndex);
                };
            }
        }

        private void GetStartingCategory()
        {
            // Reads the same first entry of the current dataset that sets _selectedTab in
            // GetIconsForCurrentDataset, so the starting category and the starting tab match.
            _selectedCategory = _tabCategories.First(myWordBookCategory => myWordBookCategory.Name == _dataSetInfo.MyWordBookDatas[0].HighlightCategory);
        }

        private void DisplayTabs()
        {
            // The centring width uses the row 1 count for tabs in the selected category's row, and
            // the row 2 count for all other tabs.
            int maxRow1 = _tabCategories.Count(myWordBookCategory => myWordBookCategory.Row == 1);
            int maxRow2 = _tabCategories.Count(myWordBookCategory => myWordBookCategory.Row == 2);
            for (int iRow1 = 0, iRow2 = 0, i = 0; i < _tabsList.Count; i++)
            {
                var tabdata = _tabCategories[i];
                // Tabs in the selected category's row go to the front row at y 72 with the higher
                // z-index; all others go to the back row at y 11.
                if (tabdata.Row == _selectedCategory.Row)
                {
                    // Tabs are 58 pixels apart and centred on an 800-pixel width. For example, 4
                    // tabs give a start of (800 - 232) / 2 = 284, so they sit at x 284, 342, 400
                    // and 458.
                    int x = (800 - 58 * maxRow1) / 2 + iRow1 * 58;
                    _tabsList[i].Image.Location = new Point(x, 72);
                    _tabsList[i].HighlightImage.Location = new Point(x, 72);
                    _tabsList[i].Image.ZIndex = TabZindex;
                    iRow1++;
                }
                else
                {
                    int x = (800 - 58 * maxRow2) / 2 + iRow2 * 58;
                    _tabsList[i].Image.Location = new Point(x, 11);
                    _tabsList[i].HighlightImage.Location = new Point(x, 11);
                    _tabsList[i].Image.ZIndex = TabZindex - 10;
                    iRow2++;
                }
                _tabsList[i].Image.Visible = true;
                _tabsList[i].HighlightImage.ZIndex = HighlightTabZindex;
                // Only the selected category's highlight is shown, which replaces any highlight
                // left visible from an earlier press.
                _tabsList[i].HighlightImage.Visible = _tabsList[i].Category.Name == _selectedCategory.Name;
            }
        }

        /// <summary>
        /// Disposes every sprite and sound held by the selected tab's icons, then recreates the
        /// sprites. Sentence audio is not recreated here; the click states load it on demand.
        /// </summary>
        private void GetIconsForSelectedTab()
        {
            foreach (var icon1 in _selectedTab.Icons)
            {
                var icon = icon1;
                if (icon.Image != null) icon.Image.Dispose();
                if (icon.IAnimation != null) icon.IAnimation.Dispose();
                if (icon.FrameRectangle != null) icon.FrameRectangle.Dispose();
                if (icon.DisplayText != null) icon.DisplayText.Dispose();
                if (icon.BackgroundGraphic != null) icon.BackgroundGraphic.Dispose();
                if (icon.FrameGraphic != null) icon.FrameGraphic.Dispose();
                if (icon.FrameHighlight != null) icon.FrameHighlight.Dispose();
                if (icon.Sentence1Audio != null) icon.Sentence1Audio.Dispose();
                if (icon.Sentence2Audio != null) icon.Sentence2Audio.Dispose();
            }


            foreach (var icon2 in _selectedTab.Icons)
            {
                var icon = icon2;
                icon.Image = InitializeGraphic(icon.Name);
                icon.FrameRectangle = InitializeRectangleSprite();
                icon.DisplayText = InitializeText(icon.DisplayTextString);
                // The window graphics depend on the tab's icon count, using the same more-than-ten
                // threshold that SetupIcons and DisplayIconsForSelectedTab apply. The highlight
                // graphic also differs between animation and still icons.
                if (_selectedTab.Icons.Count > MaxNumFullSizedIcons)
                {
                    icon.BackgroundGraphic = InitializeGraphic("Icon_smallerwindow");
                    icon.FrameGraphic = InitializeGraphic("Icon_smallerwindow_frame");
                    icon.FrameHighlight = icon.IsAnimation
                        ? InitializeGraphic("Icon_smallerwindow_highlightanimation")
                        : InitializeGraphic("Icon_smallerwindow_highlightgraphic");
                }
                else
                {
                    icon.BackgroundGraphic = InitializeGraphic("Icon_bgwindow");
                    icon.FrameGraphic = InitializeGraphic("Icon_bgwindow_frame");
                    icon.FrameHighlight = icon.IsAnimation
                        ? InitializeGraphic("Icon_bgwindow_highlightanimation")
                        : InitializeGraphic("Icon_bgwindow_highlightgraphic");
                }
                // Stacking order from back to front: rectangle, background window, picture, frame,
                // highlight.
                icon.FrameRectangle.ZIndex = IconZ;
                icon.BackgroundGraphic.ZIndex = IconZ + 1;
                icon.Image.ZIndex = IconZ + 2;
                icon.FrameGraphic.ZIndex = IconZ + 3;
                icon.FrameHighlight.ZIndex = IconZ + 4;

                icon.FrameRectangle.Visible = true;
            }
        }

        private void DisplayIconsForSelectedTab()
        {
            int xIconStart = 10;
            int yIconStartRow2 = 345;
            double xIconSpace = 10.5;
            bool firstRow = true, inRow2 = false;

            // The previous tab's row lists are emptied, and their sprites disposed, before the new
            // tab's icons are sorted into rows.
            foreach (var icon in _tabSpritesFirstRow) icon.Dispose();
            foreach (var icon in _tabSpritesSecondRow) icon.Dispose();
            foreach (var icon in _tabSpritesThirdRow) icon.Dispose();
            _tabSpritesFirstRow.Clear();
            _tabSpritesSecondRow.Clear();
            _tabSpritesThirdRow.Clear();

            // With more than ten icons, the smaller windows let the second row move up from y 345
            // to y 284.
            if (_selectedTab.Icons.Count > MaxNumFullSizedIcons)
            {
                yIconStartRow2 = 284;
            }

            var iconsLeft = _selectedTab.Icons.Count;
            int currentlyAdded = 0;
            // Icons are taken five at a time. The first chunk fills row one, the second fills row
            // two, and every later chunk goes to row three. For example, 12 icons give rows of 5,
            // 5 and 2, and 17 icons give 5, 5 and 7.
            while (iconsLeft > 0)
            {
                var max = iconsLeft < 5 ? iconsLeft : 5;
                for (int j = currentlyAdded; j < currentlyAdded + max; j++)
                {
                    if (firstRow)
                    {
                        _tabSpritesFirstRow.Add(_selectedTab.Icons[j].FrameRectangle);
                    }
                    else if (inRow2)
                    {
                        _tabSpritesSecondRow.Add(_selectedTab.Icons[j].FrameRectangle);
                    }
                    else
                    {
                        _tabSpritesThirdRow.Add(_selectedTab.Icons[j].FrameRectangle);
                    }
                }
                currentlyAdded += max;
                if (firstRow)
                {
                    firstRow = false;
                    inRow2 = true;
                }
                else if (inRow2)
                {
                    inRow2 = false;
                }
                iconsLeft -= max;
            }

            // A third row switches to a start of 60 and a step of 60 in place of 10 and 10.5, and
            // also shrinks every label to font size 16.
            if (_tabSpritesThirdRow.Count > 0)
            {
                xIconSpace = 60;
                xIconStart = 60;
            }
            _tabSpritesFirstRow.Space(new Point(xIconStart, 128), new Point(xIconSpace, 0));

            if (!Equals(_tabSpritesSecondRow.Count, 0))
            {
                // Each lower row starts at the x of the first sprite in the row above after
                // spacing, so the rows line up on the left.
                _tabSpritesSecondRow.Space(new Point(_tabSpritesFirstRow[0].X, yIconStartRow2), new Point(xIconSpace, 0));
            }
            if (!Equals(_tabSpritesThirdRow.Count, 0))
            {
                _tabSpritesThirdRow.Space(new Point(_tabSpritesSecondRow[0].X, 440), new Point(xIconSpace, 0));
            }

            if (_tabSpritesThirdRow.Count > 0)
            {
                // Finds the text children among each frame's children, which are the labels
                // attached in SetupIcons.
                foreach (var icon in _tabSpritesFirstRow.SelectMany(icon => icon.Children, (icon, child) => new { icon, child }).Where(a => a.child is IText).Select(a => a.child))
                {
                    ((IText)icon).FontSize = 16;
                }
                foreach (var icon in _tabSpritesSecondRow.SelectMany(icon => icon.Children, (icon, child) => new { icon, child }).Where(a => a.child is IText).Select(a => a.child))
                {
                    ((IText)icon).FontSize = 16;
                }
                foreach (var icon in _tabSpritesThirdRow.SelectMany(icon => icon.Children, (icon, child) => new { icon, child }).Where(a => a.child is IText).Select(a => a.child))
                {
                    ((IText)icon).FontSize = 16;
                }
            }

            foreach (var icon in _selectedTab.Icons)
            {
                // Centres each label under its window, 5 pixels below the background's bottom
                // edge.
                icon.DisplayText.Location = new Point((icon.FrameRectangle.Width - icon.DisplayText.Width) / 2, icon.BackgroundGraphic.Height + SpaceUnderPicture);
            }
        }

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // Checked by audio name: Instruct14 keeps the ReadAloud button highlighted while it
            // plays, in addition to the flashing wired in Intro.
            if (e.AudioRecord.Name == "Instruct14") NavBar.Highlight(NavBarButton.ReadAloud);
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "Instruct14") NavBar.Unhighlight(NavBarButton.ReadAloud);
            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Raised by the timer from Intro step 3. If an animation is playing, the state is left
        /// alone, and AnimationItemClicked step 5 moves to ActivityOver once the animation
        /// finishes.
        /// </summary>
        public void ActivityTimerEndedEvent(object source, EventArgs e)
        {
            _activityOver = true;
            if (StateManager.State != AnimationItemClickedStateIndex) StateManager.GoToState(ActivityOverStateIndex);
        }

    }
}
