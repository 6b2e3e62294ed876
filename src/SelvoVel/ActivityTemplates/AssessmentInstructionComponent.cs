/*
 * Runs the assessment-specific steps of an instruction script against an assessment component that
 * holds a question, targets, answer options and a checkmark. Each public handler reads
 * _currentInstruction as its own instruction type, acts on AssessmentComponent, and then normally
 * calls CompleteAction. Audio, movement, layout and selection steps keep the returned handle in
 * _waitEvent only when the instruction's Wait flag is set. Audio steps also keep the playing
 * sequence in _currentAudio. Click-to-listen mode saves the script index when it begins and
 * restarts the script with Start once the component raises its end event. The component must be
 * assigned through AssessmentComponent before any step that uses it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Components.CommonData;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.ActivityTemplates
{
    /// <summary>
    /// Adds handlers for assessment instruction kinds to the base instruction runner. A handler
    /// called while a different instruction kind is current only completes the step and makes no
    /// change.
    /// </summary>
    public class AssessmentInstructionComponent : InstructionComponent, IAssessmentInstructionComponent
    {
        /// <summary>
        /// Backing field for AssessmentComponent; it may be null, and most handlers treat null as
        /// nothing to act on and simply complete the step.
        /// </summary>
        private IAssessmentComponent _assessmentComponent;
        public IAssessmentComponent AssessmentComponent { get { return _assessmentComponent; } set { _assessmentComponent = value; } }
        /// <summary>
        /// Script index at which click-to-listen mode began; ClickToListenModeEnded resumes the
        /// script at the index just after it.
        /// </summary>
        private int _previousIndex;
        /// <summary>
        /// Segment carried by the BeginClickToListenMode instruction, saved when the mode begins.
        /// </summary>
        private InstructionSetSegment _previousSegment;
        /// <summary>
        /// Passes every dependency to the base runner unchanged and adds no state of its own, so
        /// AssessmentComponent starts out null until it is assigned.
        /// </summary>
        public AssessmentInstructionComponent(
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
            IActivityTimerFactory activityTimerFactory)
                : base(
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
        /// Makes the component visible. A wrong instruction type or a missing component skips the
        /// change, but both paths end the step with CompleteAction.
        /// </summary>
        public void ShowComponent()
        {
            var showInstruction = _currentInstruction as IAssessmentInstructionData.ShowComponent;
            if (showInstruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.Visible = true;
            CompleteAction();
        }
        /// <summary>
        /// Mirror of ShowComponent that sets Visible to false, with the same skip path.
        /// </summary>
        public void HideComponent()
        {
            var hideInstruction = _currentInstruction as IAssessmentInstructionData.HideComponent;
            if (hideInstruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.Visible = false;
            CompleteAction();
        }

        /// <summary>
        /// Copies the instruction's Location onto the component. This handler checks only the
        /// instruction type, so AssessmentComponent must already be set when this step runs.
        /// </summary>
        public void SetComponentLocation()
        {
            var setInstruction = _currentInstruction as IAssessmentInstructionData.SetComponentLocation;
            if (setInstruction == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.Location = setInstruction.Location;
            CompleteAction();
        }
        /// <summary>
        /// Calls Enable on the component; a wrong instruction type or a missing component leaves it
        /// untouched.
        /// </summary>
        public void EnableComponent()
        {
            var enableInstruction = _currentInstruction as IAssessmentInstructionData.EnableComponent;
            if (enableInstruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.Enable();
            CompleteAction();
        }
        /// <summary>
        /// Plays the component's question audio, optionally highlighting the question while it
        /// plays.
        /// </summary>
        public void PlayQuestionAudio()
        {
            var playInstruction = _currentInstruction as IAssessmentInstructionData.PlayQuestionAudio;
            if (playInstruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            IAudio questionAudio = AssessmentComponent.GetQuestionAudio();
            // With Highlight set, the question is highlighted on the audio's Started event and
            // unhighlighted on Stopped. The handlers go on the audio object that GetQuestionAudio
            // returns.
            if (playInstruction.Highlight)
            {
                questionAudio.Started += (object sender, AudioEventArgs args) => AssessmentComponent.HighlightQuestion();
                questionAudio.Stopped += (object sender, AudioEventArgs args) => AssessmentComponent.UnhighlightQuestion();
            }
            // Play's handle becomes the wait event, and the single clip is wrapped in a one-item
            // AudioSequence so that _currentAudio always holds a sequence. If Wait is false, the
            // handle is cleared before CompleteAction runs.
            _waitEvent = AudioManager.Play(questionAudio);
            _currentAudio = new AudioSequence(questionAudio);
            if (!playInstruction.Wait) _waitEvent = null;
            CompleteAction();
        }

        /// <summary>
        /// Plays a target's audio, or a chosen list of its clips. The target is picked by TargetID,
        /// or by the last selected answer when UseLastSelectedAnswer is set.
        /// </summary>
        public void PlayTargetAudio()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.PlayTargetAudio;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            // The highlight below follows the target whose audio plays, including when the last
            // selected answer is used.
            var target = instruction.UseLastSelectedAnswer ? AssessmentComponent.GetTargetFromLastSelected() : AssessmentComponent.GetTarget(instruction.TargetID);
            // When no target is found, including when nothing has been selected yet, the step ends
            // without playing any audio.
            if (target == null)
            {
                CompleteAction();
                return;
            }
            List<IAudio> audioList = new List<IAudio>();
            // AdditionalAudio lists keys in play order. "target_audio" stands for the target's own
            // audio, other keys are looked up in the target's AdditionalAudio, and unknown keys
            // are skipped. Example: ["intro", "target_audio", "missing"], where only intro exists,
            // gives [intro, target audio]. A null list plays just the target audio, and an empty
            // list builds an empty sequence.
            if (instruction.AdditionalAudio != null)
                foreach (string s in instruction.AdditionalAudio)
                {
                    if (s == "target_audio")
                        audioList.Add(target.Audio);
                    else if (target.AdditionalAudio.ContainsKey(s))
                    {
                        audioList.Add(target.AdditionalAudio[s]);
                    }
                }
            else
                audioList.Add(target.Audio);

            AudioSequence playAudio = new AudioSequence(audioList.ToArray());
            // Highlighting is tied to the sequence's Started and Stopped events rather than to
            // each clip. The lambdas capture the target found above.
            if (instruction.Highlight)
            {
                playAudio.Started += (object sender, AudioSequenceEventArgs args) => AssessmentComponent.HighlightTarget(target.ID);
                playAudio.Stopped += (object sender, AudioSequenceEventArgs args) => AssessmentComponent.UnhighlightTarget(target.ID);
            }
            // The sequence is kept as _currentAudio, and the play handle is kept only when Wait is
            // set.
            _waitEvent = AudioManager.Play(playAudio);
            _currentAudio = playAudio;
            if (!instruction.Wait) _waitEvent = null;
            CompleteAction();
        }
        /// <summary>
        /// Plays every answer's audio as one sequence, in the order GetAllAnswers returns the
        /// answers. This handler checks only the instruction type, so AssessmentComponent must be
        /// set.
        /// </summary>
        public void PlayAllAnswerAudio()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.PlayAllAnswerAudio;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            List<IAssessmentItem> answers = AssessmentComponent.GetAllAnswers(null, false);
            List<IAudio> audioList = new List<IAudio>();
            foreach (IAssessmentItem answer in answers)
            {
                IAudio answerAudio = answer.Audio;
                audioList.Add(answerAudio);
                // Each handler captures that iteration's answer, because C# foreach gives every
                // iteration a fresh variable. So each answer gets a 0.3 glow only while its own
                // clip plays, not for the whole sequence.
                if (instruction.HighlightAnswers)
                {
                    answerAudio.Started += (object sender, AudioEventArgs args) => answer.Highlight(0.3f);
                    answerAudio.Stopped += (object sender, AudioEventArgs args) => answer.Unhighlight();
                }
            }
            AudioSequence answerAudios = new AudioSequence(audioList.ToArray());
            _waitEvent = AudioManager.Play(answerAudios);
            _currentAudio = answerAudios;
            if (!instruction.Wait) _waitEvent = null;
            CompleteAction();
        }

        /// <summary>
        /// Finds one option by TargetID and IdNum, or through the last selected answer. It builds
        /// the clip list the same way PlayTargetAudio does, with "option_audio" standing for the
        /// option's own audio.
        /// </summary>
        public void PlayOptionAudio()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.PlayOptionAudio;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            var option = AssessmentComponent.GetAnswer(instruction.TargetID, instruction.IdNum, instruction.UseLastSelectedAnswer);
            if (option == null)
            {
                CompleteAction();
                return;
            }
            List<IAudio> audioList = new List<IAudio>();
            if (instruction.AdditionalAudio != null)
                foreach (string s in instruction.AdditionalAudio)
                {
                    if (s == "option_audio")
                        audioList.Add(option.Audio);
                    else if (option.AdditionalAudio.ContainsKey(s))
                    {
                        audioList.Add(option.AdditionalAudio[s]);
                    }
                }
            else
                audioList.Add(option.Audio);

            AudioSequence optionAudio = new AudioSequence(audioList.ToArray());
            // The highlight lambdas address the option through the instruction's TargetID and
            // IdNum. These are read when the sequence starts and stops, not copied from the option
            // found above.
            if (instruction.Highlight)
            {
                optionAudio.Started += (object sender, AudioSequenceEventArgs args) => AssessmentComponent.HighlightAnswer(instruction.TargetID, instruction.IdNum);
                optionAudio.Stopped += (object sender, AudioSequenceEventArgs args) => AssessmentComponent.UnhighlightAnswer(instruction.TargetID, instruction.IdNum);
            }
            _waitEvent = AudioManager.Play(optionAudio);
            _currentAudio = optionAudio;
            if (!instruction.Wait) _waitEvent = null;
            CompleteAction();
        }
        /// <summary>
        /// Highlights one option with the instruction's Glow value, using the same option lookup as
        /// PlayOptionAudio.
        /// </summary>
        public void HighlightOption()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.HighlightOption;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            var option = AssessmentComponent.GetAnswer(instruction.TargetID, instruction.IdNum, instruction.UseLastSelectedAnswer);
            // As in the audio and move steps, a missing option completes the step at once.
            if (option == null)
            {
                CompleteAction();
                return;
            }
            option.Highlight(instruction.Glow);
            CompleteAction();
        }
        /// <summary>
        /// Counterpart of HighlightOption that unhighlights the same kind of option lookup.
        /// </summary>
        public void UnhighlightOption()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.UnhighlightOption;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            var option = AssessmentComponent.GetAnswer(instruction.TargetID, instruction.IdNum, instruction.UseLastSelectedAnswer);
            if (option == null)
            {
                CompleteAction();
                return;
            }
            option.Unhighlight();
            CompleteAction();
        }

        /// <summary>
        /// Animates an option's Container to TargetLocation over Milliseconds with the given
        /// EaseType. This handler checks only the instruction type, so AssessmentComponent must be
        /// set.
        /// </summary>
        public void MoveOption()
        {
            var moveOptionInstruction = _currentInstruction as IAssessmentInstructionData.MoveOption;
            if (moveOptionInstruction == null)
            {
                CompleteAction();
                return;
            }
            var option = AssessmentComponent.GetAnswer(moveOptionInstruction.TargetID, moveOptionInstruction.IdNum, moveOptionInstruction.UseLastSelectedAnswer);
            if (option == null)
            {
                CompleteAction();
                return;
            }
            // StartLocation is set to the destination before the move starts, so it already holds
            // the new position while the animation is still running.
            option.StartLocation = moveOptionInstruction.TargetLocation;
            _waitEvent = option.Container.MoveTo(moveOptionInstruction.TargetLocation, moveOptionInstruction.Milliseconds, moveOptionInstruction.EaseType);
            if (!moveOptionInstruction.Wait) _waitEvent = null;
            CompleteAction();
        }

        /// <summary>
        /// Assigns the instruction's AdditionalAudio list to the component for use when an option
        /// is clicked; AssessmentComponent must be set.
        /// </summary>
        public void SetAdditionalAudioOnOptionClick()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.SetAdditionalAudioOnOptionClick;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.AdditionalAudioOnOptionClick = instruction.AdditionalAudio;
            CompleteAction();
        }

        /// <summary>
        /// Same as SetAdditionalAudioOnOptionClick, but for clicks on targets.
        /// </summary>
        public void SetAdditionalAudioOnTargetClick()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.SetAdditionalAudioOnTargetClick;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.AdditionalAudioOnTargetClick = instruction.AdditionalAudio;
            CompleteAction();
        }

        /// <summary>
        /// With UseLastSelectedAnswer, the ID of the last selected answer's target is used when
        /// there is one; otherwise the instruction's TargetID is the fallback. Example: TargetID
        /// "t1" with a last selection on "t3" highlights "t3", and with no selection it highlights
        /// "t1".
        /// </summary>
        public void HighlightTarget()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.HighlightTarget;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            string id = instruction.TargetID;
            if (instruction.UseLastSelectedAnswer)
            {
                var lastSelected = AssessmentComponent.GetTargetFromLastSelected();
                if (lastSelected != null) id = lastSelected.ID;
            }
            AssessmentComponent.HighlightTarget(id);
            CompleteAction();
        }
        /// <summary>
        /// Uses the same target-ID choice as HighlightTarget, including the fallback to TargetID.
        /// </summary>
        public void UnhighlightTarget()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.UnhighlightTarget;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            string id = instruction.TargetID;
            if (instruction.UseLastSelectedAnswer)
            {
                var lastSelected = AssessmentComponent.GetTargetFromLastSelected();
                if (lastSelected != null) id = lastSelected.ID;
            }
            AssessmentComponent.UnhighlightTarget(id);
            CompleteAction();
        }

        /// <summary>
        /// On the success path it calls AssessmentComponent.EndComponent and does not call
        /// CompleteAction, so only the skip path completes the step here.
        /// </summary>
        public void EndComponent()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.EndComponent;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.EndComponent();
        }

        /// <summary>
        /// The checkmark steps below forward directly to the component and then complete the step
        /// at once.
        /// </summary>
        public void HighlightCheckmark()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.HighlightCheckmark;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.HighlightCheckmark();
            CompleteAction();
        }

        public void UnhighlightCheckmark()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.UnhighlightCheckmark;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.UnhighlightCheckmark();
            CompleteAction();
        }

        /// <summary>
        /// Pairs with StopFlashingCheckmark; AssessmentComponentSetTimeOutAudio places this pair
        /// around the timeout audio.
        /// </summary>
        public void StartFlashingCheckmark()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.StartFlashingCheckmark;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.StartFlashingCheckMark();
            CompleteAction();
        }
        public void StopFlashingCheckmark()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.StopFlashingCheckmark;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.StopFlashingCheckMark();
            CompleteAction();
        }

        /// <summary>
        /// Replaces the instruction set's timeout actions with a script that plays the
        /// instruction's TargetID audio, optionally flashing the checkmark while it plays. It does
        /// not touch AssessmentComponent.
        /// </summary>
        public void AssessmentComponentSetTimeOutAudio()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.AssessmentComponentSetTimeOutAudio;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            // Clearing first means the list holds only the actions built here. Example:
            // FlashCheckmark true gives [StartFlashingCheckmark, PlayAudio,
            // StopFlashingCheckmark]; false gives [PlayAudio] alone.
            _instructionSet.TimeoutInstructionActions.Clear();
            if (instruction.FlashCheckmark)
                _instructionSet.TimeoutInstructionActions.Add(new IAssessmentInstructionData.StartFlashingCheckmark());
            // The PlayAudio action is built with Wait set to true. The stop-flashing action that
            // follows it is marked CompleteOnInterrupt.
            _instructionSet.TimeoutInstructionActions.Add(
                new PlayAudio { TargetID = instruction.TargetID, Wait = true });
            if (instruction.FlashCheckmark)
                _instructionSet.TimeoutInstructionActions.Add(new IAssessmentInstructionData.StopFlashingCheckmark { CompleteOnInterrupt = true });
            CompleteAction();
        }

        /// <summary>
        /// Highlights every target returned by GetAllTargets(false) with a fixed 0.3 glow, the same
        /// value that PlayAllAnswerAudio uses for answers.
        /// </summary>
        public void HighlightAllTargets()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.HighlightAllTargets;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            var targets = AssessmentComponent.GetAllTargets(false);
            foreach (var target in targets)
            {
                target.Highlight(0.3f);
            }
            CompleteAction();
        }
        /// <summary>
        /// Unhighlights the same set of targets that HighlightAllTargets covers.
        /// </summary>
        public void UnhighlightAllTargets()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.UnhighlightAllTargets;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            var targets = AssessmentComponent.GetAllTargets(false);
            foreach (var target in targets)
            {
                target.Unhighlight();
            }
            CompleteAction();
        }
        /// <summary>
        /// Highlights every answer from GetAllAnswers(null, false) with a 0.3 glow.
        /// </summary>
        public void HighlightAllOptions()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.HighlightAllOptions;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            var answers = AssessmentComponent.GetAllAnswers(null, false);
            foreach (var answer in answers)
            {
                answer.Highlight(0.3f);
            }
            CompleteAction();
        }
        /// <summary>
        /// Unhighlights the same set of answers that HighlightAllOptions covers.
        /// </summary>
        public void UnhighlightAllOptions()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.UnhighlightAllOptions;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            var answers = AssessmentComponent.GetAllAnswers(null, false);
            foreach (var answer in answers)
            {
                answer.Unhighlight();
            }
            CompleteAction();
        }

        /// <summary>
        /// Enters a mode that does not call CompleteAction. The script pauses at this step until
        /// the component raises ClickToListenModeEnded.
        /// </summary>
        public void BeginClickToListenMode()
        {
            // While a mode is active, a second call returns at once, so the saved index and
            // segment are not overwritten.
            if (_currentInstructionIsMode)
                return;
            var instruction = _currentInstruction as IAssessmentInstructionData.BeginClickToListenMode;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            // User input is enabled and the current index saved before the component begins the
            // mode. UseTargets is passed straight to the component.
            RaiseEnableUserInput();
             _currentInstructionIsMode = true;
            _previousIndex = _currentInstructionIndex;
            _previousSegment = instruction.InstructionSetSegment;
            AssessmentComponent.BeginClickToListenMode(instruction.UseTargets);
            // The handler is removed before it is added, so each end event restarts the script once.
            AssessmentComponent.ClickToListenModeEnded -= ClickToListenModeEnded;
            AssessmentComponent.ClickToListenModeEnded += ClickToListenModeEnded;
        }

        /// <summary>
        /// Resumes the script after the mode step. If the mode began at index 4, the flag clears,
        /// the index becomes 5, and Start runs the script from there. The handler stays subscribed,
        /// and the removal in BeginClickToListenMode keeps it from being added twice.
        /// </summary>
        private void ClickToListenModeEnded(object sender, EventArgs args)
        {
            _currentInstructionIsMode = false;
            _currentInstructionIndex = _previousIndex + 1;
            Start();
        }

        /// <summary>
        /// The bounce steps forward directly to the component and complete the step at once.
        /// </summary>
        public void StartBounceOptions()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.StartBounceOptions;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.StartBounceOptions();
            CompleteAction();
        }
        public void EndBounceOptions()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.EndBounceOptions;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.EndBounceOptions();
            CompleteAction();
        }
        /// <summary>
        /// The component's LayoutOptions takes Milliseconds and returns a handle, which is kept as
        /// the wait event only when Wait is set.
        /// </summary>
        public void LayoutOptions()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.LayoutOptions;
            if (instruction == null || AssessmentComponent == null)
            {
                CompleteAction();
                return;
            }
            _waitEvent = AssessmentComponent.LayoutOptions(instruction.Milliseconds);
            if (!instruction.Wait) _waitEvent = null;
            CompleteAction();
        }

        /// <summary>
        /// Takes an option out of play: it is disabled and marked IsFinished even when no fade is
        /// requested. AssessmentComponent must be set.
        /// </summary>
        public void DisposeOption()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.DisposeOption;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            var option = AssessmentComponent.GetAnswer(instruction.TargetID, instruction.IdNum, instruction.UseLastSelectedAnswer);
            if (option == null)
            {
                CompleteAction();
                return;
            }
            option.Disable();
            option.IsFinished = true;
            if (instruction.Fade)
            {
                _waitEvent = option.FadeTo(instruction.Milliseconds, instruction.Opacity);
            }
            // The wait event survives only when both Wait and Fade are set. Example: Fade false
            // with Wait true clears it, and so does Fade true with Wait false. Clearing when Fade
            // is false also drops any handle left over from an earlier step.
            if (!instruction.Wait || !instruction.Fade) _waitEvent = null;
            CompleteAction();
        }

        /// <summary>
        /// Selects AnswerID for TargetID through the component, which returns the handle kept when
        /// Wait is set; AssessmentComponent must be set.
        /// </summary>
        public void SelectAnswer()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.SelectAnswer;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            _waitEvent = AssessmentComponent.SelectAnswer(instruction.TargetID, instruction.AnswerID);
            if (!instruction.Wait) _waitEvent = null;
            CompleteAction();
        }

        /// <summary>
        /// Disables the checkmark on the component and completes the step; AssessmentComponent must
        /// be set.
        /// </summary>
        public void DisableCheckmark()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.DisableCheckmark;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.DisableCheckMark();
            CompleteAction();
        }
        /// <summary>
        /// The Gray flag is passed to the component along with the target ID, as Ungray is in
        /// EnableTarget.
        /// </summary>
        public void DisableTarget()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.DisableTarget;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.DisableTarget(instruction.TargetID, instruction.Gray);
            CompleteAction();
        }
        public void EnableTarget()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.EnableTarget;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            AssessmentComponent.EnableTarget(instruction.TargetID, instruction.Ungray);
            CompleteAction();
        }

        /// <summary>
        /// CompleteAction runs before the component enters the mode, so the step is finished first
        /// and BeginForceCorrectMode(false) runs afterwards within the same call.
        /// </summary>
        public void BeginForceCorrectMode()
        {
            var instruction = _currentInstruction as IAssessmentInstructionData.BeginForceCorrectMode;
            if (instruction == null)
            {
                CompleteAction();
                return;
            }
            CompleteAction();
            AssessmentComponent.BeginForceCorrectMode(false);
        }
    }
}
