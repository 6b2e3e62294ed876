/*
 * Runs a timed letter-recognition game on a 36-tile board as a state machine. Each [State] method
 * switches on StateManager.Interaction and then advances, waits, repeats or jumps. State1 loads
 * the dataset's targets and distractors and sets up the board, SkillShuffler, clock and intro.
 * State2 picks the next target and flips tiles to show it. State3 and State4 record a correct or
 * incorrect answer, black out or mark tiles and tune how long targets show. State5 plays the
 * full-blackout ending, State6 reviews non-mastered letters, and ActivityComplete saves the clock
 * time that State1 offers to beat on a later run.
 */
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using ValneRex.Framework;
using ValneRex.Attributes;
using ValneRex.Sprites;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Enum;

namespace SelvoVel.AlphabetBlackout {
	[ActivityVisibility(ReleaseLevel.Production)]
  [ProductFeature(Product.ReadingPlus)]
	public class AlphabetBlackout : Activity
	{
    public AlphabetBlackout(ActivityDependencies dependencies) : base(dependencies) {}

    /// <summary>
    /// Serves as the state number of ActivityComplete, which State5 and State6 jump to.
    /// </summary>
    protected const int ActivityCompleteState = 7;
    /// <summary>
    /// _showTargetTime moves between MinShowTargetTime and MaxShowTargetTime: 300 ms more after a
    /// miss in State4 and 100 ms less after a hit in State3.
    /// </summary>
    protected const int TimeIncrease = 300;
    private const int TimeDecrease = 100;
    /// <summary>
    /// ActivityComplete saves the clock reading under this key, and State1 reads it back to offer a
    /// time to beat.
    /// </summary>
    private const string LastGameTimeKey = "LastGameTime";
    private const int NumTiles = 36;
    private const int NumRows = 6;
    private const int NumColumns = 6;

    /// <summary>
    /// Milliseconds passed to TileGameBoard.StartTimer each round. For example, starting at 3000,
    /// two hits give 2800 and a miss after them gives 3100.
    /// </summary>
    protected int _showTargetTime = 3000;
    protected int MinShowTargetTime = 2000;
    protected int MaxShowTargetTime = 4500;
    /// <summary>
    /// Used only as the initial capacity of the tile-graphics dictionary, so more entries still
    /// fit.
    /// </summary>
    protected int MaxNumLettersOnScreen = 6;
    protected bool IsSpanishActivity = false;

    protected IGraphicalClock _clock;

    private IAudio _introTitle;
    private IAudio _instructBeatTime;
    private IAudio _instructLastTime;
    private IAudio _instructLetterCase;
    private IAudio _instructNiceTry;
    private IAudio _instructNiceWork;

    /// <summary>
    /// Stays true until the first round has played the click instruction in State2, so only that
    /// round hears it.
    /// </summary>
    private bool _firstTimeThroughDataset;
    /// <summary>
    /// Holds the saved clock text. An empty value means no earlier time, which sends State1 to the
    /// plain intro at interaction 7.
    /// </summary>
    private string _clockTime;

    protected IGraphic _titleScreen;

    protected List<string> _targets;

    protected AudioSequence _lastInstruction;
    protected SkillShuffler _skillShuffler;

    protected Dictionary<string, List<string>> _targetAndDistractors;

    protected IAudio _instructLetter;
    protected IAudio _instructClick;
    protected IAudio _instructBlackout;
    protected IAudio _instructLetsGo;
    protected IAudio _instructClickLetter;
    protected IAudio _instructHowFast;
    protected IAudio _correctSfx;
    protected IAudio _incorrectSfx;

    protected AlphabetBlackoutData _datasetData;
    protected TileGameBoard _gameBoard;

    protected override void Init()
    {
      // State1 reads TargetAndDistractors and ColorPattern from this record.
      _datasetData = new AlphabetBlackoutDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
    }

    protected List<string> test_targets
    {
      get { return _targets; }
    }

    protected TileGameBoard test_gameBoard
    {
      get { return _gameBoard; }
    }

    protected IVideo _introVideo;

