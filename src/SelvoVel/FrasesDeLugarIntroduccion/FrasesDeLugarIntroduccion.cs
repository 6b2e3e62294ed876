/*
 * Runs a guided find-the-crayon activity followed by a review of prepositional phrases, built as
 * numbered states whose methods switch on StateManager.Interaction, one case per step. WaitFor
 * holds a step until the audio, fade or delay passed to it finishes. Setup loads and places media
 * and plays the splash and intro. The crayon loop then asks for each crayon in turn, routing
 * presses through the two press handlers into the correct or incorrect state until every crayon is
 * found. The zoom state then shows each phrase enlarged before laying all four out in a grid, and
 * the end state flashes the Forward button. The three int fields carry progress between states.
 */
using System;
using System.Collections.Generic;
using SelvoVel;
using SelvoVel.FrasesDeLugarIntroduccion;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using IAudio = ValneRex.Sprites.IAudio;

namespace SelvoVel.FrasesDeLugarIntroduccion
{
    [ProductFeature(Product.TechBook)]
    [ActivityVisibility(ReleaseLevel.Alpha, ReleaseVisibility.Internal)]
    public class FrasesDeLugarIntroduccion : Activity
    {
        /// <summary>
        /// State ids used by the State attributes and by GoToState. ActivityStart is never the
        /// target of a GoToState call in this class; every later state is reached only through one.
        /// </summary>
        protected const int ActivityStart = 1;
        protected const int StartCrayon = 2;
        protected const int IncorrectCrayonSelectedState = 3;
        protected const int CorrectCrayonSelectedState = 4;
        protected const int PrepositionalZoomState = 5;
        protected const int ActivityEndState = 6;
        /// <summary>
        /// One duration shared by every fade and by the pauses between steps.
        /// </summary>
        private const int FadeTime = 500;
        private const int FontSize = 25;

        /// <summary>
        /// Loaded once in the constructor. Its CrayonPointsList sets how many crayons exist, where
        /// they sit and which phrase text belongs to each.
        /// </summary>
        private readonly FrasesDeLugarIntroduccionDatasetData _data;

        private IGraphic _background;
        private IGraphic _fadebox;
        private IGraphic _splash;

        /// <summary>
        /// Index i of _crayons matches index i of _data.CrayonPointsList, because both are filled
        /// in the same order from that list.
        /// </summary>
        private readonly List<IGraphic> _crayons;
        private readonly List<IGraphic> _distractors;
        /// <summary>
        /// Always four overlays, each placed at the origin with zero opacity. Only the one at
        /// _crayonToSelectIndex is faded in, after its crayon is found.
        /// </summary>
        private readonly List<IGraphic> _targetCrayons;

        /// <summary>
        /// Centre point where each phrase appears alone at double scale during the zoom pass.
        /// </summary>
        private readonly Point _phraseTextZoomedInLocation = new Point(400, 460);
        private List<IGraphic> _reviewBoxes;
        /// <summary>
        /// Top-left corners of a two-by-two grid of 400 by 300 cells. Each halved review box is
        /// placed at one of them, so box index 2 lands at (0, 300), the lower-left cell.
        /// </summary>
        private readonly Point[] _reviewboxLocations = new Point[4] { new Point(0, 0), new Point(400, 0), new Point(0, 300), new Point(400, 300) };
        /// <summary>
        /// Paired by index with _reviewboxLocations, each point lying inside the same cell. For
        /// example, phrase 1 at (600, 235) sits in the cell starting at (400, 0).
        /// </summary>
        private readonly Point[] _phraseTextLocations = new Point[4] { new Point(190, 235), new Point(600, 235), new Point(190, 535), new Point(600, 535) };
        private List<IText> _prepositionalPhrases;

        private IAudio _splashAudio;
        private IAudio _correctsfx;
        private IAudio _letsgo;
        private IAudio _instruct1;
        private IAudio _instruct2;
        private IAudio _instruct3;
        private IAudio _instruct4;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct7;
        private IAudio _crayonInstruct;
        private IAudio _crayonInstruct1;
        private IAudio _crayonInstruct2;
        private IAudio _crayonInstruct3;
        private IAudio _crayonInstruct4;
        private List<IAudio> _prepPhrases;

