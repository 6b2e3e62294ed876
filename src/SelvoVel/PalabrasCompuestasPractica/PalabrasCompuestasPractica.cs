/*
 * Runs as a series of numbered states. Each state method switches on StateManager.Interaction and
 * does one step per case, usually starting a move, fade, sound or delay and waiting on it through
 * WaitFor, then leaving the state with GoToState. Two states end by enabling an invisible press
 * rectangle and user input, and only that rectangle's press, through FlapPressed, moves things on,
 * so the child sets the pace. The board is built once, but every visit to the start state rebuilds
 * the word's sprites and audio from the entry at _currentWord, which only the closing state
 * advances. Sprites are layered by ZIndex: part pictures 1, compound picture 2, flaps 3, flap text
 * 4, press rectangles 5.
 */
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.PalabrasCompuestasPractica
{
    /// <summary>
    /// Compound words taken apart and put together: each word of the dataset is written across
    /// two flaps, one per word it is made of. The child opens the first flap and then the second,
    /// each showing its word's picture and kind (verb, noun) as the word is spoken; then the
    /// compound's own picture shows with its explanation, the flaps close and the next word comes.
    /// After the last word the child goes on with Let's Go.
    /// </summary>
    [ProductFeature(Product.Espanol)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Both)]
    public class PalabrasCompuestasPractica : Activity
    {
        /// <summary>
        /// These ids tie each method's State attribute to the GoToState calls, so they must stay
        /// distinct.
        /// </summary>
        protected const int state_Start = 1;
        protected const int state_OpenFirstFlap = 2;
        protected const int state_OpenSecondFlap = 3;
        protected const int state_OpenDemonstration = 4;
        protected const int state_CloseBothFlaps = 5;

        /// <summary>
        /// The flaps lie side by side, the first from x 100 to 400 and the second from 400 to 700,
        /// so x 400 is the seam the demonstration centres on. Both flaps span y 140 to 360.
        /// </summary>
        private const int FlapTop = 140;
        private const int FlapWidth = 300;
        private const int FlapHeight = 220;
        private const int FirstFlapLeft = 100;
        private const int SecondFlapLeft = 400;
        /// <summary>
        /// Length of every flap move, opening and closing. OpenFlap moves the word text over the
        /// same time.
        /// </summary>
        private const int FlapOpenTime = 600;

        private readonly PalabrasCompuestasPracticaDatasetData _data;
        /// <summary>
        /// Index into _data.Data of the word in play. It only grows, and it stops at the last
        /// index.
        /// </summary>
        private int _currentWord;

        private IGraphic _background;
        private IGraphic _firstFlap;
        private IGraphic _secondFlap;
        /// <summary>
        /// Invisible press targets over each flap, with opacity 0 and ZIndex 5, above the flaps and
        /// their text, so a press anywhere on a flap reaches them.
        /// </summary>
        private IRectangleSprite _firstHalfRectangle;
        private IRectangleSprite _secondHalfRectangle;
        /// <summary>
        /// Every sprite made for one word. They are hidden when the flaps close and disposed when
        /// the next word is built.
        /// </summary>
        private readonly List<ISprite> _wordSprites = new List<ISprite>();
        private IText _firstWordText;
        private IText _secondWordText;
        private IGraphic _firstWordIcon;
        private IGraphic _secondWordIcon;
        private IText _firstWordTypeText;
        private IText _secondWordTypeText;
        private IGraphic _compoundIcon;
        private IText _compoundText;
        private IText _explanationText;

        private IAudio _introAudio;
        private IAudio _clickFirstAudio;
        private IAudio _clickSecondAudio;
        private IAudio _letsGoAudio;
        private IAudio _wordAudio;
        private IAudio _firstWordAudio;
        private IAudio _secondWordAudio;
        private IAudio _explanationAudio;

        /// <summary>
        /// Let derived classes reach the press rectangles.
        /// </summary>
        protected IRectangleSprite test_firstHalfRectangle { get { return _firstHalfRectangle; } }
        protected IRectangleSprite test_secondHalfRectangle { get { return _secondHalfRectangle; } }

        public PalabrasCompuestasPractica(ActivityDependencies dependencies) : base(dependencies)
        {
            // Reads the dataset once, at construction, before any state runs.
            _data = new PalabrasCompuestasPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        private PalabrasCompuestasPracticaData Word
        {
            // Needs at least one entry, because every per-word sprite and sound reads it.
            get { return _data.Data[_currentWord]; }
        }

        /// <summary>
        /// Shows the current word on its closed flaps, says it and waits for a press on its first
        /// part.
        /// </summary>
        [State(state_Start)]
        public void ActivityStart_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The board exists once _background is set. Building it again would add a
                    // second set of sprites and a second press handler to each rectangle.
                    if (_background == null)
                    {
                        InitializeBoard();
                    }
                    InitializeWord();
                    break;
                case 1:
                    // Placing needs the sprites created in step 0, because it reads their sizes.
                    PlaceWord();
                    break;
                case 2:
                    // The intro plays only before the first word; for later words this step waits
                    // on nothing.
                    if (_currentWord == 0)
                    {
                        StateManager.WaitFor(AudioManager.Play(_introAudio));
                    }
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;
                case 4:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 5:
                    AudioManager.SetLastInstruction(_clickFirstAudio);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickFirstAudio));
                    break;
                case 6:
                    // The flap flashes and its rectangle takes presses. Past this step the state
                    // moves on only when FlapPressed sends it to state_OpenFirstFlap.
                    _firstFlap.StartFlashing();
                    _firstHalfRectangle.Enable();
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Opens the first flap on its word's picture and kind, says the word and waits for a press
        /// on the second part.
        /// </summary>
        [State(state_OpenFirstFlap)]
        public void OpenFirstFlap_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input goes off before the flap moves, so nothing else can be pressed while
                    // it opens. FlapPressed has already disabled the first rectangle.
                    DisableUserInput();
                    _firstFlap.StopFlashing();
                    // Waits on the flap's move; the word text rises with it over the same 600 ms.
                    StateManager.WaitFor(OpenFlap(_firstFlap, _firstWordText));
                    break;
                case 1:
                    // The kind appears only once the flap has lifted off the picture.
                    _firstWordTypeText.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_firstWordAudio));
                    break;
                case 2:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 3:
                    AudioManager.SetLastInstruction(_clickSecondAudio);
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickSecondAudio));
                    break;
                case 4:
                    _secondFlap.StartFlashing();
                    // The second rectangle is enabled one step before user input comes back on. A
                    // press then sends FlapPressed to state_OpenSecondFlap.
                    _secondHalfRectangle.Enable();
                    break;
                case 5:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Opens the second flap the same way as the first, but asks for no further press: after
        /// the pause it goes straight on to the demonstration.
        /// </summary>
        [State(state_OpenSecondFlap)]
        public void OpenSecondFlap_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    _secondFlap.StopFlashing();
                    StateManager.WaitFor(OpenFlap(_secondFlap, _secondWordText));
                    break;
                case 1:
                    _secondWordTypeText.Visible = true;
                    StateManager.WaitFor(AudioManager.Play(_secondWordAudio));
                    break;
                case 2:
                    StateManager.WaitFor(Delay(500));
                    break;
                default:
                    StateManager.GoToState(state_OpenDemonstration);
                    break;
            }
        }

        /// <summary>
        /// The two pictures give way to the compound's own, with the word written whole (and its
        /// English meaning for a student whose first language is not Spanish) and explained.
        /// </summary>
        [State(state_OpenDemonstration)]
        public void OpenDemonstration_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The part pictures hide so that the compound's picture stands alone in the
                    // middle.
                    _firstWordIcon.Visible = false;
                    _secondWordIcon.Visible = false;
                    // Centred on the seam at x 400 and within the flaps' band: a 200-high picture
                    // gets y = 140 + 110 - 100 = 150. The open flaps now span y -80 to 140, clear
                    // of it.
                    _compoundIcon.Location = new Point(400 - _compoundIcon.Width / 2, FlapTop + FlapHeight / 2 - _compoundIcon.Height / 2);
                    _compoundIcon.ZIndex = 2;
                    // The whole word goes under the band at y 140 + 220 + 20 = 380, moved in from
                    // where PlaceWord parked it.
                    _compoundText.Location = new Point(400 - _compoundText.Width / 2, FlapTop + FlapHeight + 20);
                    // PlaceWord left the picture's opacity at 0, so the fade brings it in from
                    // nothing.
                    StateManager.WaitFor(_compoundIcon.FadeIn(500));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(_wordAudio));
                    break;
                case 2:
                    // The explanation is placed only as its audio starts, at y 450, below the
                    // word.
                    _explanationText.Location = new Point(400 - _explanationText.Width / 2, FlapTop + FlapHeight + 90);
                    StateManager.WaitFor(AudioManager.Play(_explanationAudio));
                    break;
                case 3:
                    StateManager.WaitFor(Delay(1000));
                    break;
                default:
                    StateManager.GoToState(state_CloseBothFlaps);
                    break;
            }
        }

        /// <summary>
        /// Closes the flaps over the word and goes on with the next one; after the last, waits for
        /// Let's Go.
        /// </summary>
        [State(state_CloseBothFlaps)]
        public void CloseBothFlaps_State()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Hides the word texts, pictures and kinds first, so the closing flaps cover
                    // nothing left over.
                    foreach (var sprite in _wordSprites)
                    {
                        sprite.Visible = false;
                    }
                    StateManager.WaitFor(CloseFlap(_firstFlap));
                    StateManager.WaitFor(CloseFlap(_secondFlap));
                    break;
                case 1:
                    StateManager.WaitFor(Delay(500));
                    break;
                case 2:
                    // With 4 words the indices run 0 to 3: words 0 to 2 move on to the next start,
                    // and at 3 the Let's Go path runs.
                    if (_currentWord < _data.Data.Count - 1)
                    {
                        _currentWord++;
                        StateManager.GoToState(state_Start);
                    }
                    else
                    {
                        // After the last word, the Let's Go button is enabled and shown and the
                        // bar is put fully on screen at once. The instruction is not waited on,
                        // and user input comes back on.
                        NavBar.EnableButton(NavBarButton.LetsGo, false);
                        NavBar.LegacyShow(false, false);
                        AudioManager.PlayInstruction(_letsGoAudio);
                        EnableUserInput();
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void InitializeBoard()
        {
            // Built once: the backdrop and the two flaps, then the press rectangles at the flaps'
            // exact bounds.
            _background = InitializeGraphic("PCP_background");
            _firstFlap = InitializeGraphic("PCP_flap_left");
            _secondFlap = InitializeGraphic("PCP_flap_right");
            _firstHalfRectangle = InitializeRectangleSprite(new Rect(FirstFlapLeft, FlapTop, FlapWidth, FlapHeight));
            _secondHalfRectangle = InitializeRectangleSprite(new Rect(SecondFlapLeft, FlapTop, FlapWidth, FlapHeight));
            foreach (var rectangle in new[] { _firstHalfRectangle, _secondHalfRectangle })
            {
                rectangle.Opacity = 0;
                rectangle.ZIndex = 5;
                rectangle.Disable();
            }
            // Each rectangle leads to its own state. The handlers read the fields, which are set
            // just above.
            _firstHalfRectangle.Pressed += (sender, args) => FlapPressed(_firstHalfRectangle, state_OpenFirstFlap);
            _secondHalfRectangle.Pressed += (sender, args) => FlapPressed(_secondHalfRectangle, state_OpenSecondFlap);

            _introAudio = InitializeAudio("PCP_instruct_1_esp", AudioType.Instruction);
            _clickFirstAudio = InitializeAudio("PCP_instruct_2_esp", AudioType.Instruction);
            _clickSecondAudio = InitializeAudio("PCP_instruct_3_esp", AudioType.Instruction);
            _letsGoAudio = InitializeAudio("PCP_letsgo_esp", AudioType.Instruction);
            // The Let's Go button flashes only while its instruction plays.
            _letsGoAudio.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
            _letsGoAudio.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGo);
        }

        /// <summary>
        /// The sprites and audio of the current word; the previous word's are let go.
        /// </summary>
        private void InitializeWord()
        {
            // Frees the previous word's sprites before making new ones; for the first word the
            // list is empty.
            foreach (var sprite in _wordSprites)
            {
                sprite.Dispose();
            }
            _wordSprites.Clear();

            _firstWordText = AddWordSprite(InitializeText(Word.FirstWord, 50));
            _secondWordText = AddWordSprite(InitializeText(Word.SecondWord, 50));
            // Picture names come from the words themselves, "PCP_icon_" followed by the word text,
            // so media names must match the data's spelling exactly.
            _firstWordIcon = AddWordSprite(InitializeGraphic("PCP_icon_" + Word.FirstWord));
            _secondWordIcon = AddWordSprite(InitializeGraphic("PCP_icon_" + Word.SecondWord));
            _firstWordTypeText = AddWordSprite(InitializeText(Word.FirstWordType, 24));
            _secondWordTypeText = AddWordSprite(InitializeText(Word.SecondWordType, 24));
            _compoundIcon = AddWordSprite(InitializeGraphic("PCP_icon_" + Word.Word));
            // For a student whose L1 is not Spanish, the translation follows in parentheses: word
            // W with translation T shows as "W (T)".
            _compoundText = AddWordSprite(InitializeText(Student.L1 == Language.Spanish ? Word.Word : Word.Word + " (" + Word.Translation + ")", 50));
            _explanationText = AddWordSprite(InitializeText(Word.Explanation, 24));

            // The whole-word and explanation audio names are built from the word; the parts' audio
            // names come straight from the data.
            _wordAudio = InitializeAudio("PCP_word_" + Word.Word + "_esp", AudioType.Target);
            _firstWordAudio = InitializeAudio(Word.FirstWordAudio, AudioType.Target);
            _secondWordAudio = InitializeAudio(Word.SecondWordAudio, AudioType.Target);
            _explanationAudio = InitializeAudio("PCP_explanation_" + Word.Word + "_esp", AudioType.Target);
        }

        /// <summary>
        /// Registers the sprite for disposal and hands it back with its own type, so each field
        /// keeps its IText or IGraphic type.
        /// </summary>
        private T AddWordSprite<T>(T sprite) where T : ISprite
        {
            _wordSprites.Add(sprite);
            return sprite;
        }

        /// <summary>
        /// The board: the two flaps side by side, each with its part of the word written on it, the
        /// pictures behind them and the kinds of word under them. The compound's picture and
        /// explanation wait hidden for the demonstration.
        /// </summary>
        private void PlaceWord()
        {
            _background.Location = Point.Origin;
            _firstFlap.Location = new Point(FirstFlapLeft, FlapTop);
            _secondFlap.Location = new Point(SecondFlapLeft, FlapTop);
            // The part pictures at 1 lie under the flaps at 3, so they show only once a flap
            // lifts. The word text at 4 lies on top of the flaps and rides up with them.
            _firstFlap.ZIndex = 3;
            _secondFlap.ZIndex = 3;
            // Centres the text in the flap's height: text 60 pixels high gets y = 140 + 110 - 30 =
            // 220.
            PlaceOnHalf(_firstWordText, FirstFlapLeft, FlapTop + FlapHeight / 2 - _firstWordText.Height / 2, 4);
            PlaceOnHalf(_secondWordText, SecondFlapLeft, FlapTop + FlapHeight / 2 - _secondWordText.Height / 2, 4);
            PlaceOnHalf(_firstWordIcon, FirstFlapLeft, FlapTop + FlapHeight / 2 - _firstWordIcon.Height / 2, 1);
            PlaceOnHalf(_secondWordIcon, SecondFlapLeft, FlapTop + FlapHeight / 2 - _secondWordIcon.Height / 2, 1);
            // The kinds sit just under the flaps at y 370, hidden until their flap opens.
            PlaceOnHalf(_firstWordTypeText, FirstFlapLeft, FlapTop + FlapHeight + 10, 1);
            PlaceOnHalf(_secondWordTypeText, SecondFlapLeft, FlapTop + FlapHeight + 10, 1);
            _firstWordTypeText.Visible = false;
            _secondWordTypeText.Visible = false;
            _compoundIcon.Opacity = 0;
            // Parks both texts at -1000, offscreen, until the demonstration places them.
            _compoundText.Location = new Point(-1000, -1000);
            _explanationText.Location = new Point(-1000, -1000);
        }

        private static void PlaceOnHalf(ISprite sprite, int halfLeft, double y, int zIndex)
        {
            // Centres the sprite across its 300-wide half: a sprite 80 wide on the second half
            // gets x = 400 + 150 - 40 = 510.
            sprite.Location = new Point(halfLeft + FlapWidth / 2 - sprite.Width / 2, y);
            sprite.ZIndex = zIndex;
        }

        private void FlapPressed(IRectangleSprite half, int state)
        {
            // Disables the rectangle before changing state, so a second press cannot run the open
            // state again.
            half.Disable();
            StateManager.GoToState(state);
        }

        /// <summary>
        /// A flap opens upwards, off its picture, taking its part of the word with it.
        /// </summary>
        private WaitEvent OpenFlap(IGraphic flap, IText wordText)
        {
            // Both move up by FlapHeight, the flap from y 140 to -80. The text's move is not
            // waited on but takes the same time; only the flap's wait event is returned.
            wordText.MoveTo(new Point(wordText.X, wordText.Y - FlapHeight), FlapOpenTime);
            return flap.MoveTo(new Point(flap.X, FlapTop - FlapHeight), FlapOpenTime);
        }

        private WaitEvent CloseFlap(IGraphic flap)
        {
            // Brings the flap back to y 140. The word text is not brought back, because
            // CloseBothFlaps hid it and the next word makes new text.
            return flap.MoveTo(new Point(flap.X, FlapTop), FlapOpenTime);
        }
    }
}
