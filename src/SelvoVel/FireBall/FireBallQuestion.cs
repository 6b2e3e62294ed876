using ValneRex.Sprites;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Enum;

using System.Collections.Generic;
using ValneRex.Event;

namespace SelvoVel.FireBall
{
    /// <summary>
    /// One question: a target word, its distractor words and the spoken recording for each, all
    /// created in the given media set.
    /// </summary>
    public class FireBallQuestion : IDownloadable
    {
        /// <summary>
        /// Initializes the question class, retrieving the correct IAFs from the audioFactory and textFactory
        /// </summary>
        /// <param name="audioFactory">Factory that will retrieve the IAF from the mediaSet</param>
        /// <param name="textFactory">Factory that will create a new IText from a string</param>
        /// <param name="mediaSet">The set handling the text and audio resources loading and downloading </param>
        /// <param name="target">The word that belongs to the correct answer</param>
        /// <param name="wordPart">What part of the target word has to be selected by the child.</param>
        /// <param name="distractors">List of words that are incorrect</param>
        /// <param name="targetAudioSlow">If true, read slow recording of target word</param>
        /// <param name="distractorAudioSlow">If true, read slow recording of all distractor words</param>
        public FireBallQuestion(IAudioFactory audioFactory, ITextFactory textFactory, IMediaSet mediaSet, 
            string target, string wordPart, List<string> distractors, bool targetAudioSlow = false, bool distractorAudioSlow = false)
        {
            // Trimming has to happen before the audio names and underline tags are built, or
            // padding from the data would end up in both.
            target = target.Trim();
            wordPart = wordPart.Trim();

            // Audio names follow "WBA_" + word + "_vinny", with "_slow" before "_vinny" for the
            // slow recording, e.g. "cat" gives "WBA_cat_vinny" or "WBA_cat_slow_vinny".
            this.TargetWordAudio = (targetAudioSlow) ? audioFactory.Create(mediaSet, "WBA_" + target + "_slow_vinny", AudioType.IAF, AudioRequirement.Required) :
                audioFactory.Create(mediaSet, "WBA_" + target + "_vinny", AudioType.IAF, AudioRequirement.Required);
            this.TargetWord = textFactory.Create(target);

            this.DistractorWords = new List<IText>();
            this.DistractorWordAudios = new List<IAudio>();

            // The word part must occur in the target, ignoring case; if it does not, IndexOf
            // returns -1 and Substring throws.
            var uiDecor = target.Substring(0, target.ToLower().IndexOf(wordPart.ToLower()));
            // Only the first match is underlined, and the inserted wordPart keeps the dataset's
            // casing. For example, target "Shop" with part "sh" gives "<u>sh</u>op".
            this.TargettWordWithUnderlineTags = uiDecor + "<u>" + wordPart + "</u>" +
                target.Substring(target.ToLower().IndexOf(wordPart.ToLower()) + wordPart.Length);

            foreach (string distractor in distractors)
            {
                string word = distractor.Trim();
                this.DistractorWords.Add(textFactory.Create(word));
                this.DistractorWordAudios.Add((distractorAudioSlow) ? audioFactory.Create(mediaSet, "WBA_" + word + "_slow_vinny", AudioType.IAF, AudioRequirement.Required) :
                    audioFactory.Create(mediaSet, "WBA_" + word + "_vinny", AudioType.IAF, AudioRequirement.Required));
            }
        }

        /// <summary>
        /// Returns one wait event per word, distractors first and the target last, so callers can
        /// wait for all of them.
        /// </summary>
        public WaitEvent[] FadeOut(float milliseconds)
        {
            List<WaitEvent> fadeEvents = new List<WaitEvent>();

            foreach(IText text in this.DistractorWords)
            {
                fadeEvents.Add(text.FadeOut(milliseconds));
            }

            fadeEvents.Add(this.TargetWord.FadeOut(milliseconds));

            return fadeEvents.ToArray();
        }

        public WaitEvent[] FadeIn(float milliseconds)
        {
            List<WaitEvent> fadeEvents = new List<WaitEvent>();

            foreach (IText text in this.DistractorWords)
            {
                fadeEvents.Add(text.FadeIn(milliseconds));
            }

            fadeEvents.Add(this.TargetWord.FadeIn(milliseconds));

            return fadeEvents.ToArray();
        }

        private bool _visible;
        /// <summary>
        /// Setting this shows or hides the target and every distractor together; the getter only
        /// returns the last value set.
        /// </summary>
        public bool Visible 
        {
            get
            {
                return this._visible;
            }
            set
            {
                this._visible = value;
                this.TargetWord.Visible = this._visible;

                foreach (IText word in this.DistractorWords)
                    word.Visible = this._visible;
            }
        }

        #region IDownloadableProperties
        /// <summary>
        /// True only when the target audio, the slow target audio if set and every distractor audio
        /// have all downloaded.
        /// </summary>
        public bool IsDownloaded 
        {
            get
            {
                bool isDownloaded = true;
                isDownloaded &= this.TargetWordAudio.IsDownloaded;

                // This property is never assigned in the constructor, so it stays null and the
                // check is skipped.
                if (this.TargetWordAudioSlow != null)
                    isDownloaded &= this.TargetWordAudioSlow.IsDownloaded;

                foreach (IAudio audio in this.DistractorWordAudios)
                    isDownloaded &= audio.IsDownloaded;

                return isDownloaded;
            }
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public ValneRex.Media.IMediaElementLoader MediaElementLoader
        {
            get { return null; }
        }
        #endregion

        public IAudio TargetWordAudio { get; private set; }
        public IAudio TargetWordAudioSlow { get; private set; }
        public List<IAudio> DistractorWordAudios { get; private set; }

        public IText TargetWord { get; private set; }
        public List<IText> DistractorWords { get; private set; }
        public string TargettWordWithUnderlineTags { get; private set; }

        public IText IncorrectWordSelected { get; set; }
        public IAudio IncorrectWordAudio { get; set; }
    }
}
