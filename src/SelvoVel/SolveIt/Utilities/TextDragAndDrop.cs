/*
 * Lays out a passage panel, two drop areas, an arrow and a listen button on an 800-pixel-wide
 * stage, and registers the passage's problem, solutions and distractors as selectable sentence
 * choices. Pressing a choice builds a draggable popup card that holds that sentence's simplified
 * text. Releasing the card over the enabled area moves it into that area and raises the matching
 * drop event. The host then calls PopupPlaced, which records the answer, grays it and plays the
 * area's next animation, or it calls RemovePopup. SetupNextAnimation prepares the next video and
 * starts its download, and PlayAnimation plays it, then either moves to the state set by
 * GoToStateWhenAnimationFinished or prepares the next video. Create must run before any other
 * member, because every other method uses the sprites, lists and selectable text it stores.
 */
using System;
using System.Collections.Generic;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using Color = QuaviTix.Color;
using ValneRex.Sprites;
using ValneRex.Media;
using ValneRex.Components;
using Point = QuaviTix.Point;
using QuaviTix.Extensions;
using QuaviTix;
using ValneRex.Enum;

namespace SelvoVel.SolveIt.Utilities
{
    /// <summary>
    /// Everything goes through shared mutable state: _currentPopup and _currentSelectedText
    /// describe the card in play, _chosenAnswers holds every placed sentence, and the _canDrop and
    /// animation flags say which area is active.
    /// </summary>
    public class TextDragAndDrop : ITextDragAndDrop, IDisposable
    {
        /// <summary>
        /// Raised by Dropped when the popup is released over area one while that area is droppable.
        /// </summary>
        public event DropOnArea DropOnAreaOne;

        /// <summary>
        /// Raised by Dropped when the popup is released over area two while that area is droppable.
        /// </summary>
        public event DropOnArea DropOnAreaTwo;

        /// <summary>
        /// Raised after a choice is selected and its popup has been built and positioned, carrying
        /// the selected text.
        /// </summary>
        public event SentenceSelected SelectSentence;

        /// <summary>
        /// Raised by the popup's exit button just before RemovePopup runs.
        /// </summary>
        public event PopupRemoved PopupRemoved;

        /// <summary>
        /// Raised at the end of the video's Finished handler, after the state change or the next
        /// video has been set up.
        /// </summary>
        public event AnimationFinished OnAnimationFinished;

        /// <summary>
        /// Subtracted from background widths and heights throughout the layout, so positions are
        /// measured against each background less this margin.
        /// </summary>
        private const int DropShadowPadding = 15;

        /// <summary>
        /// Set true once a popup is built for a selection, and set false on deselection, placement
        /// or removal.
        /// </summary>
        public bool HasSelectedSentence { get; internal set; }

        public IText Passage
        {
            get { return _selectableText.TextObject; }
        }

        /// <summary>
        /// Comes from the passage's SentenceIndex for the most recently pressed choice. Deselecting
        /// does not reset it.
        /// </summary>
        public int SelectedSentenceIndex { get; internal set; }

        /// <summary>
        /// The getter returns a snapshot array of every wait event added by SetupNextAnimation and
        /// CreatePopup. The setter acts only on null, which clears the list; any other value is
        /// ignored.
        /// </summary>
        public WaitEvent[] Downloads
        {
            get { return _downloadWaitEvents.ToArray(); }
            set
            {
                if (value == null)
                    _downloadWaitEvents.Clear();
            }
        }


        public ISprite CurrentPopup
        {
            get { return _currentPopup; }
        }

        public ISprite CurrentPopupExitButton
        {
            // Assumes a current popup whose second child is the exit button. That holds from
            // CreatePopup outside correct-answer mode until Dropped disposes the button.
            get { return _currentPopup.Children[1]; }
        }

        public bool AreaOneEnabled
        {
            get { return _canDropAreaOne; }
        }

        private QuaviTix.DynamicDataPOCOs.English.ProblemSolutionData.Passage _passage;

        private ISprite _areaTwoBackground;

        private ISprite _areaOneBackground;

        private ISprite _textAreaBackground;

        private ISelectableTextFactory _selectableTextFactory;

        private ISelectableText _selectableText;

        private IFactory _factory;

        private ISprite _currentPopup;

        private ILogger _logger;

