/*
 * Runs a three-page picture activity as a state machine: an intro video, then one page per pass
 * through PageState, then a goodbye. On each page the user clicks images; ImagePressed records the
 * matching text, audio and list position, and ClickedImage fades the text in and narrates it.
 * During narration, cue points highlight the spoken words. Images not yet clicked blink until the
 * instruction audio stops or the flash timer fires. When every image on a page has been clicked,
 * transition audio plays and MoveOn returns to PageState for the next page, selected by
 * _timesThrough. After the third page the activity goes to FinishedState. _mediaIndex, _numClicked
 * and the parallel clickable, highlight and dim lists are shared across these states.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.SemillasCulturales
{
    [ActivityVisibility(ReleaseLevel.Debug)]
    [ProductFeature(Product.Espanol)]
    public class SemillasCulturales : Activity
    {
        #region States

        /// <summary>
        /// These numbers link each method's [State] attribute to the targets passed to
        /// StateManager.GoToState.
        /// </summary>
        protected const int IntroState = 1;
        protected const int PageState = 2;
        protected const int ClickedImage = 3;
        protected const int FinishedState = 4;

        #endregion

        #region Private Vars 

        #region Dataset and usage

        private readonly SemillasCulturalesDataProvider _dataProvider;
        private SemillasCulturalesDatasetData _data;

        /// <summary>
        /// Current page, 0 to 2. It indexes _backgroundList and _textBoxGraphicList and is
        /// incremented after the last image of a page is narrated.
        /// </summary>
        private int _timesThrough;
        /// <summary>
        /// Index of a PageData row on the current page. PageState adds 3 per page, so pass 0 reads
        /// PageData[0], pass 1 reads PageData[3] and pass 2 reads PageData[6].
        /// </summary>
        private int _mediaIndex;

        /// <summary>
        /// Position in _clickableList of the last pressed image. The highlight and dim lists are
        /// indexed with it too.
        /// </summary>
        private int _clickedIndex;
        /// <summary>
        /// Clicks on the current page, reset in PageState. The page is done once this exceeds Count
        /// - 1; with 3 images, the third click gives 3 &gt; 2.
        /// </summary>
        private int _numClicked;
        /// <summary>
        /// Delay before HighlightEvents stops the blinking overlays.
        /// </summary>
        private const int FlashingTime = 5000; // 5 seconds
        private const int PageFontSize = 20;
        /// <summary>
        /// Search start for the next cue word in the page text; reset to 0 on every click.
        /// </summary>
        private int _highlightIndex;
        private string _pageTextString;
        private string _pageAudio;
        /// <summary>
        /// Times each lowercased cue word has been reached during the current narration. The count
        /// is passed to HighlightText, so a word heard for the second time is highlighted with
        /// count 2.
        /// </summary>
        private Dictionary<string, int> _wordIndex;
        private IActivityTimer _flashTimer;

        #endregion

        #region Graphics

        /// <summary>
        /// Filled in the same row order as _clickableList; a row with an empty ImageLocation adds
        /// no point.
        /// </summary>
        private List<Point> _clickableLocation;

        private IGraphic _backgroundGraphic1;
        private IGraphic _backgroundGraphic2;
        private IGraphic _backgroundGraphic3;

        private IGraphic _clickableGraphic1;
        private IGraphic _clickableGraphic2;
        private IGraphic _clickableGraphic3;

        private IGraphic _clickableHi1;
        private IGraphic _clickableHi2;
        private IGraphic _clickableHi3;

        private IGraphic _clickableDim1;
        private IGraphic _clickableDim2;
        private IGraphic _clickableDim3;

        private IGraphic _textBoxGraphic1;
        private IGraphic _textBoxGraphic2;
        private IGraphic _textBoxGraphic3;

        /// <summary>
        /// Three entries each, indexed by _timesThrough.
        /// </summary>
        private List<IGraphic> _backgroundList;
        private List<IGraphic> _clickableList;
        /// <summary>
        /// Exposes the current clickables to subclasses.
        /// </summary>
        protected List<IGraphic> test_clickableList { get { return _clickableList; } }
        /// <summary>
        /// Highlight and dim overlays are kept parallel to _clickableList, so one index refers to
        /// the same image in all three lists.
        /// </summary>
        private List<IGraphic> _clickablesHighlight;
        private List<IGraphic> _clickableDimList;
        private List<IGraphic> _textBoxGraphicList;

        private IText _pageText;


        #endregion


        #region Audio

        private IVideo _introVideo;

        private IAudio _introAudio;
        private IAudio _transAudio1;
        private IAudio _transAudio2;
        private IAudio _goodbyeAudio;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;


        /// <summary>
        /// Recreated on every click from the _pageAudio chosen by ImagePressed.
        /// </summary>
        private IAudio _textAudio;

        #endregion

        #endregion


        public SemillasCulturales(ActivityDependencies dependencies)
            : base(dependencies)
        {
            // Only the provider is built here; the dataset is read in Init using DataSet.
            _dataProvider = new SemillasCulturalesDataProvider(DynamicDataProvider);
        }

        protected override void Init()
        {
            _data = _dataProvider.GetDatasetData(DataSet);
            _clickableLocation = new List<Point>();
            _wordIndex = new Dictionary<string, int>();
        }

        #region States

        [State(IntroState)]
        public void Intro_State()
        {
            // StateManager.Interaction selects the step; any other value repeats the interaction.
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        _introVideo = InitializeVideo("intro_vid");
                        break;
                    }
                case 1:
                    {
                        _introAudio = InitializeAudio("intro");
                        _transAudio1 = InitializeAudio("trans1");
                        _transAudio2 = InitializeAudio("trans2");
                        _instruct1 = InitializeAudio("_instruct1");
                        _instruct2 = InitializeAudio("_instruct2");
                        _instruct3 = InitializeAudio("_instruct3");

                        InitializeBackgrounds();
                        _pageText = InitializeText("");

                        _introVideo.Location = Point.Origin;
                        _introVideo.Visible = true;

                        // One timer is created for the whole activity and reused on every page
                        // through Start, Restart and Stop.
                        _flashTimer = InitializeActivityTimer(FlashingTime, HighlightEvents);

                        StateManager.WaitFor(_introVideo.Play());
                        break;
                    }
                case 2:
                    {
                        // After the intro video, the first page begins.
                        StateManager.GoToState(PageState);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        [State(PageState)]
        public void Page_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        DisableUserInput(true);
                        //if the clickables are still highlighting, interrupt the timer
                        if (_flashTimer.HasStartBeenCalled) _flashTimer.Stop();
                        // MoveOn, left enabled and flashing at the end of the previous page, is
                        // stopped and disabled before the new page is built.
                        if (NavBar.IsButtonEnabled(NavBarButton.MoveOn))
                        {
                            NavBar.StopFlashing(NavBarButton.MoveOn);
                            NavBar.DisableButton(NavBarButton.MoveOn);
                        }
                        _numClicked = 0;
                        // The next background starts off to the right at x 800 and above the
                        // others (ZIndex 1), then slides to the origin over 1000 ms in step 1.
                        _backgroundList[_timesThrough].Location = new Point(800, 0);
                        _backgroundList[_timesThrough].ZIndex = 1;
                        _pageText.SetText("");
                        // The text box position and size come from static provider methods keyed
                        // by dataset and page.
                        _pageText.Location = SemillasCulturalesDataProvider.GetTextPosition(DataSet, _timesThrough);
                        _pageText.Width = SemillasCulturalesDataProvider.GetTextWidth(DataSet, _timesThrough);
                        _pageText.Height = SemillasCulturalesDataProvider.GetTextHeight(DataSet, _timesThrough);
                        _pageText.TextAlignment = TextAlignment.Left;
                        _pageText.VerticalContentAlignment = VerticalContentAlignment.Top;
                        _pageText.FontSize = PageFontSize;
                        // Keeps the text hidden until ClickedImage fades it in.
                        _pageText.Opacity = 0;
                        StateManager.WaitFor(Delay(500));
                        break;
                    }
                case 1:
                    {
                        StateManager.WaitFor(_backgroundList[_timesThrough].MoveTo(Point.Origin, 1000));
                        break;
                    }
                case 2:
                    {
                        // From the second page on, the previous page's text box and clickables are
                        // removed only after the new background has covered them.
                        if (_timesThrough > 0)
                        {
                            _textBoxGraphicList[_timesThrough - 1].Visible = false;
                            DisposePageElements();
                        }
                        _backgroundList[_timesThrough].ZIndex = 0;
                        break;
                    }
                case 3:
                    {
                        // Builds the clickables for every PageData row that shares PageNum with
                        // PageData[_mediaIndex].
                        InitializePageElements();
                        break;
                    }
                case 4:
                    {
                        // Each clickable needs a matching entry in _clickableLocation at the same
                        // index.
                        for (int i = 0; i < _clickableList.Count; i++)
                        {
                            _clickableList[i].Location = _clickableLocation[i];
                        }

                        // Overlays are hidden with opacity 1. StartHighlighting and
                        // StopHighlighting act only on overlays with opacity above 0, and
                        // ClickedImage sets a clicked image's overlay to 0, so only unclicked
                        // images blink.
                        foreach (IGraphic graphic in _clickablesHighlight)
                        {
                            var g = graphic;
                            g.Location = Point.Origin;
                            g.Visible = false;
                            g.Opacity = 1;
                        }
                        foreach (IGraphic graphic in _clickableDimList)
                        {
                            var g = graphic;
                            g.Location = Point.Origin;
                            g.Visible = false;
                        }

                        // The intro video is no longer needed on the first page, and the intro
                        // audio plays before the instructions.
                        if (_timesThrough == 0)
                        {
                            _introVideo.Dispose();

                            StateManager.WaitFor(AudioManager.Play(_introAudio));
                        }
                            
                        break;
                    }
                case 5:
                    {
                        // On the first page, blinking starts when _instruct1 starts, through
                        // AudioManager_AudioStarted. On later pages it starts here and is ended by
                        // the flash timer.
                        if (_timesThrough == 0)
                        {
                            AudioManager.PlayInstruction(_instruct1);
                        }
                        else
                        {
                            AudioManager.SetLastInstruction(_instruct2);
                            StartHighlighting();

                            // The timer is restarted if it has run before, otherwise started for
                            // the first time.
                            if (_flashTimer.HasStartBeenCalled)
                            {
                                _flashTimer.Restart();
                            }
                            else
                            {
                                _flashTimer.Start();
                            }
                        }
                        break;
                    }
                case 6:
                    {
                        foreach (IGraphic graphic in _clickableList)
                        {
                            graphic.Pressed += ImagePressed;
                            graphic.Enable();
                        }
                        // Advanced only after InitializePageElements has read the current value,
                        // so the next PageState pass reads the next page's first row.
                        _mediaIndex += 3;
                        break;
                    }
                case 7:
                    {
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        [State(ClickedImage)]
        public void Clicked_Image()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Blocks input, then stops the timer and blinking and shows only the
                        // pressed image's overlay.
                        DisableUserInput(true);
                        AudioManager.SetLastInstruction(_instruct2);
                        _numClicked++;
                        _highlightIndex = 0;
                        _wordIndex.Clear();
                        AudioManager.InterruptAudio();
                        if (_flashTimer.HasStartBeenCalled)
                        {
                            _flashTimer.Stop();
                        }
                        StopHighlighting();
                        _clickablesHighlight[_clickedIndex].Visible = true;

                        // The text box is placed and hidden on the first click of a page only;
                        // step 1 fades it in once.
                        if (_numClicked == 1)
                        {
                            _textBoxGraphicList[_timesThrough].Location = Point.Origin;
                            _textBoxGraphicList[_timesThrough].Opacity = 0;
                        }
                        // Existing text fades out before it is replaced.
                        if (_pageText.GetText() != "")
                        {
                            StateManager.WaitFor(_pageText.FadeOut(250));
                        }

                        _textAudio = InitializeAudio(_pageAudio);
                        break;
                    }
                case 1:
                    {
                        _pageText.SetText(_pageTextString);
                        // Subscribed before playback so cue points drive word highlighting. Each
                        // click's new audio object gets its own subscription.
                        _textAudio.CuePointReached += OnCuePointReached;

                        if (_numClicked == 1) StateManager.WaitFor(_textBoxGraphicList[_timesThrough].FadeIn(500));

                        StateManager.WaitFor(_pageText.FadeIn(500));
                        break;
                    }
                case 2:
                    {
                        // The clicked overlay is shown again if it was hidden, as StopHighlighting
                        // may have hidden it.
                        if (_clickablesHighlight[_clickedIndex].Visible == false)
                        {
                            _clickablesHighlight[_clickedIndex].Visible = true;
                        }

                        StateManager.WaitFor(AudioManager.Play(_textAudio));
                        break;
                    }
                case 3:
                    {
                        // A one-second pause follows only the last image of the page.
                        if (_numClicked > _clickableList.Count - 1)
                        {
                            StateManager.WaitFor(Delay(1000));
                        }
                        break;
                    }
                case 4:
                    {
                        // After narration, the clicked image is dimmed and disabled. Its overlay
                        // opacity is set to 0, which excludes it from later blinking.
                        _pageText.UnHighlightAllText();

                        _clickablesHighlight[_clickedIndex].Visible = false;
                        _clickableDimList[_clickedIndex].Visible = true;
                        _clickableList[_clickedIndex].Disable();
                        _clickablesHighlight[_clickedIndex].Opacity = 0;
                        // After the last image, transition audio is chosen by page; the third page
                        // goes to FinishedState instead.
                        if (_numClicked > _clickableList.Count - 1)
                        {
                            if (_timesThrough == 0)
                            {
                                StateManager.WaitFor(AudioManager.Play(_transAudio1));
                            }
                            else if (_timesThrough == 1)
                            {
                                StateManager.WaitFor(AudioManager.Play(_transAudio2));
                            }
                            else if (_timesThrough == 2)
                            {
                                StateManager.GoToState(FinishedState);
                            }
                        }
                        break;
                    }
                case 5:
                    {
                        if (_numClicked > _clickableList.Count - 1)
                        {
                            // Advanced here, so OnMoveOnButton's return to PageState builds the
                            // next page.
                            _timesThrough++;
                            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
                            NavBar.EnableButton(NavBarButton.MoveOn, false);
                            NavBar.LegacyShow(false);
                            NavBar.StartFlashing(NavBarButton.MoveOn);
                        }
                        else
                        {
                            // Otherwise the remaining overlays blink again until the flash timer
                            // fires.
                            StartHighlighting();
                            if (_flashTimer.HasStartBeenCalled)
                            {
                                _flashTimer.Restart();
                            }
                            else
                            {
                                _flashTimer.Start();
                            }
                        }
                        break;
                    }
                case 6:
                    {
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        [State(FinishedState)]
        public void Finished_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        _goodbyeAudio = InitializeAudio("goodbye");
                        break;
                    }
                case 1:
                    {
                        StateManager.WaitFor(AudioManager.Play(_goodbyeAudio));
                        break;
                    }
                case 2:
                    {
                        // LetsGo ends the activity through OnLetsGoButton.
                        NavBar.EnableButton(NavBarButton.LetsGo, false);
                        NavBar.LegacyShow(false);
                        NavBar.StartFlashing(NavBarButton.LetsGo);
                        AudioManager.PlayInstruction(_instruct3);

                        break;
                    }
                case 3:
                    {
                        EnableUserInput(15000);
                        break;
                    }
                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }

        #endregion

        #region Page and Button Navigation

        public override void OnLetsGoButton()
        {
            // Releases the page graphics, backgrounds, text boxes and timer before the base
            // handler runs.
            DisposePageElements();
            foreach (IGraphic graphic in _backgroundList)
            {
                graphic.Dispose();
            }
            foreach (IGraphic graphic in _textBoxGraphicList)
            {
                graphic.Dispose();
            }
            _flashTimer.Dispose();
            base.OnLetsGoButton();
        }

        public override void OnMoveOnButton()
        {
            StateManager.GoToState(PageState);
            base.OnMoveOnButton();
        }
        #endregion

        #region EventHandler
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // These names match those given to InitializeAudio, so blinking follows the first two
            // instructions' playback.
            if (e.Audio.AudioName == "_instruct1" ||
                e.Audio.AudioName == "_instruct2")
            {
                StartHighlighting();
            }
            base.AudioManager_AudioStarted(sender, e);
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.Audio.AudioName == "_instruct1" ||
                e.Audio.AudioName == "_instruct2")
            {
                StopHighlighting();
            }
            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Timer callback fired after FlashingTime.
        /// </summary>
        private void HighlightEvents(object sender, ActivityTimerEventArgs e)
        {
            StopHighlighting();
        }
        private void ImagePressed(object sender, PressEventArgs e)
        {
            // Senders that are not graphics are ignored.
            var graphic = sender as IGraphic;
            if (graphic == null) return;

            // If several rows share the image name, the last one wins. English text is used only
            // when the student's L1 is English and the inherited TimesThrough, not _timesThrough,
            // is below the fade count.
            for (var i = 0; i < _data.PageData.Count; i++)
            {
                if (_data.PageData[i].ImageName == graphic.MediaName)
                {
                    if (Student.L1 == Language.English && TimesThrough < AudioManager.GetFadeL1TimesThrough())
                    {
                        _pageTextString = _data.PageData[i].ImageTextEnglish;
                    }
                    else
                    {
                        _pageTextString = _data.PageData[i].ImageText;
                    }
                    
                    _pageAudio = _data.PageData[i].ImageAudio;
                }
            }

            // If no clickable matches, _clickedIndex keeps its previous value.
            for (var i = 0; i < _clickableList.Count; i++)
            {
                if (_clickableList[i].MediaName == graphic.MediaName)
                {
                    _clickedIndex = i;
                }
            }

            StateManager.GoToState(ClickedImage);
        }

        private void StartHighlighting()
        {
            foreach (IGraphic graphic in _clickablesHighlight)
            {
                if (graphic.Opacity > 0)
                {
                    graphic.StartBlinking();
                }
            }
        }

        private void StopHighlighting()
        {
            foreach (IGraphic graphic in _clickablesHighlight)
            {
                if (graphic.Opacity > 0)
                {
                    graphic.StopBlinking();
                    graphic.Visible = false;
                }
            }
        }

        private void OnCuePointReached(object sender, CuePointReachedEventArgs cue)
        {
            _pageText.UnHighlightAllText();
            // The cue word and page text are both lowercased, so matching ignores case.
            var word = cue.Text.ToLower();
            var fullString = _pageText.GetText().ToLower();

            var index = fullString.IndexOf(word, _highlightIndex, StringComparison.Ordinal);
            if (index >= 0)
                _highlightIndex = index;

            // For example, the first cue for a word stores 1 and the next cue for the same word
            // raises it to 2.
            if (_wordIndex.ContainsKey(word))
            {
                _wordIndex[word]++;
            }
            else
            {
                _wordIndex.Add(word, 1);
            }

            _pageText.HighlightText(word, _wordIndex[word], true, true, true);
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Graphics are disposed and the lists cleared; the lists themselves are kept and reused.
        /// </summary>
        private void DisposePageElements()
        {
            foreach (IGraphic graphic in _clickableList)
            {
                graphic.Dispose();
            }
            _clickableList.Clear();
            foreach (IGraphic graphic in _clickablesHighlight)
            {
                graphic.Dispose();
            }
            _clickablesHighlight.Clear();
            foreach (IGraphic graphic in _clickableDimList)
            {
                graphic.Dispose();
            }
            _clickableDimList.Clear();
        }

        private void InitializePageElements()
        {
            LoggingManager.DebugFormat("Getting page data for media index: {0} times through: {1}", _mediaIndex, _timesThrough);
            // For example, if PageData[3].PageNum is "2", every row with PageNum "2" becomes a
            // clickable, in row order.
            string pageNum = _data.PageData[_mediaIndex].PageNum;

            _clickableDimList = new List<IGraphic>();
            _clickableList = new List<IGraphic>();
            _clickablesHighlight = new List<IGraphic>();

            _clickableLocation.Clear();

            foreach (SemillasCulturalesPageData pd in _data.PageData.Where(p => p.PageNum == pageNum))
            {
                // Load images
                var click = InitializeGraphic(pd.ImageName, null, true, true);
                // The dim and highlight variants use the "_dim" and "_hi" suffixes and start
                // hidden.
                var clickDim = InitializeGraphic(pd.ImageName + "_dim", null, false, true);
                var clickHighlight = InitializeGraphic(pd.ImageName + "_hi", null, false, true);

                // Determine location for images
                var loc = pd.ImageLocation;
                // Parsed as "x, y" with spaces removed, so "120, 340" becomes Point(120, 340). A
                // value with no comma makes index [1] throw.
                if (!string.IsNullOrEmpty(loc))
                {
                    loc = loc.Replace(" ", ""); // Remove spaces
                    var locString = loc.Split(',')[0];
                    var ylocString = loc.Split(',')[1];

                    var clickLoc = new Point(Convert.ToDouble(locString), Convert.ToDouble(ylocString));
                    _clickableLocation.Add(clickLoc);
                }
                    

                _clickableList.Add(click);
                _clickableDimList.Add(clickDim);
                _clickablesHighlight.Add(clickHighlight);
            }
        }

        private void InitializeBackgrounds()
        {
            // Three backgrounds and three text boxes, one per page, indexed by _timesThrough from
            // 0 to 2.
            _backgroundGraphic1 = InitializeGraphic("page1");
            _backgroundGraphic2 = InitializeGraphic("page2");
            _backgroundGraphic3 = InitializeGraphic("page3");

            _backgroundList = new List<IGraphic>
            {
                _backgroundGraphic1,
                _backgroundGraphic2,
                _backgroundGraphic3
            };

            _textBoxGraphic1 = InitializeGraphic("pagebox1");
            _textBoxGraphic2 = InitializeGraphic("pagebox2");
            _textBoxGraphic3 = InitializeGraphic("pagebox3");

            _textBoxGraphicList = new List<IGraphic>
            {
                _textBoxGraphic1,
                _textBoxGraphic2,
                _textBoxGraphic3
            };
        }
        #endregion
    }
}
