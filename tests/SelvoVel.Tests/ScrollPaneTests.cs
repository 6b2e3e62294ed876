using System.Collections.Generic;
using Lanvania.Framework.Components.Factory;
using SelvoVel.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    /// <summary>
    /// The scroll pane's rule that the component tester's scroll scene rests on.
    /// </summary>
    [Collection("ActivityHost")]
    public class ScrollPaneTests
    {
        private readonly ActivityHost _host;

        public ScrollPaneTests(ActivityHost host)
        {
            _host = host;
        }

        [Fact]
        public void ATextWiderThanThePaneWrapsInItAndMakesItScroll()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var pane = new VerticalScrollPaneFactory(activity.Factory.RectangleFactory).Create(200, 200);
                var text = activity.InitializeText(string.Join(" ", new string[100]).Replace(" ", "word "), 14);

                pane.AddItem(text, 0, 0);

                Assert.True(text.Width <= 200);
                Assert.True(pane.IsScrollbarVisible);
            }
        }

        [Fact]
        public void AParagraphTallerThanThePaneMakesItScroll()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var pane = new VerticalScrollPaneFactory(activity.Factory.RectangleFactory).Create(200, 200);
                var paragraph = new ParagraphWithBoxesFactory(activity.Factory.TextFactory, activity.Factory.RectangleFactory, activity.LoggingManager)
                    .Create("Sam sat on a _ near the pond.", 14, 180, 1000, new List<string> { "rock" });

                pane.AddItem(paragraph, 0, 0);

                Assert.True(pane.IsScrollbarVisible);
            }
        }
    }
}
