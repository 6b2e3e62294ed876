using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using Assets.Source.Framework.Components.Factory;
using QuaviTix.DynamicDataPOCOs;
using UnityEngine.StandIn;
using ValneRex.Components;
using ValneRex.Components.DragAndDropComponent;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// A templated activity is a row of ActivityTemplateMap.json: its name, the template class that
    /// runs it and its activity and dataset files.
    /// </summary>
    [Collection("ActivityHost")]
    public class TemplatedActivityTests
    {
        private readonly ActivityHost _host;

        public TemplatedActivityTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void ATemplatedActivityIsMadeByItsNameWithItsTemplate()
        {
            using (var activity = _host.Start("CompoundBreakdown"))
            {
                Assert.IsType<ScreenBuilderTemplate.ScreenBuilderTemplate>(activity);
            }
        }

        /// <summary>
        /// SoundTrain (MovingClickableObjectTemplate, its pre-question clips resolved by target
        /// audio) asks the first question with its target's word after the shared prompt, also
        /// though the question has distractors.
        /// </summary>
        [Fact]
        public void AQuestionsPromptEndsWithItsTargetsWord()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(MovingClickableObjectTemplate.MovingClickableObjectTemplate);
            using (var activity = _host.Start("SoundTrain", 0))
            {
                _host.RunUntil(() => type.GetField("_preQuestionAudioSequence", flags).GetValue(activity) != null);

                var data = (MovingClickableObjectDatasetData)type.GetField("_movingClickableObjectDatasetData", flags).GetValue(activity);
                var question = data.Questions[(int)type.GetField("_currentQuestion", flags).GetValue(activity)];
                var prompt = (AudioSequence)type.GetField("_preQuestionAudioSequence", flags).GetValue(activity);
                Assert.NotEmpty(question.Distractors);
                Assert.Equal(question.Targets[0].AudioName, prompt.Audios.Last().AudioName);
            }
        }

        /// <summary>
        /// A met criteria instruction skips the instruction after it, an unmet one runs it: each
        /// condition compares the percentage correct with the value as its name says.
        /// </summary>
        [Theory]
        [InlineData(CommonTemplateActivityData.Conditions.EqualTo, 80, 2)]
        [InlineData(CommonTemplateActivityData.Conditions.EqualTo, 70, 1)]
        [InlineData(CommonTemplateActivityData.Conditions.LessThan, 80, 1)]
        [InlineData(CommonTemplateActivityData.Conditions.LessThanOrEqualTo, 80, 2)]
        public void ACriteriaInstructionComparesThePercentageAsItsConditionSays(CommonTemplateActivityData.Conditions condition, int percentCorrect, int nextIndex)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(MovingClickableObjectTemplate.MovingClickableObjectTemplate);
            using (var activity = _host.Start("SoundTrain", 0))
            {
                var criteria = new MeetsCriteria { TargetID = "Percentage", TestCondition = condition, TestValue = 80 };
                var instructionSet = new InstructionSet { InstructionActions = new List<InstructionAction> { criteria, new Delay(), new Delay() } };
                var factory = (ICommonTemplateItemsFactory)type.GetField("_commonTemplateItemsFactory", flags).GetValue(activity);
                var component = (ActivityTemplates.InstructionComponent)factory.CreateInstructionComponent(activity.MediaSet, instructionSet, percentCorrect);
                var componentType = typeof(ActivityTemplates.InstructionComponent);
                componentType.GetField("_currentInstruction", flags).SetValue(component, criteria);

                component.MeetsCriteria();

                Assert.Equal(nextIndex, componentType.GetField("_currentInstructionIndex", flags).GetValue(component));
            }
        }

        /// <summary>
        /// A button still waiting when the time-out actions run out keeps its one hitbox: its
        /// press moves on to the next instruction once, and a second press does nothing.
        /// </summary>
        [Fact]
        public void AButtonWaitingWhenTheTimeoutActionsRunOutMovesOnOnce()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            using (var activity = _host.Start("SoundTrain", 0))
            {
                IRectangleSprite hitbox;
                var component = ButtonInstructionComponent(activity, new List<InstructionAction> { new EnableButton { TargetID = "start" }, new Delay() }, out hitbox);
                var componentType = typeof(ActivityTemplates.InstructionComponent);

                component.InstructionSetSegment = InstructionSetSegment.Timeout;
                component.HasAllMediaFinishedPlaying();
                hitbox.FirePressed(hitbox, new PressEventArgs());
                hitbox.FirePressed(hitbox, new PressEventArgs());

                Assert.Equal(1, componentType.GetField("_currentInstructionIndex", flags).GetValue(component));
            }
        }

        /// <summary>
        /// A press runs the later instructions marked to complete on interrupt without moving on
        /// past them: it moves on only past its button.
        /// </summary>
        [Fact]
        public void APressCompletingLaterInstructionsMovesOnOnlyPastItsButton()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            using (var activity = _host.Start("SoundTrain", 0))
            {
                IRectangleSprite hitbox;
                var component = ButtonInstructionComponent(activity, new List<InstructionAction> { new EnableButton { TargetID = "start" }, new Delay(), new Delay { CompleteOnInterrupt = true } }, out hitbox);
                var componentType = typeof(ActivityTemplates.InstructionComponent);
                typeof(ActivityTemplates.CommonTemplateItem).GetField("_actionState", flags).SetValue(component, ActivityTemplates.CommonTemplateItem.ActionStates.Playing);

                hitbox.FirePressed(hitbox, new PressEventArgs());

                Assert.Equal(1, componentType.GetField("_currentInstructionIndex", flags).GetValue(component));
            }
        }

        /// <summary>
        /// PutItInOrder (AssessmentTemplate), given a review of the correct answers: the four
        /// cards put in order and checked are the items its review shows.
        /// </summary>
        [Fact]
        public void AnAssessmentsReviewShowsTheItemsAnsweredCorrectly()
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(AssessmentTemplate.AssessmentTemplate);
            using (var activity = _host.Start("PutItInOrder", 0))
            {
                var data = (ActivityTemplates.AssessmentTemplate.AssessmentActivityData)type.GetField("_activityData", flags).GetValue(activity);
                data.ReviewComponentData = new ReviewComponentData { GeneralReviewBlockData = new ReviewBlockData(), ReviewBlocks = new List<IReviewBlockData>() };
                data.DisplayReviewType = DisplayReviewType.Correct;
                var inputEnabled = false;
                ((AssessmentTemplate.AssessmentTemplate)activity).UserInputEnabled += (sender, args) => inputEnabled = true;
                _host.RunUntil(() => inputEnabled);
                var component = (IDragAndDropComponent)type.GetField("_assessmentComponent", flags).GetValue(activity);
                foreach (var option in component.TestOptions)
                {
                    var target = component.TestTargets.First(t => t.ID == option.TargetID).Container.ScreenRect;
                    _host.MoveMouse(option.Container.ScreenRect.Center);
                    PlayerLoop.SetMouseButton(0, true);
                    _host.Frames(2);
                    _host.MoveMouse(target.Center);
                    _host.Frames(2);
                    PlayerLoop.SetMouseButton(0, false);
                    _host.Frames(2);
                }
                _host.Click(((ISprite)component.GetType().GetProperty("CheckMarkButtonSprite", flags).GetValue(component)).ScreenRect.Center);
                _host.RunUntil(() => type.GetField("_reviewComponent", flags).GetValue(activity) != null);

                var review = (IReviewComponent)type.GetField("_reviewComponent", flags).GetValue(activity);
                Assert.Equal(4, review.ReviewBlocks.Single().AssessmentItems.Count);
            }
        }

        /// <summary>
        /// SoundTrain's factory makes an instruction component of the given actions, whose first
        /// enables a button on the "start" graphic; the component has started and shows that button.
        /// </summary>
        private static ActivityTemplates.InstructionComponent ButtonInstructionComponent(Activity activity, List<InstructionAction> actions, out IRectangleSprite hitbox)
        {
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var type = typeof(MovingClickableObjectTemplate.MovingClickableObjectTemplate);
            var factory = (ICommonTemplateItemsFactory)type.GetField("_commonTemplateItemsFactory", flags).GetValue(activity);
            var component = (ActivityTemplates.InstructionComponent)factory.CreateInstructionComponent(activity.MediaSet, new InstructionSet { InstructionActions = actions }, 0);
            var componentType = typeof(ActivityTemplates.InstructionComponent);
            var graphics = (Dictionary<string, IGraphic>)componentType.GetField("_graphics", flags).GetValue(component);
            graphics["start"] = activity.InitializeGraphic("perro");
            component.HasAllMediaFinishedPlaying();
            hitbox = (IRectangleSprite)componentType.GetField("Hitbox", flags).GetValue(component);
            return component;
        }
    }
}
