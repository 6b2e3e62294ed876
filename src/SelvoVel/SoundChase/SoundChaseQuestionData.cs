/*
 * Holds one word's question data and, once Initialize runs, the activity-created audio, graphic
 * and text objects for it. Pressing the illustration plays its audio. The audio's start and stop
 * events show and hide either the supplied highlight graphic or the illustration's own highlight.
 * CleanUp detaches those handlers and disposes the illustration and its audio, so it relies on
 * Initialize having run first.
 */
using System.Collections.Generic;
using ValneRex.Enum;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.SoundChase
{
    public class SoundChaseQuestionData
    {
        /// <summary>
        /// Creates every asset in Initialize and supplies the audio manager used on press.
        /// </summary>
        private readonly Activity _activity;
        // Filepath: "phseg_"+Word plus the narrator suffix
        public IAudio IllustrationAudio { get; private set; }
        // Intialzed to filepath: "phseg_"+Word Ex: phseg_baby
        public IGraphic Illustration { get; private set; }
        /// <summary>
        /// Optional overlay toggled while the illustration audio plays; when null, the illustration
        /// itself is highlighted instead.
        /// </summary>
        public IGraphic Highlight { get; private set; }
        public int QuestionNum { get; set; }

        public string Word { get; set; }

        /// <summary>
        /// Set from the caller; the data provider passes the length of the word's sound list.
        /// </summary>
        public int SoundCount { get; set; }
        // Ex: ["b", "e", "b", "eeE"]
        public List<string> PhonemeSegmentation { get; set; }
        public List<IAudio> PhonemeSegmentationAudio { get; private set; }
        public List<IText> PhonemeSegmentationText { get; private set; }
        public bool AnsweredIncorrectly { get; set; }
        // list of audio names
        public List<string> PhonemeSegmentationSounds { get; private set; }

        /// <summary>
        /// Constructor stores data necessary to play task quesiton
        /// </summary>
        /// <param name="questionNum"></param>
        /// <param name="word"></param>
        /// <param name="soundCount"></param>
        /// <param name="phonemeSegmentation"></param>
        /// <param name="phonemeSegmentationSounds"></param>
        /// <param name="act"></param>
        public SoundChaseQuestionData(int questionNum, string word, int soundCount, List<string> phonemeSegmentation, List<string> phonemeSegmentationSounds, Activity act)
        {
            QuestionNum = questionNum;
            Word = word;
            SoundCount = soundCount;
            PhonemeSegmentation = phonemeSegmentation;
            _activity = act;
            PhonemeSegmentationSounds = phonemeSegmentationSounds;
        }


        /// <summary>
        /// Initialize Illustration, IllustrationAudio, and loads phonem segmentation audio/text.
        /// </summary>
        public void Initialize(IGraphic highlight = null)
        {
            Highlight = highlight;
            // The audio name keeps Word's casing while the graphic name lowercases it, so "Baby"
            // gives audio "phseg_Baby_Robin" and graphic "phseg_baby".
            var illustrationAudioName = "phseg_" + Word + "_Robin";
            IllustrationAudio = _activity.InitializeAudio(illustrationAudioName, AudioType.Effect, AudioRequirement.Optional, true);
            IllustrationAudio.Started += IllustrationAudio_Started;
            IllustrationAudio.Stopped += IllustrationAudio_Stopped;

            Illustration = _activity.InitializeGraphic("phseg_" + Word.ToLower());
            Illustration.Pressed += Illustration_Pressed;
            ((ISprite)Illustration).Enable();

            PhonemeSegmentationAudio = new List<IAudio>();

            // Counts over PhonemeSegmentation but indexes PhonemeSegmentationSounds, so the sounds
            // list must be at least as long or this throws ArgumentOutOfRangeException.
            for (int i = 0; i < PhonemeSegmentation.Count; i++)
            {
                PhonemeSegmentationAudio.Add(_activity.InitializeAudio(PhonemeSegmentationSounds[i], AudioType.Effect, AudioRequirement.Optional, true));
            };

            PhonemeSegmentationText = new List<IText>();

            for (int i = 0 ;i < PhonemeSegmentation.Count; i++)
            {
                // One text per segment in segment order, so index i pairs with the audio at index
                // i.
                PhonemeSegmentationText.Add(_activity.InitializeText(PhonemeSegmentation[i]));
                PhonemeSegmentationText[i].FontSize = 50;
            }

        }
        public void CleanUp()
        {
            // If Initialize has not run, IllustrationAudio is null and this throws
            // NullReferenceException.
            IllustrationAudio.Started -= IllustrationAudio_Started;
            IllustrationAudio.Stopped -= IllustrationAudio_Stopped;
            IllustrationAudio.Dispose();

            Illustration.Pressed -= Illustration_Pressed;
            Illustration.Dispose();
        }

        private void IllustrationAudio_Stopped(object sender, AudioEventArgs e)
        {
            // Highlight takes precedence; the illustration is touched only when no overlay was
            // given.
            if (Highlight != null)
                Highlight.Visible = false;
            else if (Illustration != null)
                Illustration.Unhighlight();
        }

        private void IllustrationAudio_Started(object sender, AudioEventArgs e)
        {
            if (Highlight != null)
                Highlight.Visible = true;
            else if (Illustration != null)
                Illustration.Highlight();
        }

        /// <summary>
        /// Plays Illustration Audio when Illustration button is pressed
        /// </summary>
        private void Illustration_Pressed(object sender, System.EventArgs e)
        {
            // Skips playback if audio was never created, for example a press arriving before
            // Initialize finished.
            if (IllustrationAudio != null)
                _activity.AudioManager.Play(IllustrationAudio);
        }
    }
}