        /// <summary>
        /// Position of the next name in each animation list; SetupNextAnimation wraps it back to 0
        /// once it reaches the list length.
        /// </summary>
        private int _areaOneAnimationIndex = 0;

        private int _areaTwoAnimationIndex = 0;

        private bool _canDropAreaOne;

        private bool _canDropAreaTwo;

        /// <summary>
        /// Tell SetupNextAnimation which area's videos it may prepare; the EnableDropArea methods
        /// set them so that only one is true.
        /// </summary>
        private bool _areaTwoAnimationsEnabled = false;

        private bool _areaOneAnimationsEnabled = true;

        private string _currentSelectedText;

        private string _popupText;

        /// <summary>
        /// True once the current popup has been dropped. A new selection disposes the old popup
        /// only while this is false, so placed cards stay in their area.
        /// </summary>
        private bool _currentPopupPlaced;

        private IMediaSet _mediaSet;

        private string _exitMediaName;

        private string _popupMediaName;

        private IStateManager _stateManager;

        /// <summary>
        /// -1 means no state change is pending after the next animation.
        /// </summary>
        private int _nextState = -1;

        private int _solutionIndex = 0;

        /// <summary>
        /// The text of each placed choice, in order; it is grayed again every time the selectable
        /// text is refreshed.
        /// </summary>
        private List<string> _chosenAnswers = new List<string>();

        private List<WaitEvent> _downloadWaitEvents = new List<WaitEvent>();

        private IAudioManager _audioManager;

        private IVideo _areaAnimation;

        private List<string> _areaOneAnimationNames;

        private List<string> _areaTwoAnimationNames;

        private Point _areaOneLocation;

        private Point _areaTwoLocation;

        private Point _textAreaLocation;

        private Point _popupStartLocation;

        /// <summary>
        /// True from ShowCorrectAnswer until the next PopupPlaced. Popups built in this mode get no
        /// exit button.
        /// </summary>
        private bool _showCorrectAnswerState;

        private FontFamily _defaltFont;

        private ISprite _arrowIcon;

        private Point _arrowLocation;

        private IRandomFactory _randomFactory;

        /// <summary>
        /// Count the videos prepared for each area, which caps them at the length of that area's
        /// list.
        /// </summary>
        private int _areaTwoPlayedAnimations;

        private int _areaOnePlayedAnimations;

        /// <summary>
        /// Height of the last popup background, which RespaceChildren uses to restore cards that
        /// CenterOnParent has shrunk.
        /// </summary>
        private double _popupHeight;

        private ISprite _listenButton;


        public TextDragAndDrop(IStateManager stateManager, IAudioManager audioManager, ILogger logger,
            ISelectableTextFactory textFactory, IFactory factory, IRandomFactory randomFactory, IMediaSet mediaSet)
        {
            _mediaSet = mediaSet;
            _factory = factory;
            _audioManager = audioManager;
            _logger = logger;
            _stateManager = stateManager;
            _selectableTextFactory = textFactory;
            _randomFactory = randomFactory;
        }


