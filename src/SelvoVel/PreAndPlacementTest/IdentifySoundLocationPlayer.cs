/*
 * Runs one placement-test question in which the child hears a word and a target sound and picks
 * whether the sound falls at the beginning, middle or end of the word. Initialize creates every
 * graphic and audio clip and returns their download wait events. SetUp then lays out the buttons
 * and attaches audio and press handlers, Play starts the spoken prompt, and Dispose detaches those
 * same handlers. The option buttons, the highlight graphics and the first-time
 * beginning/middle/end clips are all matched by index. Audio start and stop events drive button
 * highlighting, check-button flashing and when user input is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
  class IdentifySoundLocationPlayer : TestQuestionPlayer
  {
    #region private variables

    /// <summary>
    /// Shared backdrop for the option buttons; SetUp positions it first because the button row is
    /// laid out relative to it.
    /// </summary>
    IGraphic _buttonBase;
    /// <summary>
    /// Parallel to Options: entry i is the highlight attached to option i in SetUp, so both lists
    /// must be filled in the same loop and order.
    /// </summary>
    List<IGraphic> _theButtonHighlights;
    protected AudioSequence FirstTimeQuestionAudio;
    protected AudioSequence QuestionAudio;
    IAudio _listenCarefullyAudio;
    IAudio _whereDoYouHearAudio;
    IAudio _inAudio;
    IAudio _beginningAudio;
    IAudio _middleAudio;
    IAudio _endAudio;
    IAudio _clickHereAudio;
    IAudio _targetWordAudio;
    IAudio _targetSoundAudio;
    IAudio _clickHereToSubmit;
    /// <summary>
    /// Makes the submit prompt play on the first answer press only; later presses fall to the
    /// click-here branch.
    /// </summary>
    bool _havePressedAnswer;

    #endregion

    #region constructor

    public IdentifySoundLocationPlayer(QuestionPlayerDependencies dependencies, bool useUnitTestLayout = false)
      : base(dependencies, useUnitTestLayout)
    {
      // PreTestNew forces the unit-test icon on; other test types follow the caller's flag.
      SetUpUnitTestIcon = TestType == TestType.PreTestNew ? true : useUnitTestLayout;
      // Note this assumes that the incoming jtd doesn't allow the options to be randomized, they are already in the correct order
      ShouldRandomize = false; // Turn off this randomization as it causes a randomization to occur before order of media is assigned
    }

    #endregion

    #region overrides

    public override WaitEvent[] Initialize()
    {
      List<WaitEvent> _waitEvents = new List<WaitEvent>(base.Initialize());

      Options = new List<ISprite>();
      // Every downloaded graphic also goes into QuestionDisposables.
      _buttonBase = Factory.GraphicFactory.Create(MediaSet, "PPT_sectionbutton_base");
      _waitEvents.Add(_buttonBase.Download());
      QuestionDisposables.Add(_buttonBase);

      _theButtonHighlights = new List<IGraphic>();
      foreach (var testQuestionTestOption in Data.TestQuestionTestOptions)
      {
        // Single() throws unless the option has exactly one media item; its name plus "_hi" names
        // the highlight graphic.
        var button = Factory.GraphicFactory.Create(MediaSet, testQuestionTestOption.MediaItems.Single().MediaName);
        var buttonHighLight = Factory.GraphicFactory.Create(MediaSet, testQuestionTestOption.MediaItems.Single().MediaName + "_hi");

        Options.Add(button);
        _theButtonHighlights.Add(buttonHighLight);
        QuestionDisposables.Add(button);
        QuestionDisposables.Add(buttonHighLight);
        _waitEvents.Add(button.Download());
        _waitEvents.Add(buttonHighLight.Download());
      }

      // INSTRUCTION AUDIO 
      _whereDoYouHearAudio = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_wherehear_audio", GetAudioTypeByAudioName("PPT_instruction_wherehear_audio"), AudioRequirement.Mandatory);
      _waitEvents.Add(_whereDoYouHearAudio.Download());

      // The target word is the first audio name and the target sound the last; with a single audio
      // item both fields play the same clip.
      _targetWordAudio = Factory.AudioFactory.Create(MediaSet, Data.MediaItems.GetAudioNames().First(), GetAudioTypeByAudioName(Data.MediaItems.GetAudioNames().First()), AudioRequirement.Mandatory);
      _waitEvents.Add(_targetWordAudio.Download());

      _targetSoundAudio = Factory.AudioFactory.Create(MediaSet, Data.MediaItems.GetAudioNames().Last(), GetAudioTypeByAudioName(Data.MediaItems.GetAudioNames().Last()), AudioRequirement.Mandatory);
      _waitEvents.Add(_targetSoundAudio.Download());

      _inAudio = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_in_audio", GetAudioTypeByAudioName("PPT_instruction_in_audio"), AudioRequirement.Mandatory);
      _waitEvents.Add(_inAudio.Download());

      // FIRST TIME AUDIO
      if (IsFirstTime)
      {
        _listenCarefullyAudio = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_listencarefully_audio", GetAudioTypeByAudioName("PPT_instruction_listencarefully_audio"), AudioRequirement.Mandatory);
        _waitEvents.Add(_listenCarefullyAudio.Download());

        _beginningAudio = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_beginningofword_audio", GetAudioTypeByAudioName("PPT_instruction_beginningofword_audio"), AudioRequirement.Mandatory);
        _waitEvents.Add(_beginningAudio.Download());

        _middleAudio = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_middleofword_audio", GetAudioTypeByAudioName("PPT_instruction_middleofword_audio"), AudioRequirement.Mandatory);
        _waitEvents.Add(_middleAudio.Download());

        _endAudio = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_endofword_audio", GetAudioTypeByAudioName("PPT_instruction_endofword_audio"), AudioRequirement.Mandatory);
        _waitEvents.Add(_endAudio.Download());

        // Plays the word twice and then the beginning, middle and end clips, whose handlers
        // highlight options 0, 1 and 2 in turn, so the first-time path needs at least three
        // options in that order.
        FirstTimeQuestionAudio = new AudioSequence(_listenCarefullyAudio, _targetWordAudio, _whereDoYouHearAudio, _targetSoundAudio, _inAudio, _targetWordAudio, _beginningAudio, _middleAudio, _endAudio);
      }

      // Created only when no question has been answered yet; otherwise it stays null, and SetUp,
      // OptionPressed and Dispose all check for that.
      if (TestResults.AnsweredQuestionIds.Count == 0)
      {
        _clickHereToSubmit = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clicksubmit_audio", GetAudioTypeByAudioName("PPT_instruction_clicksubmit_audio"), AudioRequirement.Mandatory);       
        _waitEvents.Add(_clickHereToSubmit.Download());
      }

      // REPEAT/UNIT TEST TYPE AUDIO
      QuestionAudio = new AudioSequence(_whereDoYouHearAudio, _targetSoundAudio, _inAudio, _targetWordAudio);
      _clickHereAudio = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickhere_audio", GetAudioTypeByAudioName("PPT_instruction_clickhere_audio"), AudioRequirement.Mandatory);

      _waitEvents.Add(_clickHereAudio.Download());

      return _waitEvents.ToArray();
    }

    public override void SetUp()
    {
      base.SetUp();

      // The beginning, middle and end clips exist only on a first-time question, so their handlers
      // are attached only then.
      if (IsFirstTime)
      {
        _beginningAudio.Started += BeginningAudioStarted;
        _beginningAudio.Stopped += BeginningAudioStopped;
        _middleAudio.Started += MiddleAudioStarted;
        _middleAudio.Stopped += MiddleAudioStopped;
        _endAudio.Started += EndAudioStarted;
        _endAudio.Stopped += EndAudioStopped;
      }
      
      // Centres the base horizontally on x = 400, e.g. a width of 300 gives x = 250.
      _buttonBase.Location = new Point(400 - _buttonBase.Width / 2, 300);

      for (var i = 0; i < Options.Count; ++i)
      {
        var option = (IGraphic)Options[i];
        option.HighlightSprite = _theButtonHighlights[i];
        // Re-creates the option list on each pass; index i must match the order in which
        // Initialize built Options.
        SetSpriteProperties(Data.TestQuestionTestOptions.ToList()[i], Options[i], i);
        Options[i].Pressed += OptionPressed;
        Options[i].Enable();
      }
      // The buttons are spread across the base's own span, from its left edge to its right edge,
      // at y = 309.
      Options.EvenlyDistribute(new Point(_buttonBase.X, 309), new Point(_buttonBase.X + _buttonBase.Width, 309));

      _clickHereAudio.Started += ClickHereAudioStarted;
      _clickHereAudio.Stopped += ClickHereAudioStopped;

      if (_clickHereToSubmit != null)
      {
        // Both click prompts share handlers, so either one makes the check button flash while it
        // plays.
        _clickHereToSubmit.Started += ClickHereAudioStarted;
        _clickHereToSubmit.Stopped += ClickHereAudioStopped;
      }
    }

    void BeginningAudioStarted(object sender, AudioEventArgs e)
    {
      var option = ((IGraphic)Options[0]);
      option.Highlight();
    }
    void BeginningAudioStopped(object sender, AudioEventArgs e)
    {
      var option = ((IGraphic)Options[0]);
      option.Unhighlight();
    }
    void MiddleAudioStarted(object sender, AudioEventArgs e)
    {
      var option = ((IGraphic)Options[1]);
      option.Highlight();
    }
    void MiddleAudioStopped(object sender, AudioEventArgs e)
    {
      var option = ((IGraphic)Options[1]);
      option.Unhighlight();
    }
    void EndAudioStarted(object sender, AudioEventArgs e)
    {
      var option = ((IGraphic)Options[2]);
      option.Highlight();
    }
    void EndAudioStopped(object sender, AudioEventArgs e)
    {
      var option = ((IGraphic)Options[2]);
      option.Unhighlight();
      // The end clip is the last clip of the first-time sequence, so input is enabled when it
      // stops.
      EnableUserInput();
    }

    void QuestionAudioStopped(object sender, AudioSequenceEventArgs e)
    {
      EnableUserInput();

      // Resumes the timer that OnUnitTestSpeakerPressed paused while the question replayed.
      if (CheckButtonFlashTimer.IsPaused)
        CheckButtonFlashTimer.Resume();
    }

    void OptionPressed(object sender, PressEventArgs e)
    {
      var option = (ISprite)sender;

      // The first press plays the submit prompt once; every other press sets the click-here clip
      // as the last instruction instead.
      if (_clickHereToSubmit != null && !_havePressedAnswer)
      {
        AudioManager.PlayInstruction(_clickHereToSubmit);
        _havePressedAnswer = true;
      }
      else
      {
        AudioManager.SetLastInstruction(_clickHereAudio);
      }

      SingleSelectionAnswerPressed(option, e);
    }

    public override void OnUnitTestSpeakerPressed(object sender, PressEventArgs e)
    {
      // Replaying the question stops any check-button flashing and pauses its timer;
      // QuestionAudioStopped resumes the timer.
      AudioManager.Play(QuestionAudio);

      if (CheckButton.IsFlashing)
        CheckButton.StopFlashing();
      if (CheckButtonFlashTimer.IsPlaying)
        CheckButtonFlashTimer.Pause();
    }

    void ClickHereAudioStarted(object sender, AudioEventArgs e)
    {
      CheckButton.StartFlashing();
    }
    void ClickHereAudioStopped(object sender, AudioEventArgs e)
    {
      CheckButton.StopFlashing();
    }

    public override void Play()
    {
      // A first-time question plays the long sequence and sets the shorter QuestionAudio as the
      // last instruction.
      if (IsFirstTime)
      {
        AudioManager.Play(FirstTimeQuestionAudio);
        AudioManager.SetLastInstruction(QuestionAudio);
      }
      else
      {
        AudioManager.PlayInstruction(QuestionAudio);
      }
      // Subscribed after playback starts, and on every Play call.
      QuestionAudio.Stopped += QuestionAudioStopped;
    }

    public override void Dispose()
    {
      // Mirrors SetUp: the first-time clip handlers exist only when IsFirstTime, and the submit
      // clip's handlers only when it was created.
      if (IsFirstTime)
      {
        _beginningAudio.Started -= BeginningAudioStarted;
        _beginningAudio.Stopped -= BeginningAudioStopped;
        _middleAudio.Started -= MiddleAudioStarted;
        _middleAudio.Stopped -= MiddleAudioStopped;
        _endAudio.Started -= EndAudioStarted;
        _endAudio.Stopped -= EndAudioStopped;
      }
      foreach (var option in Options)
      {
        option.Pressed -= OptionPressed;
      }
      QuestionAudio.Stopped -= QuestionAudioStopped;
      _clickHereAudio.Started -= ClickHereAudioStarted;
      _clickHereAudio.Stopped -= ClickHereAudioStopped;

      if (_clickHereToSubmit != null)
      {
        _clickHereToSubmit.Started -= ClickHereAudioStarted;
        _clickHereToSubmit.Stopped -= ClickHereAudioStopped;
      }

      base.Dispose();
    }
    #endregion
  }
}
