/*
 * A letter-recognition game in which the player chooses a monster or a robot, then over four
 * rounds picks the requested letter from five falling letters and drags one of five part variants
 * onto the figure. State1 shows the choice, State2 builds the scene and drops the letters, and a
 * wrong pick goes to State3 (first miss) or State4 (later misses). A right pick leads to State5,
 * where parts fall in to be dragged, and a drop on the part's own hotspot goes to State8. State8
 * either starts the next round in State2 or, after the fourth part, shows the correct letter on
 * the finished figure. _timeThrough is incremented by each PlaceLetters call and, minus one,
 * indexes BodyPartOrder, Instruct9Parts, the position and scale tables and _partFinals, so those
 * calls must stay in step with the rounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.BuildAMonster
{
  [ProductFeature(Product.LanguageArts)]
  [ActivityVisibility(ReleaseLevel.Standard, ReleaseVisibility.Shows)]
  public class BuildAMonster : Activity
  {
    /// <summary>
    /// Z-index given to a part while it is being dragged, so it stays above the letters,
    /// backgrounds and hotspots (jar layer 4, background top 5, hotspots 10 to 13).
    /// </summary>
    private const int ICON_ZOOMED_ZINDEX = 130;
    protected List<IAudio> _lettersAudio;
    private IAudio _music;
    protected IAudio _instruct1;
    protected IAudio _instruct2;
    protected IAudio _instruct3;
    protected IAudio _instruct4;
    protected IAudio _instruct7;
    protected IAudio _instruct8;
    protected IAudio _instruct13;
    protected AudioSequence _instruct5;
    protected AudioSequence _instruct6;
    protected AudioSequence _instruct11;
    protected AudioSequence _congrats;
    protected IAudio _letter;
    private IGraphic _receivingHotspot;
    private IGraphic _introBackground;
    private IButtonSprite _monster;
    private IButtonSprite _robot;
    private IGraphic _monsterBackgroundBottom;
    private IGraphic _monsterBackgroundTop;
    private IGraphic _robotBackgroundBottom;
    private IGraphic _robotBackgroundTop;
    protected IText _finalLetter;
    /// <summary>
    /// Five variant names for the chosen figure; each index matches a column of the part tables and
    /// a letter/part slot.
    /// </summary>
    private List<string> _humanoidName;
    private List<Point> _letterLocs;
    /// <summary>
    /// Indexed [round, variant]: top-left corner where each draggable part rests in the jar area;
    /// PlaceBodyParts adds the centered reg point to it.
    /// </summary>
    private Point[,] _humanoidPartIconLocs;
    /// <summary>
    /// Indexed [round, variant]: where each part's drop hotspot sits on the figure.
    /// </summary>
    private Point[,] _humanoidPartLocs;
    /// <summary>
    /// Indexed [round, variant]: starting scale of each draggable part; UpdateScale grows it toward
    /// 1.0 as the part is dragged right.
    /// </summary>
    private double[,] _humanoidScale;
    protected Point _finalLetterLoc;
    /// <summary>
    /// Set only by InitMonsterGame or InitRobotGame from the State1 button handlers; it selects
    /// backgrounds, asset prefix and the UpdateScale range.
    /// </summary>
    protected BuildAMonster.GameType _gameType;
    private string _namePrefix;
    protected string _clickedLetter;
    /// <summary>
    /// Base z-index shared by letters and resting parts; the background top is placed one layer
    /// above it.
    /// </summary>
    private int _jarBaseLayer;
    private int _hotSpotBaseLayer;
    /// <summary>
    /// Round counter incremented by PlaceLetters, so it is 1 during the first round and 4 during
    /// the last; State1 resets it to 0 for a new game.
    /// </summary>
    protected int _timeThrough;
    /// <summary>
    /// Wrong picks in the current round; the letter handler resets it to 0 on a correct pick.
    /// </summary>
    private int _incorrectCount;
    /// <summary>
    /// Incremented once per finished game (State8 and Play Again); under 2 it selects the longer
    /// closing prompt with the Info button.
    /// </summary>
    protected int _playThrough;
    protected BuildAMonsterData _data;
    protected readonly IGraphic[] _partHolders = new IGraphic[5];
    private readonly IGraphic[] _partHolderHotSpots = new IGraphic[5];
    /// <summary>
    /// One accepted hotspot per round, indexed by _timeThrough - 1; these make up the finished
    /// figure and are disposed by Play Again.
    /// </summary>
    protected readonly IGraphic[] _partFinals = new IGraphic[4];
    protected readonly IText[] _letterHolders = new IText[5];

    protected IGraphic[] PartHolders
    {
      get
      {
        return this._partHolders;
      }
    }

    protected IGraphic[] PartHolderHotSpots
    {
      get
      {
        return this._partHolderHotSpots;
      }
    }

    protected IButtonSprite Monster
    {
      get
      {
        return this._monster;
      }
    }

    protected IButtonSprite Robot
    {
      get
      {
        return this._robot;
      }
    }

    protected IText[] LetterHolders
    {
      get
      {
        return this._letterHolders;
      }
    }

    protected Point[,] HumanoidPartIconLocs
    {
      get
      {
        return this._humanoidPartIconLocs;
      }
    }

    protected Point[,] HumanoidPartLocs
    {
      get
      {
        return this._humanoidPartLocs;
      }
    }

    protected string CorrectLetter
    {
      get
      {
        return this._data.CorrectLetter;
      }
    }

    protected string ClickedLetter
    {
      get
      {
        return this._clickedLetter;
      }
    }

    public BuildAMonster(ActivityDependencies dependencies)
      : base(dependencies)
    {
    }

    /// <summary>
    /// Loads the letter data before any state runs, since State2 audio and PlaceLetters read _data.
    /// </summary>
    protected override void Init()
    {
      this.SetUpData();
      this._jarBaseLayer = 4;
      this._hotSpotBaseLayer = 10;
      this._timeThrough = 0;
      this._incorrectCount = 0;
    }

    [State(1)]
    public void State1()
    {
      switch (this.StateManager.Interaction)
      {
        case 0:
          UserInput.Disable();
          this._timeThrough = 0;
          // Interaction 0 only creates assets; positions and the highlight children are set in
          // later interactions.
          this._introBackground = this.InitializeGraphic("intro_bg", (ISprite) null, false, true);
          this._monster = this.InitializeButtonSprite("monster_button", (string) null, (string) null, (ISprite) null, true);
          this._robot = this.InitializeButtonSprite("robot_button", (string) null, (string) null, (ISprite) null, true);
          this._music = this.InitializeAudio("BuildAMonster", AudioType.Music, AudioRequirement.Required, true);
          this.InitializeState1Audios();
          break;
        case 1:
          this._monster.ButtonDepressed = this.InitializeGraphic("monster_button_hilite", (ISprite) null, false, true);
          // With the highlight graphic parented to its button, the negative offsets set in
          // interactions 2 and 3 are relative to the button.
          this._monster.ButtonDepressed.ChangeParentTo((ISprite) this._monster, false);
          this._robot.ButtonDepressed = this.InitializeGraphic("robot_button_hilite", (ISprite) null, false, true);
          this._robot.ButtonDepressed.ChangeParentTo((ISprite) this._robot, false);
          this._introBackground.Location = new Point(0.0, 0.0);
          // Background music starts at a quarter volume before the intro instruction, which
          // subclasses can change through PlayIntro.
          this.AudioManager.PlaySfx(this._music, 0.25f, true, false);
          this.PlayIntro();
          break;
        case 2:
          // Each button is placed while its own instruction plays, so the monster appears during
          // Instruct2 and the robot during Instruct3.
          this.StateManager.WaitFor(this.AudioManager.PlayInstruction(this._instruct2, false));
          this._monster.Location = new Point(150.0, 150.0);
          this._monster.ZIndex = 2;
          this._monster.ButtonDepressed.Visible = false;
          this._monster.ButtonDepressed.Location = new Point(-57.0, -54.0);
          break;
        case 3:
          this.StateManager.WaitFor(this.AudioManager.PlayInstruction(this._instruct3, false));
          this._robot.Location = new Point(450.0, 150.0);
          this._robot.ZIndex = 2;
          this._robot.ButtonDepressed.Visible = false;
          this._robot.ButtonDepressed.Location = new Point(-70.0, -50.0);
          break;
        case 4:
          // Handlers are added to the buttons created in interaction 0 of this pass, which Play
          // Again recreates, so each new game subscribes fresh sprites. Either press sets up its
          // game type and first letters, then goes to State2.
          EventHandler<PressEventArgs> eventHandler1 = (EventHandler<PressEventArgs>) ((sender, args) =>
          {
            this.DisableUserInput(true);
            this.LoggingManager.Info("Pressed Monster", false);
            this.InitMonsterGame();
            this.StateManager.GoToState(2);
          });
          this._monster.Pressed += eventHandler1;
          EventHandler<PressEventArgs> eventHandler2 = (EventHandler<PressEventArgs>) ((sender, args) =>
          {
            this.DisableUserInput(true);
            this.LoggingManager.Info("Pressed Robot", false);
            this.InitRobotGame();
            this.StateManager.GoToState(2);
          });
          this._robot.Pressed += eventHandler2;
          this._monster.Enable();
          this._robot.Enable();
          this.StateManager.WaitFor(this.AudioManager.PlayInstruction(this._instruct4, false));
          this._monster.Highlight();
          this._robot.Highlight();
          break;
        case 5:
          // Input is enabled only after Instruct4 finishes, so neither button can be pressed
          // during the spoken choice.
          UserInput.Enable();
          this._monster.Unhighlight();
          this._robot.Unhighlight();
          break;
        default:
          this.StateManager.RepeatInteraction();
          break;
      }
    }

    [State(2)]
    public virtual void State2()
    {
      switch (this.StateManager.Interaction)
      {
        case 0:
          UserInput.Disable();
          this.InitializeState2Audios();
          break;
        case 1:
          // Interaction 1 removes the intro scene and creates the chosen background; the bottom
          // graphic is created only if Play Again or a first visit left it null, so later rounds
          // reuse it.
          this.TimeOutManager.Stop();
          this.NavBar.LegacyHide(false);
          this._introBackground.Dispose();
          this._monster.Dispose();
          this._robot.Dispose();
          switch (this._gameType)
          {
            case BuildAMonster.GameType.Monster:
              this.InitializeMonsterBackgroundTop();
              if (this._monsterBackgroundBottom == null)
              {
                this._monsterBackgroundBottom = this.InitializeGraphic("monster_bg_bottom", (ISprite) null, false, true);
                break;
              }
              break;
            case BuildAMonster.GameType.Robot:
              this.InitializeRobotBackgroundTop();
              if (this._robotBackgroundBottom == null)
              {
                this._robotBackgroundBottom = this.InitializeGraphic("robot_bg_bottom", (ISprite) null, false, true);
                break;
              }
              break;
            default:
              this.LoggingManager.Error(string.Format("Unsupported GameType: {0} ", (object) this._gameType));
              break;
          }
          break;
        case 2:
          // Any game type other than Monster takes the robot branch here; the robot top is placed
          // directly, while the monster top goes through an overridable method.
          if (this._gameType == BuildAMonster.GameType.Monster)
          {
            this._monsterBackgroundBottom.Location = new Point(0.0, 0.0);
            this.PlaceMonsterBackgroundTop();
            break;
          }
          this._robotBackgroundTop.Location = new Point(0.0, 0.0);
          this._robotBackgroundBottom.Location = new Point(0.0, 0.0);
          break;
        case 3:
          // Letters already carry their X from PlaceLetters; MoveLetters sets their Y, so the
          // round waits until every letter has landed.
          this.StateManager.WaitFor(this.MoveLetters());
          break;
        case 4:
          // Input opens after the drop together with _instruct5, which names the letter to find.
          this.EnableUserInput(15000, false);
          this.AudioManager.PlayInstruction(this._instruct5, false);
          break;
        default:
          this.StateManager.RepeatInteraction();
          break;
      }
    }

    protected virtual void InitializeMonsterBackgroundTop()
    {
      // Created only once per game so later rounds reuse the same top graphic; its z-index is
      // reset on each call.
      if (this._monsterBackgroundTop == null)
        this._monsterBackgroundTop = this.InitializeGraphic("monster_bg_top", (ISprite) null, false, true);
      this._monsterBackgroundTop.ZIndex = this._jarBaseLayer + 1;
    }

    protected virtual void InitializeRobotBackgroundTop()
    {
      if (this._robotBackgroundTop == null)
        this._robotBackgroundTop = this.InitializeGraphic("robot_bg_top", (ISprite) null, false, true);
      this._robotBackgroundTop.ZIndex = this._jarBaseLayer + 1;
    }

    protected virtual void PlaceMonsterBackgroundTop()
    {
      this._monsterBackgroundTop.Location = new Point(0.0, 0.0);
    }

    [State(3)]
    public void State3()
    {
      switch (this.StateManager.Interaction)
      {
        case 0:
          // Audio is built here because _instruct6 names _clickedLetter, which the letter handler
          // sets just before GoToState(3).
          this.InitializeState3And4Audios();
          UserInput.Disable();
          break;
        case 1:
          this.StateManager.WaitFor(this.AudioManager.PlayInstruction(this._instruct6, false));
          break;
        case 2:
          // The request for the correct letter is replayed without waiting, and input is enabled
          // at once; only the pressed wrong letter was disabled.
          this.AudioManager.PlayInstruction(this._instruct5, false);
          UserInput.Enable();
          break;
        default:
          this.StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Reached on the second and every later wrong pick. After the prompts, the correct letter is
    /// highlighted as a hint. This relies on exactly one holder carrying CorrectLetter; otherwise
    /// correctHolder stays null.
    /// </summary>
    [State(4)]
    public virtual void State4()
    {
      // Searched on every interaction; the last holder whose letter matches wins.
      IText correctHolder = (IText) null;
      foreach (IText holder in this._letterHolders)
      {
        if ((string) holder.Vars["Letter"] == this._data.CorrectLetter)
          correctHolder = holder;
      }
      switch (this.StateManager.Interaction)
      {
        case 0:
          this.InitializeState3And4Audios();
          UserInput.Disable();
          break;
        case 1:
          this.StateManager.WaitFor(this.AudioManager.PlayInstruction(this._instruct6, false));
          break;
        case 2:
          break;
        case 3:
          this.StateManager.WaitFor(this.AudioManager.PlayInstruction(this._instruct5, false));
          break;
        case 4:
          // By this point the handler has disabled every other holder, so the highlighted correct
          // letter is the only one left enabled.
          correctHolder.Highlight();
          this.StateManager.WaitFor(this.AudioManager.PlayInstruction(this._instruct7, false));
          break;
        case 5:
          correctHolder.Unhighlight();
          UserInput.Enable();
          break;
        default:
          this.StateManager.RepeatInteraction();
          break;
      }
    }

    [State(5)]
    public void State5()
    {
      switch (this.StateManager.Interaction)
      {
        case 0:
          UserInput.Disable();
          this.InitializeState5Audios();
          // InitializeBodyParts reads _timeThrough - 1, so the part type matches the round that
          // PlaceLetters started.
          this.InitializeBodyParts();
          break;
        case 1:
          foreach (IText letterHolder in this._letterHolders)
            letterHolder.Visible = false;
          // PlaceBodyParts must run first because it stores "origLocation", which MoveBodyParts
          // reads as each drop target.
          this.PlaceBodyParts();
          this.StateManager.WaitFor(this.MoveBodyParts());
          break;
        case 2:
          UserInput.Enable();
          this.AudioManager.Play(this._congrats, false);
          // After the congratulations, _instruct13 (the part prompt) is registered as the last
          // instruction; a failed drop also replays it.
          this.AudioManager.SetLastInstruction(this._instruct13);
          break;
        default:
          this.StateManager.RepeatInteraction();
          break;
      }
    }

    [State(8)]
    public void State8()
    {
      switch (this.StateManager.Interaction)
      {
        case 0:
          // Removes this round's draggable parts and letters; the accepted hotspot stays in
          // _partFinals and the other hotspots were disposed on the drop.
          IGraphic[] partHolders = this._partHolders;
          int index1 = 0;
          while (index1 < partHolders.Length)
          {
            IGraphic graphic = partHolders[index1];
            ++index1;
            graphic.Dispose();
          }
          IText[] letterHolders = this._letterHolders;
          int index2 = 0;
          while (index2 < letterHolders.Length)
          {
            IText text = letterHolders[index2];
            ++index2;
            text.Dispose();
          }
          break;
        case 1:
          this.TimeOutManager.Restart();
          // After the second round, the final letter position is worked out from the center of the
          // part placed in that round, 40 above its middle. For the piece named m_body_dragon it
          // is centered horizontally; otherwise it is moved 20 to the left.
          if (this._timeThrough == 2)
          {
            IGraphic partFinal = this._partFinals[1];
            if (partFinal.MediaName == "m_body_dragon")
              this._finalLetterLoc = new Point(partFinal.Location.X + (double) partFinal.Width / 2.0, partFinal.Location.Y + (double) partFinal.Height / 2.0 - 40.0);
            else
              this._finalLetterLoc = new Point(partFinal.Location.X + (double) partFinal.Width / 2.0 - 20.0, partFinal.Location.Y + (double) partFinal.Height / 2.0 - 40.0);
          }
          // _timeThrough is 4 only after the fourth part is placed; before that PlaceLetters
          // begins the next round (and raises the counter) and State2 replays the letter drop.
          if (this._timeThrough > 3)
          {
            this.InitializeState8Audios();
            this.NavBar.LegacyShow(false, false);
            this.PlaceFinalLetter();
            break;
          }
          this.PlaceLetters();
          this.StateManager.GoToState(2);
          break;
        case 2:
          this.EnableUserInput(15000, false);
          this.AudioManager.PlayInstruction(this._instruct11, false);
          // Counts this finished game, so the next ending uses the shorter prompt.
          ++this._playThrough;
          break;
        default:
          this.StateManager.RepeatInteraction();
          break;
      }
    }

    protected virtual void InitializeState1Audios()
    {
      this._instruct1 = this.InitializeAudio("Instruct1", AudioType.Voice, AudioRequirement.Required, true);
      this._instruct2 = this.InitializeAudio("Instruct2", AudioType.Voice, AudioRequirement.Required, true);
      this._instruct3 = this.InitializeAudio("Instruct3", AudioType.Voice, AudioRequirement.Required, true);
      this._instruct4 = this.InitializeAudio("Instruct4", AudioType.Voice, AudioRequirement.Required, true);
    }

    protected virtual void PlayIntro()
    {
      this.StateManager.WaitFor(this.AudioManager.PlayInstruction(this._instruct1, false));
    }

    protected virtual void InitializeState2Audios()
    {
      // Plays as: optional lead-in, the correct letter's clip (LetterPrefix + CorrectLetter),
      // optional tail. It must be rebuilt every round because CorrectLetter can change.
      this._instruct5 = this.InitializeAudioSequence(this.InitializeAudio("Instruct5", AudioType.Voice, AudioRequirement.Optional, true), this.InitializeAudio(this._data.LetterPrefix + this._data.CorrectLetter, AudioType.Letter, AudioRequirement.Required, true), this.InitializeAudio("Instruct5b", AudioType.Voice, AudioRequirement.Optional, true));
      this._instruct7 = this.InitializeAudio("Instruct7", AudioType.Voice, AudioRequirement.Required, true);
      this._lettersAudio = new List<IAudio>();
      // One letter clip is loaded for each entry in _data.Letters, named the same way as the
      // correct-letter clip.
      foreach (string letter in this._data.Letters)
        this._lettersAudio.Add(this.InitializeAudio(this._data.LetterPrefix + letter, AudioType.Letter, AudioRequirement.Required, true));
    }

    protected virtual void InitializeState3And4Audios()
    {
      this._instruct6 = this.InitializeAudioSequence(this.InitializeAudio("Instruct6", AudioType.Voice, AudioRequirement.Required, true), this.InitializeAudio(this._data.LetterPrefix + this._clickedLetter, AudioType.Letter, AudioRequirement.Required, true));
    }

    protected virtual void InitializeState5Audios()
    {
      this._instruct8 = this.InitializeAudio("Instruct8", AudioType.Voice, AudioRequirement.Required, true);
      this._letter = this.InitializeAudio(this._data.LetterPrefix + this._data.CorrectLetter, AudioType.Letter, AudioRequirement.Required, true);
      // The suffix comes from Instruct9Parts for the current round, so round 1 uses entry 0;
      // _timeThrough must be at least 1 here.
      this._instruct13 = this.InitializeAudio("Instruct13" + this._data.Instruct9Parts[this._timeThrough - 1], AudioType.Voice, AudioRequirement.Required, true);
      this._congrats = new AudioSequence(this._instruct8, this._letter, this._instruct13);
    }

    protected virtual void InitializeState8Audios()
    {
      // The first two endings enable the Info button and use the longer sequence; its Instruct11
      // clip highlights Info through AudioManager_AudioStarted. Later endings use only the prompt
      // and the letsgo clip.
      if (this._playThrough < 2)
      {
        this._instruct11 = this.InitializeAudioSequence(this.InitializeAudio("Instruct11", AudioType.Voice, AudioRequirement.Optional, true), this.InitializeAudio("letsgo", AudioType.Letter, AudioRequirement.Required, true), this.InitializeAudio("Instruct11b", AudioType.Voice, AudioRequirement.Optional, true));
        this.NavBar.EnableButton(NavBarButton.Info, false);
      }
      else
        this._instruct11 = this.InitializeAudioSequence(this.InitializeAudio("Instruct5", AudioType.Letter, AudioRequirement.Required, true), this.InitializeAudio("letsgo", AudioType.Letter, AudioRequirement.Required, true));
      // LetsGo is enabled on every ending, and the letsgo clip highlights it while it plays.
      this.NavBar.EnableButton(NavBarButton.LetsGo, false);
    }

    public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
    {
      // Clip names undo the highlights that AudioManager_AudioStarted added for the same clips.
      string name = e.AudioRecord.Name;
      if (name == null)
        return;
      switch (name)
      {
        case "letsgo":
          this.NavBar.Unhighlight(NavBarButton.LetsGo);
          break;
        case "Instruct7":
          // Single needs exactly one holder with the correct letter and throws otherwise, so the
          // data must not repeat the correct letter among the five.
          IText holder = ((IEnumerable<IText>) this._letterHolders).Where<IText>((Func<IText, bool>) (lh => (string) lh.Vars["Letter"] == this._data.CorrectLetter)).Single<IText>();
          holder.Unhighlight();
          break;
        case "Instruct11":
          this.NavBar.Unhighlight(NavBarButton.Info);
          break;
      }
    }

    public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
    {
      string name = e.AudioRecord.Name;
      if (name == null)
        return;
      switch (name)
      {
        case "letsgo":
          this.NavBar.Highlight(NavBarButton.LetsGo);
          break;
        case "Instruct7":
          // Highlights the correct letter while the Instruct7 hint plays; the stopped handler
          // removes it again.
          IText holder = ((IEnumerable<IText>) this._letterHolders).Where<IText>((Func<IText, bool>) (lh => (string) lh.Vars["Letter"] == this._data.CorrectLetter)).Single<IText>();
          holder.Highlight();
          break;
        case "Instruct11":
          this.NavBar.Highlight(NavBarButton.Info);
          break;
      }
    }

    public override void OnLetsGoButton()
    {
      // The final letter exists only after State8 ran PlaceFinalLetter, so this button is expected
      // only at the game's end.
      this.DisposeFinalLetter();
      base.OnLetsGoButton();
    }

    public override void OnPlayAgainButton()
    {
      this.AudioManager.InterruptAudio();
      // Backgrounds are disposed and set to null so State2 creates them again for whichever figure
      // is chosen next.
      switch (this._gameType)
      {
        case BuildAMonster.GameType.Monster:
          if (this._monsterBackgroundTop != null)
          {
            this._monsterBackgroundTop.Dispose();
            this._monsterBackgroundTop = (IGraphic) null;
          }
          if (this._monsterBackgroundBottom != null)
          {
            this._monsterBackgroundBottom.Dispose();
            this._monsterBackgroundBottom = (IGraphic) null;
          }
          break;
        case BuildAMonster.GameType.Robot:
          if (this._robotBackgroundTop != null)
          {
            this._robotBackgroundTop.Dispose();
            this._robotBackgroundTop = (IGraphic) null;
          }
          if (this._robotBackgroundBottom != null)
          {
            this._robotBackgroundBottom.Dispose();
            this._robotBackgroundBottom = (IGraphic) null;
          }
          break;
      }
      // Disposes all four accepted parts; a new game fills the slots again round by round.
      if (this._partFinals != null)
      {
        IGraphic[] partFinals = this._partFinals;
        int index = 0;
        while (index < partFinals.Length)
        {
          IGraphic graphic = partFinals[index];
          ++index;
          graphic.Dispose();
        }
      }
      this.DisposeFinalLetter();
      this.NavBar.DisableButton(NavBarButton.Info, true);
      this.NavBar.DisableButton(NavBarButton.LetsGo, true);
      this.NavBar.LegacyHide(false);
      // Counts the game as played before State1 restarts it, alongside the count made in State8.
      ++this._playThrough;
      this.AudioManager.InterruptNonSingleChannelSfx();
      // Goes back to the figure choice; State1 resets _timeThrough, but _incorrectCount and _data
      // are not reset here.
      this.StateManager.GoToState(1);
      base.OnPlayAgainButton();
    }

    protected virtual void DisposeFinalLetter()
    {
      this._finalLetter.Dispose();
    }

    protected virtual void PlaceFinalLetter()
    {
      // Placed at _finalLetterLoc, which State8 set after round two, and drawn at z-index 1000,
      // above every other sprite here.
      this._finalLetter = this.InitializeText(this._data.CorrectLetter, (ISprite) null);
      this._finalLetter.SetText(this._data.CorrectLetter);
      this._finalLetter.FontSize = 50.0;
      this._finalLetter.ZIndex = 1000;
      this._finalLetter.Location = this._finalLetterLoc;
      this._finalLetter.Highlight();
    }

    protected virtual void SetUpData()
    {
      // Data is made once in Init from the data set and random source; Play Again does not call
      // this again.
      this._data = BuildAMonsterData.SetUpLetters(this.DataSet, this.RandomFactory);
    }

    private void InitMonsterGame()
    {
      this._gameType = BuildAMonster.GameType.Monster;
      this._namePrefix = "m";
      // Variant names are combined with "m" and the round's part type to form media names such as
      // m_<part>_bendy.
      this._humanoidName = new List<string>((IEnumerable<string>) new string[5]{ "bendy", "dragon", "macho", "puffy", "swampy" });
      this._letterLocs = new List<Point>((IEnumerable<Point>) new Point[5]{ new Point(90.0, 175.0), new Point(190.0, 175.0), new Point(150.0, 300.0), new Point(110.0, 425.0), new Point(210.0, 425.0) });
      Point[,] pointArray1 = new Point[4, 5];
      pointArray1[0, 0] = new Point(154.0, 252.0);
      pointArray1[0, 1] = new Point(56.0, 194.0);
      pointArray1[0, 2] = new Point(117.0, 100.0);
      pointArray1[0, 3] = new Point(63.0, 331.0);
      pointArray1[0, 4] = new Point(141.0, 405.0);
      pointArray1[1, 0] = new Point(198.0, 357.0);
      pointArray1[1, 1] = new Point(47.0, 137.0);
      pointArray1[1, 2] = new Point(153.0, 96.0);
      pointArray1[1, 3] = new Point(68.0, 386.0);
      pointArray1[1, 4] = new Point(127.0, 250.0);
      pointArray1[2, 0] = new Point(69.0, 239.0);
      pointArray1[2, 1] = new Point(67.0, 175.0);
      pointArray1[2, 2] = new Point(88.0, 387.0);
      pointArray1[2, 3] = new Point(80.0, 320.0);
      pointArray1[2, 4] = new Point(65.0, 100.0);
      pointArray1[3, 0] = new Point(166.0, 305.0);
      pointArray1[3, 1] = new Point(54.0, 98.0);
      pointArray1[3, 2] = new Point(153.0, 173.0);
      pointArray1[3, 3] = new Point(74.0, 395.0);
      pointArray1[3, 4] = new Point(62.0, 262.0);
      this._humanoidPartIconLocs = pointArray1;
      Point[,] pointArray2 = new Point[4, 5];
      pointArray2[0, 0] = new Point(438.0, 338.0);
      pointArray2[0, 1] = new Point(454.0, 323.0);
      pointArray2[0, 2] = new Point(427.0, 323.0);
      pointArray2[0, 3] = new Point(445.0, 340.0);
      pointArray2[0, 4] = new Point(438.0, 343.0);
      pointArray2[1, 0] = new Point(489.0, 153.0);
      pointArray2[1, 1] = new Point(439.0, 151.0);
      pointArray2[1, 2] = new Point(451.0, 158.0);
      pointArray2[1, 3] = new Point(448.0, 167.0);
      pointArray2[1, 4] = new Point(484.0, 162.0);
      pointArray2[2, 0] = new Point(357.0, 128.0);
      pointArray2[2, 1] = new Point(358.0, 136.0);
      pointArray2[2, 2] = new Point(354.0, 169.0);
      pointArray2[2, 3] = new Point(370.0, 153.0);
      pointArray2[2, 4] = new Point(342.0, 177.0);
      pointArray2[3, 0] = new Point(462.0, 44.0);
      pointArray2[3, 1] = new Point(453.0, 33.0);
      pointArray2[3, 2] = new Point(462.0, 38.0);
      pointArray2[3, 3] = new Point(452.0, 33.0);
      pointArray2[3, 4] = new Point(462.0, 78.0);
      this._humanoidPartLocs = pointArray2;
      this._humanoidScale = new double[4, 5]{ { 0.5, 0.5, 0.5, 0.5, 0.5 }, { 0.5, 0.5, 0.5, 0.5, 0.5 }, { 0.44, 0.44, 0.366, 0.43, 0.39 }, { 0.5, 0.5, 0.5, 0.5, 0.5 } };
      // Lays out the first round's letters, which also raises _timeThrough from 0 to 1 before
      // State2 runs.
      this.PlaceLetters();
    }

    private void InitRobotGame()
    {
      this._gameType = BuildAMonster.GameType.Robot;
      this._namePrefix = "r";
      this._humanoidName = new List<string>((IEnumerable<string>) new string[5]{ "buff", "goofy", "mean", "nerd", "round" });
      this._letterLocs = new List<Point>((IEnumerable<Point>) new Point[5]{ new Point(100.0, 95.0), new Point(100.0, 195.0), new Point(100.0, 295.0), new Point(100.0, 395.0), new Point(100.0, 495.0) });
      Point[,] pointArray1 = new Point[4, 5];
      pointArray1[0, 0] = new Point(43.0, 463.0);
      pointArray1[0, 1] = new Point(84.0, 165.0);
      pointArray1[0, 2] = new Point(47.0, 364.0);
      pointArray1[0, 3] = new Point(55.0, 46.0);
      pointArray1[0, 4] = new Point(38.0, 265.0);
      pointArray1[1, 0] = new Point(62.0, 51.0);
      pointArray1[1, 1] = new Point(73.0, 161.0);
      pointArray1[1, 2] = new Point(57.0, 268.0);
      pointArray1[1, 3] = new Point(76.0, 368.0);
      pointArray1[1, 4] = new Point(54.0, 472.0);
      pointArray1[2, 0] = new Point(36.0, 466.0);
      pointArray1[2, 1] = new Point(38.0, 369.0);
      pointArray1[2, 2] = new Point(39.0, 69.0);
      pointArray1[2, 3] = new Point(37.0, 162.0);
      pointArray1[2, 4] = new Point(30.0, 258.0);
      pointArray1[3, 0] = new Point(65.0, 365.0);
      pointArray1[3, 1] = new Point(57.0, 159.0);
      pointArray1[3, 2] = new Point(33.0, 466.0);
      pointArray1[3, 3] = new Point(71.0, 257.0);
      pointArray1[3, 4] = new Point(46.0, 33.0);
      this._humanoidPartIconLocs = pointArray1;
      Point[,] pointArray2 = new Point[4, 5];
      pointArray2[0, 0] = new Point(392.0, 324.0);
      pointArray2[0, 1] = new Point(465.0, 341.0);
      pointArray2[0, 2] = new Point(391.0, 341.0);
      pointArray2[0, 3] = new Point(399.0, 326.0);
      pointArray2[0, 4] = new Point(360.0, 346.0);
      pointArray2[1, 0] = new Point(407.0, 183.0);
      pointArray2[1, 1] = new Point(432.0, 181.0);
      pointArray2[1, 2] = new Point(403.0, 190.0);
      pointArray2[1, 3] = new Point(443.0, 177.0);
      pointArray2[1, 4] = new Point(398.0, 191.0);
      pointArray2[2, 0] = new Point(312.0, 192.0);
      pointArray2[2, 1] = new Point(330.0, 187.0);
      pointArray2[2, 2] = new Point(312.0, 199.0);
      pointArray2[2, 3] = new Point(340.0, 213.0);
      pointArray2[2, 4] = new Point(252.0, 194.0);
      pointArray2[3, 0] = new Point(437.0, 63.0);
      pointArray2[3, 1] = new Point(424.0, 62.0);
      pointArray2[3, 2] = new Point(387.0, 75.0);
      pointArray2[3, 3] = new Point(448.0, 66.0);
      pointArray2[3, 4] = new Point(411.0, 37.0);
      this._humanoidPartLocs = pointArray2;
      this._humanoidScale = new double[4, 5]{ { 0.5, 0.5, 0.5, 0.5, 0.5 }, { 0.5, 0.5, 0.5, 0.5, 0.5 }, { 0.38, 0.38, 0.38, 0.456, 0.32 }, { 0.5, 0.5, 0.5, 0.5, 0.5 } };
      // Same flow as the monster game with the robot tables; the letters sit in one column at X
      // 100.
      this.PlaceLetters();
    }

    protected void PlaceLetters()
    {
      // Skipped on the first round of a game, so the base letter set is used as given; later
      // rounds can swap letters through this hook.
      if (this._timeThrough > 0)
        this.SetUpNextLetters();
      // Shuffled before the holders are made, so the correct letter's slot and position change
      // every round. At least five letters are needed.
      this._data.Letters.Shuffle<string>(this.RandomFactory);
      int index1;
      for (index1 = 0; index1 < 5; ++index1)
      {
        this._letterHolders[index1] = this.InitializeText(this._data.Letters[index1], (ISprite) null);
        this._letterHolders[index1].SetText(this._data.Letters[index1]);
        this._letterHolders[index1].FontSize = 50.0;
        // The letter is stored in Vars as well as the text; the press handler, State4 and the
        // audio handlers compare it with CorrectLetter.
        this._letterHolders[index1].Vars["Letter"] = (object) this._data.Letters[index1];
        this._letterHolders[index1].SetColor(new Color(0, 0, 0));
        this._letterHolders[index1].SetHighlightColor(new Color((int) byte.MaxValue, 123, 0));
        this._letterHolders[index1].ZIndex = this._jarBaseLayer;
        this._letterHolders[index1].IsJiggable = true;
        this._letterHolders[index1].Enable();
        IText letterHolder = this._letterHolders[index1];
        // A correct press disables all holders and goes to State5. A first miss disables only that
        // letter and goes to State3; a later miss disables every wrong letter and goes to State4.
        // Example: miss (count 0 to 1, State3), miss (1 to 2, State4), then only the correct
        // letter can still be pressed.
        letterHolder.Pressed += (EventHandler<PressEventArgs>) ((s, e) =>
        {
          this.TimeOutManager.Restart();
          IText pressed = (IText) s;
          this.LoggingManager.Info(string.Format("Pressed letter: {0}", (object) pressed.GetText()), false);
          if ((string) pressed.Vars["Letter"] == this._data.CorrectLetter)
          {
            for (int index2 = 0; index2 < this._letterHolders.Length; ++index2)
              this._letterHolders[index2].Disable();
            pressed.Highlight();
            this.StateManager.GoToState(5);
            this._incorrectCount = 0;
          }
          else
          {
            if (this._incorrectCount < 1)
            {
              pressed.Disable(true);
            }
            else
            {
              foreach (IText holder in this._letterHolders)
              {
                if ((string) holder.Vars["Letter"] != this._data.CorrectLetter)
                  holder.Disable(true);
              }
            }
            ++this._incorrectCount;
            // Kept for InitializeState3And4Audios, which speaks the letter just pressed.
            this._clickedLetter = pressed.Vars["Letter"] as string;
            this.StateManager.GoToState(this._incorrectCount == 1 ? 3 : 4);
          }
        });
        this._letterHolders[index1].CenterRegPoint(false, true, false);
        // Only X is set; MoveLetters gives the Y when it drops the letters.
        this._letterHolders[index1].X = this._letterLocs[index1].X;
        // A grey child copy sits behind the letter (z-index -1) at an offset of 2,2 as a drop
        // shadow.
        IText text = this.InitializeText(this._data.Letters[index1], (ISprite) this._letterHolders[index1]);
        text.FontSize = 50.0;
        text.SetColor(new Color(64, 64, 64));
        text.ZIndex = -1;
        text.Location = new Point(2.0, 2.0);
      }
      ++this._timeThrough;
    }

    protected virtual void SetUpNextLetters()
    {
    }

    private WaitEvent[] MoveLetters()
    {
      WaitEvent[] waitEventArray = new WaitEvent[this._letterHolders.Length];
      for (int index = 0; index < this._letterHolders.Length; ++index)
      {
        // Each letter starts above the screen and bounces down to its row's Y over a random 250 to
        // 500 time, so they land at different moments.
        this._letterHolders[index].Y = -50.0;
        waitEventArray[index] = this._letterHolders[index].MoveTo(new Point(this._letterHolders[index].X, this._letterLocs[index].Y), (float) this.RandomFactory.Next(250, 500), EaseType.BounceInOut, 0);
      }
      return waitEventArray;
    }

    private void InitializeBodyParts()
    {
      for (int index = 0; index < 5; ++index)
      {
        // Both the draggable icon and its target hotspot come from the same media, e.g. prefix
        // "r", part type from BodyPartOrder and variant "nerd".
        string name = this._namePrefix + "_" + this._data.BodyPartOrder[this._timeThrough - 1] + "_" + this._humanoidName[index];
        this._partHolders[index] = this.InitializeGraphic(name, (ISprite) null, false, true);
        this._partHolderHotSpots[index] = this.InitializeGraphic(name, (ISprite) null, false, true);
      }
    }

    private void UpdateScale(ISprite icon, Point point)
    {
      // Scale tracks the pointer's X between the jar and the figure. Example: monster, origScale
      // 0.5, X 287.5 gives (62.5 / 125) × 0.5 + 0.5 = 0.75; left of minX keeps 0.5 and right of
      // maxX gives full size.
      double origScale = (double) icon.Vars["origScale"];
      double minX;
      double maxX;
      if (this._gameType == BuildAMonster.GameType.Monster)
      {
        minX = 225.0;
        maxX = 350.0;
      }
      else
      {
        minX = 125.0;
        maxX = 225.0;
      }
      double x = point.X;
      if (x < minX)
        icon.Resize(origScale, true);
      else if (x > maxX)
        icon.Resize(1.0, true);
      else
        icon.Resize((x - minX) / (maxX - minX) * (1.0 - origScale) + origScale, true);
    }

    private void PlaceBodyParts()
    {
      for (int index = 0; index < 5; ++index)
      {
        IGraphic icon = this._partHolders[index];
        double num = this._humanoidScale[this._timeThrough - 1, index];
        icon.Resize(num, true);
        icon.Vars["origScale"] = (object) num;
        // With the reg point at the center, the stored position (table corner plus half the size)
        // is the part's center, and resizing keeps it in place.
        icon.RegPoint = new Point(icon.Width / 2.0, icon.Height / 2.0);
        Point point = this._humanoidPartIconLocs[this._timeThrough - 1, index].Add(icon.RegPoint);
        icon.X = point.X;
        // This point is the resting spot that MoveBodyParts drops to and that a failed drop
        // returns to.
        icon.Vars["origLocation"] = (object) point;
        icon.ZIndex = this._jarBaseLayer;
        icon.Visible = true;
        icon.Dragging.IsEnabled = true;
        icon.Enable();
        IGraphic hotspot = this._partHolderHotSpots[index];
        // The real color is saved before the hotspot is darkened, so a successful drop can restore
        // it.
        Color color = hotspot.GetColor();
        hotspot.Vars["hotspot"] = (object) true;
        // Hotspot layers by round are 10, 12, 11, 13 (GetHotSpotLayer).
        hotspot.ZIndex = this.GetHotSpotLayer();
        hotspot.Visible = false;
        hotspot.SetColor(new Color(0, 0, 0));
        hotspot.Opacity = 0.6;
        hotspot.Location = this._humanoidPartLocs[this._timeThrough - 1, index];
        hotspot.Enable();
        // A copy of the loop index for the closures; they also capture icon, hotspot, color and
        // point for this slot.
        int partIndex = index;
        icon.PressBegan += (EventHandler<PressEventArgs>) ((sender, args) =>
        {
          this.LoggingManager.Debug(string.Format("Picked up part #: {0}, name: {1}", (object) partIndex, (object) icon.MediaName));
          icon.ZIndex = ICON_ZOOMED_ZINDEX;
          this.UpdateScale(icon, args.Point);
          // Only the dragged part's own hotspot is shown, as a dark 0.6 opacity outline on the
          // figure.
          hotspot.Visible = true;
          this.PlaceBodyPartAudio();
        });
        icon.PressMoved += (EventHandler<PressEventArgs>) ((sender, args) =>
        {
          this.UpdateScale(icon, args.Point);
          // The sprite under the pointer beneath the dragged icon becomes the receiver only if it
          // has the "hotspot" var; the previous receiver goes back to 0.6 opacity.
          IGraphic underPoint = args.SpritesUnderPoint.NextSprite as IGraphic;
          if (this._receivingHotspot != null && underPoint != this._receivingHotspot)
            this._receivingHotspot.Opacity = 0.6;
          this._receivingHotspot = underPoint == null || !underPoint.Vars.ContainsKey("hotspot") ? (IGraphic) null : underPoint;
          if (this._receivingHotspot != null)
            this._receivingHotspot.Opacity = 1.0;
        });
        icon.PressEnded += (EventHandler<PressEventArgs>) ((sender, args) =>
        {
          // A drop counts only on this part's own hotspot; landing on another part's hotspot or
          // elsewhere sends the part back.
          if (this._receivingHotspot == hotspot)
          {
            this._receivingHotspot.Opacity = 1.0;
            this._receivingHotspot.SetColor(color);
            this._receivingHotspot.Disable();
            icon.Visible = false;
            // The hotspot itself becomes the placed part for this round, and the icon is hidden.
            this._partFinals[this._timeThrough - 1] = hotspot;
            foreach (IGraphic otherHotspot in ((IEnumerable<IGraphic>) this._partHolderHotSpots).Where<IGraphic>((Func<IGraphic, bool>) (h => h != hotspot)))
              otherHotspot.Dispose();
            this.LoggingManager.Debug("Dropped in spot: " + icon.MediaName);
            this.StateManager.GoToState(8);
          }
          else
          {
            this.LoggingManager.Info(string.Format("Body part: {0}, back to original location: {1}", (object) icon.MediaName, (object) icon.Location), false);
            hotspot.Visible = false;
            // Returns the part to its jar position at its starting scale and replays the part
            // prompt.
            icon.Location = point;
            icon.Resize((double) icon.Vars["origScale"], true);
            icon.ZIndex = this._jarBaseLayer;
            this.AudioManager.PlayInstruction(this._instruct13, false);
          }
          // Cleared after every drop so the next drag starts with no receiver, as all icons share
          // this field.
          this._receivingHotspot = (IGraphic) null;
        });
      }
    }

    protected virtual void PlaceBodyPartAudio()
    {
    }

    private WaitEvent[] MoveBodyParts()
    {
      WaitEvent[] waitEventArray = new WaitEvent[this._partHolders.Length];
      for (int index = 0; index < this._partHolders.Length; ++index)
      {
        IGraphic partHolder = this._partHolders[index];
        partHolder.Y = -100.0;
        // Requires PlaceBodyParts to have stored "origLocation"; only Y really changes, since X
        // was already set.
        Point origLocation = (Point) partHolder.Vars["origLocation"];
        waitEventArray[index] = partHolder.MoveTo(origLocation, (float) this.RandomFactory.Next(250, 500), EaseType.BounceInOut, 0);
        this.LoggingManager.Info(string.Format("Body part: {0}, original location: {1}", (object) partHolder.MediaName, (object) origLocation), false);
      }
      return waitEventArray;
    }

    private int GetHotSpotLayer()
    {
      // Maps round to layer offset: rounds 1 to 4 give layers 10, 12, 11 and 13, so rounds two and
      // three swap order.
      int num = this._timeThrough;
      if (num == 3)
        num = 2;
      else if (num == 2)
        num = 3;
      return this._hotSpotBaseLayer + num - 1;
    }

    protected enum GameType
    {
      Monster,
      Robot,
    }
  }
}