        /// <summary>
        /// The crayon the child must find now. It also picks the audio suffix (index + 1) and the
        /// target overlay, and rises by one per correct find.
        /// </summary>
        private int _crayonToSelectIndex;
        /// <summary>
        /// Wrong presses for the current crayon. It is reset to zero when that crayon is found, and
        /// once it exceeds 1 the help behaviour starts.
        /// </summary>
        private int _incorrectCount;
        /// <summary>
        /// The phrase and review box shown in the zoom pass, running from 0 to 3.
        /// </summary>
        private int _prepositionalIndex;

        public FrasesDeLugarIntroduccion(ActivityDependencies dependencies)
            : base(dependencies)
        {
            _data = new FrasesDeLugarIntroduccionDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
            _targetCrayons = new List<IGraphic>();
            _crayons = new List<IGraphic>();
            _distractors = new List<IGraphic>();
        }

        #region Test
        /// <summary>
        /// Protected read-only views of internal state; the list properties hand back the live
        /// lists themselves.
        /// </summary>
        protected List<IGraphic> test_crayons { get { return _crayons; } }

        protected List<IGraphic> test_distractors { get { return _distractors; } }

        protected int test_crayonToSelectIndex { get { return _crayonToSelectIndex; } }

        protected int test_incorrectCount { get { return _incorrectCount; } }
        #endregion

