/*
 * Drives the NoteThis activity through an automated run. Each numbered state method of the base
 * activity is hidden by one that first runs the base state and then feeds mouse input for the
 * current interaction. Every state follows one pattern: it ends early through LetsGo when the
 * automation asks to stop, runs the base state inside its own try so its errors are logged
 * separately, then switches on the interaction number. Drags use _automation.State as a step
 * counter across repeated calls: press on a sprite, move the mouse, then release. Flags such as
 * spellWordCorrect, pickWrongWord and spriteAlreadyDropped record what the test just did, and
 * later states compare them with the state the activity entered, clearing _passed on a mismatch
 * before State18 posts the result.
 */
using System;
using Lanvania.Automation;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.UI;
using Lanvania.Automation.Interface;

namespace SelvoVel.Test_NoteThis
{
  /// <summary>
  /// Each [State(n)] method here hides the base StateN with new and calls that base method itself,
  /// so base behaviour still runs before the automated input for the same interaction.
  /// </summary>
  [AutomationActivityTest]
  public class Test_NoteThis : NoteThis.NoteThis
  {
    readonly IAutomation _automation;
    readonly ILogger _logger;
    /// <summary>
    /// Timestamp reset in State9 at interaction 3 and State17 at interaction 1; State17 measures
    /// elapsed milliseconds from it to time its click window.
    /// </summary>
    private DateTime _started;
    readonly IDateTime _dateTime;
    private readonly IAutomationDetector _automationDetector;

    /// <summary>
    /// Set once the target word has been released over the blank in State11 and cleared at its
    /// interaction 2; it keeps interaction 6 from starting a second drag, and State12 checks it to
    /// confirm a drop happened.
    /// </summary>
    private bool spriteAlreadyDropped = false;
    /// <summary>
    /// Copy of StateManager.Interaction taken before the base state runs, so the switch acts on the
    /// interaction that was current on entry even if the base state moves it on.
    /// </summary>
    private int _currentInteraction = -1;
    /// <summary>
    /// Horizontal offset passed to each sticker click in State16; it drops by 2 after every
    /// release, giving 0, -2, -4 and so on for successive stickers.
    /// </summary>
    private int xOffSet = 0;
    /// <summary>
    /// Guards State18 so the final result is posted once; later calls at the same interaction go to
    /// AutomationLetsGo instead.
    /// </summary>
    private bool posted = false;

    /// <summary>
    /// Overall verdict: starts true, is only ever set false by a failed check, and is then passed
    /// through VerifyFlowAtEnd and posted in State18.
    /// </summary>
    private bool _passed = true;
    private int waitTime = 1250;
    /// <summary>
    /// Index of the sticky note being placed for the current word; State4 advances it after each
    /// correct placement and State8 resets it to 0 for the next word.
    /// </summary>
    private int stickyNoteIndex = 0;
    /// <summary>
    /// Added to stickyNoteIndex to pick the dotted box a note is dropped on: 0 targets the note's
    /// own box, 1 the next box along.
    /// </summary>
    private int stickyNoteOffset = 0;
    /// <summary>
    /// Index into test_myWords of the word dragged in State13 and State15.
    /// </summary>
    private int currentWordSelection = 0;

    /// <summary>
    /// Whether the latest note drop was aimed at the matching box; State4 fails the test if it is
    /// false, and State5 fails it if it is true.
    /// </summary>
    private bool spellWordCorrect = true;
    /// <summary>
    /// False until a word's first correct placement reaches State4; while false, words longer than
    /// one letter have their note dropped one box off.
    /// </summary>
    private bool FirstLetterDone = false;
    /// <summary>
    /// Starts true so State13 first drags a wrong word; State15 clears it, and nothing in this
    /// class sets it back to true, so later passes pick the correct word.
    /// </summary>
    private bool pickWrongWord = true;

    /// <summary>
    /// Captures the start time and dependencies, then calls SetupAutomation before SetFlow so the
    /// flow entries are added after the automation has been set up with this activity.
    /// </summary>
    public Test_NoteThis(ActivityDependencies dependencies, IAutomation auto, IDateTime dateTime, IAutomationDetector automationDetector)
    : base(dependencies)
    {
      _dateTime = dateTime;
      _started = _dateTime.Now;
      _automation = auto;
      _logger = dependencies.Logger;
      _automationDetector = automationDetector;

      _automation.SetupAutomation(this, true);
      SetFlow();
    }

