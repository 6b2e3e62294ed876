/*
 * Runs one test question in which the learner counts the sounds in a spoken word by picking one of
 * a row of numbered circles. Initialize builds the audio clips and one normal and one highlighted
 * circle per option, returning their download waits. SetUp must run after Initialize: it lays out
 * the circles, pairs each circle with its highlight and hooks the audio events. Play then starts
 * the question audio, the audio handlers lock and unlock input, and the press handlers turn a
 * chosen circle into a highlighted count and decide whether the check button is enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal class SyllableCountPlayer : TestQuestionPlayer
    {
        private List<IGraphic> _circlesGraphics;
        private List<IGraphic> _circleHighlights;

        private AudioSequence _questionAudio;
        private IAudio _clickForEachSoundAudio;
        private IAudio _clickHereSubmitAnswerAudio;
        private IAudio _howManySoundsInWordAudio;
        private IAudio _targetWordAudio;
        private IAudio _clickHereAudio;
        private IAudio _boopSFX;

        public SyllableCountPlayer(QuestionPlayerDependencies dependencies, bool useUnitTestLayout = false) : base(dependencies, useUnitTestLayout)
        {
            // The speaker icon is set up for post-unit tests, or whenever the caller forces the
            // unit-test layout.
            SetUpUnitTestIcon = TestType == TestType.PostUnitTest || useUnitTestLayout;
            AllowsMultipleCorrects = true;
            // Options are not shuffled, so circle i keeps position i, which the left-to-right
            // count highlighting in MultipleSelectionAnswerPressed relies on.
            ShouldRandomize = false;
        }

        public override WaitEvent[] Initialize()
        {
            var sceneReady = base.Initialize();
            var downloadEvents = new List<DownloadWaitEvent>();

            _questionAudio = new AudioSequence();
            _clickForEachSoundAudio = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_instruction_clickcirclesound_audio",
                GetAudioTypeByAudioName("PPT_instruction_clickcirclesound_audio"),
                AudioRequirement.Required);

            // Only on the first visit do the "click a circle for each sound" and "click submit"
            // clips play ahead of the question; later visits start at "how many sounds".
            if (IsFirstTime)
            {
                _clickHereSubmitAnswerAudio = Factory.AudioFactory.Create(
                    MediaSet,
                    "PPT_instruction_clicksubmit_audio",
                    GetAudioTypeByAudioName("PPT_instruction_clicksubmit_audio"),
                    AudioRequirement.Required);

                _questionAudio.Audios.Add(_clickForEachSoundAudio);
                _questionAudio.Audios.Add(_clickHereSubmitAnswerAudio);
            }

            _howManySoundsInWordAudio = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_instruction_howmanysounds_audio",
                GetAudioTypeByAudioName("PPT_instruction_howmanysounds_audio"),
                AudioRequirement.Required);

            // The target word is the second audio name in the question's media items, so the data
            // must list at least two audio names.
            _targetWordAudio = Factory.AudioFactory.Create(
                MediaSet,
                Data.MediaItems.GetAudioNames().ToList()[1],
                GetAudioTypeByAudioName(Data.MediaItems.GetAudioNames().ToList()[1]),
                AudioRequirement.Required);

            _questionAudio.Audios.Add(_howManySoundsInWordAudio);
            _questionAudio.Audios.Add(_targetWordAudio);

            _clickHereAudio = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_instruction_clickhere_audio",
                GetAudioTypeByAudioName("PPT_instruction_clickhere_audio"),
                AudioRequirement.Required);

            _boopSFX = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_Boop_SFX",
                AudioType.Effect,
                AudioRequirement.Required);

            // Every sound this question plays is queued for download here; the scene waits on them
            // before it is ready.
            downloadEvents.Add(_clickForEachSoundAudio.Download());
            if (IsFirstTime)
            {
                downloadEvents.Add(_clickHereSubmitAnswerAudio.Download());
            }
            downloadEvents.Add(_howManySoundsInWordAudio.Download());
            downloadEvents.Add(_clickHereAudio.Download());
            downloadEvents.Add(_targetWordAudio.Download());
            downloadEvents.Add(_boopSFX.Download());

            _circlesGraphics = new List<IGraphic>();
            _circleHighlights = new List<IGraphic>();

            // One circle per test option, labelled 1 to n; the number text is created on both the
            // normal and the highlighted sprite so the label shows in either state.
            for (var i = 0; i < Data.TestQuestionTestOptions.Count; i++)
            {
                var circleGraphic = Factory.GraphicFactory.Create(MediaSet, "PPT_phonics_button");
                var circleHighlight = Factory.GraphicFactory.Create(MediaSet, "PPT_phonics_button_hi");

                var circleNumber = Factory.TextFactory.Create((i + 1).ToString(), circleGraphic);
                circleNumber.CenterOnParent();

                var circleNumberHighlight = Factory.TextFactory.Create((i + 1).ToString(), circleHighlight);
                circleNumberHighlight.CenterOnParent();

                _circlesGraphics.Add(circleGraphic);
                _circleHighlights.Add(circleHighlight);

                QuestionDisposables.Add(circleGraphic);
                QuestionDisposables.Add(circleHighlight);

                downloadEvents.Add(circleGraphic.Download());
                downloadEvents.Add(circleHighlight.Download());
            }

            return sceneReady.Concat(downloadEvents.ToArray()).ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            const int xStart = 50;
            var x = 0;
            var index = 0;
            
            var options = new List<ISprite>();

            foreach (var o in Data.TestQuestionTestOptions)
            {
                // Each option is bound to the circle at the same position, which is why the circle
                // lists were filled in option order.
                SetSpriteProperties(o, _circlesGraphics[index], index);
                // Circles sit on one row at y 315, 100 wide with a 150 step, so three options land
                // at x 50, 200 and 350.
                _circlesGraphics[index].Location = new Point(xStart + x, 315);
                _circlesGraphics[index].Resize(100, 100);
                _circleHighlights[index].Resize(100, 100);
                _circlesGraphics[index].ZIndex = 2;
                x += 150;

                _circlesGraphics[index].Pressed += CirclePressed;
                _circlesGraphics[index].Enable();
                options.Add(_circlesGraphics[index]);

                index++;
            }
            Options = options;

            // Each option gets the highlight sprite at its own index, relying on Options and
            // _circleHighlights sharing the same order.
            for (var i = 0; i < Options.Count; i++)
            {
                var option = (IGraphic)Options[i];
                option.HighlightSprite = _circleHighlights[i];
            }
            _clickForEachSoundAudio.Started += ClickForEachSoundStarted;
            _clickForEachSoundAudio.Stopped += ClickForEachSoundAudioOnStopped;

            if (IsFirstTime)
            {
                _clickHereSubmitAnswerAudio.Started += ClickHereSubmitAnswerStarted;
                _clickHereSubmitAnswerAudio.Stopped += ClickHereSubmitAnswerStopped;
            }

            _targetWordAudio.Stopped += TargetWordStopped;
            _clickHereAudio.Started += ClickHereStarted;
            _clickHereAudio.Stopped += ClickHereStopped;

            // Until a count is chosen, replaying the instruction repeats "how many sounds"
            // followed by the target word.
            var lastInstruction = new AudioSequence(new IAudio[] { _howManySoundsInWordAudio, _targetWordAudio });
            AudioManager.SetLastInstruction(lastInstruction);
        }
        
        #region Audio Event Handlers

        /// <summary>
        /// Input stays off from the start of this clip until the target word finishes, and all
        /// circles light up to point them out while it plays.
        /// </summary>
        private void ClickForEachSoundStarted(object sender, AudioEventArgs e)
        {
            DisableUserInput();
            foreach (var circle in _circlesGraphics)
            {
                circle.Highlight();
            }
        }

        private void ClickForEachSoundAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            foreach (var circle in _circlesGraphics)
            {
                circle.Unhighlight();
            }
        }

        private void ClickHereSubmitAnswerStarted(object sender, AudioEventArgs e)
        {
            CheckButton.Highlight();
        }

        private void ClickHereSubmitAnswerStopped(object sender, AudioEventArgs e)
        {
            CheckButton.Unhighlight();
        }

        /// <summary>
        /// The target word is the last clip of the question audio, so input returns only after the
        /// whole prompt has played.
        /// </summary>
        private void TargetWordStopped(object sender, AudioEventArgs e)
        {
            EnableUserInput();
        }

        /// <summary>
        /// The check button flashes only while the "click here" clip plays, which becomes the
        /// replayable instruction once a count is chosen.
        /// </summary>
        private void ClickHereStarted(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.StartFlashing();
        }

        private void ClickHereStopped(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.StopFlashing();
        }

        #endregion

        private void CirclePressed(object sender, PressEventArgs e)
        {
            AudioManager.Play(_boopSFX);

            // The first circle's highlight state stands in for "a count is selected", because any
            // selection lights circles from the first up to the pressed one.
            if (_circlesGraphics.First().IsHighlighted)
            {
                AudioManager.SetLastInstruction(_clickHereAudio);
                CheckButton.Enable();
            }
            else
            {
                // With nothing selected, the replay goes back to the click-each-sound instruction
                // plus the word, and the check button is turned off.
                var lastInstruction = new AudioSequence(new IAudio[] { _clickForEachSoundAudio, _targetWordAudio });
                AudioManager.SetLastInstruction(lastInstruction);
                CheckButton.Disable();
            }
        }

        /// <summary>
        /// The unit-test speaker replays only the target word, not the instructions.
        /// </summary>
        public override void OnUnitTestSpeakerPressed(object sender, PressEventArgs e)
        {
            AudioManager.Play(_targetWordAudio);
        }

        /// <summary>
        /// Turns the pressed circle into a count: only the pressed option may stay selected, and if
        /// one is selected the circles up to and including it are lit. For example, pressing circle
        /// 3 of 5 lights circles 1 to 3 and darkens 4 and 5; if no option is left selected, every
        /// circle is darkened.
        /// </summary>
        protected override void MultipleSelectionAnswerPressed(object sender, PressEventArgs e)
        {
            base.MultipleSelectionAnswerPressed(sender, e);

            var index = -1;
            var circle = sender as IHighlightable;
            // A sender that cannot be highlighted leaves all state untouched.
            if (circle == null)
            {
                return;
            }
            var circleSprite = sender as ISprite;
            // If the sender is not a sprite, index stays -1, which the final assertion flags in
            // debug builds.
            if (circleSprite != null)
                index = (int) circleSprite.Vars["Index"];

            foreach (var option in Options.Where(option => (int) option.Vars["Index"] != index))
            {
                option.Vars["Selected"] = false;
            }

            if (Options.Count(option => (bool) option.Vars["Selected"]) == 0)
            {
                var circles = Options.Select(option => option as IHighlightable).ToList();
                foreach (var c in circles)
                {
                    c.Unhighlight();
                }
            }
            else
            {
                for (var i = 0; i <= index; i++)
                {
                    ((IHighlightable)Options[i]).Highlight();
                }
                for (var i = index + 1; i < Options.Count; i++)
                {
                    ((IHighlightable)Options[i]).Unhighlight();
                }
            }

            // In debug builds these check that at most one option is selected and that the pressed
            // index is a valid position.
            Debug.Assert(Options.Count(opt => (bool) opt.Vars["Selected"]) <= 1);
            Debug.Assert(Options.Count > index);
            Debug.Assert(index != -1);
        }

        public override void Play()
        {
            base.Play();

            // Plays the sequence built in Initialize, whose contents depend on whether this is the
            // first visit.
            AudioManager.Play(_questionAudio);
        }

        public override void Dispose()
        {
            foreach (var circle in _circlesGraphics)
            {
                circle.Pressed -= CirclePressed;
            }
            _clickForEachSoundAudio.Started -= ClickForEachSoundStarted;
            _clickForEachSoundAudio.Stopped -= ClickForEachSoundAudioOnStopped;

            // The submit clip exists and was hooked only on the first visit, so it is unhooked
            // under the same condition.
            if (IsFirstTime)
            {
                _clickHereSubmitAnswerAudio.Started -= ClickHereSubmitAnswerStarted;
                _clickHereSubmitAnswerAudio.Stopped -= ClickHereSubmitAnswerStopped;
            }

            _targetWordAudio.Stopped -= TargetWordStopped;
            _clickHereAudio.Started -= ClickHereStarted;
            _clickHereAudio.Stopped -= ClickHereStopped;

            base.Dispose();
        }
    }
}