        [State(ActivityStart)]
        public void ActivityStart_State()
        {
            // Each case is one step of setup. Any interaction number without a case falls to
            // RepeatInteraction.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off through the splash and intro. It is opened later by
                    // StartCrayon.
                    DisableUserInput(true);
                    InitializeAudios();

                    _splash = InitializeGraphic("splash", readable: false);
                    _background = InitializeGraphic("background", readable: false);

                    // Creates one graphic per dataset distractor, plus a highlight sprite named
                    // after it with a "_hi" suffix. They are positioned in the next step.
                    var distractors = FrasesDeLugarIntroduccionDataProvider.DistractorObjects(DataSet);
                    foreach (var item in distractors)
                    {
                        var distractor = item;
                        var d = InitializeGraphic(distractor.Distractor);
                        d.HighlightSprite = InitializeGraphic(distractor.Distractor + "_hi", readable: false);
                        _distractors.Add(d);
                    }

                    for (var i = 0; i < 4; i++)
                    {
                        var targetcrayon = InitializeGraphic("targetcrayon" + (i + 1), readable: false);
                        _targetCrayons.Add(targetcrayon);
                    }

                    // Crayon graphics are named findcrayon1, findcrayon2 and so on, so the graphic
                    // at list index i matches data entry i.
                    for (var i = 0; i < _data.CrayonPointsList.Count; i++)
                    {
                        var c = InitializeGraphic("findcrayon" + (i + 1));
                        c.HighlightSprite = InitializeGraphic("findcrayonhi" + (i + 1), readable: false);
                        _crayons.Add(c);
                    }
                    break;
                case 1:
                    _background.Location = Point.Origin;
                    _splash.Location = Point.Origin;
                    _splash.ZIndex = 99;

                    for (var i = 0; i < _crayons.Count; i++)
                    {
                        _crayons[i].Location = new Point(_data.CrayonPointsList[i].X, _data.CrayonPointsList[i].Y);
                        _crayons[i].Pressed += CrayonOnPressed;
                    }

                    // A distractor graphic is placed only when its MediaName equals the dataset
                    // name. A graphic with no match keeps its default location.
                    foreach (var item in FrasesDeLugarIntroduccionDataProvider.DistractorObjects(DataSet))
                    {
                        var distractor = item;
                        foreach (var item2 in _distractors)
                        {
                            var d = item2;
                            if (distractor.Distractor == d.MediaName)
                            {
                                d.Location = distractor.Location;
                            }
                        }
                    }

                    // Overlays sit invisible at the origin, so a later FadeIn on one of them
                    // reveals it where it already is.
                    foreach (var item in _targetCrayons)
                    {
                        var targetCrayon = item;
                        targetCrayon.Location = Point.Origin;
                        targetCrayon.Opacity = 0;
                    }

                    // Handlers are attached here, but presses only matter once StartCrayon enables
                    // input.
                    foreach (var item in _distractors)
                    {
                        var d = item;
                        d.Pressed += DistractorOnPressed;
                    }

                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_splashAudio, false));
                    break;
                case 3:
                    // Splash audio, then the splash fade, then one more FadeTime delay. After that
                    // the splash is disposed in step 5.
                    StateManager.WaitFor(_splash.FadeOut(FadeTime));
                    break;
                case 4:
                    StateManager.WaitFor(Delay(FadeTime, true));
                    break;
                case 5:
                    _splash.Dispose();
                    // Both intro clips play as one sequence, and the state only moves on once the
                    // sequence ends.
                    var introSeq = InitializeAudioSequence(_instruct1, _instruct2);
                    StateManager.WaitFor(AudioManager.Play(introSeq, false));
                    break;
                case 6:
                    StateManager.GoToState(StartCrayon);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(StartCrayon)]
        public void StartCrayon_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Re-enables every crayon and distractor each round. This undoes the disabling
                    // done on a second miss and by the correct state.
                    foreach (var distractor in _distractors)
                    {
                        distractor.Enable();
                    }

                    foreach (var crayon in _crayons)
                    {
                        crayon.Enable();
                    }
                    break;
                case 1:
                    // Loads the five clips for the current crayon. For _crayonToSelectIndex 0 the
                    // names end in 1, for example "crayoninstructaudio1". This runs once per
                    // crayon, because StartCrayon is entered once per crayon.
                    _crayonInstruct = InitializeAudio("crayoninstructaudio" + (_crayonToSelectIndex + 1));
                    _crayonInstruct1 = InitializeAudio("crayoninstruct1audio" + (_crayonToSelectIndex + 1));
                    _crayonInstruct2 = InitializeAudio("crayoninstruct2audio" + (_crayonToSelectIndex + 1));
                    _crayonInstruct3 = InitializeAudio("crayoninstruct3audio" + (_crayonToSelectIndex + 1));
                    _crayonInstruct4 = InitializeAudio("crayoninstruct4audio" + (_crayonToSelectIndex + 1));
                    break;
                case 2:
                    // Only the first crayon appends _crayonInstruct2 to its prompt; later crayons
                    // play _crayonInstruct alone. Neither play is passed to WaitFor.
                    if (_crayonToSelectIndex == 0)
                    {
                        AudioManager.Play(new AudioSequence(_crayonInstruct, _crayonInstruct2), false);
                    }
                    else
                    {
                        AudioManager.Play(_crayonInstruct, false);
                    }
                    break;
                case 3:
                    AudioManager.SetLastInstruction(_crayonInstruct2);
                    break;
                case 4:
                    // Input opens last, after the prompt and last instruction are set. Presses
                    // then leave this state through CrayonOnPressed or DistractorOnPressed.
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(IncorrectCrayonSelectedState)]
        public void IncorrectCrayonSelected_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The first miss only replays hint audio. From the second miss on, everything
                    // but the target crayon is disabled, the target is highlighted, and then it
                    // flashes. Example: one wrong press gives _incorrectCount 1 and only instruct4
                    // with crayonInstruct3; a second gives 2, which triggers instruct5, the
                    // highlight, then crayonInstruct4 with flashing.
                    _incorrectCount++;
                    var instructionSequence = InitializeAudioSequence(_instruct4, _crayonInstruct3);
                    StateManager.WaitFor(AudioManager.Play(instructionSequence, false));
                    if (_incorrectCount > 1)
                    {
                        foreach (var distractor in _distractors)
                        {
                            var distractorlocal = distractor;
                            distractorlocal.Disable();
                        }
                        foreach (var crayon in _crayons)
                        {
                            var cray = crayon;
                            if (cray != _crayons[_crayonToSelectIndex])
                            {
                                cray.Disable();
                            }
                        }
                    }

                    break;
                case 1:
                    // Clears the highlight the press handler put on the wrong item before the
                    // target may be highlighted below.
                    foreach (var distractor in _distractors)
                    {
                        var distractorlocal = distractor;
                        HighlightableHelperMethods.Unhighlight(distractorlocal);
                    }
                    foreach (var crayon in _crayons)
                    {
                        var cray = crayon;
                        HighlightableHelperMethods.Unhighlight(cray);
                    }
                    if (_incorrectCount > 1)
                    {
                        StateManager.WaitFor(AudioManager.Play(_instruct5, false));
                        HighlightableHelperMethods.Highlight(_crayons[_crayonToSelectIndex]);
                    }
                    break;
                case 2:
                    if (_incorrectCount > 1)
                    {
                        StateManager.WaitFor(AudioManager.Play(_crayonInstruct4, false));
                        HighlightableHelperMethods.StartFlashing(_crayons[_crayonToSelectIndex]);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CorrectCrayonSelectedState)]
        public void CorrectCrayonSelected_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input and distractors are turned off so no press can re-enter a state while
                    // the success sequence plays.
                    DisableUserInput();
                    foreach (var distractor in _distractors)
                    {
                        distractor.Disable();
                    }
                    foreach (var distractor in _distractors)
                    {
                        HighlightableHelperMethods.Unhighlight(distractor);
                    }
                    foreach (var crayon in _crayons)
                    {
                        HighlightableHelperMethods.Unhighlight(crayon);
                    }
                    StateManager.WaitFor(AudioManager.Play(_correctsfx, false));
                    // Stops any flashing left from the second-miss help before showing the steady
                    // highlight.
                    HighlightableHelperMethods.StopFlashing(_crayons[_crayonToSelectIndex]);
                    HighlightableHelperMethods.Highlight(_crayons[_crayonToSelectIndex]);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_instruct3, false));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_crayonInstruct1, false));
                    break;
                case 3:
                    HighlightableHelperMethods.Unhighlight(_crayons[_crayonToSelectIndex]);
                    // The found crayon fades out and is hidden, then the overlay with the same
                    // index fades in in its place.
                    StateManager.WaitFor(_crayons[_crayonToSelectIndex].FadeOut(FadeTime));
                    break;
                case 4:
                    _crayons[_crayonToSelectIndex].Visible = false;
                    StateManager.WaitFor(_targetCrayons[_crayonToSelectIndex].FadeIn(FadeTime));
                    break;
                case 5:
                    // Advances to the next crayon and clears the miss count. Example: with four
                    // crayons, finding index 3 makes the index 4, which is greater than 3, so the
                    // zoom state follows; otherwise StartCrayon runs again for the new index.
                    _crayonToSelectIndex++;
                    _incorrectCount = 0;
                    if (_crayonToSelectIndex > _crayons.Count - 1)
                    {
                        StateManager.GoToState(PrepositionalZoomState);
                    }
                    else
                    {
                        StateManager.GoToState(StartCrayon);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(PrepositionalZoomState)]
        public void PrepositionalZoom_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Loads four phrase clips, the fade box and four review boxes with highlight
                    // sprites, plus one text per crayon data entry holding that entry's
                    // PrepositionalPhrase.
                    DisableUserInput();
                    StateManager.WaitFor(AudioManager.Play(_instruct6, false));
                    _prepPhrases = new List<IAudio>();
                    for (var i = 0; i < 4; i++)
                    {
                        var prepphrase = InitializeAudio("prepphrase" + (i + 1));
                        _prepPhrases.Add(prepphrase);
                    }
                    _fadebox = InitializeGraphic("fadebox", _background);
                    _reviewBoxes = new List<IGraphic>();
                    for (var i = 0; i < 4; i++)
                    {
                        var reviewBox = InitializeGraphic("reviewbox" + (i + 1), _background);
                        reviewBox.HighlightSprite = InitializeGraphic("reviewboxhi" + (i + 1), _background, false);
                        _reviewBoxes.Add(reviewBox);
                    }
                    _prepositionalPhrases = new List<IText>();
                    foreach (var point in _data.CrayonPointsList)
                    {
                        var prepphrase = InitializeText(point.PrepositionalPhrase, FontSize, _background);
                        prepphrase.FontFamily = FontFamily.ADLaMDisplay_Regular;
                        _prepositionalPhrases.Add(prepphrase);
                    }
                    break;
                case 1:
                    // Crayon, overlay and distractor graphics are disposed here, with press
                    // handlers removed first. The lists still hold these disposed objects
                    // afterwards, so later steps must not use them.
                    foreach (var crayon in _crayons)
                    {
                        crayon.Pressed -= CrayonOnPressed;
                        crayon.Dispose();
                        crayon.HighlightSprite.Dispose();
                    }
                    foreach (var targetCrayon in _targetCrayons)
                    {
                        targetCrayon.Dispose();
                    }
                    foreach (var distractor in _distractors)
                    {
                        distractor.Pressed -= DistractorOnPressed;
                        distractor.Dispose();
                        distractor.HighlightSprite.Dispose();
                    }
                    _fadebox.Location = Point.Origin;
                    _fadebox.Opacity = 0;

                    // Every phrase starts invisible at the zoom point at double scale. Each
                    // space-separated word of the entry's Preposition is bolded in it; for
                    // example, "debajo de" yields two BoldText calls.
                    for (var i = 0; i < _prepositionalPhrases.Count; i++)
                    {
                        _prepositionalPhrases[i].ZIndex = 1;
                        _prepositionalPhrases[i].Location = _phraseTextZoomedInLocation;
                        _prepositionalPhrases[i].TextAlignment = TextAlignment.Center;
                        _prepositionalPhrases[i].Opacity = 0;
                        _prepositionalPhrases[i].Scale = 2;
                        _prepositionalPhrases[i].CenterRegPoint(false, true, false);
                        var splitPrepPhrase = _data.CrayonPointsList[i].Preposition.Split(' ');
                        foreach (var word in splitPrepPhrase)
                        {
                            _prepositionalPhrases[i].BoldText(word, 1);
                        }
                    }
                    for (var i = 0; i < _reviewBoxes.Count; i++)
                    {
                        _reviewBoxes[i].Opacity = 0;
                        _reviewBoxes[i].Location = Point.Origin;
                    }
                    // The current phrase, the fade box and the current review box fade in within
                    // the same step.
                    StateManager.WaitFor(_prepositionalPhrases[_prepositionalIndex].FadeIn(FadeTime));
                    StateManager.WaitFor(_fadebox.FadeIn(FadeTime));
                    StateManager.WaitFor(_reviewBoxes[_prepositionalIndex].FadeIn(FadeTime));
                    break;
                case 2:
                    StateManager.WaitFor(Delay(FadeTime));
                    break;
                case 3:
                    StateManager.WaitFor(Delay(FadeTime));
                    // The review box is highlighted while its phrase audio plays in the next step,
                    // then unhighlighted in step 5.
                    HighlightableHelperMethods.Highlight(_reviewBoxes[_prepositionalIndex]);
                    break;
                case 4:
                    StateManager.WaitFor(AudioManager.Play(_prepPhrases[_prepositionalIndex], false));
                    break;
                case 5:
                    HighlightableHelperMethods.Unhighlight(_reviewBoxes[_prepositionalIndex]);
                    StateManager.WaitFor(Delay(FadeTime));
                    break;
                case 6:
                    StateManager.WaitFor(_prepositionalPhrases[_prepositionalIndex].FadeOut(FadeTime));
                    StateManager.WaitFor(_reviewBoxes[_prepositionalIndex].FadeOut(FadeTime));
                    break;
                case 7:
                    // Fades in the next phrase and box before the index advances. This way the
                    // following pass starts with them already visible.
                    if (_prepositionalIndex < 3)
                    {
                        StateManager.WaitFor(_prepositionalPhrases[_prepositionalIndex + 1].FadeIn(FadeTime));
                        StateManager.WaitFor(_reviewBoxes[_prepositionalIndex + 1].FadeIn(FadeTime));
                    }
                    break;
                case 8:
                    // Steps 2 to 8 repeat for indices 0, 1 and 2 by jumping back to interaction 2.
                    // At index 3 the final grid layout runs instead.
                    if (_prepositionalIndex < 3)
                    {
                        _prepositionalIndex++;
                        StateManager.GoToInteraction(2);
                    }
                    else
                    {
                        // The final layout shows every phrase at scale 1 in its cell and every
                        // review box halved at its grid corner. Example: i = 1 puts the box at
                        // (400, 0) and the phrase at (600, 235).
                        for (var i = 0; i < _prepositionalPhrases.Count; i++)
                        {
                            _prepositionalPhrases[i].Location = _phraseTextLocations[i];
                            _prepositionalPhrases[i].Opacity = 0;
                            _prepositionalPhrases[i].Scale = 1;
                            _prepositionalPhrases[i].CenterRegPoint(false, true, false);
                            StateManager.WaitFor(_prepositionalPhrases[i].FadeIn(FadeTime));
                        }
                        for (var i = 0; i < _reviewBoxes.Count; i++)
                        {
                            _reviewBoxes[i].Resize(.5);
                            _reviewBoxes[i].Location = _reviewboxLocations[i];
                            StateManager.WaitFor(_reviewBoxes[i].FadeIn(FadeTime));
                        }
                    }
                    break;
                case 9:
                    // After the grid is shown, the end state follows.
                    StateManager.GoToState(ActivityEndState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ActivityEndState)]
        public void ActivityEnd_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The letsgo clip is loaded here and played in the next step as the
                    // instruction.
                    StateManager.WaitFor(AudioManager.Play(_instruct7, false));
                    _letsgo = InitializeAudio("letsgo");
                    break;
                case 1:
                    AudioManager.PlayInstruction(_letsgo, false);
                    // The Forward button flashes and the nav bar is shown, then input opens in the
                    // last step.
                    NavBar.EnableButton(NavBarButton.Forward, false);
                    NavBar.StartFlashing(NavBarButton.Forward);
                    NavBar.LegacyShow(false);
                    break;
                case 2:
                    EnableUserInput(15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Disposes the graphics and texts created in the zoom state, then defers to the base. It
        /// relies on the zoom state's first step having assigned _fadebox, _reviewBoxes and
        /// _prepositionalPhrases.
        /// </summary>
        public override void OnLetsGoButton()
        {
            _background.Dispose();
            _fadebox.Dispose();
            foreach (var reviewbox in _reviewBoxes)
            {
                reviewbox.Dispose();
                reviewbox.HighlightSprite.Dispose();
            }
            foreach (var prepphrase in _prepositionalPhrases)
            {
                prepphrase.Dispose();
            }
            base.OnLetsGoButton();
        }

        public override void TimedOut(int timedOutTimes)
        {
            // Adds one to the count only from the second timeout on. A count of 1 stays 1, 2
            // becomes 3, and 3 becomes 4 before reaching the base.
            if (timedOutTimes > 1)
            {
                timedOutTimes++;
            }
            base.TimedOut(timedOutTimes);
        }

        private void CrayonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // A null sender passes the cast and returns below, but a sender that is not an
            // IGraphic makes the cast throw.
            var sprite = (IGraphic) sender;

            if (sprite == null)
            {
                return;
            }

            // Finds the pressed crayon's index. A match on _crayonToSelectIndex goes to the
            // correct state; any other crayon is highlighted and counts as a miss. Example: with
            // target 1, pressing crayon 2 matches at i = 2 and goes to the incorrect state. A
            // sender not in the list does nothing.
            for (var i = 0; i < _crayons.Count; i++)
            {
                if ((_crayons[i] == sprite) && (i == _crayonToSelectIndex))
                {
                    StateManager.GoToState(CorrectCrayonSelectedState);
                }
                else if (_crayons[i] == sprite)
                {
                    HighlightableHelperMethods.Highlight(sprite);
                    StateManager.GoToState(IncorrectCrayonSelectedState);
                }
            }
        }

        private void DistractorOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // Any distractor press is always a miss. It highlights the pressed distractor, which
            // IncorrectCrayonSelected later clears.
            var sprite = (IGraphic) sender;

            if (sprite == null)
            {
                return;
            }

            HighlightableHelperMethods.Highlight(sprite);
            StateManager.GoToState(IncorrectCrayonSelectedState);
        }

        /// <summary>
        /// Loads the fixed clips once during setup. Per-crayon clips and phrase clips are loaded
        /// later, in their own states.
        /// </summary>
        private void InitializeAudios()
        {
            _correctsfx = InitializeAudio("correctsfx", AudioType.SoundEffect);
            _splashAudio = InitializeAudio("splashaudio");
            _instruct1 = InitializeAudio("instruct1", AudioType.Instruct);
            _instruct2 = InitializeAudio("instruct2", AudioType.Instruct);
            _instruct3 = InitializeAudio("instruct3");
            _instruct4 = InitializeAudio("instruct4");
            _instruct5 = InitializeAudio("instruct5");
            _instruct6 = InitializeAudio("instruct6");
            _instruct7 = InitializeAudio("instruct7", AudioType.Instruct);
        }
    }
}
