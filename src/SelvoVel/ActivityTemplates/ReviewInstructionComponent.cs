/*
 * Instruction component that adds review-block instructions on top of InstructionComponent.
 * PlayReviewBlock, HighlightReviewBlock and UnhighlightReviewBlock each cast the current
 * instruction to their own type, look up the target block by ID in the ReviewComponent's
 * ReviewBlocks, act on it and then call CompleteAction. Every path, including a wrong instruction
 * type, a missing ReviewComponent or an unknown block, ends the instruction. ReviewComponent must
 * be assigned before these run; until then they only complete.
 */
using System.Linq;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.ActivityTemplates
{
    public class ReviewInstructionComponent : InstructionComponent, IReviewInstructionComponent
    {
        private IReviewComponent _reviewComponent;

        public ReviewInstructionComponent(GameObjectBase gameObjectBase, InstructionSet instructionSet, int percentCorrect, IMediaSet mediaSet,
            IGraphicFactory graphicFactory, IVideoFactory videoFactory, IAudioFactory audioFactory, IAudioManager audioManager,
            IRectangleFactory rectangleFactory, ITextFactory textFactory, IDateTime dateTime, IAnimationFactory animationFactory,
            IActivityTimerFactory activityTimerFactory)
            : base(gameObjectBase, instructionSet, percentCorrect, mediaSet, graphicFactory, videoFactory, audioFactory, audioManager, rectangleFactory,
                textFactory, dateTime, animationFactory, activityTimerFactory)
        {
        }

        #region Properties
        public IReviewComponent ReviewComponent { get { return _reviewComponent; } set { _reviewComponent = value; } }
        #endregion

        /// <summary>
        /// Builds one audio sequence from the block's clips followed by each item's clips, in item
        /// order. For example, BlockAdditionalAudio of ["block_audio", "intro"] and
        /// ItemAdditionalAudio of ["item_audio"] over two items queues block.Audio,
        /// block.AdditionalAudio["intro"], item1.Audio and then item2.Audio.
        /// </summary>
        public void PlayReviewBlock()
        {
            var instruction = _currentInstruction as PlayReviewBlock;

            if (instruction == null || ReviewComponent == null)
            {
                CompleteAction();
                return;
            }

            var blockAdditional = instruction.BlockAdditionalAudio;
            var itemAdditional = instruction.ItemAdditionalAudio;

            var audio = new System.Collections.Generic.List<IAudio>();

            var block = ReviewComponent.ReviewBlocks.Find(b => b.ID == instruction.TargetID);
            if (block == null)
            {
                CompleteAction();
                return;
            }

            if (blockAdditional != null)
            {
                // The literal name block_audio selects the block's main clip; any other name is
                // looked up in the block's AdditionalAudio.
                audio.AddRange(blockAdditional.Select(additionalAudio => additionalAudio == "block_audio" ? block.Audio : block.AdditionalAudio[additionalAudio]));
            }
            else if (block.Audio != null)
            {
                audio.Add(block.Audio);
            }

            // Item highlighting is wired only in the default branch, where no ItemAdditionalAudio
            // is given and the item has its own clip.
            foreach (var item in block.AssessmentItems)
            {
                if (itemAdditional != null)
                {
                    foreach (var itemAudio in itemAdditional)
                    {
                        if (itemAudio == "item_audio")
                            audio.Add(item.Audio);
                        else
                        {
                            var itemAudioClip = item.AdditionalAudio[itemAudio];
                            audio.Add(itemAudioClip);
                        }
                    }

                }
                else if (item.Audio != null)
                {
                    //add audio
                    var itemAudioClip = item.Audio;
                    audio.Add(itemAudioClip);

                    // With HighlightItems off, the clip is still queued and only the highlight
                    // handlers are skipped.
                    if (instruction.HighlightItems == false) continue;

                    AudioEventHandler started = null;
                    // Highlights the item at 0.3 when its clip starts and removes the highlight
                    // when the clip stops, so highlighting follows playback item by item.
                    started = (sender, args) => item.Highlight(0.3f);
                    itemAudioClip.Started += started;

                    AudioEventHandler stopped = null;
                    stopped = (sender, args) => item.Unhighlight();
                    itemAudioClip.Stopped += stopped;
                }
            }

            // Play's wait event is stored in _waitEvent and the sequence in _currentAudio; when
            // Wait is false the event is cleared before CompleteAction runs.
            var sequence = new AudioSequence(audio.ToArray());

            //play the audio
            _waitEvent = AudioManager.Play(sequence, false);
            _currentAudio = sequence;

            // if we're supposed to wait, don't return
            if (!instruction.Wait)
                _waitEvent = null;

            //completed instruction
            CompleteAction();
        }

        public void HighlightReviewBlock()
        {
            var instruction = _currentInstruction as HighlightReviewBlock;

            if (instruction == null || ReviewComponent == null)
            {
                CompleteAction();
                return;
            }

            // An unknown TargetID leaves nothing highlighted but still completes the instruction.
            var block = ReviewComponent.ReviewBlocks.Find(b => b.ID == instruction.TargetID);

            if (block != null)
                block.Highlight(0.3f);

            CompleteAction();
        }

        public void UnhighlightReviewBlock()
        {
            var instruction = _currentInstruction as UnhighlightReviewBlock;

            if (instruction == null || ReviewComponent == null)
            {
                CompleteAction();
                return;
            }

            var block = ReviewComponent.ReviewBlocks.Find(b => b.ID == instruction.TargetID);

            if (block != null)
                block.Unhighlight();

            CompleteAction();
        }

        public void RetryIncorrect()
        {
        }
    }
}
