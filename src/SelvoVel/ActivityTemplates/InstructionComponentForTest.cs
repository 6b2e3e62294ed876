/*
 * Subclasses the instruction component so tests can reach its protected state and drive it without
 * real media. The constructor passes every dependency straight to the base class. The four
 * download overrides return a null WaitEvent while SkipMediaDownloads is true, and otherwise defer
 * to the base behaviour. Test_ActivateButton simulates a press on the hitbox.
 */
using System.Collections.Generic;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Framework;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.Factory;
using ValneRex.Manager;
namespace SelvoVel.ActivityTemplates
{
    public class InstructionComponentForTest : InstructionComponent, IInstructionComponentForTest
    {
        /// <summary>
        /// While true, animation, graphic, video and audio downloads all return null instead of
        /// calling the base download, so no media request is made.
        /// </summary>
        public bool SkipMediaDownloads { get; set; } = false;
        public bool MovedGraphic { get; set; } = false;

        public InstructionComponentForTest(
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
        /// Exposes the base class's own dictionary object, not a copy, so changes made through it
        /// reach the component.
        /// </summary>
        public Dictionary<string, IText> Test_Texts => _texts;

        public Dictionary<string, AudioSequence> Test_Audios => _audioSequences;

        public IRectangleSprite Test_Hitbox => Hitbox;

        public Dictionary<string, IGraphic> Test_Graphics => _graphics;

        #region Disable Downloads
        /// <summary>
        /// A null result replaces the base WaitEvent whenever downloads are skipped.
        /// </summary>
        protected override WaitEvent DownloadAnimation(IAnimation animation) { return SkipMediaDownloads ? null : base.DownloadAnimation(animation); }
        protected override WaitEvent DownloadGraphic(IGraphic graphic) { return SkipMediaDownloads ? null : base.DownloadGraphic(graphic); }
        protected override WaitEvent DownloadVideo(IVideo video) { return SkipMediaDownloads ? null : base.DownloadVideo(video); }
        protected override WaitEvent DownloadAudio(IAudio audio) { return SkipMediaDownloads ? null : base.DownloadAudio(audio); }
        #endregion Disable Downloads

        /// <summary>
        /// Does nothing when no hitbox exists; otherwise it raises the same pressed event a real
        /// press would, using the hitbox as sender.
        /// </summary>
        public void Test_ActivateButton()
        {
            if (Hitbox != null)
                Hitbox.FirePressed(Hitbox, new PressEventArgs());
        }

        /// <summary>
        /// Shows the wait event left by the last action, such as playback started by an action
        /// method, so a test can check whether the action is waiting.
        /// </summary>
        public WaitEvent Test_ActionWaitEvent => _waitEvent;

        public IDateTime Test_DateTime => DateTime;
    }
}