        public void Create(ISprite textAreaBackground, ISprite areaOneBackgournd, ISprite areaTwoBackground,
            ISprite arrow, ISprite listenButton, string popupMediaName, string exitMediaName,
            List<string> areaOneAnimationNames, List<string> areaTwoAnimationNames, QuaviTix.DynamicDataPOCOs.English.ProblemSolutionData.Passage passage,
            Color HighlightColor, FontFamily defaultFont)
        {
            // Centers the text area horizontally, 20 pixels from the top; a 700-wide background
            // gives X = 50.
            _textAreaLocation = new Point((800 - textAreaBackground.Width)/2, 20);
            // Area one sits 20 pixels below the text area's padded bottom: with height 300 and Y
            // 20, its Y is 300 - 15 + 20 + 20 = 325.
            _areaOneLocation = new Point(_textAreaLocation.X,
                textAreaBackground.Height - DropShadowPadding + _textAreaLocation.Y + 20);
            // Right-aligns area two with the text area's padded right edge: 700 - 15 -
            // areaTwoWidth + 50.
            _areaTwoLocation = new Point(
                textAreaBackground.Width - DropShadowPadding - areaTwoBackground.Width + _textAreaLocation.X,
                textAreaBackground.Height - DropShadowPadding + _textAreaLocation.Y + 20);
            // Centers the arrow horizontally, with 6 extra pixels taken off its width, and
            // vertically within area one's height.
            _arrowLocation = new Point((800 - arrow.Width - 6)/2, (areaOneBackgournd.Height - arrow.Height)/2 + _areaOneLocation.Y);

            _textAreaBackground = textAreaBackground;
            _areaOneBackground = areaOneBackgournd;
            _areaTwoBackground = areaTwoBackground;
            _arrowIcon = arrow;
            _passage = passage;
            _areaOneAnimationNames = areaOneAnimationNames;
            _areaTwoAnimationNames = areaTwoAnimationNames;
            _defaltFont = defaultFont;
            _popupMediaName = popupMediaName;
            _exitMediaName = exitMediaName;
            _listenButton = listenButton;

            _textAreaBackground.Location = _textAreaLocation;
            _areaOneBackground.Location = _areaOneLocation;
            _areaTwoBackground.Location = _areaTwoLocation;
            _arrowIcon.Location = _arrowLocation;
            _listenButton.Visible = true;
            _listenButton.ZIndex = 200;
            // Puts the listen button in the text area's bottom-right corner, inset by the padding.
            _listenButton.Location = new Point(_textAreaBackground.Width - DropShadowPadding - _listenButton.Width + _textAreaBackground.X,_textAreaBackground.Height - DropShadowPadding - _listenButton.Height + _textAreaBackground.Y);

           
            // The text starts disabled and accepts presses only after EnableClickOnText.
            _selectableText = _selectableTextFactory.Create(_passage.FullText);
            _selectableText.Disable();
            _selectableText.ChangeParentTo(_textAreaBackground, false);
            _selectableText.TextObject.FontSize = 21;
            _selectableText.TextObject.CenterAndLeftJustifyOnParent(20);
            _selectableText.TextObject.X -= 10;
            _selectableText.TextObject.Y -= 10;

            _selectableText.Toggle = true;
            _selectableText.ChoicePressBegan += SelectableTextOnChoicePressed;
            _selectableText.HighlightColor = HighlightColor;
            _selectableText.TextObject.FontFamily = defaultFont;
            // The problem, each solution and each distractor all become choices with the same
            // arguments, so any of them can be pressed and dragged.
            _selectableText.AddChoice(passage.Problem, 1, false, false, false, true);

            foreach (string solution in passage.Solutions)
            {
                _selectableText.AddChoice(solution, 1, false, false, false, true);
            }

            foreach (string distractor in passage.Distractors)
            {
                _selectableText.AddChoice(distractor, 1, false, false, false, true);
            }

            // Each area's playback starts at a randomly picked name and then runs through the
            // list, wrapping at the end. With three names, the argument passed here is 2.
            _areaOneAnimationIndex = _randomFactory.Next(_areaOneAnimationNames.Count - 1);
            _areaTwoAnimationIndex = _randomFactory.Next(_areaTwoAnimationNames.Count - 1);
        }

        public void EnableClickOnText()
        {
            // Grays the placed sentences again before enabling, so they stay marked after any
            // refresh.
            foreach (string answer in _chosenAnswers)
            {
                _selectableText.TextObject.GrayText(answer, 1, false);
            }

            _selectableText.Enable();
        }

        /// <summary>
        /// Makes area one the only drop target and prepares its next video; PlayAnimation later
        /// positions that video using _canDropAreaOne.
        /// </summary>
        public void EnableDropAreaOne()
        {
            _canDropAreaOne = true;
            _canDropAreaTwo = false;
            _areaTwoAnimationsEnabled = false;
            _areaOneAnimationsEnabled = true;
            SetupNextAnimation();
        }

        /// <summary>
        /// Mirror of EnableDropAreaOne for area two.
        /// </summary>
        public void EnableDropAreaTwo()
        {
            _canDropAreaTwo = true;
            _canDropAreaOne = false;
            _areaTwoAnimationsEnabled = true;
            _areaOneAnimationsEnabled = false;
            SetupNextAnimation();
        }

        public void DisableClickOnText()
        {
            _selectableText.Disable();
        }

        public void DisableDropAreaOne()
        {
            _canDropAreaOne = false;
        }

        public void DisableDropAreaTwo()
        {
            _canDropAreaTwo = false;
        }

