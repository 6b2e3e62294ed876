/*
 * Handles three sentence-builder instructions as actions on an assessment component. Each handler
 * casts the current instruction to its own data type and casts AssessmentComponent to
 * ISentenceBuilderComponent. If either cast fails, the handler only calls CompleteAction.
 * Otherwise it forwards the instruction's TargetID to the sentence builder, or plays the sentence
 * audio, and then calls CompleteAction. Every path ends in exactly one CompleteAction call, so an
 * instruction of the wrong type is skipped instead of stalling the sequence.
 */
using ValneRex.Enum;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Framework;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.Components;
using ValneRex.Manager;
using QuaviTix;
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Factory;

namespace SelvoVel.ActivityTemplates
{
    public class SentenceBuilderInstructionComponent : AssessmentInstructionComponent, ISentenceBuilderInstructionComponent
    {
        public SentenceBuilderInstructionComponent(
            GameObjectBase gameObjectBase,
            InstructionSet instructionSet,
            int percentCorrect,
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
                percentCorrect,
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
        /// Highlights the option named by the instruction's TargetID inside the sentence being
        /// built.
        /// </summary>
        public void HighlightOptionInSentence()
        {
            ISentenceBuilderInstructionData.HighlightOptionInSentence highlightOptionInSentence = _currentInstruction as ISentenceBuilderInstructionData.HighlightOptionInSentence;
            ISentenceBuilderComponent sentenceBuilderComponent = AssessmentComponent as ISentenceBuilderComponent;

            // Either a mismatched instruction type or a component that is not a sentence builder
            // makes this a no-op that still completes the action.
            if (highlightOptionInSentence == null || sentenceBuilderComponent == null)
            {
                CompleteAction();
                return;
            }

            sentenceBuilderComponent.HighlightOptionInSentence(highlightOptionInSentence.TargetID);
            CompleteAction();
        }

        /// <summary>
        /// Reverses HighlightOptionInSentence for the option named by TargetID, using the same
        /// skip-and-complete rule when a cast fails.
        /// </summary>
        public void UnhighlightOptionInSentence()
        {
            ISentenceBuilderInstructionData.UnhighlightOptionInSentence unhighlightOptionInSentence = _currentInstruction as ISentenceBuilderInstructionData.UnhighlightOptionInSentence;
            ISentenceBuilderComponent sentenceBuilderComponent = AssessmentComponent as ISentenceBuilderComponent;

            if (unhighlightOptionInSentence == null || sentenceBuilderComponent == null)
            {
                CompleteAction();
                return;
            }

            sentenceBuilderComponent.UnhighlightOptionInSentence(unhighlightOptionInSentence.TargetID);
            CompleteAction();
        }

        /// <summary>
        /// Plays the audio for the sentence assembled so far. Only when the instruction's Wait flag
        /// is set does the action keep the playback's wait event.
        /// </summary>
        public void ReadSentenceSoFar()
        {
            ISentenceBuilderInstructionData.ReadSentenceSoFar readSentenceSoFar = _currentInstruction as ISentenceBuilderInstructionData.ReadSentenceSoFar;
            ISentenceBuilderComponent sentenceBuilderComponent = AssessmentComponent as ISentenceBuilderComponent;

            if (readSentenceSoFar == null || sentenceBuilderComponent == null)
            {
                CompleteAction();
                return;
            }

            AudioSequence audio = sentenceBuilderComponent.GetCurrentSentenceAudio();
            // Both the wait event and the current audio are recorded before the Wait check, so
            // _currentAudio still points at this sequence when Wait is false.
            _waitEvent = AudioManager.Play(audio, false);
            _currentAudio = audio;

            // Only the wait reference is dropped here; the audio was already handed to
            // AudioManager.Play, so it stays started.
            if (!readSentenceSoFar.Wait)
                _waitEvent = null;
            CompleteAction();
        }
    }
}
