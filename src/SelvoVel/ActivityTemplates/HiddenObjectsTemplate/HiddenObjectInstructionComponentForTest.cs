/*
 * Exposes the hidden-object instruction component's protected state to tests, with a way to
 * simulate a press. The constructor passes every argument through unchanged. The properties return
 * the component's own graphic, text and audio dictionaries, its hitbox, action wait event and
 * clock, and the audio manager's last instruction audio. Because these are references rather than
 * copies, a test sees and can change live state.
 */
using System;
using System.Collections.Generic;
using ValneRex;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using QuaviTix;

namespace SelvoVel.ActivityTemplates.HiddenObjectsTemplate
{
    public class HiddenObjectInstructionComponentForTest : HiddenObjectInstructionComponent,
        IHiddenObjectInstructionComponentForTest
    {
        public HiddenObjectInstructionComponentForTest(GameObjectBase gameObjectBase,
            InstructionSet instructionSet,
            int percentCorrect, IMediaSet mediaSet,
            IGraphicFactory graphicFactory,
            IVideoFactory videoFactory, 
            IAudioFactory audioFactory,
            IAudioManager audioManager,
            IRectangleFactory rectangleFactory, 
            ITextFactory textFactory,
            IDateTime dateTime,
            IEnumerable<ISprite> reviewSprites,
            IEnumerable<bool> correctObjects,
            IAnimationFactory animationFactory,
            IActivityTimerFactory activityTimerFactory)
            : base(gameObjectBase, instructionSet, percentCorrect, mediaSet, graphicFactory, videoFactory, audioFactory, audioManager, rectangleFactory, textFactory, dateTime, reviewSprites, correctObjects, animationFactory, activityTimerFactory)
        {
        }

        public AudioSequence LastInstructionAudio
        {
            // Asks the audio manager at each read, so the value reflects whatever instruction
            // audio was queued last.
            get { return AudioManager.GetLastInstruction(); }
        }

        public bool SkipMediaDownloads { get; set; }

        public Dictionary<string, IGraphic> Test_Graphics
        {
            get { return _graphics; }
        }

        public Dictionary<string, IText> Test_Texts
        {
            get { return _texts; }
        }

        public Dictionary<string, AudioSequence> Test_Audios
        {
            get { return _audioSequences; }
        }

        public IRectangleSprite Test_Hitbox
        {
            get { return Hitbox; }
        }

        public void Test_ActivateButton()
        {
            // With no hitbox the simulated press does nothing and raises no error.
            if (Hitbox != null)
            {
                var args = new PressEventArgs();
                // Fires Pressed with the hitbox as sender and fresh, empty press arguments, the
                // same path a real press would take through the hitbox's handlers.
                Hitbox.FirePressed(Hitbox, args);
            }
        }

        public WaitEvent Test_ActionWaitEvent { get { return _waitEvent; }}
        public IDateTime Test_DateTime { get{ return DateTime; }}
    }
}