        /// <summary>
        /// Releases the sprites passed to Create, the selectable text and the video. The video is
        /// null until SetupNextAnimation runs, which is why it goes through SafeDispose.
        /// </summary>
        public void Dispose()
        {
            _areaOneBackground.Dispose();
            _areaTwoBackground.Dispose();
            _textAreaBackground.Dispose();
            _selectableText.Dispose();
            _areaAnimation.SafeDispose();
            _arrowIcon.Dispose();
            _listenButton.Dispose();
        }

        /// <summary>
        /// A disposed video means SetupNextAnimation had nothing left to prepare, so the completion
        /// steps run at once without playback; otherwise they run from the video's Finished
        /// handler.
        /// </summary>
        private void PlayAnimation()
        {
            if (_areaAnimation.IsDisposed)
            {
                //To avoid parallel lines, it wil go to the next state in one of 2 places.
                if (_nextState != -1)
                {
                    _areaAnimation.SafeDispose();
                    _listenButton.Enable();
                    EnableClickOnText();
                    // The pending state is consumed here and reset afterwards, so a later
                    // animation does not trigger it again.
                    _stateManager.GoToState(_nextState);
                    _nextState = -1;
                }
                else
                {
                    EnableClickOnText();
                    _listenButton.Enable();
                    // Prepares the following video now, so its download is already under way
                    // before the next placement.
                    SetupNextAnimation();
                }
            }
            else
            {
                // Plays over whichever area is currently droppable.
                _areaAnimation.Location = _canDropAreaOne ? _areaOneLocation : _areaTwoLocation;
                // Sentence presses stay blocked while the video runs; both completion branches
                // re-enable them.
                _areaAnimation.Started += (sender, args) => { DisableClickOnText(); };
                _areaAnimation.Finished += (sender, args) =>
                {
                    //To avoid parallel lines, it wil go to the next state in one of 2 places.
                    if (_nextState != -1)
                    {
                        _areaAnimation.SafeDispose();
                        _listenButton.Enable();
                        EnableClickOnText();
                        _stateManager.GoToState(_nextState);
                        _nextState = -1;
                    }
                    else
                    {
                        EnableClickOnText();
                        _listenButton.Enable();
                        SetupNextAnimation();
                    }

                    if (OnAnimationFinished != null)
                        OnAnimationFinished(this, new AnimationFinishedArgs());
                };
                // Requires SetupNextAnimation to have created the video, which EnableDropAreaOne
                // or EnableDropAreaTwo does.
                _areaAnimation.Play();
            }
        }

        private void SetupNextAnimation()
        {
            // Wraps the indices; with three names, index 3 becomes 0.
            if (_areaOneAnimationIndex >= _areaOneAnimationNames.Count)
            {
                _areaOneAnimationIndex = 0;
            }

            if (_areaTwoAnimationIndex >= _areaTwoAnimationNames.Count)
            {
                _areaTwoAnimationIndex = 0;
            }

            // Area one is checked first. Once an area has prepared as many videos as it has names,
            // the else branch runs for it, and PlayAnimation then skips playback.
            if (_areaOneAnimationsEnabled && _areaOnePlayedAnimations < _areaOneAnimationNames.Count)
            {
                _areaAnimation.SafeDispose();
                _areaAnimation = _factory.VideoFactory.Create(_audioManager, _mediaSet,
                    _areaOneAnimationNames[_areaOneAnimationIndex]);
                _areaOneAnimationIndex++;
                _areaOnePlayedAnimations++;
                // The download's wait event is kept so the host can wait for it through Downloads.
                _downloadWaitEvents.Add(_areaAnimation.Download());
            }
            else if (_areaTwoAnimationsEnabled && _areaTwoPlayedAnimations < _areaTwoAnimationNames.Count)
            {
                _areaAnimation.SafeDispose();
                _areaAnimation = _factory.VideoFactory.Create(_audioManager, _mediaSet,
                    _areaTwoAnimationNames[_areaTwoAnimationIndex]);
                _areaTwoAnimationIndex++;
                _areaTwoPlayedAnimations++;
                _downloadWaitEvents.Add(_areaAnimation.Download());
            }
            else
            {
                // With no video left, disposing it sends the next PlayAnimation down its
                // immediate-completion path.
                _areaAnimation.SafeDispose();
            }
        }

        /// <summary>
        /// Stored only; the next animation completion in PlayAnimation acts on it.
        /// </summary>
        public void GoToStateWhenAnimationFinished(int nextState)
        {
            _nextState = nextState;
        }

