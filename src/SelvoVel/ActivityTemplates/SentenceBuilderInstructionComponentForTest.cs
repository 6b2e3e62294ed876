/*
 * Test version of the sentence-builder instruction component, exposing its protected dictionaries,
 * hitbox, wait event and clock. It also reads the last instruction audio from the audio manager.
 * The constructor forwards every dependency to the base class. SkipMediaDownloads stops graphic,
 * video and audio downloads, while a press on the hitbox can be simulated.
 */
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Framework;
using System;
using System.Collections.Generic;
using ValneRex.Sprites;
using ValneRex.Manager;
using ValneRex.Factory;

namespace SelvoVel.ActivityTemplates
{
    public class SentenceBuilderInstructionComponentForTest : SentenceBuilderInstructionComponent, ISentenceBuilderInstructionComponentForTest
    {
        public SentenceBuilderInstructionComponentForTest(
            GameObjectBase gameObjectBase,
            InstructionSet instructionSet,
            int percentage,
            IMediaSet mediaSet,
            IGraphicFactory graphicFactory,
            IVideoFactory videoFactory,
            IAudioFactory audioFactory,
            IAudioManager audioManager,
            IRectangleFactory rectangleFactory,
            ITextFactory textFactory,
            IDateTime dateTime,
            IAnimationFactory animationFactory,
            IActivityTimerFactory activityTimerFactory) : base(
                gameObjectBase,
                instructionSet,
                percentage,
                mediaSet,
                graphicFactory,
                videoFactory,
                audioFactory,
                audioManager,
                rectangleFactory,
                textFactory,
                dateTime,
                animationFactory,
                activityTimerFactory)
        {

        }

        /// <summary>
        /// Only graphic, video and audio downloads check this flag; animation downloads are not
        /// overridden here, so they still go through the base class.
        /// </summary>
        public bool SkipMediaDownloads { get; set; } = false;

        /// <summary>
        /// Reads through to AudioManager on each access, so it reflects whatever instruction audio
        /// the manager last recorded.
        /// </summary>
        public AudioSequence LastInstructionAudio => AudioManager.GetLastInstruction();

        public Dictionary<string, AudioSequence> Test_Audios => _audioSequences;
        public bool MovedGraphic { get; set ; }
        public IRectangleSprite Test_Hitbox => Hitbox;

        public Dictionary<string, IGraphic> Test_Graphics => _graphics;

        public Dictionary<string, IText> Test_Texts => _texts;

        #region Disable Downloads
        /// <summary>
        /// Returns null instead of the base WaitEvent while downloads are skipped.
        /// </summary>
        protected override WaitEvent DownloadGraphic(IGraphic graphic) { return SkipMediaDownloads ? null : base.DownloadGraphic(graphic); }
        protected override WaitEvent DownloadVideo(IVideo video) { return SkipMediaDownloads ? null : base.DownloadVideo(video); }
        protected override WaitEvent DownloadAudio(IAudio audio) { return SkipMediaDownloads ? null : base.DownloadAudio(audio); }
        #endregion Disable Downloads

        /// <summary>
        /// A no-op without a hitbox; otherwise it fires the hitbox's pressed event with empty event
        /// arguments.
        /// </summary>
        public void Test_ActivateButton()
        {
            if (Hitbox != null)
                Hitbox.FirePressed(Hitbox, new PressEventArgs());

        }

        /// <summary>
        /// The wait event from the last action, which is null after ReadSentenceSoFar when the
        /// instruction does not ask to wait.
        /// </summary>
        public WaitEvent Test_ActionWaitEvent => _waitEvent;

        public IDateTime Test_DateTime => DateTime;
    }
}