    [State(1)]
    public void State1()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          _targetAndDistractors = _datasetData.TargetAndDistractors;
          // The shuffler assesses the dictionary keys, so each key is one target letter.
          _targets = _targetAndDistractors.Keys.ToList();
          SetUpSkillShuffler();

          _firstTimeThroughDataset = true;

          _gameBoard = new TileGameBoard(this, RandomFactory, NumTiles, 3, 4);
          // _targetAndDistractors must already be set, because GetAlphabetDatasetGraphics reads it
          // to build the tile images.
          _gameBoard.InitializeGameBoard(6, 6, GetAlphabetDatasetGraphics(), _datasetData.ColorPattern);
          
          InitializeIntroAudios();

          _clock = Factory.GraphicFactory.CreateGraphicalClock(MediaSet, true, false, 5);
          // Interaction 1 does not run until the clock download finishes.
          StateManager.WaitFor(_clock.Download());
          break;

        case 1:
          _introVideo.Location = new Point(0, 0);
          StateManager.WaitFor(_introVideo.Play());
          PlayTitleAudio();
          break;
        case 2:
          _introVideo.Dispose();
          _gameBoard.SetTileLocs();
          _clock.Location = new Point(342, 550);
          // First-time players and the Spanish variant skip the beat-your-time prompt. Other
          // players reach interaction 3 only if a time was saved earlier.
          if (IsFirstTimeEver || IsSpanishActivity)
          {
            StateManager.GoToInteraction(7);
          }
          else
          {
            _clockTime = GetActivitySpecific(LastGameTimeKey, string.Empty);
            StateManager.GoToInteraction((_clockTime == string.Empty) ? 7 : 3);
          }
          break;

        case 3:
          _instructLastTime = InitializeAudio("instructLastTime");
          _instructBeatTime = InitializeAudio("instructBeatTime");
          // The saved time stays on the clock while interactions 4 and 5 play the last-time and
          // beat-time audio; interaction 6 then clears it.
          _clock.SetTime(_clockTime);
          break;
        case 4:
          StateManager.WaitFor(AudioManager.Play(_instructLastTime));
          _clock.StartFlashing();
          break;
        case 5:
          StateManager.WaitFor(AudioManager.Play(_instructBeatTime));
          break;
        case 6:
          _clock.StopFlashing();
          _clock.Reset();
          // Skips interaction 7, so returning players hear only the click-letter instruction.
          StateManager.GoToInteraction(8);
          break;

        case 7:
          StateManager.WaitFor(AudioManager.Play(_instructHowFast));
          break;
        case 8:
          StateManager.WaitFor(AudioManager.Play(_instructClickLetter));
          break;
        case 9:
          StateManager.GoToNextState();
          break;
        // Any later interaction number repeats, so the state stays parked until another call
        // changes state.
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    protected virtual void InitializeIntroAudios()
    {
      // Interaction 1 of State1 plays _introVideo and _introTitle, so both must be initialized
      // here before that step.
      _introVideo = InitializeVideo("intro");
      
      _introTitle = InitializeAudio("introTitle", AudioType.Iws);
      _instructHowFast = InitializeAudio("instructIntro");
      _instructClickLetter = InitializeAudio("instructClickLetter");
      _correctSfx = InitializeAudio("correctSfx", AudioType.Sfx);
      _incorrectSfx = InitializeAudio("incorrectSfx", AudioType.Sfx);
      _instructClick = InitializeAudio("instructClick");
    }

    protected virtual void PlayTitleAudio()
    {
      AudioManager.Play(_introTitle);
    }

    protected virtual void SetUpSkillShuffler()
    {
      // State3 compares each target's NumTimesCorrect against the shuffler's MinCorrect.
      _skillShuffler = new SkillShuffler(RandomFactory, _targets, 3, 5);  
    }

    private bool _completeFlip;
    protected string _nextTarget;
    protected IVideo _endBlackout;