        /// <summary>
        /// Builds the popup card for _currentSelectedText: a draggable background at child 0 level,
        /// its text as child 0, and, outside correct-answer mode, the exit button as child 1.
        /// Sentence presses and the listen button stay disabled while the card is open.
        /// </summary>
        private ISprite CreatePopup()
        {
            DisableClickOnText();
            _listenButton.Disable();
            _currentPopupPlaced = false;
            var popupTrext = _factory.TextFactory.Create(GetPopupText(_currentSelectedText));
            var textBox = _factory.GraphicFactory.Create(_mediaSet, _popupMediaName);
            var exitButton = _factory.GraphicFactory.Create(_mediaSet, _exitMediaName);
            _downloadWaitEvents.Add(textBox.Download());
            _downloadWaitEvents.Add(exitButton.Download());
            textBox.ZIndex = 300;
            exitButton.ZIndex = 400;
            _popupHeight = textBox.Height;

            // Centers the card on the padded text area: a 405x185 box on a 700x300 area at (50,20)
            // gives ((700-15-405)/2+50, (300-15-185)/2+20) = (190, 70).
            _popupStartLocation =
                new Point((_textAreaBackground.Width - DropShadowPadding - textBox.Width)/2 + _textAreaLocation.X,
                    (_textAreaBackground.Height - DropShadowPadding - textBox.Height)/2 + _textAreaLocation.Y);

            textBox.Enable();
            textBox.Dragging.IsEnabled = true;
            textBox.PressEnded += TextBoxOnPressEnded;
            popupTrext.FontFamily = _defaltFont;
            popupTrext.FontSize = 40;
            popupTrext.ChangeParentTo(textBox, false);
            // The text is first fitted from size 40. If the size is still 40 afterwards, it is set
            // to 20; otherwise the shrunk size is kept.
            popupTrext.FitTextToHeight(textBox.Height);
            if (popupTrext.FontSize == 40)
            {
                popupTrext.FontSize = 20;
            }

            popupTrext.CenterAndLeftJustifyOnParent(10);
            // In correct-answer mode the card gets no exit button, so it can only be dropped, not
            // closed.
            if (!_showCorrectAnswerState)
            {
                exitButton.ChangeParentTo(textBox, false);
                // Centers the exit button on the card's top-right corner.
                exitButton.Location = new Point(textBox.Width - exitButton.Width/2, -exitButton.Height + exitButton.Height/2);

                exitButton.PressEnded += (sender, args) =>
                {
                    if (PopupRemoved != null)
                        PopupRemoved(this, new PopupRemovedArgs());
                    RemovePopup();
                };
            }

            exitButton.Enable();

            return textBox;
        }

        /// <summary>
        /// The problem maps to its simplified form, a distractor is shown as it is, and any other
        /// sentence is treated as a solution.
        /// </summary>
        private string GetPopupText(string selection)
        {
            if (_passage.isProblem(selection))
            {
                return _passage.SimplifiedProblem;
            }

            if (_passage.isDistractor(selection))
            {
                return selection;
            }

            return _passage.GetSimplifiedSolution(selection);
        }

        /// <summary>
        /// Called by the host after a drop. It records the answer, restores choices removed by
        /// ShowCorrectAnswer, starts the area animation, and then removes the placed sentence from
        /// the choices and grays every chosen answer.
        /// </summary>
        public void PopupPlaced()
        {
            _chosenAnswers.Add(_currentSelectedText);
            if (_showCorrectAnswerState)
            {
                // The sentence just placed is already in _chosenAnswers, so it is skipped here.
                // Every distractor is added back, but the problem is not.
                foreach (string solution in _passage.Solutions)
                {
                    if (!_chosenAnswers.Contains(solution))
                        _selectableText.AddChoice(solution, 1, false, false, false, true);
                }

                foreach (string distractor in _passage.Distractors)
                {
                    _selectableText.AddChoice(distractor, 1, false, false, false, true);
                }

                _showCorrectAnswerState = false;
            }
            HasSelectedSentence = false;
            // Starting the animation disables sentence presses; its completion re-enables them
            // after the choice changes below.
            PlayAnimation();
            _selectableText.RemoveChoice(_currentSelectedText);
            _selectableText.ClearSelections();
            foreach (string answer in _chosenAnswers)
            {
                _selectableText.TextObject.GrayText(answer, 1, false);
            }

            _currentSelectedText = null;
            _popupText = null;
            // The card object stays as a child of the drop area: its own graphic is hidden, and
            // its text child is set visible.
            _currentPopup.Visible = false;
            // Index 0 is the popup's text.
            _currentPopup.Children[0].Visible = true;
        }

