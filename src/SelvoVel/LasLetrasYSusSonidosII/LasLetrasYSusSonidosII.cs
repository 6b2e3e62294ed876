/*
 * Builds the second Spanish letters-and-sounds activity on top of the first activity's class,
 * reusing its media set and flow. It swaps in its own data provider, audio sequences and tracing
 * graphics. InitializeUniqueAudiosAndGraphics sets _isLasLetras2 and fills the inherited audio and
 * graphic fields. Sequences created with new AudioSequence have their downloads handed to
 * StateManager.WaitFor. PrepareIncorrectFeedback builds the wrong-answer audio at the moment of
 * the click, because it names the distractor button that was pressed.
 */
using SelvoVel.LasLetrasYSusSonidos;
using SelvoVel.LetterShapesAndSounds;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.LasLetrasYSusSonidosII {
  [ProductFeature(Product.Espanol)]
  [ActivityVisibility(ReleaseLevel.Live, ReleaseVisibility.Featured)]
  public class LasLetrasYSusSonidosII : LasLetrasYSusSonidos.LasLetrasYSusSonidos {

    public LasLetrasYSusSonidosII(ActivityDependencies dependencies)
      : base(dependencies) {

      // Adds the first activity's media set and hands the load to StateManager.WaitFor, so the
      // clip and graphic names used below can come from that set.
      StateManager.WaitFor(AddMediaFromAnotherMediaSet("LasLetrasYSusSonidos"));
    }

    protected override void GetDataProvider() {
      // The inherited code reads _dataProvider, which here becomes the II provider. That provider
      // adds no members of its own, so vowels and cross points behave exactly as in the first
      // activity.
      _dataProvider = new LasLetrasYSusSonidosIIDataProvider(DynamicDataProvider);
    }

    protected override void InitializeUniqueAudiosAndGraphics() {
      // This flag is set before any sequence is built in this method.
      _isLasLetras2 = true;

      // Datasets 1 and 3 join the word and the letter sound with LLYSS_16, and every other dataset
      // uses LLYSS_15. In both cases the word plays first and last.
      if (DataSet == 1 || DataSet == 3)
        _aLetterSoundAndWord = new AudioSequence(InitializeAudio("word", AudioType.Activity),
                                                 InitializeAudio("LLYSS_16", AudioType.Vocabulary),
                                                 InitializeAudio("letterSound", AudioType.Activity),
                                                 InitializeAudio("word", AudioType.Activity));

      else
        _aLetterSoundAndWord = new AudioSequence(InitializeAudio("word", AudioType.Activity),
                                                 InitializeAudio("LLYSS_15", AudioType.Vocabulary),
                                                 InitializeAudio("letterSound", AudioType.Activity),
                                                 InitializeAudio("word", AudioType.Activity));

      // Sequences created with new AudioSequence are downloaded explicitly. Those from
      // InitializeAudioSequence get no such call in this method.
      StateManager.WaitFor(_aLetterSoundAndWord.Download());

      _aLetterAndSound = new AudioSequence();
      _aLetterAndSound.Audios.Add(InitializeAudio("letter", AudioType.Activity));
      // _isCapitalDataSet must already be set here. For capital datasets the sequence is letter,
      // mayuscula, letterSound; for all others it is only letter and letterSound.
      if (_isCapitalDataSet)
        _aLetterAndSound.Audios.Add(InitializeAudio("mayuscula", AudioType.Vocabulary));
      _aLetterAndSound.Audios.Add(InitializeAudio("letterSound", AudioType.Activity));

      StateManager.WaitFor(_aLetterAndSound.Download());

      // Unlike the neighbouring new AudioSequence instances, this one is not passed to Download in
      // this method.
      _tracingIntroduction = new AudioSequence(InitializeAudio("LLYSS_17", AudioType.Vocabulary),
                                                InitializeAudio("letterNameUp", AudioType.Activity));
      _aLetterCapital = InitializeAudioSequence(InitializeAudio("LLYSS_vamos_esp", AudioType.Vocabulary),
                                                InitializeAudio("LLYSS_la_suena_esp", AudioType.Vocabulary));
      _aSayLetterCapital = InitializeAudioSequence(InitializeAudio("letterSound", AudioType.Activity),
                                                   InitializeAudio("LLYSS_5", AudioType.Vocabulary),
                                                   InitializeAudio("letterSound", AudioType.Activity));
      // Both fields refer to the same sequence instance, so they always play the same three clips.
      _aSayLetter = _aSayLetterCapital;
      _aLSAS_2 = InitializeAudioSequence(InitializeAudio("teAcuerdas", AudioType.Vocabulary),
                                         InitializeAudio("letterNameDown", AudioType.Activity),
                                         InitializeAudio("mayusculaQuestion", AudioType.Vocabulary));
      _aLSAS_3 = InitializeAudioSequence("LLYSS_2");
      _aLSAS_4 = InitializeAudioSequence(InitializeAudio("laLetra", AudioType.Vocabulary),
                                         InitializeAudio("letter", AudioType.Activity),
                                         InitializeAudio("minuscula", AudioType.Vocabulary),
                                         InitializeAudio("LLYSS_3", AudioType.Vocabulary),
                                         InitializeAudio("letter", AudioType.Activity),
                                         InitializeAudio("mayuscula", AudioType.Vocabulary),
                                         InitializeAudio("letterSound", AudioType.Activity));
      _aLSAS_5 = InitializeAudioSequence(InitializeAudio("LLYSS_4", AudioType.Vocabulary));
      _aLSAS_6 = InitializeAudioSequence("LLYSS_6");

      _aLSAS_9 = new AudioSequence(InitializeAudio("LLYSS_dedo_esp", AudioType.Vocabulary));
      StateManager.WaitFor(_aLSAS_9.Download());

      _aLSAS_10 = new AudioSequence(InitializeAudio("LLYSS_traza_esp", AudioType.Vocabulary));
      StateManager.WaitFor(_aLSAS_10.Download());

      _aLSAS_12 = new AudioSequence(InitializeAudio("letterSound", AudioType.Activity),
                                    InitializeAudio("word", AudioType.Activity));
      StateManager.WaitFor(_aLSAS_12.Download());

      _aLSAS_14 = new AudioSequence(InitializeAudio("LLYSS_11", AudioType.Vocabulary),
                                    InitializeAudio("letterSound", AudioType.Activity));
      StateManager.WaitFor(_aLSAS_14.Download());

      // Holds the same two clips as _aLSAS_14 but as a separate instance with its own download.
      _aLSAS_16 = new AudioSequence(InitializeAudio("LLYSS_11", AudioType.Vocabulary),
                                    InitializeAudio("letterSound", AudioType.Activity));
      StateManager.WaitFor(_aLSAS_16.Download());

      _aLSAS_17 = InitializeAudioSequence("LLYSS_13");
      _aLSAS_18 = InitializeAudioSequence("LLYSS_14");

      _aCorrectLetterSequence = new AudioSequence(InitializeAudio("letter", AudioType.Activity),
                                                  InitializeAudio("letterSound", AudioType.Activity));
      StateManager.WaitFor(_aCorrectLetterSequence.Download());

      _gBackground5 = InitializeGraphic("tracingBackground");
      _gLetterHi = InitializeGraphic("letterHi");
      _gFirstLetterHi = InitializeGraphic("smallLetterHi");
    }

    protected override void PrepareIncorrectFeedback() {
      // The clip name depends on the clicked button, so _gClickedButton must be set before this
      // runs. For example, a buttonNum of 2 loads "distractorLetter2" after the incorrect prompt.
      _aLSAS_15 = new AudioSequence(InitializeAudio("LLYSS_incorrect_esp", AudioType.Vocabulary),
                                    InitializeAudio("distractorLetter" + _gClickedButton.Vars["buttonNum"], AudioType.Activity));
      StateManager.WaitFor(_aLSAS_15.Download());
    }
  }
}
