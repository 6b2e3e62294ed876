/*
 * Runs a grid of flip tiles, each with a back graphic (TileNormal) and, once dealt, a front
 * graphic (TileWithTarget) showing a target or distractor element. A round starts with
 * InitializeGameBoard and SetTileLocs, then FlipTilesShowTargets deals tiles from
 * AvailableTileIndexes into _currentlyUsingIndexes and hooks the press handlers. StartTimer then
 * races a press against a timeout, and either path sends the activity's state manager to
 * CorrectState or IncorrectState. Afterwards the blackout or mark-incorrect methods lock tiles,
 * and RecycleUsedIndexes returns the unlocked ones to the pool. Animation methods return WaitEvent
 * arrays instead of waiting, so callers choose how to await them.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.AlphabetBlackout
{
    /// <summary>
    /// ClickedTileIndex and CurrentTargetIndex are shared across methods: the blackout, mark and
    /// removal methods act on the clicked tile when there is one, and on the target tile otherwise.
    /// </summary>
    public class TileGameBoard
    {
        /// <summary>
        /// Every flip runs in two phases of this length, with the second phase delayed by the same
        /// amount, so a full flip spans twice this value.
        /// </summary>
        private const int TileFlipTime = 200;

        /// <summary>
        /// Maps each element key to a single graphic created once during initialization. Every deal
        /// reuses that same graphic for the key, so a key dealt twice in one round would share one
        /// graphic.
        /// </summary>
        private Dictionary<string, IGraphic> _targetsAndDistractorsUsed;

        /// <summary>
        /// Holds the tiles dealt this round, in the same order as CurrentTargetAndDistractors, so
        /// position i in both lists names the same tile. SetTargets relies on this pairing.
        /// </summary>
        private List<int> _currentlyUsingIndexes;

        #region Properties

        private Activity Activity { get; set; }

        private IRandomFactory RandomFactory { get; set; }

        public List<Tile> Tiles { get; set; }

        /// <summary>
        /// Null until TilePressBegan records a press. Each deal resets it to null, so after a
        /// timeout the fallback CurrentTargetIndex is used.
        /// </summary>
        public int? ClickedTileIndex { get; private set; }

        public string CurrentTarget { get; set; }

        /// <summary>
        /// Set to -1 at each deal and updated only when the target appears among the dealt
        /// elements.
        /// </summary>
        public int CurrentTargetIndex { get; private set; }

        public List<string> CurrentTargetAndDistractors { get; set; }

        public IActivityTimer CoverTargetTimer { get; set; }

        /// <summary>
        /// Pool of tiles that can still be dealt. Dealing takes from the front after a shuffle, and
        /// recycling adds unlocked tiles back.
        /// </summary>
        public List<int> AvailableTileIndexes { get; set; }

        private int NumTiles { get; set; }

        private int NumRows { get; set; }

        private int NumColumns { get; set; }

        private int CorrectState { get; set; }

        private int IncorrectState { get; set; }

        /// <summary>
        /// Tiles locked by the most recent blackout or mark. Each of those calls clears the list
        /// first, so it never carries over from earlier rounds.
        /// </summary>
        private List<int> LockedIndexes { get; set; }

        /// <summary>
        /// Maps each element key to a graphic name, so the review methods can create new graphics
        /// without reusing the shared ones.
        /// </summary>
        private Dictionary<string, string> ElementsUsed { get; set; }

        /// <summary>
        /// Flat row-major list of 36 colour numbers, one per tile, so a tile index passed to
        /// GetTileColorForIndex must stay below 36.
        /// </summary>
        private List<int> ColorPattern { get; set; }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller could change board state through
        /// it.
        /// </summary>
        public List<int> test_currentlyUsingIndexes
        {
            get
            {
                return _currentlyUsingIndexes;
            }
        }

        public int test_CurrentTargetIndex
        {
            get
            {
                return CurrentTargetIndex;
            }
        }

        #endregion Properties

        /// <summary>
        /// Builds a new colour on every read. ResetTargetsAndDistractors applies it to restore the
        /// element graphics after a mark recolours one of them.
        /// </summary>
        private Common.Color OrigColorTileWithTarget
        {
            get
            {
                return new Common.Color(120, 120, 120);
            }
        }

        /// <summary>
        /// Next tile for single-tile FlipTilesShowTarget. It starts at 6, the first of the indexes
        /// 6 to 11 that InitCorrectReview fills, and advances by one on each call.
        /// </summary>
        private int _reviewIndex = 6;

        #region Constructors
        /// <summary>
        /// Stores collaborators only. Tiles and every list stay null until InitializeGameBoard
        /// runs, so that call must come before any other.
        /// </summary>
        public TileGameBoard(Activity activity, IRandomFactory randomFactory, int numTiles, int correctState, int incorrectState)
        {
            Activity = activity;
            RandomFactory = randomFactory;
            NumTiles = numTiles;
            CorrectState = correctState;
            IncorrectState = incorrectState;
            CurrentTarget = string.Empty;
        }
        #endregion Constructors

        #region Initialization
        /// <summary>
        /// Rebuilds every tile and list from scratch, makes every tile available, and creates each
        /// element graphic once. For example, with colour pattern 1, tile 0 gets the graphic named
        /// "tile2." followed by the first pattern entry, 6.
        /// </summary>
        public void InitializeGameBoard(int numRows, int numColumns, Dictionary<string, string> elementsUsed, int colorPattern)
        {
            NumRows = numRows;
            NumColumns = numColumns;
            Tiles = new List<Tile>(NumTiles);
            _currentlyUsingIndexes = new List<int>();
            AvailableTileIndexes = new List<int>();
            CurrentTargetAndDistractors = new List<string>();
            LockedIndexes = new List<int>();

            // Must run before the loop, because GetTileColorForIndex reads ColorPattern for each
            // tile.
            SetTileColorPattern(colorPattern);
            ElementsUsed = elementsUsed;

            for (int i = 0; i < NumTiles; i++)
            {
                var tile = new Tile
                {
                    TileNormal = Activity.InitializeGraphic("tile2." + GetTileColorForIndex(i)),
                    Index = i,
                    Locked = false,
                    TileText = string.Empty
                };
                Tiles.Add(tile);
                AvailableTileIndexes.Add(i);
            }

            _targetsAndDistractorsUsed = new Dictionary<string, IGraphic>();
            foreach (var elementUsed in elementsUsed)
            {
                var element = Activity.InitializeGraphic(elementUsed.Value);
                _targetsAndDistractorsUsed.Add(elementUsed.Key, element);
            }
        }

        public void SetTileColorPattern(int colorPatternNumber)
        {
            // Numbers 1 to 4 choose fixed layouts. Any other value, including 0 or a negative
            // number, falls through to the default layout.
            switch (colorPatternNumber)
            {
                case 1:
                    ColorPattern = new List<int>
                    {
                        6, 2, 7, 1, 7, 7,
                        3, 6, 2, 7, 1, 7,
                        5, 3, 6, 2, 7, 1,
                        4, 5, 3, 6, 2, 7,
                        5, 4, 5, 3, 6, 2,
                        5, 5, 4, 5, 3, 6
                    };
                    break;
                case 2:
                    ColorPattern = new List<int>
                    {
                        1, 1, 1, 1, 1, 1,
                        2, 1, 2, 1, 2, 1,
                        3, 2, 3, 2, 3, 2,
                        5, 3, 5, 3, 5, 3,
                        7, 6, 7, 6, 7, 6,
                        7, 7, 7, 7, 7, 7
                    };
                    break;
                case 3:
                    ColorPattern = new List<int>
                    {
                        6, 1, 6, 1, 6, 1,
                        1, 6, 1, 6, 1, 6,
                        6, 2, 6, 2, 6, 2,
                        2, 6, 2, 6, 2, 6,
                        6, 3, 6, 3, 6, 3,
                        3, 6, 3, 6, 3, 6
                    };
                    break;
                case 4:
                    ColorPattern = new List<int>
                    {
                        1, 7, 1, 7, 2, 7,
                        7, 1, 7, 2, 7, 2,
                        1, 7, 2, 7, 2, 7,
                        7, 2, 7, 2, 7, 3,
                        2, 7, 2, 7, 3, 7,
                        7, 2, 7, 3, 7, 3
                    };
                    break;
                default:
                    ColorPattern = new List<int>
                    {
                        1, 6, 5, 5, 6, 1,
                        6, 1, 2, 2, 1, 6,
                        5, 2, 6, 6, 2, 5,
                        5, 2, 6, 6, 2, 5,
                        6, 1, 2, 2, 1, 6,
                        1, 6, 5, 5, 6, 1
                    };
                    break;
            }
        }

        /// <summary>
        /// Reads the pattern row-major in rows of six. On a six-column board, tile 7 is row 1,
        /// column 1, which is the second entry of the second row: 6 in pattern 1.
        /// </summary>
        public int GetTileColorForIndex(int index)
        {
            return ColorPattern[index];
        }

        #endregion

        #region Flipping Tiles

        /// <summary>
        /// Parks every element graphic off the board, collapses its height to 0 over one time unit,
        /// restores its colour and unhooks both press handlers. It returns the resize waits.
        /// </summary>
        public WaitEvent[] ResetTargetsAndDistractors()
        {
            var resetTargetsAndDistractors = new List<WaitEvent>();

            foreach (var element in _targetsAndDistractorsUsed)
            {
                var graphic = element.Value;

                graphic.Location = new Common.Point(-200, -200);
                resetTargetsAndDistractors.Add(graphic.ResizeTo(graphic.NaturalWidth, 0, 1, EaseType.Linear, 0, true));
                graphic.SetColor(OrigColorTileWithTarget);
                // FlipTilesShowTargets subscribes these handlers again on every deal. Without this
                // removal, one press would fire each handler once for every earlier deal.
                graphic.PressBegan -= TilePressBegan;
                graphic.Pressed -= TilePressed;
            }

            return resetTargetsAndDistractors.ToArray();
        }

        /// <summary>
        /// Lays the tiles out row-major in 130 by 88 cells with 2.85 gaps. It records each position
        /// as OrigLocation, which the flip and review animations return to.
        /// </summary>
        public void SetTileLocs()
        {
            double currentX = 0;
            double currentY = 2.85;
            for (int i = 0; i < Tiles.Count; ++i)
            {
                var tile = Tiles[i];
                // X goes back to the left margin at each multiple of NumColumns. Otherwise it
                // advances by one tile width plus a gap.
                currentX = (i % NumColumns == 0) ? 2.85 : currentX + 130 + 2.85;
                // A new row starts whenever the index is a multiple of NumColumns, the same point
                // where x resets. On a 6x6 board, tile 7 sits at x = 2.85 + 130 + 2.85 = 135.7
                // and y = 2.85 + 88 + 2.85 = 93.7.
                currentY = (i != 0 && i % NumColumns == 0) ? currentY + 88 + 2.85 : currentY;
                // SetTargets gives the front graphics ZIndex 5, one below this value.
                tile.TileNormal.ZIndex = 6;
                var loc = new Common.Point(currentX, currentY);
                tile.TileNormal.Location = loc;
                tile.OrigLocation = loc;
                tile.TileNormal.Visible = true;
            }
        }

        /// <summary>
        /// Reads the tile index stored in Vars during the deal. It stops the timer as soon as the
        /// press begins, so the timeout handler cannot also fire for this round.
        /// </summary>
        public void TilePressBegan(object sender, PressEventArgs eventArgs)
        {
            var sprite = sender as IGraphic;
            if (sprite != null)
            {
                ClickedTileIndex = (int)sprite.Vars["index"];
            }

            StopTimer();
        }

        /// <summary>
        /// Compares the pressed tile's text, not its graphic, with CurrentTarget, then makes one
        /// state change per press.
        /// </summary>
        public void TilePressed(object sender, PressEventArgs eventArgs)
        {
            var sprite = sender as IGraphic;
            if (sprite != null)
            {
                string tileText = Tiles[(int)sprite.Vars["index"]].TileText;
                Activity.StateManager.GoToState((tileText == CurrentTarget) ? CorrectState : IncorrectState);
            }
        }

        /// <summary>
        /// A timeout counts as a wrong answer. Stopping the timer first means the handler runs
        /// once.
        /// </summary>
        public void CoverTargetHandler(object sender, ActivityTimerEventArgs eventArgs)
        {
            StopTimer();
            Activity.StateManager.GoToState(IncorrectState);
        }

        /// <summary>
        /// Creates a new timer on each call and replaces whatever CoverTargetTimer held.
        /// </summary>
        public void StartTimer(int showTargetTime)
        {
            CoverTargetTimer = Activity.InitializeActivityTimer(showTargetTime, null, false);
            while(CoverTargetTimer == null) {}
            CoverTargetTimer.ActivityTimerEventHandler += CoverTargetHandler;
            CoverTargetTimer.Start();
        }

        /// <summary>
        /// Stops, unhooks, disposes and clears the timer. The field is null after the first call,
        /// so a second call does nothing.
        /// </summary>
        public void StopTimer()
        {
            if (CoverTargetTimer != null)
            {
                CoverTargetTimer.Stop();
                CoverTargetTimer.ActivityTimerEventHandler -= CoverTargetHandler;
                CoverTargetTimer.Dispose();
                CoverTargetTimer = null;
            }
        }

        #endregion Flipping Tiles

        #region Review

        /// <summary>
        /// Fills tiles 6 onward, one per skill, with new front graphics and their texts, so
        /// skillsToReview must hold no more than six entries.
        /// </summary>
        public void InitCorrectReview(List<string> skillsToReview)
        {
            var reviewIndexes = new List<int> { 6, 7, 8, 9, 10, 11 };
            for (int i = 0; i < skillsToReview.Count; i++)
            {
                Tiles[reviewIndexes[i]].TileWithTarget = Activity.InitializeGraphic(ElementsUsed[skillsToReview[i]]);
                Tiles[reviewIndexes[i]].TileText = skillsToReview[i];
            }
        }

        /// <summary>
        /// Creates a new front graphic from TileText for each tile that is locked but not blacked
        /// out. These are the tiles that MarkTilesIncorrect and RemoveLockedIndexes left showing.
        /// </summary>
        public void InitIncorrectReview()
        {
            foreach(var tile in Tiles)
            {
                if (tile.Locked && !tile.IsBlackedOut)
                {
                    tile.TileWithTarget = Activity.InitializeGraphic(ElementsUsed[tile.TileText]);
                }
            }
        }

        /// <summary>
        /// Hides each review front graphic, moves it down by half the back's natural height and
        /// collapses it to height 0, ready for FlipTilesShowTarget to grow it. InitCorrectReview
        /// must run first so that TileWithTarget exists.
        /// </summary>
        public WaitEvent[] SetupCorrectReview(List<string> skillsToReview)
        {
            var reviewIndexes = new List<int> { 6, 7, 8, 9, 10, 11 };
            var setupReview = new List<WaitEvent>();

            for(int i = 0; i < skillsToReview.Count; i++)
            {
                Tile tile = Tiles[reviewIndexes[i]];
                tile.TileWithTarget.Visible = false;
                tile.TileWithTarget.Location = tile.TileNormal.Location + new Common.Point(0, tile.TileNormal.NaturalHeight / 2.0);
                setupReview.Add(tile.TileWithTarget.ResizeTo(tile.TileWithTarget.NaturalWidth, 0, 1, EaseType.Linear, 0, true));
            }

            return setupReview.ToArray();

        }

        /// <summary>
        /// Uses the same filter as InitIncorrectReview, so tile states must not change between the
        /// two calls, or a tile without a new graphic could be picked.
        /// </summary>
        public WaitEvent[] SetupIncorrectReview()
        {
            var setupReview = new List<WaitEvent>();

            foreach (var tile in Tiles)
            {
                if (tile.Locked && !tile.IsBlackedOut)
                {
                    tile.TileWithTarget.Visible = false;
                    tile.TileWithTarget.Location = tile.TileNormal.Location + new Common.Point(0, tile.TileNormal.NaturalHeight / 2.0);
                    setupReview.Add(tile.TileWithTarget.ResizeTo(tile.TileWithTarget.NaturalWidth, 0, 1, EaseType.Linear, 0, true));
                }
            }

            return setupReview.ToArray();
        }


        #endregion Review

        #region Targets and Distractors

        /// <summary>
        /// In single mode, flips the next review tile and advances _reviewIndex. With showAll,
        /// flips every locked, not blacked-out tile whose text matches the target. The back shrinks
        /// and slides down over TileFlipTime, then the front grows and slides up to the tile's
        /// position after a matching delay.
        /// </summary>
        public WaitEvent[] FlipTilesShowTarget(string target, bool showAll=false)
        {
            var flipTilesAndTarget = new List<WaitEvent>();

            var tileIndexes = new List<int>();
            if(!showAll)
            {
                tileIndexes.Add(_reviewIndex++);
            }
            else
            {
                tileIndexes.AddRange(Tiles.Where(tile => tile.Locked && !tile.IsBlackedOut).Where(tile => tile.TileText == target).Select(tile => tile.Index));
                // Makes the review tiles the current set, so the later enable, disable and cover
                // calls act on them.
                _currentlyUsingIndexes = tileIndexes;
            }

            foreach(var tileIndex in tileIndexes)
            {
                var tile = Tiles[tileIndex];
                tile.IsBlackedOut = false;
                var tileLoc = tile.TileNormal.Location;
                tile.TileText = target;
                tile.TileWithTarget.Location = tile.OrigLocation;
                var tileBack = tile.TileNormal;
                var tileFront = tile.TileWithTarget;
                tileFront.Visible = true;
                // Example: with OrigLocation y at 93.7 and a back natural height of 88, loc y is
                // 137.7. The back slides down to that point while its height shrinks to 0.
                var loc = tile.OrigLocation + new Common.Point(0, tileBack.NaturalHeight / 2.0);
                if (!tile.IsBlackedOut)
                {
                    flipTilesAndTarget.Add(tileBack.ResizeTo(tileBack.Width, 0, TileFlipTime, EaseType.Linear, 0, true));
                    flipTilesAndTarget.Add(tileBack.MoveTo(loc, TileFlipTime));
                }
                else
                {
                    loc = tile.OrigLocation - new Common.Point(0, tileBack.NaturalHeight / 2.0);
                }

                tileFront.Location = loc;
                flipTilesAndTarget.Add(tileFront.ResizeTo(tileFront.Width, tileFront.NaturalHeight, TileFlipTime, EaseType.Linear, TileFlipTime, true));
                flipTilesAndTarget.Add(tileFront.MoveTo(tileLoc, TileFlipTime, EaseType.Linear, TileFlipTime));
            }

            return flipTilesAndTarget.ToArray();
        }

        /// <summary>
        /// Starts a round. It clears the click and target index, shuffles the element list, deals
        /// that many tiles, and assigns each element to its dealt tile by position. The pool must
        /// hold at least as many tiles as there are elements.
        /// </summary>
        public WaitEvent[] FlipTilesShowTargets(string target, Dictionary<string, List<string>> targetsAndDistractors)
        {
            CurrentTarget = target;
            CurrentTargetAndDistractors = targetsAndDistractors[CurrentTarget];
            ClickedTileIndex = null;
            CurrentTargetIndex = -1;

            var flipTilesAndTargets = new List<WaitEvent>();
            // Shuffles in place, which reorders the list stored in the caller's dictionary,
            // because both refer to the same list.
            CurrentTargetAndDistractors.Shuffle(RandomFactory);
            SetCurrentlyUsingIndexes(CurrentTargetAndDistractors.Count);

            for (int i = 0; i < CurrentTargetAndDistractors.Count; i++)
            {
                int currentTileIndex = _currentlyUsingIndexes[i];
                var tile = Tiles[currentTileIndex];
                var tileLoc = tile.TileNormal.Location;

                if (CurrentTargetAndDistractors[i] == CurrentTarget)
                {
                    CurrentTargetIndex = currentTileIndex;
                }

                tile.TileText = CurrentTargetAndDistractors[i];
                // The shared per-key graphic moves to this tile, so it leaves whichever tile
                // showed it before.
                tile.TileWithTarget = _targetsAndDistractorsUsed[CurrentTargetAndDistractors[i]];
                tile.TileWithTarget.Location = tile.TileNormal.Location;
                tile.TileWithTarget.PressBegan += TilePressBegan;
                tile.TileWithTarget.Pressed += TilePressed;
                // The press handlers read this value back to find the tile behind a pressed
                // graphic.
                tile.TileWithTarget.Vars["index"] = currentTileIndex;

                var tileBack = tile.TileNormal;
                var tileFront = tile.TileWithTarget;
                tileFront.Visible = true;

                // Same two-phase flip as FlipTilesShowTarget: the back shrinks and drops by half
                // its height, then the front grows and rises after a TileFlipTime delay.
                flipTilesAndTargets.Add(tileBack.ResizeTo(tileBack.Width, 0, TileFlipTime, EaseType.Linear, 0, true));
                var loc = tileLoc + new Common.Point(0, tileBack.NaturalHeight / 2.0);
                flipTilesAndTargets.Add(tileBack.MoveTo(loc, TileFlipTime));
                tileFront.Location = loc;
                flipTilesAndTargets.Add(tileFront.ResizeTo(tileFront.Width, tileFront.NaturalHeight, TileFlipTime, EaseType.Linear, TileFlipTime, true));
                flipTilesAndTargets.Add(tileFront.MoveTo(tileLoc, TileFlipTime, EaseType.Linear, TileFlipTime));
            }

            return flipTilesAndTargets.ToArray();
        }

        /// <summary>
        /// Disables presses on each current front and collapses it. For unlocked tiles, it also
        /// moves the front down by half its height and then grows the back from there up to the
        /// tile position after a delay. Locked tiles only collapse.
        /// </summary>
        public WaitEvent[] FlipTilesCoverTargets()
        {
            var flipTilesAndCoverTarget = new List<WaitEvent>();

            foreach (int currentlyUsingIndex in _currentlyUsingIndexes)
            {
                Tiles[currentlyUsingIndex].TileWithTarget.Disable();
                flipTilesAndCoverTarget.Add(Tiles[currentlyUsingIndex].TileWithTarget.ResizeTo(Tiles[currentlyUsingIndex].TileWithTarget.NaturalWidth, 0, TileFlipTime, EaseType.Linear, 0, true));

                if(Tiles[currentlyUsingIndex].Locked)
                {
                    continue;
                }
                var tileLoc = Tiles[currentlyUsingIndex].TileWithTarget.Location;
                var loc =  tileLoc + new Common.Point(0, Tiles[currentlyUsingIndex].TileWithTarget.NaturalHeight / 2.0);
                flipTilesAndCoverTarget.Add(Tiles[currentlyUsingIndex].TileWithTarget.MoveTo(loc, TileFlipTime));
                Tiles[currentlyUsingIndex].TileNormal.Location = loc;
                flipTilesAndCoverTarget.Add(Tiles[currentlyUsingIndex].TileNormal.ResizeTo(Tiles[currentlyUsingIndex].TileNormal.NaturalWidth, Tiles[currentlyUsingIndex].TileNormal.NaturalHeight, TileFlipTime, EaseType.Linear, TileFlipTime, true));
                flipTilesAndCoverTarget.Add(Tiles[currentlyUsingIndex].TileNormal.MoveTo(tileLoc, TileFlipTime, EaseType.Linear, TileFlipTime));
            }

            return flipTilesAndCoverTarget.ToArray();
        }

        #endregion Targets and Distractors

        #region Tile Selection

        /// <summary>
        /// Shuffles the whole pool, takes the first numIndexes tiles and removes those same
        /// entries, so the dealt set and the pool never overlap. If numIndexes is larger than the
        /// pool, RemoveRange throws ArgumentException.
        /// </summary>
        private void SetCurrentlyUsingIndexes(int numIndexes)
        {
            AvailableTileIndexes.Shuffle(RandomFactory);
            _currentlyUsingIndexes = AvailableTileIndexes.Take(numIndexes).ToList();
            AvailableTileIndexes.RemoveRange(0, numIndexes);
        }
        #endregion Tile Selection

        #region Actions

        /// <summary>
        /// Acts only on the current set, so tiles dealt in earlier rounds stay as they were.
        /// </summary>
        public void EnableTargetsAndDistractors()
        {
            foreach (int currentlyUsingIndex in _currentlyUsingIndexes)
            {
                Tiles[currentlyUsingIndex].TileWithTarget.Enable();
            }
        }

        public void DisableTargetsAndDistractors()
        {
            foreach (int currentlyUsingIndex in _currentlyUsingIndexes)
            {
                Tiles[currentlyUsingIndex].TileWithTarget.Disable();
            }
        }

        /// <summary>
        /// Locks tiles according to the mode. A count of 1 locks the clicked tile, or the target
        /// tile if there was no click. A larger count without blackoutAll takes the clicked tile
        /// first, then others in deal order. blackoutAll locks every current and pooled tile and
        /// also hides their backs.
        /// </summary>
        public void BlackoutTiles(int numTilesToBlackout = 1, bool blackoutAll = false)
        {
            var blackoutEm = new List<int>(3);
            if(numTilesToBlackout == 1)
            {
                blackoutEm.Add(ClickedTileIndex.HasValue ? ClickedTileIndex.Value : CurrentTargetIndex);
            }
            else if(!blackoutAll)
            {
                if (ClickedTileIndex.HasValue)
                {
                    blackoutEm.Add(ClickedTileIndex.Value);
                    numTilesToBlackout--;
                }

                if(numTilesToBlackout != 0)
                {
                    // Example: with a current set of [4, 9, 12], a click on 9 and a count of 2,
                    // tile 9 is added and the count drops to 1. The filter then leaves [4, 12] and
                    // Take adds 4, giving [9, 4]. With no click, !HasValue lets every index
                    // through.
                    blackoutEm.AddRange(_currentlyUsingIndexes.Where(index => index != ClickedTileIndex.GetValueOrDefault() || !ClickedTileIndex.HasValue).ToList().Take(numTilesToBlackout));
                }
            }
            else
            {
                blackoutEm.AddRange(_currentlyUsingIndexes.Select(index => index));
                blackoutEm.AddRange(AvailableTileIndexes.Select(index => index));
                // Once the pool is empty, any later deal has no tiles to draw.
                AvailableTileIndexes.Clear();
            }


            LockedIndexes.Clear();
            foreach (int blackoutIndex in blackoutEm)
            {
                var blackout = Tiles[blackoutIndex];
                if (blackout.TileWithTarget != null)
                {
                    blackout.TileWithTarget.Visible = false;
                }

                if (blackoutAll)
                {
                    Tiles[blackoutIndex].TileNormal.Visible = false;
                }

                // Each blacked-out tile records CurrentTarget as its text, whatever element it
                // held.
                Tiles[blackoutIndex].TileText = CurrentTarget;
                Tiles[blackoutIndex].Locked = true;
                Tiles[blackoutIndex].IsBlackedOut = true;
                LockedIndexes.Add(blackoutIndex);
            }
        }

        // Recycle all indexes that are currently being used but weren't clicked.
        public void RecycleUsedIndexes()
        {
            // Skips indexes already in the pool, so none is added twice. Skips locked tiles, so
            // they are never dealt again.
            foreach (int currentlyUsingIndex in _currentlyUsingIndexes)
            {
                if(!AvailableTileIndexes.Contains(currentlyUsingIndex))
                {
                    if(!Tiles[currentlyUsingIndex].Locked)
                    {
                        AvailableTileIndexes.Add(currentlyUsingIndex);
                    }
                }
            }
            _currentlyUsingIndexes.Clear();
        }

        /// <summary>
        /// Gives the chosen tile a new, hidden back graphic. SetupMarkIncorrect then collapses it
        /// and MarkTilesIncorrect shows it. All three use the same fallback rule, so they act on
        /// one tile as long as ClickedTileIndex and CurrentTargetIndex stay unchanged between the
        /// calls.
        /// </summary>
        public void InitMarkIncorrect()
        {
            int markIndex = ClickedTileIndex.HasValue ? ClickedTileIndex.Value : CurrentTargetIndex;
            var markIncorrect = Tiles[markIndex];
            markIncorrect.TileNormal = Activity.InitializeGraphic("tile_incorrect");
            markIncorrect.TileNormal.Visible = false;
        }

        public WaitEvent[] SetupMarkIncorrect()
        {
            int markIndex = ClickedTileIndex.HasValue ? ClickedTileIndex.Value : CurrentTargetIndex;
            var markIncorrect = Tiles[markIndex];
            var setupMarkIncorrect = new List<WaitEvent>(1);
            setupMarkIncorrect.Add(markIncorrect.TileNormal.ResizeTo(markIncorrect.TileNormal.NaturalWidth, 0, 1, EaseType.Linear, 0, true));

            return setupMarkIncorrect.ToArray();
        }

        public void MarkTilesIncorrect()
        {
            int markIndex = ClickedTileIndex.HasValue ? ClickedTileIndex.Value : CurrentTargetIndex;
            var markIncorrect = Tiles[markIndex];
            // Example: with OrigLocation y at 93.7 and a front natural height of 88, the new back
            // sits at y = 49.7.
            markIncorrect.TileNormal.Location = markIncorrect.OrigLocation - new Common.Point(0, Tiles[markIndex].TileWithTarget.NaturalHeight / 2.0);
            markIncorrect.TileNormal.Visible = true;
            markIncorrect.TileWithTarget.SetColor(new Common.Color("504A4B"));
            // Overwrites the pressed distractor's text with the target, so InitIncorrectReview
            // later builds this tile's graphic from the target. Locking is left to
            // RemoveLockedIndexes.
            markIncorrect.TileText = CurrentTarget;
            LockedIndexes.Clear();
            LockedIndexes.Add(markIndex);
        }

        /// <summary>
        /// Locks each recorded tile and removes it from the current set, so the later enable, cover
        /// and blackout passes over that set skip it.
        /// </summary>
        public void RemoveLockedIndexes()
        {
            foreach (var lockedIndex in LockedIndexes)
            {
                Tiles[lockedIndex].Locked = true;
                _currentlyUsingIndexes.Remove(lockedIndex);
            }
        }

        /// <summary>
        /// Locks the chosen tile, then hides both graphics of every tile still unlocked, leaving
        /// only locked tiles visible.
        /// </summary>
        public void RemoveUnusedTiles()
        {
            int markAsedIndex = ClickedTileIndex.HasValue ? ClickedTileIndex.Value : CurrentTargetIndex;
            Tiles[markAsedIndex].Locked = true;

            foreach (Tile tile in Tiles)
            {
                if (!tile.Locked)
                {
                    if (tile.TileWithTarget != null)
                    {
                        tile.TileWithTarget.Visible = false;
                    }
                    tile.TileNormal.Visible = false;

                }
            }
        }

        /// <summary>
        /// Hides both graphics of the current tiles without locking them or changing the pool.
        /// </summary>
        public void BlackoutCurrentlyUsedTiles()
        {
            foreach (int currentlyUsingIndex in _currentlyUsingIndexes)
            {

                Tile blackout = Tiles[currentlyUsingIndex];
                if (blackout.TileWithTarget != null)
                {
                    blackout.TileWithTarget.Visible = false;
                }
                blackout.TileNormal.Visible = false;
            }
        }

        #endregion Actions


        /// <summary>
        /// Restores each front graphic paired by position with CurrentTargetAndDistractors to full
        /// height at its original position. This relies on _currentlyUsingIndexes being at least
        /// that long.
        /// </summary>
        public void SetTargets()
        {
            for (var i = 0; i < CurrentTargetAndDistractors.Count; i++)
            {
                var tile = Tiles[_currentlyUsingIndexes[i]];
                var tileFront = tile.TileWithTarget;
                tileFront.Height = tileFront.NaturalHeight;
                tileFront.Location = tile.OrigLocation;
                tileFront.Visible = true;
                tileFront.ZIndex = 5;
            }
        }
    }
}
