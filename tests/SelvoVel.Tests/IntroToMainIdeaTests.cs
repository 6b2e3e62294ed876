using System;
using System.Reflection;
using QuaviTix;
using UnityEngine.StandIn;
using ValneRex.Sprites;
using ValneRex.Static;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class IntroToMainIdeaTests
    {
        private readonly ActivityHost _host;

        public IntroToMainIdeaTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// Data set 1 from its start through its first question: the main-idea prompt pressed, the
        /// three answer boxes come out onto their row as their prompts play, and box 1 checked is
        /// the right answer (state 4).
        /// </summary>
        [Fact]
        public void TheFirstQuestionTakesTheBoxPickedAndChecked()
        {
            using (var activity = _host.Start("IntroToMainIdea", 1))
            {
                var stateManager = activity.StateManager;
                RunUntil(() => stateManager.State == 1 && stateManager.Interaction > 5);
                _host.Click(MiddleOf(Sprite(activity, "_textMainIdea")));
                RunUntil(() => stateManager.State == 2 && stateManager.Interaction > 13);

                _host.Click(MiddleOf(Sprite(activity, "_sorry1Box1")));
                _host.Click(MiddleOf(Sprite(activity, "_checkButton")));
                RunUntil(() => stateManager.State != 2);

                Assert.Equal(4, stateManager.State);
            }
        }

        /// <summary>
        /// A learner whose L1 and L2 differ sees the topic circled; the circle is released when the
        /// question starts (interaction 12), and a press on the topic bubble leaves it alone.
        /// </summary>
        [Fact]
        public void PressingTheTopicBubbleLeavesTheReleasedCircleAlone()
        {
            Student.L1 = Language.Spanish;
            try
            {
                using (var activity = _host.Start("IntroToMainIdea", 1))
                {
                    var stateManager = activity.StateManager;
                    RunUntil(() => stateManager.State == 1 && stateManager.Interaction > 5);
                    _host.Click(MiddleOf(Sprite(activity, "_textMainIdea")));
                    RunUntil(() => stateManager.State == 2 && stateManager.Interaction > 10);
                    var circle = Sprite(activity, "_circleTopic");
                    RunUntil(() => stateManager.State == 2 && stateManager.Interaction > 13);

                    _host.MoveMouse(MiddleOf(Sprite(activity, "_topicBubble1")));
                    PlayerLoop.SetMouseButton(0, true);
                    _host.Frames(1);
                    PlayerLoop.SetMouseButton(0, false);

                    Assert.True(circle.Visible);
                }
            }
            finally
            {
                Student.L1 = Language.English;
            }
        }

        private static ISprite Sprite(Activity activity, string field)
        {
            return (ISprite)typeof(IntroToMainIdea.IntroToMainIdea).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(activity);
        }

        private static Point MiddleOf(ISprite sprite)
        {
            return new Point(sprite.ScreenX + sprite.Width / 2, sprite.ScreenY + sprite.Height / 2);
        }

        private void RunUntil(Func<bool> condition)
        {
            for (var frame = 0; !condition(); frame++)
            {
                Assert.True(frame < 4000, "The condition did not hold within 4000 frames");
                _host.Frames(1);
            }
        }
    }
}
