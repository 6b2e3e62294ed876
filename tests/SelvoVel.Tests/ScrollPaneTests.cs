/*
 * Checks vertical scroll pane layout, using the EndOfProduct activity's factories. Text is kept
 * within the pane's width, and items stack top to bottom, each offset added below the items before
 * it. The scrollbar appears only when the content is taller than the pane, and restacking happens
 * when UpdateMaxScrollLoc is called.
 */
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
                // Joining 100 empty strings gives 99 spaces, and each is replaced with "word ".
                // The text is therefore "word " 99 times, far wider than the pane on one line.
                var text = activity.InitializeText(string.Join(" ", new string[100]).Replace(" ", "word "), 14);

                pane.AddItem(text, 0, 0);

                Assert.True(text.Width <= 200);
                Assert.True(pane.IsScrollbarVisible);
            }
        }

        [Fact]
        public void APaneWhoseItemsFitIsAtItsBottom()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var rectangles = activity.Factory.RectangleFactory;
                var pane = new VerticalScrollPaneFactory(rectangles).Create(200, 150);

                pane.AddItem(rectangles.Create(new QuaviTix.Rect(0, 0, 100, 50)), 0, 0);

                Assert.False(pane.IsScrollbarVisible);
                // With nothing to scroll, the pane reports a scroll percentage of 1, its bottom.
                Assert.Equal(1, pane.ScrollPercentage);
            }
        }

        [Fact]
        public void ItemsStandOneBelowTheOtherAsTheirSizesAreWhenThePaneIsUpdated()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var rectangles = activity.Factory.RectangleFactory;
                var pane = new VerticalScrollPaneFactory(rectangles).Create(200, 150);
                // The first item starts 0 tall, so the second, added 10 below it, sits at Y 10.
                // Its 60 units of content fit the 150-tall pane.
                var first = rectangles.Create(new QuaviTix.Rect(0, 0, 100, 0));
                var second = rectangles.Create(new QuaviTix.Rect(0, 0, 100, 50));

                pane.AddItem(first, 0, 0);
                pane.AddItem(second, 0, 10);
                Assert.Equal(10, second.Location.Y);
                Assert.False(pane.IsScrollbarVisible);

                // The first item grows after it was added, as a question does when it is laid out.
                first.Height = 100;
                // UpdateMaxScrollLoc restacks the items from their current sizes, so the second
                // moves to 100 + 10 = 110. The 160 units of content now exceed 150, so the
                // scrollbar shows.
                pane.UpdateMaxScrollLoc();

                Assert.Equal(110, second.Location.Y);
                Assert.True(pane.IsScrollbarVisible);
            }
        }

        [Fact]
        public void AParagraphTallerThanThePaneMakesItScroll()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var pane = new VerticalScrollPaneFactory(activity.Factory.RectangleFactory).Create(200, 200);
                // The factory gets a font size of 14 followed by 180 and 1000, and the resulting
                // paragraph is expected to be too tall for the 200 pane.
                var paragraph = new ParagraphWithBoxesFactory(activity.Factory.TextFactory, activity.Factory.RectangleFactory, activity.LoggingManager)
                    .Create("Sam sat on a _ near the pond.", 14, 180, 1000, new List<string> { "rock" });

                pane.AddItem(paragraph, 0, 0);

                Assert.True(pane.IsScrollbarVisible);
            }
        }
    }
}
