/*
 * Runs a word-identification question by reusing the letters-from-sound player with word-specific
 * changes. It turns off the original click-the-letter prompt, loads a click-the-word clip into the
 * same field, and makes the speaker replay only the last clip of the question audio. It also
 * returns fixed values of 750 and 15000 for the gap and timeout intervals.
 */
using System.Collections.Generic;
using System.Linq;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
  class IdentifyWordsPlayer : IdentifyLettersFromSoundPlayer
  {
    #region constructor

    public IdentifyWordsPlayer(QuestionPlayerDependencies dependencies)
      : base(dependencies)
    {
      _useOriginalClickTheLetter = false;
    }

    #endregion

    #region overrides

    public override WaitEvent[] Initialize()
    {
      List<WaitEvent> _waitEvents = new List<WaitEvent>(base.Initialize());

      // Assigned after the base wait events are collected, so this download is appended last.
      _clickTheLetter = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickword_audio", GetAudioTypeByAudioName("PPT_instruction_clickword_audio"), AudioRequirement.Mandatory);
      _waitEvents.Add(_clickTheLetter.Download());
      return _waitEvents.ToArray();
    }

    public override void OnUnitTestSpeakerPressed(object sender, PressEventArgs e)
    {
      // Wraps only the final clip of QuestionAudio in a new sequence instead of replaying the
      // whole prompt.
      AudioManager.Play(new AudioSequence(QuestionAudio.Audios.Last()));
    }

    protected override int LetterGapInterval
    {
      get
      {
        return 750;
      }
    }

    protected override int TimeoutInterval
    {
      get
      {
        return 15000;
      }
    }
    
    #endregion
  }
}
