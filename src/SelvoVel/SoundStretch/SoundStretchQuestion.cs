/*
 * Holds one question's media for a target word: slow audio, fast audio and a graphic, each named
 * from that word. The constructor only sets up media handles through the activity. InitializeMedia
 * must be called afterwards so the activity's state manager waits on their downloads.
 */
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.SoundStretch
{
    public class SoundStretchQuestion
    {

        private readonly Activity _activity;

        public IAudio WordSlow { get; set; }
        public IAudio WordFast { get; set; }

        public IGraphic QuestionGraphic { get; set; }

        public string TargetWord { get; set; }

        public SoundStretchQuestion(Activity activity, string targetWord)
        {

            // The slow name inserts "_slow" before the same fixed suffix that ends the fast name,
            // and the graphic name is the prefix plus the bare word.
            var wordSlowName = "phseg_" + targetWord + "_slow" + "_Alex";
            var wordFastName = "phseg_" + targetWord + "_Alex";
            var sentenceName = "phseg_" + targetWord;


            WordSlow = activity.InitializeAudio(
            wordSlowName,
            AudioType.Effect,
            AudioRequirement.Optional,
            true);

            WordFast = activity.InitializeAudio(
            wordFastName,
            AudioType.Effect,
            AudioRequirement.Optional,
            true);

            QuestionGraphic = activity.InitializeGraphic(sentenceName, null, false, true);

            // Kept so that InitializeMedia can reach the activity's state manager later.
            _activity = activity;

            TargetWord = targetWord;

        }


        /// <summary>
        /// Download anything that hasn't been downloaded, etc.
        /// </summary>
        public void InitializeMedia()
        {
            // Each Download result goes to WaitFor, which registers three waits in this order:
            // slow audio, fast audio, then graphic.
            _activity.StateManager.WaitFor(WordSlow.Download());
            _activity.StateManager.WaitFor(WordFast.Download());
            _activity.StateManager.WaitFor(QuestionGraphic.Download());
        }
    }

}