        /// <summary>
        /// Does nothing without a popup. Otherwise it disposes the card, clears the selection state
        /// and restores the active area's card sizes.
        /// </summary>
        public void RemovePopup()
        {
            if (_currentPopup != null)
            {
                _currentPopup.Dispose();
                _selectableText.ClearSelections();
                foreach (string answer in _chosenAnswers)
                {
                    _selectableText.TextObject.GrayText(answer, 1, false);
                }

                _selectableText.UnHighlightChoice(_currentSelectedText);
                _currentSelectedText = null;
                _popupText = null;
                _listenButton.Enable();
                EnableClickOnText();
                HasSelectedSentence = false;
                // Cards already in the area may have been shrunk by CenterOnParent; respacing the
                // active area restores them.
                if (_canDropAreaOne)
                {
                    RespaceChildren(_areaOneBackground, 50f, 0f);
                }
                else
                {
                    RespaceChildren(_areaTwoBackground, 50f, 0f);
                }
            }
        }

        /// <summary>
        /// Replaces all choices with the one sentence the learner must place: the problem on area
        /// one, or otherwise the first solution not yet chosen.
        /// </summary>
        public void ShowCorrectAnswer()
        {
            if (_canDropAreaOne)
            {
                RemovePopup();
                _listenButton.Disable();
                _selectableText.RemoveAllChoices();

                _selectableText.AddChoice(_passage.Problem, 1, false, false, false, true);
                _selectableText.HighlightChoice(_passage.Problem, 1);
                EnableClickOnText();
                _showCorrectAnswerState = true;
            }
            else
            {
                // If every solution is already chosen, _solutionIndex keeps its previous value,
                // which starts at 0.
                for (int i = 0; i < _passage.Solutions.Count; i++)
                {
                    if (!_chosenAnswers.Contains(_passage.Solutions[i]))
                    {
                        _solutionIndex = i;
                        break;
                    }
                }

                RemovePopup();
                _listenButton.Disable();
                _selectableText.RemoveAllChoices();

                _selectableText.AddChoice(_passage.Solutions[_solutionIndex], 1, false, false, false, true);
                _selectableText.HighlightChoice(_passage.Solutions[_solutionIndex], 1);
                EnableClickOnText();
                _showCorrectAnswerState = true;
            }
        }

        private void SelectableTextOnChoicePressed(object sender, ChoicePressEventArgs choicePressEventArgs)
        {
            // A press that deselects drops the selection and disposes the current popup.
            if (!choicePressEventArgs.ChoiceSelected)
            {
                HasSelectedSentence = false;
                _currentPopup.SafeDispose();
            }
            else
            {
                // An unplaced earlier card is discarded before the new one is built; placed cards
                // are left in their area.
                if (!_currentPopupPlaced)
                {
                    _currentPopup.SafeDispose();
                }
                _currentSelectedText = choicePressEventArgs.ChoicePressed;
                SelectedSentenceIndex = _passage.SentenceIndex(_currentSelectedText);
                _currentPopup = CreatePopup();
                foreach (string answer in _chosenAnswers)
                {
                    _selectableText.TextObject.GrayText(answer,1, false);
                }
                // Starts the card at the location CreatePopup computed, which is also where
                // TextBoxOnPressEnded returns it.
                _currentPopup.Location = _popupStartLocation;
                HasSelectedSentence = true;
                var args = new SentenceSelectedArgs {Text = _currentSelectedText};
                if (SelectSentence != null)
                    SelectSentence(this, args);
            }
        }

        /// <summary>
        /// Fires when the dragged card is released. The release point must hit an area whose drop
        /// flag is set; otherwise the card eases back to its start.
        /// </summary>
        private void TextBoxOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            if (_areaOneBackground.HitTest(pressEventArgs.Point) && _canDropAreaOne)
            {
                Dropped(_areaOneBackground, DropOnAreaOne);
            }
            else if (_areaTwoBackground.HitTest(pressEventArgs.Point) && _canDropAreaTwo)
            {
                Dropped(_areaTwoBackground, DropOnAreaTwo);
            }
            else
            {
                _currentPopup.MoveTo(_popupStartLocation, 250, EaseType.QuadraticOut);
            }
        }