    [State(2)]
    public void State2()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          // Cleared so the default branch does not call SetTargets until interaction 5 has started
          // the timer.
          _completeFlip = false;
          // CurrentTargetAndDistractors is null on the first round. Later rounds recycle the
          // previous round's indexes before a new target is drawn.
          if(_gameBoard.CurrentTargetAndDistractors != null)
          {
            _gameBoard.RecycleUsedIndexes();
          }
          _nextTarget = _skillShuffler.GetNextTarget();
          InitializeTargetLetterAudios();
          _gameBoard.ResetTargetsAndDistractors();
          StateManager.WaitFor(Delay(200));
          break;
        case 1:
          _gameBoard.FlipTilesShowTargets(_nextTarget, _targetAndDistractors);
          // Only the first round plays the click instruction at 2. Later rounds go straight to the
          // letter-case prompt at 3.
          StateManager.GoToInteraction(_firstTimeThroughDataset ? 2 : 3);
          break;
        case 2:
          StateManager.WaitFor(AudioManager.Play(_instructClick));
          _firstTimeThroughDataset = false;
          break;
        case 3:
          StateManager.WaitFor(AudioManager.Play(_instructLetterCase));
          _gameBoard.EnableTargetsAndDistractors();
          break;
        case 4:
          AudioManager.Play(_instructLetter);
          // Registered as the last instruction so it can be replayed in the order click, case,
          // letter.
          _lastInstruction = new AudioSequence(_instructClick, _instructLetterCase, _instructLetter);
          AudioManager.SetLastInstruction(_lastInstruction);
          EnableUserInput();
          break;
        case 5:
          // The clock starts on the first round and keeps running across rounds until State5 or
          // State6 stops it.
          if (!_clock.IsRunning)
          {
            _clock.Start();
          }
          _gameBoard.StartTimer(_showTargetTime);
          _completeFlip = true;
          break;
        // Interactions from 6 on repeat, and once the timer has started each pass calls
        // SetTargets.
        default:
          StateManager.RepeatInteraction();
          if (_completeFlip)
          {
            _gameBoard.SetTargets();
          }
          break;
      }
    }

    protected virtual void InitializeTargetLetterAudios()
    {
      // The case prompt follows IsLower: "a" gives lowerCase and "A" gives upperCase.
      _instructLetterCase = InitializeAudio(IsLower(_nextTarget) ? "lowerCase" : "upperCase", AudioType.Iws);
      _instructLetter = InitializeAudio("letter_" + _nextTarget, AudioType.Iws);
    }

    [State(3)]
    public void State3()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput();
          AddBoosterBit(BoosterBitColor.Green);
          AudioManager.PlaySfx(_correctSfx, 0.5f);
          // A hit shortens the display time, floored at MinShowTargetTime. For example, 2050 minus
          // 100 would give 1950, which is raised to 2000.
          _showTargetTime = System.Math.Max(MinShowTargetTime, _showTargetTime - TimeDecrease);
          break;
        case 1:
          string target = _gameBoard.CurrentTarget;
          _skillShuffler.RecordSkill(target, true);           
          // When a target reaches MinCorrect, the count to black out is MinCorrect minus its
          // misses. For example, if MinCorrect were 3, four assessments with three correct give 3
          // - (4 - 3) = 2.
          if(_skillShuffler.NumTimesCorrect[target] == _skillShuffler.MinCorrect)
          {
            int numToBlackout = _skillShuffler.MinCorrect - (_skillShuffler.NumTimesAssessed[target] - _skillShuffler.NumTimesCorrect[target]);
            if (_skillShuffler.MoreTargetsToAssess)
            {
              _gameBoard.BlackoutTiles(numToBlackout);
            }
            else
            {
              // On the last target, the blackout gets the extra flag and unused tiles are removed.
              // Control then jumps to 3, skipping the cover flip and delay at 2.
              _gameBoard.BlackoutTiles(numToBlackout, true);
              _gameBoard.RemoveUnusedTiles();
              StateManager.GoToInteraction(3);
            }
          }
          else
          {
            // Before mastery, each hit blacks out tiles using the default count.
            _gameBoard.BlackoutTiles();
            if (!_skillShuffler.MoreTargetsToAssess)
            {
              _gameBoard.RemoveUnusedTiles(); 
            }
          }
          break;
        case 2:
          _gameBoard.FlipTilesCoverTargets();
          StateManager.WaitFor(Delay(500));
          break;
        case 3:
          if (_skillShuffler.MoreTargetsToAssess)
          {
            StateManager.GoToState(2);
          }
          else
          {
            // Finishing with every answer correct leads to the blackout ending in State5;
            // otherwise the review in State6 follows.
            StateManager.GoToState(_skillShuffler.GotAllCorrect ? 5 : 6);
          }
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    protected virtual void AddBoosterBit(BoosterBitColor color)
    {
      RewardManager.AddBoosterBit(color);
    }

    [State(4)]
    public void State4()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput();
          AddBoosterBit(BoosterBitColor.Red);
          AudioManager.PlaySfx(_incorrectSfx, 0.5f);
          // Marking a wrong answer takes three steps: init here, waiting on the setup at 1, then
          // marking at 2.
          _gameBoard.InitMarkIncorrect();
          break;
        case 1:
          StateManager.WaitFor(_gameBoard.SetupMarkIncorrect());
          break;
        case 2:
          _gameBoard.MarkTilesIncorrect();
          break;
        case 3:
          _gameBoard.FlipTilesCoverTargets();
          StateManager.WaitFor(Delay(500));
          if (!_skillShuffler.MoreTargetsToAssess)
          {
            _gameBoard.RemoveUnusedTiles();
          }
          // A miss lengthens the display time, capped at MaxShowTargetTime. For example, 4400 plus
          // 300 gives 4500.
          _showTargetTime = System.Math.Min(MaxShowTargetTime, _showTargetTime + TimeIncrease);
          break;
        case 4:
          _gameBoard.RemoveLockedIndexes();
          string target = _gameBoard.CurrentTarget;
          // The miss is recorded only after the tiles are covered and the locked indexes are
          // cleared. When no targets remain, play goes to the review in State6.
          _skillShuffler.RecordSkill(target, false);
          break;
        case 5:
          StateManager.GoToState(_skillShuffler.MoreTargetsToAssess? 2 : 6);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }


    [State(5)]
    public void State5()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          // Stops the clock, so the reading ActivityComplete saves is the finishing time.
          if (_clock.IsRunning)
          {
            _clock.Stop();
          }
          _instructBlackout = InitializeAudio("instructBlackout", AudioType.Iws);
          _instructNiceWork = InitializeAudio("instructNiceWork", AudioType.Iws);
          // _titleScreen is set here or in State6 before ActivityComplete positions it, so both
          // end states must assign it.
          _titleScreen = InitializeGraphic("bg_blackout");
          _endBlackout = InitializeVideo("endBlackout");
          break;
        case 1:
          _titleScreen.Location = new Point(0, 0);
          _endBlackout.Location = new Point(0, 0);
          StateManager.WaitFor(_endBlackout.Play());
          AudioManager.Play(_instructBlackout);
          break;
        case 2:
          _endBlackout.Dispose();
          _clock.Highlight();
          StateManager.WaitFor(AudioManager.Play(_instructNiceWork));
          break;
        case 3:
          _clock.Unhighlight();
          StateManager.GoToState(ActivityCompleteState);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    private Dictionary<string, AudioSequence> _reviewAudio;

    private List<string> _reviewSkills;
    private string _reviewSkill;
    [State(6)]
    public void State6()
    {
      switch (StateManager.Interaction)
      { 
        case 0:
          if (_clock.IsRunning)
          {
            _clock.Stop();
          }
          _titleScreen = InitializeGraphic("bg_titleScreen");
          _instructNiceTry = InitializeAudio("instructReviewLetters");
          _gameBoard.InitIncorrectReview();
          break;
        case 1:
          _gameBoard.SetupIncorrectReview();
          StateManager.WaitFor(AudioManager.Play(_instructNiceTry));
          _clock.Highlight();
          break;
        case 2:
          _clock.Unhighlight();
          // Builds one case-plus-letter audio sequence for each non-mastered target before
          // interaction 3 starts taking items off the list.
          _reviewSkills = _skillShuffler.GetNonMasteredSkills();
          _reviewAudio = new Dictionary<string, AudioSequence>(_reviewSkills.Count);
          foreach (string reviewSkill in _reviewSkills)
          {
            _reviewAudio.Add(reviewSkill, GetTargetAudio(reviewSkill));
          }
          break;
        case 3:
          // Takes and removes the first skill on each pass. Interaction 8 loops back here until
          // the list is empty, which ends the activity.
          if (_reviewSkills.Count > 0)
          {
            _reviewSkill = _reviewSkills[0];
            _reviewSkills.Remove(_reviewSkill);
          }
          else
          {
            StateManager.GoToState(ActivityCompleteState);
          }
          break;
        case 4:
          StateManager.WaitFor(_gameBoard.FlipTilesShowTarget(_reviewSkill, true));
          break;
        case 5:
          StateManager.WaitFor(AudioManager.Play(_reviewAudio[_reviewSkill]));
          break;
        case 6:
          StateManager.WaitFor(Delay(1000));
          break;
        case 7:
          _gameBoard.BlackoutCurrentlyUsedTiles();
          break;
        case 8:
          StateManager.GoToInteraction(3);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    [State(ActivityCompleteState)]
    public void ActivityComplete()
    {
      switch(StateManager.Interaction)
      {
        case 0:
          _instructLetsGo = InitializeAudio("instructLetsGo", AudioType.Iws);
          break;

        case 1:
          _titleScreen.Location = new Point(0, 0);
          NavBar.EnableButton(NavBarButton.Sound, false);
          break;

        case 2:
          // The clock was stopped in State5 or State6, so this saves the finishing time for State1
          // on a later run.
          SetSavedData(new Dictionary<string, string> { { LastGameTimeKey, _clock.GeTime() } });
          EnableUserInput();
          AudioManager.PlayInstruction(_instructLetsGo);
          break;

        default:
          StateManager.RepeatInteraction();
          break;

      }
    }

    private bool IsLower(string letter)
    {
      // Returns true only for one or more ASCII letters a to z. An empty string, or a letter with
      // an accent, is treated as upper case.
      return Regex.IsMatch(letter, "^[a-z]+$");
    }

    protected virtual AudioSequence GetTargetAudio(string target, bool firstTimeThrough = false)
    {
      IAudio[] audios;
      // The default form plays case then letter, as State6 uses it; the first-time form puts the
      // click instruction in front.
      if (!firstTimeThrough)
      {
        audios = new[]
        {
          InitializeAudio(IsLower(target) ? "lowerCase" : "upperCase", AudioType.Iws),
          InitializeAudio("letter_"+target, AudioType.Iws)
        };
      }
      else
      { 
        audios = new[]
        {
          _instructClick,
          InitializeAudio(IsLower(target) ? "lowerCase" : "upperCase", AudioType.Iws),
          InitializeAudio("letter_"+target, AudioType.Iws)
        };

      }
      return InitializeAudioSequence(audios);
    }

    protected virtual Dictionary<string, string> GetAlphabetDatasetGraphics()
    {
      var tileGraphics = new Dictionary<string, string>(MaxNumLettersOnScreen);
      // Tile images come from the distractor lists only, and a letter listed under several targets
      // gets one entry. For example, "b" maps to tile_lower_b and "B" to tile_upper_b.
      foreach (KeyValuePair<string, List<string>> targetAndDistractors in _targetAndDistractors)
      {
        foreach (string distractor in targetAndDistractors.Value)
        {
          if (!tileGraphics.ContainsKey(distractor))
          {
            if (IsLower(distractor))
            {
              tileGraphics.Add(distractor,"tile_lower_"+distractor);
            }
            else
            {
              tileGraphics.Add(distractor,"tile_upper_"+distractor);
            }
          }
        }
      }
      return tileGraphics;
    }

    public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
    {
      // Flashes the nav-bar sound button when the final let's-go instruction starts playing.
      switch (e.Audio.AudioName)
      {
        case "instructLetsGo":
          NavBar.StartFlashing(NavBarButton.Sound);
          break;
      }
    }

    public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
    {
      switch (e.Audio.AudioName)
      {
        case "instructLetsGo":
          NavBar.StartFlashing(NavBarButton.Sound);
          break;
      }
    }

    public override void Dispose()
    {
      // _clock is assigned only in State1, so it is null if that state never ran.
      if (_clock != null)
      {
        _clock.Dispose();
      }
      base.Dispose();
    }
  }
}
