/*
 * Test subclass of AssessmentInstructionComponent that forwards every constructor argument to the
 * base and then reads back protected state: the audio, text and graphic dictionaries, the hitbox,
 * the current wait event and the date-time source. Setting SkipMediaDownloads to true makes the
 * three download overrides return null instead of the base wait event, so tests can run without
 * fetching media. Test_ActivateButton raises the hitbox's pressed event directly.
 */
using System;
using System.Collections.Generic;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;


namespace SelvoVel.ActivityTemplates
{
    /// <summary>
    /// Assessment instruction componenet for tests, exposes various
    /// internal fields from AssessmentInstructionComponent so tests
    /// can enforce expectations
    /// </summary>
    public class AssessmentInstructionComponentForTest : AssessmentInstructionComponent, IAssessmentInstructionComponentForTest
    {
        public AssessmentInstructionComponentForTest(GameObjectBase gameObjectBase, InstructionSet instructionSet, int percentage, IMediaSet mediaSet, 
            IGraphicFactory graphicFactory, IVideoFactory videoFactory, IAudioFactory audioFactory, IAudioManager audioManager, 
            IRectangleFactory rectangleFactory, ITextFactory textFactory, IDateTime dateTime, IAnimationFactory animationFactory, IActivityTimerFactory activityTimerFactory) : 
            base(gameObjectBase, instructionSet, percentage, mediaSet, graphicFactory, videoFactory, audioFactory, audioManager, rectangleFactory, textFactory, dateTime, animationFactory, activityTimerFactory)
        {

        }

        /// <summary>
        /// Reads the last instruction audio from the audio manager rather than from this
        /// component's own fields.
        /// </summary>
        public AudioSequence LastInstructionAudio
        {
            get { return AudioManager.GetLastInstruction(); }
        }

        public Dictionary<string, AudioSequence> Test_Audios
        {
            get { return _audioSequences; }
        }

        public Dictionary<string, IText> Test_Texts
        {
            get { return _texts; }
        }

        /// <summary>
        /// False by default, so downloads go through the base class unless a test opts out.
        /// </summary>
        public bool SkipMediaDownloads { get; set; }
        public bool MovedGraphic { get; set; }

        public IRectangleSprite Test_Hitbox
        {
            get { return Hitbox; }
        }

        public Dictionary<string, IGraphic> Test_Graphics
        {
            get { return _graphics; }
        }

        protected override WaitEvent DownloadGraphic(IGraphic graphic)
        {
            return SkipMediaDownloads ? null : base.DownloadGraphic(graphic);
        }

        protected override WaitEvent DownloadVideo(IVideo video)
        {
            return SkipMediaDownloads ? null : base.DownloadVideo(video);
        }

        protected override WaitEvent DownloadAudio(IAudio audio)
        {
            return SkipMediaDownloads ? null : base.DownloadAudio(audio);
        }

        /// <summary>
        /// Does nothing when there is no hitbox; otherwise raises its pressed event with the hitbox
        /// itself as sender and new, empty event arguments.
        /// </summary>
        public void Test_ActivateButton()
        {
            if (Hitbox != null)
            {
                Hitbox.FirePressed(Hitbox, new PressEventArgs());
            }
        }

        /// <summary>
        /// Returns the current WaitEvent so tests can track the play state
        /// </summary>
        public WaitEvent Test_ActionWaitEvent
        {
            get { return _waitEvent; }
        }

        /// <summary>
        /// Gets the datetime access object.
        /// </summary>
        public IDateTime Test_DateTime
        {
            get { return DateTime; }
        }
    }
}