        /// <summary>
        /// Moves the card into the area and stacks it with earlier cards. It removes the exit
        /// button, disables the card, then raises the area's event with the dropped text.
        /// </summary>
        private void Dropped(ISprite selectedBackground, DropOnArea dropEvent)
        {
            _currentPopup.ChangeParentTo(selectedBackground, false);
            CenterOnParent(selectedBackground, 50f, 0f);
            DisableClickOnText();
            var args = new DropOnAreaArgs {TextDropped = _currentSelectedText};
            if (!_showCorrectAnswerState)
            {
                // Popup children are the text at index 0 and the exit button at index 1. The exit
                // button is only added when not showing the correct answer, so in the normal case
                // index 1 is the exit button, which is disposed here and leaves only the text on
                // the placed card.
                _currentPopup.Children[1].Dispose();
            }
            _currentPopupPlaced = true;
            _currentPopup.Disable();
            if (dropEvent != null) dropEvent(this, args);
        }

        /// <summary>
        /// Stacks children top-down, each centered horizontally, at Y = topMargin + i*(padding +
        /// height). With margin 50, padding 0 and height 100, that gives 50, 150 and 250.
        /// </summary>
        private void CenterOnParent(ISprite parent, float topMargin, float padding)
        {
            if (parent.Children.Count > 0)
            {
                int i = 0;
                //First, lining up all the contents vertically with set padding
                foreach (ISprite child in parent.Children)
                {
                    var currentChild = child;
                    currentChild.Location = new Point((parent.Width - currentChild.Width) / 2,
                        topMargin + padding * i + i * currentChild.Height);
                    i++;
                }

                var lastChild = parent.Children[parent.Children.Count - 1];
                double spaceMargin = 20;
                // A stack whose last card ends within 10 pixels of the bottom, or past it, is
                // resized to equal heights. In the example, a 300-high parent gives (300 - 10 -
                // 50)/3 = 80, for Ys of 50, 130 and 210.
                if (lastChild.Y + lastChild.Height > parent.Height - 10)
                {
                    var newHeight = ((parent.Height - 10 - topMargin - padding*parent.Children.Count)/
                                     parent.Children.Count);
                    i = 0;
                    foreach (ISprite child in parent.Children)
                    {
                        var currentChild = child;
                        currentChild.Height = newHeight;
                        currentChild.Location = new Point((parent.Width - currentChild.Width)/2,
                            topMargin + padding*i + i*currentChild.Height);
                        // Assumes each child's first child is an IText, as a placed card keeps
                        // its text at index 0.
                        var currentValueText = (IText)currentChild.Children[0];
                        currentValueText.FitTextToHeight(currentChild.Height);
                        currentValueText.CenterAndLeftJustifyOnParent(0);
                        // spaceMargin starts at 20 and becomes the smallest text X seen so far.
                        // Each text is moved to that running value, so later cards never sit
                        // further right than earlier ones.
                        if (currentValueText.X < spaceMargin)
                            spaceMargin = currentValueText.X;
                        currentValueText.X = spaceMargin;
                        i++;
                    }
                }
            }
        }

        /// <summary>
        /// Resets every card to the popup height and font size 20, and moves each text to the
        /// largest X seen so far. The Y set here is replaced by CenterOnParent, which also shrinks
        /// the cards again if they still overflow.
        /// </summary>
        private void RespaceChildren(ISprite parent, float topMargin, float padding)
        {
            if (parent.Children.Count > 0)
            {
                int i = 0;
                double maxX = 0;
                //First, lining up all the contents vertically with set padding
                foreach (ISprite child in parent.Children)
                {
                    child.Height = _popupHeight;
                    child.Y = i * child.Height;
                    // Assumes each card keeps its text at child index 0, as placed cards do.
                    var text = (IText) child.Children[0];
                    text.FontSize = 20;
                    text.CenterAndLeftJustifyOnParent(0);
                    if (text.X > maxX)
                        maxX = text.X;
                    text.X = maxX;
                    i++;
                }
                CenterOnParent(parent, topMargin, padding);
            }
        }
    }
}