    /// <summary>
    /// At interaction 0 it verifies the flow, hides the utility bar if it is showing and, outside
    /// GUI mode, initializes every background, sticker sheet and sticker graphic; any other
    /// interaction resets the automation step counter to 0 so later drags start at their first
    /// step.
    /// </summary>
    [State(1)]
    public new void State1()
    {
      // When the automation says the activity should end, LetsGo runs and the base state is
      // skipped for this call.
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        // The base state runs inside its own try, so an activity error is logged with the state
        // and interaction and the automated input below still runs.
        try { base.State1(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            // The utility bar is disabled before any input is sent.
            if (UtilBar.IsShowing == true)
            {
              _logger.Info("**** DEBUG **** -- Disable the UtilBar!");
              UtilBar.Disable();
            }
            // Outside GUI mode this loads 7 backgrounds, 7 sticker sheets and 6 stickers for each
            // of the 7 themes, 56 graphics in all.
            if (!_automationDetector.IsGUIMode)
            {
              InitializeGraphic("sticker_background_desert", null, false, true);
              InitializeGraphic("sticker_background_forest", null, false, true);
              InitializeGraphic("sticker_background_ocean", null, false, true);
              InitializeGraphic("sticker_background_savana", null, false, true);
              InitializeGraphic("sticker_background_school", null, false, true);
              InitializeGraphic("sticker_background_snow", null, false, true);
              InitializeGraphic("sticker_background_space", null, false, true);

              InitializeGraphic("stickersheet_desert", null, false, true);
              InitializeGraphic("stickersheet_forest", null, false, true);
              InitializeGraphic("stickersheet_ocean", null, false, true);
              InitializeGraphic("stickersheet_savana", null, false, true);
              InitializeGraphic("stickersheet_school", null, false, true);
              InitializeGraphic("stickersheet_snow", null, false, true);
              InitializeGraphic("stickersheet_space", null, false, true);

              InitializeGraphic("sticker_desert_1", null, false, true);
              InitializeGraphic("sticker_desert_2", null, false, true);
              InitializeGraphic("sticker_desert_3", null, false, true);
              InitializeGraphic("sticker_desert_4", null, false, true);
              InitializeGraphic("sticker_desert_5", null, false, true);
              InitializeGraphic("sticker_desert_6", null, false, true);

              InitializeGraphic("sticker_forest_1", null, false, true);
              InitializeGraphic("sticker_forest_2", null, false, true);
              InitializeGraphic("sticker_forest_3", null, false, true);
              InitializeGraphic("sticker_forest_4", null, false, true);
              InitializeGraphic("sticker_forest_5", null, false, true);
              InitializeGraphic("sticker_forest_6", null, false, true);

              InitializeGraphic("sticker_ocean_1", null, false, true);
              InitializeGraphic("sticker_ocean_2", null, false, true);
              InitializeGraphic("sticker_ocean_3", null, false, true);
              InitializeGraphic("sticker_ocean_4", null, false, true);
              InitializeGraphic("sticker_ocean_5", null, false, true);
              InitializeGraphic("sticker_ocean_6", null, false, true);

              InitializeGraphic("sticker_savana_1", null, false, true);
              InitializeGraphic("sticker_savana_2", null, false, true);
              InitializeGraphic("sticker_savana_3", null, false, true);
              InitializeGraphic("sticker_savana_4", null, false, true);
              InitializeGraphic("sticker_savana_5", null, false, true);
              InitializeGraphic("sticker_savana_6", null, false, true);

              InitializeGraphic("sticker_school_1", null, false, true);
              InitializeGraphic("sticker_school_2", null, false, true);
              InitializeGraphic("sticker_school_3", null, false, true);
              InitializeGraphic("sticker_school_4", null, false, true);
              InitializeGraphic("sticker_school_5", null, false, true);
              InitializeGraphic("sticker_school_6", null, false, true);

              InitializeGraphic("sticker_snow_1", null, false, true);
              InitializeGraphic("sticker_snow_2", null, false, true);
              InitializeGraphic("sticker_snow_3", null, false, true);
              InitializeGraphic("sticker_snow_4", null, false, true);
              InitializeGraphic("sticker_snow_5", null, false, true);
              InitializeGraphic("sticker_snow_6", null, false, true);

              InitializeGraphic("sticker_space_1", null, false, true);
              InitializeGraphic("sticker_space_2", null, false, true);
              InitializeGraphic("sticker_space_3", null, false, true);
              InitializeGraphic("sticker_space_4", null, false, true);
              InitializeGraphic("sticker_space_5", null, false, true);
              InitializeGraphic("sticker_space_6", null, false, true);
            }
            break;
          default:
            // Any interaction after 0 clears the step counter, so the press-move-release sequences
            // in later states begin at step 0.
            _automation.State = 0;
            break;
        }
      }
      catch (Exception ex)
      {
        // Errors from the automated input itself go to LogAutomationError, separate from activity
        // errors.
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Drags the current sticky note to a dotted box over interactions 10 and 11: interaction 10
    /// presses on the note, and interaction 11 first moves the mouse to the chosen box and on its
    /// next call releases.
    /// </summary>
    [State(2)]
    public new void State2()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State2(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 10:

            // The State check stops repeated calls at interaction 10 from pressing again once the
            // press step is done.
            if (_automation.State == 0)
            {
              _automation.State += 1;
              _automation.Controller.ClickOnSprite(test_stickyNotes[stickyNoteIndex], true);
            }
            break;
          case 11:
            if (_automation.State == 1)
            {
              _automation.State += 1;
              // Take a three-letter word with FirstLetterDone false and stickyNoteIndex 0: the
              // offset becomes 1, so the note is aimed at box 1 instead of box 0 and the activity
              // should report a wrong answer. A one-letter word, or any drop after State4, is
              // aimed at its own box.
              if (((test_currWord.Length > 1) && (!FirstLetterDone)))
              {
                stickyNoteOffset = 1;
                spellWordCorrect = false;
              }
              else
              {
                spellWordCorrect = true;
                stickyNoteOffset = 0;
              }
              // The target is the centre of the box, its location plus half its width and height;
              // a box at (100, 40) sized 60 by 80 gives (130, 80).
              var location = new Point
              {
                Y = test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Location.Y + (test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Height / 2),
                X = test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Location.X + (test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Width / 2)
              };

              _automation.Controller.SetMousePosition(location);
            }
            else
            {
              // Any other step count at interaction 11 ends the drag: the counter returns to 0 and
              // the left button is released.
              _automation.State = 0;
              _automation.Controller.ReleaseMouseButton(0);
            }
            break;

        }
      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Runs the same three-step note drag as State2, but all at interaction 1 and with State 2 as
    /// an explicit release step; a step count outside 0 to 2 does nothing.
    /// </summary>
    [State(3)]
    public new void State3()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State3(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 1:

            if (_automation.State == 0)
            {
              _automation.State += 1;
              _automation.Controller.ClickOnSprite(test_stickyNotes[stickyNoteIndex], true);
            }
            else if (_automation.State == 1)
            {
              _automation.State += 1;
              // As in State2, a multi-letter word whose first letter is not done is aimed one box
              // off, and spellWordCorrect records that.
              if ((test_currWord.Length > 1) && (!FirstLetterDone))
              {
                stickyNoteOffset = 1;
                spellWordCorrect = false;
              }
              else
              {
                spellWordCorrect = true;
                stickyNoteOffset = 0;
              }

              var location = new Point
              {
                Y = test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Location.Y + (test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Height / 2),
                X = test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Location.X + (test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Width / 2)
              };

              _automation.Controller.SetMousePosition(location);
            }
            else if (_automation.State == 2)
            {
              _automation.State = 0;
              _automation.Controller.ReleaseMouseButton(0);
            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Correct-answer state: at interaction 0 it moves on to the next note and marks the first
    /// letter done so later drops aim straight. It fails the test if the drop just made was the
    /// deliberate wrong one.
    /// </summary>
    [State(4)]
    public new void State4()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State4(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            stickyNoteIndex += 1;
            FirstLetterDone = true;
            if ((!spellWordCorrect))
            {
              _logger.Error("**AUTOMATION TEST FAILED** - In Correct Answer state spelling the word incorrectly - (" + test_currWord + ")");
              _passed = false;
            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Wrong-answer state: at interaction 0 it fails the test if the last drop was aimed at the
    /// right box; interaction 1 repeats the three-step note drag.
    /// </summary>
    [State(5)]
    public new void State5()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State5(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            if ((spellWordCorrect))
            {
              _logger.Error("**AUTOMATION TEST FAILED** - In Wrong Answer state spelling the word correctly - (" + test_currWord + ")");
              _passed = false;
            }
            break;
          case 1:

            if (_automation.State == 0)
            {
              _automation.State += 1;
              _automation.Controller.ClickOnSprite(test_stickyNotes[stickyNoteIndex], true);
            }
            else if (_automation.State == 1)
            {
              _automation.State += 1;
              // When the condition is false, this branch only resets the offset; spellWordCorrect
              // keeps its earlier value.
              if ((test_currWord.Length > 1) && (!FirstLetterDone))
              {
                stickyNoteOffset = 1;
                spellWordCorrect = false;
              }
              else
                stickyNoteOffset = 0;

              var location = new Point
              {
                Y = test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Location.Y + (test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Height / 2),
                X = test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Location.X + (test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Width / 2)
              };

              _automation.Controller.SetMousePosition(location);
            }
            else if (_automation.State == 2)
            {
              _automation.State = 0;
              _automation.Controller.ReleaseMouseButton(0);
            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// At interaction 5 it drags the current note to its own box, setting spellWordCorrect to true
    /// and the offset to 0 whatever the word length.
    /// </summary>
    [State(6)]
    public new void State6()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State6(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 5:

            if (_automation.State == 0)
            {
              _automation.State += 1;
              _automation.Controller.ClickOnSprite(test_stickyNotes[stickyNoteIndex], true);
            }
            else if (_automation.State == 1)
            {
              _automation.State += 1;
              spellWordCorrect = true;
              stickyNoteOffset = 0;


              var location = new Point
              {
                Y = test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Location.Y + (test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Height / 2),
                X = test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Location.X + (test_dottedBoxes[(stickyNoteIndex + stickyNoteOffset)].Width / 2)
              };

              _automation.Controller.SetMousePosition(location);
            }
            else if (_automation.State == 2)
            {
              _automation.State = 0;
              _automation.Controller.ReleaseMouseButton(0);
            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Hands the base state to EmptyAutomationState together with the state and interaction, adding
    /// no input of its own.
    /// </summary>
    [State(7)]
    public new void State7()
    {
      _automation.EmptyAutomationState(base.State7, StateManager.State, StateManager.Interaction);
    }

    /// <summary>
    /// Interaction 5 resets the note index and the first-letter flag for the next word. It then
    /// clicks the record sprite or, if the left button is still held, releases it instead.
    /// </summary>
    [State(8)]
    public new void State8()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State8(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 5:
            stickyNoteIndex = 0;
            FirstLetterDone = false;
            if (!_automation.Controller.IsMouseButtonPressed(0)) { _automation.Controller.ClickOnSprite(test_recordNormal, true); }
            else { _automation.Controller.ReleaseMouseButton(0); }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Interaction 1 clicks the stop sprite; interaction 3 restarts the timer and releases the left
    /// button.
    /// </summary>
    [State(9)]
    public new void State9()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State9(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 1:
            _automation.Controller.ClickOnSprite(test_stopNormal, true);
            break;
          case 3:
            _started = _dateTime.Now;
            _automation.Controller.ReleaseMouseButton(0);
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Like State7, it defers to EmptyAutomationState with the base State10.
    /// </summary>
    [State(10)]
    public new void State10()
    {
      _automation.EmptyAutomationState(base.State10, StateManager.State, StateManager.Interaction);
    }

    /// <summary>
    /// Drags the target word onto the blank in the sentence. Interaction 2 clears the dropped flag,
    /// interaction 5 releases any held button, and interaction 6 runs press, move and release over
    /// three calls.
    /// </summary>
    [State(11)]
    public new void State11()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State11(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 2: spriteAlreadyDropped = false; break;
          case 5:
            if (_automation.Controller.IsMouseButtonPressed(0))
            {
              _automation.Controller.ReleaseMouseButton(0);
            }
            break;
          case 6:
            // spriteAlreadyDropped keeps a finished drag from restarting while interaction 6 is
            // still current.
            if (((_automation.State == 0) && (!spriteAlreadyDropped)))
            {
              _automation.State += 1;
              _automation.Controller.ClickOnSprite(test_targetWord, true);
            }
            else if (_automation.State == 1)
            {
              _automation.State += 1;
              // X is the sentence's X plus the blank's X plus 0.5, and Y is the sentence's
              // vertical centre; a sentence at (200, 300) of height 40 with blank X 120 gives
              // (320.5, 320).
              var sentenceloc = new Point
              {
                X = test_blankSentence.X + test_blankLoc.X + 0.5,
                Y = test_blankSentence.Y + (test_blankSentence.Height / 2)
              };
              _automation.Controller.SetMousePosition(sentenceloc);
            }
            else if (_automation.State == 2)
            {
              _automation.State = 0;
              spriteAlreadyDropped = true;
              _automation.Controller.ReleaseMouseButton(0);
            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Dropped-word state: at interaction 0 it fails the test unless State11 has recorded a release
    /// over the blank.
    /// </summary>
    [State(12)]
    public new void State12()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State12(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            if (spriteAlreadyDropped == false)
            {
              _logger.Error("**AUTOMATION TEST FAILED** - Word was not dropped yet, but code is in the dropped state 12 - (" + test_currWord + ")");
              _passed = false;

            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Interaction 4 drags a word from test_myWords onto the centre of test_notebookOpen2: a wrong
    /// one while pickWrongWord is true, otherwise the correct one.
    /// </summary>
    [State(13)]
    public new void State13()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State13(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }


        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 4:
            if (_automation.State == 0)
            {
              _automation.State += 1;
              // test_wordNum is treated as 1-based, with the correct word at index test_wordNum -
              // 1. With test_wordNum 1, the correct index is 0 and index 1 is picked; with
              // test_wordNum 4, the correct index is 3 and index 2 is picked.
              if (pickWrongWord)
              {
                //If the correct word is the first one, pick the second; otherwise pick the one before the correct word
                if ((test_wordNum - 1) == 0)
                {
                  currentWordSelection = test_wordNum;
                }
                else
                {
                  currentWordSelection = test_wordNum - 2;
                }
              }
              else
              {
                currentWordSelection = test_wordNum - 1;
              }
              _automation.Controller.ClickOnSprite(test_myWords[currentWordSelection].ParentSprite, true);
            }
            else if (_automation.State == 1)
            {
              _automation.State += 1;
              // The drop point is the centre of the open notebook: its position plus half its
              // width and height.
              var sentenceloc = new Point
              {
                X = test_notebookOpen2.X + (test_notebookOpen2.Width * 0.5),
                Y = test_notebookOpen2.Y + (test_notebookOpen2.Height * 0.5)
              };
              _automation.Controller.SetMousePosition(sentenceloc);
            }
            else if (_automation.State == 2)
            {
              _automation.State = 0;
              _automation.Controller.ReleaseMouseButton(0);
            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Correct-word state: at interaction 0 it fails the test if the word just dragged was the
    /// deliberately wrong one.
    /// </summary>
    [State(14)]
    public new void State14()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State14(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            if (pickWrongWord == true)
            {
              _logger.Error("**AUTOMATION TEST FAILED** - In Correct Word State 14 when wrong word was selected - (" + test_currWord + ")");
              _passed = false;

            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Wrong-word state: interaction 3 checks that a wrong word was in fact chosen, and interaction
    /// 4 drags the correct word to the notebook centre.
    /// </summary>
    [State(15)]
    public new void State15()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State15(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            
            break;
          case 3:
            if (pickWrongWord == false)
            {
              _logger.Error("**AUTOMATION TEST FAILED** - In Wrong Word State 15 when correct word was selected - (" + test_currWord + ")");
              _passed = false;
            }
            // Clearing pickWrongWord makes the drag at interaction 4 below, and any later State13
            // pass, choose the correct word.
            pickWrongWord = false;
            break;
          case 4:
            if (_automation.State == 0)
            {
              _automation.State += 1;
              currentWordSelection = test_wordNum - 1;
              _automation.Controller.ClickOnSprite(test_myWords[currentWordSelection].ParentSprite, true);
            }
            else if (_automation.State == 1)
            {
              _automation.State += 1;
              var sentenceloc = new Point
              {
                X = test_notebookOpen2.X + (test_notebookOpen2.Width * 0.5),
                Y = test_notebookOpen2.Y + (test_notebookOpen2.Height * 0.5)
              };
              _automation.Controller.SetMousePosition(sentenceloc);
            }
            else if (_automation.State == 2)
            {
              _automation.State = 0;
              _automation.Controller.ReleaseMouseButton(0);
            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Interaction 4 clicks one sticker chosen from DataSet, offset by xOffSet, and releases on the
    /// next call.
    /// </summary>
    [State(16)]
    public new void State16()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State16(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 4:
            if (_automation.State == 0)
            {
              _automation.State += 1;
              int stickerIndex;

              // Maps DataSet onto one of six stickers: 1 to 6 give indices 0 to 5, multiples of 6
              // give 5, and others use the remainder less one; DataSet 8 gives 1 and DataSet 12
              // gives 5.
              if (DataSet <= 6) stickerIndex = DataSet - 1;
              else if (DataSet % 6 == 0) stickerIndex = 5;
              else stickerIndex = (DataSet % 6) - 1;
              _automation.Controller.ClickOnSprite(test_stickers[stickerIndex], true, 0, xOffSet, 0);
            }
            else if (_automation.State == 1)
            {
              _automation.State = 0;
              // Each placed sticker moves the next click 2 units further by the offset.
              xOffSet -= 2;
              _automation.Controller.ReleaseMouseButton(0);
            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Interaction 1 starts a timer; interaction 2 acts only in a short window after it, clicking
    /// the sticker background centre.
    /// </summary>
    [State(17)]
    public new void State17()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State17(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 1:
            _started = _dateTime.Now;
            break;
          case 2:
            // This acts only while 10000 to 10500 ms have passed since interaction 1. Within that
            // window, a call releases a click still being processed and otherwise clicks the
            // background centre.
            if (((_dateTime.Now - _started).TotalMilliseconds > 10000) && ((_dateTime.Now - _started).TotalMilliseconds < 10500))
            {
              if (_automation.Controller.IsProcessingClick) _automation.Controller.ReleaseMouseButton(0, true);
              else _automation.Controller.ClickOnPoint(test_StickerBgCenter);
            }
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Final state: at interaction 3, the first call settles and posts the result, and later calls
    /// hand control back through AutomationLetsGo.
    /// </summary>
    [State(18)]
    public new void State18()
    {
      if (_automation.CheckToEndActivity())
      {
        LetsGo();
        return;
      }

      try
      {
        _currentInteraction = StateManager.Interaction;
        try { base.State18(); }
        catch (Exception e) { _automation.LogActivityError(e, StateManager.State, StateManager.Interaction); }

        switch (_currentInteraction)
        {
          case 0:
            _automation.VerifyFlow(StateManager.State, _currentInteraction);
            break;
          case 3:
            // On the first pass, VerifyFlowAtEnd combines the flow check with _passed, and the
            // result is logged with DataSet and posted; posted then routes every later call to
            // AutomationLetsGo.
            if (!posted)
            {
              _passed = _automation.VerifyFlowAtEnd(_passed);
              _logger.Info("Final result: " + _passed + " Dataset: " + DataSet);
              posted = true;
              _automation.PostFinalResult(_passed);
              break;
            }
            else
              _automation.AutomationLetsGo(this);
            break;
        }

      }
      catch (Exception ex)
      {
        _automation.LogAutomationError(ex, StateManager.State, StateManager.Interaction);
      }
    }

    /// <summary>
    /// Registers one flow entry per state, keyed "1.0" through "18.0" with value false. The keys
    /// follow the state-dot-interaction form, matching interaction 0, where most states call
    /// VerifyFlow with their state number.
    /// </summary>
    private void SetFlow()
    {
      _automation.Flow.Add(string.Format("{0}.0", 1), false);
      _automation.Flow.Add(string.Format("{0}.0", 2), false);
      _automation.Flow.Add(string.Format("{0}.0", 3), false);
      _automation.Flow.Add(string.Format("{0}.0", 4), false);
      _automation.Flow.Add(string.Format("{0}.0", 5), false);
      _automation.Flow.Add(string.Format("{0}.0", 6), false);
      _automation.Flow.Add(string.Format("{0}.0", 7), false);
      _automation.Flow.Add(string.Format("{0}.0", 8), false);
      _automation.Flow.Add(string.Format("{0}.0", 9), false);
      _automation.Flow.Add(string.Format("{0}.0", 10), false);
      _automation.Flow.Add(string.Format("{0}.0", 11), false);
      _automation.Flow.Add(string.Format("{0}.0", 12), false);
      _automation.Flow.Add(string.Format("{0}.0", 13), false);
      _automation.Flow.Add(string.Format("{0}.0", 14), false);
      _automation.Flow.Add(string.Format("{0}.0", 15), false);
      _automation.Flow.Add(string.Format("{0}.0", 16), false);
      _automation.Flow.Add(string.Format("{0}.0", 17), false);
      _automation.Flow.Add(string.Format("{0}.0", 18), false);
    }
  }
}
