/*
 * Runs a letter-recognition quiz as a state machine. Each State method is a switch over
 * StateManager.Interaction: interaction 0 mostly loads assets, later interactions lay out, animate
 * or play audio, and the default case repeats. The intro builds a grid of colored blocks with one
 * row per target letter. Gameplay visits the rows in shuffled order and flips each row's blocks to
 * show the target and five distractors. A tap goes through Tile_Pressed to the correct or
 * incorrect state, and both of those end in CheckNextState. After the last row, missed rows are
 * replayed for review, or a blackout sequence plays if none were missed. The finish state then
 * reports scores from _scoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SelvoVel.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.AlphabetQuiz
{
    [ProductFeature(Product.LiteracyLaunchers)]
    [ActivityVisibility(ReleaseLevel.Stable, ReleaseVisibility.All)]
    public class AlphabetQuiz : Activity
    {
        /// <summary>
        /// State ids used both in the State attributes below and in every StateManager.GoToState
        /// call, so renumbering one side without the other breaks navigation.
        /// </summary>
        protected const int STATE_INTRO = 1;
        protected const int STATE_GAMEPLAY = 2;
        protected const int STATE_CORRECT = 3;
        protected const int STATE_INCORRECT = 4;
        protected const int STATE_BLACKOUT = 5;
        protected const int STATE_MISSEDLETTERS = 6;
        protected const int STATE_FINISH = 7;

        #region Constants
        /// <summary>
        /// Pixel x of the six columns, indexed by the first _grid index; neighbouring columns are
        /// 97 px apart, so a 95 px tile leaves a 2 px gap.
        /// </summary>
        private readonly int[] GRID_X_LOC = new int[] { 110, 207, 304, 401, 498, 595 };
        /// <summary>
        /// Pixel y of up to twelve rows, 50 px apart, indexed by the second _grid index; a dataset
        /// with more than twelve targets would index past this array.
        /// </summary>
        private readonly int[] GRID_Y_LOC = new int[] { 3, 53, 103, 153, 203, 253, 303, 353, 403, 453, 503, 553 };
        private readonly Point ORIGIN = new Point(0, 0);

        /// <summary>
        /// Layering from back to front: background 1, tiles 10, side borders 20, full-screen videos
        /// 30, so videos cover the borders and the borders cover the tiles.
        /// </summary>
        private const int Z_BG = 1;
        private const int Z_ELEMENT = 10;
        private const int Z_VID = 30;
        private const int Z_BORDER = 20;

        /// <summary>
        /// Despite the names, MAX_ROW sizes the first _grid dimension (six columns, matching
        /// GRID_X_LOC) and MAX_COL the second (twelve rows, matching GRID_Y_LOC).
        /// </summary>
        private const int MAX_ROW = 6;
        private const int MAX_COL = 12;

        /// <summary>
        /// Full tile size that Flip2ndHalf restores; half of TILE_HEIGHT (23.5) is the vertical
        /// shift used while a tile is collapsed.
        /// </summary>
        private const double TILE_WIDTH = 95;
        private const double TILE_HEIGHT = 47;
        /// <summary>
        /// Milliseconds for each half of a flip, applied to both the resize and the move.
        /// </summary>
        private const int FLIP_TIME = 250;
        private const int ZOOM_TIME = 750;
        #endregion

        #region Class fields and initialization
        private readonly AlphabetQuizDataProvider _dynamicDataProvider;

        /// <summary>
        /// Indexed [column, row]; holds the block shown in each cell. State4 replaces a missed
        /// row's entries with dim blocks, and State6 reads them back.
        /// </summary>
        private IGraphic[,] _grid;

        /// <summary>
        /// Letter tiles of the current row, kept in the same order as _currRowLetters, so an index
        /// into one names the same tile in the other.
        /// </summary>
        private List<IGraphic> _rowLetterTiles;
        /// <summary>
        /// Blocks of the current row in column order, left to right; the flips pair them by index
        /// with _rowLetterTiles.
        /// </summary>
        private List<IGraphic> _rowColorTiles;

        private string _currTarget;
        /// <summary>
        /// Letter strings of the current row, added in the same shuffled order as the tiles;
        /// Tile_Pressed compares the pressed entry with _currTarget.
        /// </summary>
        private List<string> _currRowLetters;

        private int _numLetters;
        /// <summary>
        /// During gameplay this is the grid row, which is also the position in _letterOrder; in
        /// State6 it becomes an index into _incorrectAnswers.
        /// </summary>
        private int _rownum;

        /// <summary>
        /// Grid rows whose answer was wrong, in play order; State6 replays them and CheckNextState
        /// checks whether any exist.
        /// </summary>
        private List<int> _incorrectAnswers;
        private List<int> _correctAnswers;

        private ISpriteAssetManager<IGraphic> _graphics;
        private IAudioAssetManager _audio;
        private ISpriteAssetManager<IVideo> _videos;

        /// <summary>
        /// Shuffled target indices: grid row r shows target _letterOrder[r], and that row's asset
        /// names use _letterOrder[r] + 1.
        /// </summary>
        private List<int> _letterOrder;

        /// <summary>
        /// Keyed by target letter, so a letter repeated in the dataset keeps only its latest
        /// result; it feeds both score reports in State7.
        /// </summary>
        private Dictionary<string, Boolean> _scoring;

        private AlphabetQuizData _data;

        public AlphabetQuiz(ActivityDependencies dependencies)
            : base(dependencies)
        {
            _dynamicDataProvider = new AlphabetQuizDataProvider(DynamicDataProvider);
        }

        /// <summary>
        /// Read-only views of private state for derived classes.
        /// </summary>
        protected string test_currTarget { get { return _currTarget; } }
        protected List<IGraphic> test_rowLetterTiles { get { return _rowLetterTiles; } }
        protected List<string> test_currRowLetters { get { return _currRowLetters; } }
        protected List<int> test_incorrectAnswers { get { return _incorrectAnswers; } }
        protected int test_rownum { get { return _rownum; } }
        protected int test_numLetters { get { return _numLetters; } }

        /// <summary>
        /// Creates the asset managers and empty collections that State1 fills, so it must run
        /// before any state.
        /// </summary>
        protected override void Init()
        {
            _graphics = Factory.AssetManagerFactory.CreateSpriteManager<IGraphic>(MediaSet);
            _videos = Factory.AssetManagerFactory.CreateSpriteManager<IVideo>(MediaSet);
            _audio = Factory.AssetManagerFactory.CreateAudioManager(MediaSet);

            _grid = new IGraphic[MAX_ROW, MAX_COL];

            _rowLetterTiles = new List<IGraphic>();
            _rowColorTiles = new List<IGraphic>();

            _incorrectAnswers = new List<int>();
            _correctAnswers = new List<int>();
            _letterOrder = new List<int>();
            _scoring = new Dictionary<string, Boolean>();
        }

        [State(STATE_INTRO)]
        public void State1()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Dataset for the current DataSet; its Targets list sets the number of grid
                    // rows.
                    _data = _dynamicDataProvider.GetDatasetData(DataSet);

                    _graphics.Add("blackbg");
                    _graphics.Add("borderL", "border");
                    _graphics.Add("borderR", "border");
                    
                    _audio.Add("title", true);
                    _audio.Add("intro", AudioType.BackgroundFx, true);
                    _audio.Add("instr_clickLetter", AudioType.BackgroundFx, true);
                    _audio.Add("stem_uppercase", true);
                    _audio.Add("stem_lowercase", true);

                    _videos.Add("introVid");

                    // Equals the number of rows played; it must not exceed the twelve entries of
                    // GRID_Y_LOC.
                    _numLetters = _data.Targets.Count;

                    for (int i = 0; i < _numLetters; i++)
                        _letterOrder.Add(i);
                    // _letterOrder becomes a shuffled 0.._numLetters-1, so the rows present the
                    // targets in random order.
                    _letterOrder.Shuffle(RandomFactory);

                    for (int i = 0; i < 6; i++)
                        for (int j = 0; j < _numLetters; j++)
                        {
                            // Picks one of three block images from the parity of column and row:
                            // (0,0)→block1, (1,0) and (0,1)→block2, (1,1)→block3, which gives a
                            // checker pattern.
                            int num = j % 2 + i % 2 + 1;
                            _grid[i, j] = InitializeGraphic(string.Format("block{0}", num));
                        }

                    break;
                case 1:
                    
                    _graphics["blackbg"].Visible = true;
                    _graphics["blackbg"].ZIndex = Z_BG;
                    _graphics["blackbg"].Location = ORIGIN;

                    _graphics["borderL"].Visible = true;
                    _graphics["borderL"].ZIndex = Z_BORDER;
                    _graphics["borderL"].Location = ORIGIN;

                    _graphics["borderR"].Visible = true;
                    _graphics["borderR"].ZIndex = Z_BORDER;
                    // Puts the right border flush with the 800 px right edge and mirrors it, so it
                    // faces the left border.
                    _graphics["borderR"].Location = new Point(800 - _graphics["borderR"].Width, 0);
                    _graphics["borderR"].FlipHorizontally();

                    _videos["introVid"].Visible = true;
                    _videos["introVid"].ZIndex = Z_VID;
                    _videos["introVid"].Location = ORIGIN;

                    for (int i = 0; i < 6; i++)
                        for (int j = 0; j < _numLetters; j++)
                        {
                            IGraphic cell = _grid[i, j];
                            cell.Visible = true;
                            cell.ZIndex = Z_ELEMENT;
                            // i selects the x position and j the y position, matching the [column,
                            // row] layout of _grid.
                            cell.Location = new Point(GRID_X_LOC[i], GRID_Y_LOC[j]);
                        }

                    break;
                case 2:
                    // Both the video and the title audio are waited on before the step advances.
                    StateManager.WaitFor(_videos["introVid"].Play());
                    StateManager.WaitFor(AudioManager.Play(_audio["title"]));
                    break;
                case 3:                    
                    break;
                case 4:
                    _videos["introVid"].Dispose();
                    StateManager.WaitFor(AudioManager.Play(_audio["intro"]));
                    break;
                case 5:                    
                    StateManager.WaitFor(AudioManager.Play(_audio["instr_clickLetter"]));
                    break;
                case 6:

                    // Set to -1 so the first increment in State2 interaction 2 lands on row 0.
                    _rownum = -1;
                    StateManager.GoToState(STATE_GAMEPLAY);       
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;          
            }
        }

        [State(STATE_GAMEPLAY)]
        public void State2()
        {  
            switch (StateManager.Interaction)
            {                       
                case 0:

                    // instr_click is loaded only on the first gameplay visit; on later rows it
                    // already exists, so interactions 0 and 1 are skipped.
                    if (!_audio.ContainsKey("instr_click"))
                    {
                        _audio.Add("instr_click", AudioType.BackgroundFx, true);
                        _videos["introVid"].Dispose();
                    }
                    else
                        // For second time around: gameplay starts straight away; doesn't bother with intro. So just go to the instructions here:
                        StateManager.GoToInteraction(2);

                    break;
                case 1: 
                    
                    break;
                case 2:

                    _rownum++;
                    // Row _rownum shows target _letterOrder[_rownum]; _rownum must stay below
                    // Targets.Count, which CheckNextState ensures.
                    _currTarget = _data.Targets[_letterOrder[_rownum]].TargetLetter;

                    _currRowLetters = new List<string>();
                    // This is just 0, 1, 2, 3, 4, 5
                    List<int> tileOrder = new List<int>();
                    for (int i = 0; i < 6; i++) tileOrder.Add(i);
                    // This shuffle decides the column each letter ends up in, because the flips
                    // place letter tile k where block k, the k-th column, was.
                    tileOrder.Shuffle(RandomFactory);

                    _rowLetterTiles.Clear();

                    foreach (int ii in tileOrder)
                    {
                        int i = ii;
                        string name;
                        // Slot 0 is the target and slots 1 to 5 are distractors, so each target
                        // needs at least five entries in Distractors.
                        if (i == 0)
                        {
                            // Example: when _letterOrder[_rownum] is 3, the graphics are target4
                            // and distractor4_1 to distractor4_5.
                            name = string.Format("target{0}", _letterOrder[_rownum] + 1);
                            _currRowLetters.Add(_currTarget);
                            _correctAnswers.Add(i);
                        }
                        else
                        {
                            name = string.Format("distractor{0}_{1}", _letterOrder[_rownum] + 1, i);
                            _currRowLetters.Add(_data.Targets[_letterOrder[_rownum]].Distractors[i - 1]);
                        }
                        
                        _graphics.Add(name);
                        // These handlers are removed again in Tile_Pressed once one tile is
                        // chosen.
                        _graphics[name].PressBegan += Tile_PressBegan;
                        _graphics[name].PressEnded += Tile_PressEnded;
                        _graphics[name].Pressed += Tile_Pressed;
                        // Each tile gets its own block_hi overlay; Tile_PressBegan and
                        // Tile_PressEnded toggle it, and Tile_Pressed disposes it.
                        _graphics[name].HighlightSprite = InitializeGraphic("block_hi");
                        _rowLetterTiles.Add(_graphics[name]);
                    }
                    
                    // Spoken target clip, played in interaction 6 and again during the State6
                    // review.
                    _audio.Add(string.Format("target{0}", _letterOrder[_rownum] + 1), true);
                    
                    _rowColorTiles.Clear();
                    // Collects column 0..5 of the current row in left-to-right order.
                    for (int i = 0; i < 6; i++)
                        _rowColorTiles.Add(_grid[i, _rownum]);
                    
                    break;
                case 3:
                    foreach (IGraphic letter in _rowLetterTiles)
                    {
                        letter.ZIndex = Z_ELEMENT;
                        letter.Enable();
                    }
                    break;                
                case 4:                    

                    // Collapses each block and places its letter tile at the same spot with zero
                    // height; Flip2ndHalf then expands the letters.
                    Flip1stHalf(_rowColorTiles, _rowLetterTiles);
                    break;
                case 5:                    

                    Flip2ndHalf(_rowColorTiles, _rowLetterTiles);        
                    break;
                case 6:
                    
                    // Chooses the uppercase or lowercase prompt from the case of the target's
                    // first character.
                    string stem = Char.IsUpper(_currTarget[0]) ? "stem_uppercase" : "stem_lowercase";
                    string tName = string.Format("target{0}", _letterOrder[_rownum] + 1);

                    // Prompt order is: click instruction, then the case stem, then the spoken
                    // letter.
                    StateManager.WaitFor(AudioManager.PlayInstruction(new AudioSequence(_audio["instr_click"], _audio[stem], _audio[tName]), false));                    
                    break;
                case 7:
                    EnableUserInput();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;                    
            }
        }

        /// <summary>
        /// Handles the first full press on any row tile: it locks the row, removes highlights,
        /// scores the pressed letter against the target and switches state.
        /// </summary>
        private void Tile_Pressed(object sender, PressEventArgs e)
        {
            foreach (IGraphic letter in _rowLetterTiles)
            {
                IGraphic g = letter;
                // Detaching every handler and disabling every tile makes later presses on this row
                // do nothing, so only one answer per row is scored.
                g.PressBegan -= Tile_PressBegan;
                g.PressEnded -= Tile_PressEnded;
                g.Pressed -= Tile_Pressed;
                g.Disable();                
            }

            // Position in _rowLetterTiles, which is the same position in _currRowLetters.
            int tileIndex = _rowLetterTiles.IndexOf(sender as IGraphic);

            foreach (IGraphic g in _rowLetterTiles)
            {
                if (g.HighlightSprite != null)
                {
                    // The overlays are disposed and cleared, so the tiles that remain on screen no
                    // longer highlight.
                    g.HighlightSprite.Dispose();
                    g.HighlightSprite = null;
                }
            }

            if (_currRowLetters[tileIndex] == _currTarget)
            {
                _scoring[_currTarget] = true;
                StateManager.GoToState(STATE_CORRECT);
            }
            else
            {
                _scoring[_currTarget] = false;
                // Only the wrongly chosen tile is dimmed here; State3 dims the other distractors
                // after a correct answer.
                _rowLetterTiles[tileIndex].Opacity = 0.5;
                StateManager.GoToState(STATE_INCORRECT);
            }
        }

        private void Tile_PressBegan(object sender, PressEventArgs e)
        {                      
            // Tiles that are not IHighlightable are ignored.
            IHighlightable h = sender as IHighlightable;
            if (h != null) h.Highlight();
        }

        private void Tile_PressEnded(object sender, PressEventArgs e)
        {           
            IHighlightable h = sender as IHighlightable;
            if (h != null) h.Unhighlight();
        }

        [State(STATE_CORRECT)]
        public void State3()
        {
            switch (StateManager.Interaction)
            {
                case 0:

                    DisableUserInput();
                    // Green bit for a correct row; State4 adds red for a wrong one.
                    RewardManager.AddBoosterBit(BoosterBitColor.Green);
                    
                    // The sound effects are loaded on the first correct answer; later visits jump
                    // to interaction 2.
                    if (!_audio.ContainsKey("correctSfx"))
                    {
                        _audio.Add("correctSfx", AudioType.SoundEffects, true);
                        _audio.Add("zoomSfx", AudioType.SoundEffects, true);
                    }
                    else
                        StateManager.GoToInteraction(2);

                    break;
                case 1:
                    // nothing to do
                    break;
                case 2:
                    
                    // The letters now fill this row, so its blocks are disposed.
                    foreach (var tile in _rowColorTiles)
                        tile.Dispose();
                                             
                    // Leaves the target at full opacity and dims every distractor.
                    for (int i = 0; i < _currRowLetters.Count; i++)
                        if (_currRowLetters[i] != _currTarget)
                            _rowLetterTiles[i].Opacity = 0.5;

                    StateManager.WaitFor(AudioManager.PlaySfx(_audio["correctSfx"], 0.5f, false));
                    break;               
                case 3:

                    // Every letter slides 800 px right over 750 ms, which is off the 800-wide
                    // stage, and each move and the zoom sound is waited on.
                    foreach (var letter in _rowLetterTiles)
                        StateManager.WaitFor(letter.MoveTo(letter.Location + new Point(800, 0), 750, EaseType.SoftEaseOut));

                    StateManager.WaitFor(AudioManager.PlaySfx(_audio["zoomSfx"], 0.5f, false));
                    break;
                case 4:

                    // The row is then left empty, so the black background shows through once it is
                    // answered correctly.
                    foreach (var letter in _rowLetterTiles)
                        letter.Dispose();

                    // The next state depends on whether rows remain and on whether any answer was
                    // wrong.
                    CheckNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_INCORRECT)]
        public void State4()
        {            
            switch (StateManager.Interaction)
            {
                case 0:

                    DisableUserInput();
                    RewardManager.AddBoosterBit(BoosterBitColor.Red);
                    
                    if (!_audio.ContainsKey("incorrectSfx"))
                    {
                        _audio.Add("incorrectSfx", AudioType.SoundEffects, true);
                    }
                                       
                    // The row's blocks are replaced by fresh block_dim tiles that will cover the
                    // letters again.
                    foreach (var tile in _rowColorTiles)
                        tile.Dispose();

                    _rowColorTiles.Clear();                    
                    for (int i = 0; i < 6; i++)                    
                        _rowColorTiles.Add(InitializeGraphic("block_dim"));
                    
                    break;
                case 1:
                    for (int i = 0; i < 6; i++)
                    {
                        IGraphic g = _rowColorTiles[i];
                        g.Visible = true;
                        g.ZIndex = Z_ELEMENT;
                        // Writing the dim tiles into _grid lets State6 find them for this row.
                        _grid[i, _rownum] = g;
                    }
                    break;
                case 2:
                    
                    StateManager.WaitFor(AudioManager.Play(_audio["incorrectSfx"]));
                    // Records the row, not the letter; State6 maps it back through _letterOrder.
                    _incorrectAnswers.Add(_rownum);
                    
                    foreach (var tile in _rowColorTiles)
                        tile.Gray();
                    
                    break;
                case 3:

                    // Reverse flip: the letters collapse and the dim blocks grow in their place.
                    // The collapsed letter tiles are not disposed, and State6 looks them up again
                    // by name.
                    Flip1stHalf(_rowLetterTiles, _rowColorTiles);
                    break;
                case 4:

                    Flip2ndHalf(_rowLetterTiles, _rowColorTiles);
                    break;
                case 5:
                    CheckNextState();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }        

        /// <summary>
        /// Blackout Activity
        /// </summary>
        [State(STATE_BLACKOUT)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Loaded only when every row was answered correctly, because CheckNextState
                    // reaches this state only then.
                    _videos.Add("blackoutVid");

                    _audio.Add("instr_nicework", true);

                    _audio.Add("instr_blackout", true);
                     
                    break;
                case 1:
                    _videos["blackoutVid"].Location = ORIGIN;
                    _videos["blackoutVid"].ZIndex = Z_VID;
                    // The video stays hidden until interaction 3, after the borders have moved.
                    _videos["blackoutVid"].Visible = false;
                    
                    break;
                case 2:
                    // The two borders slide 110 px outward over 1000 ms at the same time, and both
                    // moves are waited on.
                    StateManager.WaitFor(_graphics["borderL"].MoveTo(_graphics["borderL"].Location + new Point(-110, 0),
                        1000, EaseType.EaseOut));
                    StateManager.WaitFor(_graphics["borderR"].MoveTo(_graphics["borderR"].Location + new Point(110, 0),
                        1000, EaseType.EaseOut));

                    break;
                case 3:
                    
                    _videos["blackoutVid"].Visible = true;
                    
                    StateManager.WaitFor(_videos["blackoutVid"].Play());
                    StateManager.WaitFor(AudioManager.Play(_audio["instr_blackout"]));
                    
                    break;
                case 4:
                    
                    StateManager.WaitFor(AudioManager.Play(_audio["instr_nicework"]));
                    
                    break;
                case 5:
                    
                    StateManager.GoToState(STATE_FINISH);
                    
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_MISSEDLETTERS)]
        public void State6()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The review prompts are loaded only when at least one row was missed.
                    _audio.Add("instr_review", AudioType.BackgroundFx, true);
                    _audio.Add("instr_checkmissed", AudioType.BackgroundFx, true);
                    break;
                case 1:
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(_audio["instr_checkmissed"]));
                    DisableUserInput();
                    
                    // _rownum is reused here as a position in _incorrectAnswers, starting at 0.
                    _rownum = 0;
                    break;
                case 3:
                    // index is the grid row of the missed letter; _letterOrder turns it into the
                    // target index.
                    int index = _incorrectAnswers[_rownum];
                    _currTarget = _data.Targets[_letterOrder[index]].TargetLetter;
                    
                    _rowLetterTiles.Clear();
                    // The tiles are fetched by the names given in State2, starting with the target
                    // and then distractors 1 to 5.
                    _rowLetterTiles.Add(_graphics[string.Format("target{0}", _letterOrder[index] + 1)]);

                    for (int i = 1; i < 6; i++)
                    {
                        string name = string.Format("distractor{0}_{1}", _letterOrder[index] + 1, i);
                        // Distractors are dimmed so that only the target stands out in the review.
                        _graphics[name].Opacity = 0.5;
                        _rowLetterTiles.Add(_graphics[name]);
                    }

                    // The tiles still hold the x positions of their columns, so sorting by X puts
                    // them back in column order. This matches _rowColorTiles, and each letter
                    // reappears where it was.
                    _rowLetterTiles.Sort(new Comparison<IGraphic>(CompareByXLoc));
                    
                    _rowColorTiles.Clear();
                    // Takes the dim blocks that State4 stored in _grid for this row.
                    for (int i = 0; i < 6; i++)
                        _rowColorTiles.Add(_grid[i, index]);
                    
                    break;
                case 4:
                    Flip1stHalf(_rowColorTiles, _rowLetterTiles);
                    break;
                case 5:
                    Flip2ndHalf(_rowColorTiles, _rowLetterTiles);
                    break;
                case 6:

                    // Dispose of the color tiles
                    foreach (var letter in _rowColorTiles)
                    {
                        // Gray() gave the dim blocks a gray sprite, which is disposed along with
                        // each block.
                        if (letter.GraySprite != null)
                        {
                            letter.GraySprite.Dispose();
                            letter.GraySprite = null;
                        }
                        letter.Dispose();
                    }

                    string stem = Char.IsUpper(_currTarget[0]) ? "stem_uppercase" : "stem_lowercase";
                    // Resolves the clip name the same way State2 did: missed row, then target
                    // index, then +1.
                    string tname = string.Format("target{0}", _letterOrder[_incorrectAnswers[_rownum]] + 1);

                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(_audio[stem], _audio[tname])));
                    break;
                case 7:
                    // Loops back to interaction 3 for the next missed row; after the last one it
                    // falls through the empty interaction 8 to the review prompt.
                    _rownum++;
                    if (_rownum < _incorrectAnswers.Count)
                    {                        
                        StateManager.GoToInteraction(3);
                    }
                    break;
                case 8:
                    break;
                case 9:
                    StateManager.WaitFor(AudioManager.Play(_audio["instr_review"]));
                    break;
                case 10:
                    StateManager.GoToState(STATE_FINISH);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(STATE_FINISH)]
        public void State7()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _audio.Add("instr_letsgo", true);
                    break;
                case 1:
                    // Mastery is reported per letter from the last recorded result of each target.
                    SetMasteryScoresData(_scoring);

                    Dictionary<string, short[]> activitySummaryTotals = new Dictionary<string, short[]>();

                    // Example: 8 letters scored, 6 of them true, gives the pair {6, 8} under
                    // Summary_RecognizeLetters.
                    short _correctAttempts = Convert.ToInt16(_scoring.Where(p => p.Value).Count());
                    short _totalAttempts = Convert.ToInt16(_scoring.Count);

                    activitySummaryTotals.Add("Summary_RecognizeLetters", new short[] { _correctAttempts, _totalAttempts });

                    SetPercentageScoresData(activitySummaryTotals);

                    break;
                case 2:
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    break;                
                case 3:                                        
                    // Input is re-enabled for the Let's Go button; while this prompt plays, the
                    // audio handlers below flash the button.
                    EnableUserInput();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_audio["instr_letsgo"], false));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #region Methods
        /// <summary>
        /// First half of a flip: each front tile's height shrinks to 0 while it moves down 23.5 px,
        /// and the back tile is placed at that collapsed spot with height 0. Tiles are paired by
        /// index, and every animation is waited on.
        /// </summary>
        private void Flip1stHalf(IEnumerable<IGraphic> front, IEnumerable<IGraphic> back)
        {            
            // Both sequences are enumerated again below, so they must have the same length; a
            // mismatch throws before any tile moves.
            if (front.Count() != back.Count())
                throw new ArgumentException("front and back must have same number of elements.");

            List<IGraphic> front2 = front.ToList();
            List<IGraphic> back2 = back.ToList();

            for (int i = 0; i < front2.Count; i++)
            {
                IGraphic f = front2[i]; 
                IGraphic b = back2[i];

                StateManager.WaitFor(f.ResizeTo(TILE_WIDTH, 0, FLIP_TIME, EaseType.Linear, 0, true));

                // A shift of half TILE_HEIGHT keeps the collapse centred on the tile instead of
                // its top edge.
                Point newLoc = f.Location + new Point(0, 23.5);
                
                StateManager.WaitFor(f.MoveTo(newLoc, FLIP_TIME));
                
                // The back tile starts where the front tile ended up, with zero height, so
                // Flip2ndHalf can grow it in place.
                b.Location = newLoc;
                b.Resize(TILE_WIDTH, 0);
            }
        }

        /// <summary>
        /// Second half of a flip: each back tile grows to full TILE_WIDTH by TILE_HEIGHT while it
        /// moves up 23.5 px, which undoes Flip1stHalf's shift. Front tiles are used only for the
        /// length check.
        /// </summary>
        private void Flip2ndHalf(IEnumerable<IGraphic> front, IEnumerable<IGraphic> back)
        {
            if (front.Count() != back.Count())
                throw new ArgumentException("front and back must have same number of elements.");

            List<IGraphic> back2 = back.ToList();

            for (int i = 0; i < back2.Count; i++)
            {
                IGraphic b = back2[i];

                StateManager.WaitFor(b.ResizeTo(TILE_WIDTH, TILE_HEIGHT, FLIP_TIME, EaseType.Linear, 0, true));
                Point newLoc = b.Location - new Point(0, 23.5);                
                StateManager.WaitFor(b.MoveTo(newLoc, FLIP_TIME));
            }
        }

        /// <summary>
        /// Goes to the next row while one remains; otherwise goes to the review if any row was
        /// missed, or to the blackout. Example: with 5 letters, _rownum 3 returns to gameplay,
        /// while _rownum 4 ends the rows.
        /// </summary>
        private void CheckNextState()
        {
            if (_rownum < _numLetters - 1)
            {
                StateManager.GoToState(STATE_GAMEPLAY);
            }
            else
            {
                if (_incorrectAnswers.Any())
                {
                    StateManager.GoToState(STATE_MISSEDLETTERS);
                }
                else
                {
                    StateManager.GoToState(STATE_BLACKOUT);
                }
            }
        }

        /// <summary>
        /// Orders tiles by ascending X, with equal X comparing as 0.
        /// </summary>
        private int CompareByXLoc(IGraphic a, IGraphic b)
        {
            if (a.X > b.X) return 1;
            else if (a.X < b.X) return -1;
            return 0;
        }
        #endregion

        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            // The Let's Go button flashes only while the "let's go" prompt plays.
            if (e.AudioRecord.Name == "instr_letsgo")
            {
                NavBar.StartFlashing(NavBarButton.LetsGo);
            }
        }

        /// <summary>
        /// Stops the flashing when the let's go prompt ends, which pairs with the handler above.
        /// </summary>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            if (e.AudioRecord.Name == "instr_letsgo")
            {
                NavBar.StopFlashing(NavBarButton.LetsGo);
            }
        }
        #endregion
    }
}
