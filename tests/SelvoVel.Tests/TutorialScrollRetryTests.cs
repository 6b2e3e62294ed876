using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using UnityEngine;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Xunit;
using Zenject;

namespace SelvoVel.Tests
{
    /// <summary>
    /// What TutorialScrollAndMultipleCorrect's scroll tutorial, its questions and its retries take
    /// of the sprites, the texts and the multiple-correct component.
    /// </summary>
    [Collection("ActivityHost")]
    public class TutorialScrollRetryTests
    {
        private readonly ActivityHost _host;

        public TutorialScrollRetryTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The scroll tutorial highlights the down button, whose overlay is its child at (0, 0):
        /// the button stays the topmost sprite that takes presses on its art, as the automation
        /// looks for it, and is pressed there.
        /// </summary>
        [Fact]
        public void AGraphicUnderItsChildHighlightOverlayIsTheSpritePressedOnItsArt()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var button = activity.InitializeGraphic("scroll_down");
                button.HighlightSprite = activity.InitializeGraphic("scroll_down_highlight", button);
                button.Location = new Point(360, 200);
                button.Enable();
                button.Highlight();
                activity.EnableUserInput();
                var pressed = 0;
                button.Pressed += (s, e) => pressed++;
                _host.Frames(2);

                var point = new Point(button.ScreenX + 10, button.ScreenY + 10);
                var sprites = Container.Resolve<ILayoutManager>().Sprites;
                Assert.Same(button, sprites.Last(sprite => sprite.IsClickable && sprite.HitTest(point)));
                _host.Click(point);
                Assert.Equal(1, pressed);
            }
        }

        /// <summary>
        /// A text gives its text as it was set, its rich text tags kept: the activity knows its
        /// question by "Which &lt;b&gt;two&lt;/b&gt; ...", while the mesh shows it without them.
        /// </summary>
        [Fact]
        public void ATextGivesItsTextWithItsTags()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var question = activity.InitializeText("Which <b>two</b> colors?");

                Assert.Equal("Which <b>two</b> colors?", question.GetText());
                Assert.Equal("Which two colors?", question.GetTextMeshText());
            }
        }

        /// <summary>
        /// Grading deselects a wrong pick and keeps a right one, so a retry is graded on the
        /// answers picked then with the right ones kept.
        /// </summary>
        [Fact]
        public void GradingDeselectsTheWrongPicks()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var answers = new List<Answer> { new Answer(true, "Red"), new Answer(false, "Green"), new Answer(true, "Yellow") };
                var data = new MultCorrectData(new Dictionary<string, Question> { { "Default", new Question(string.Empty) } }, answers)
                {
                    MediaSet = activity.MediaSet,
                    QuestionBoxName = "box",
                    QuestionBoxHighlightName = "box",
                    QuestionBoxDimName = "box",
                    AnswerBoxName = "box",
                    AnswerBoxHighlightName = "box",
                    AnswerBoxDimName = "box",
                    Randomize = false
                };
                var component = Container.Resolve<IMultipleCorrectFactory>().CreateWithMediaset(data);
                component.SelectAnswer(0);
                component.SelectAnswer(1);

                component.GradeSelectedAnswers(true);

                Assert.Equal(new[] { 0 }, component.SelectedAnswers());
                component.Dispose();
            }
        }

        private static DiContainer Container
        {
            get { return GameObject.Find("InjectionRoot").GetComponent<CompositionRoot>().Container; }
        }
    }
}
