using System;
using System.Linq;
using System.Reflection;
using ValneRex.Components;
using ValneRex.Components.MultipleChoiceComponent;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class ComponentTesterTests
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        private readonly ActivityHost _host;

        public ComponentTesterTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The items of a falling-items component wait below its area until they drop, where the
        /// landed ones lie: ComponentTester's test (data set 9) picks an item to click among those
        /// in the top of the area, and took one still waiting, hidden at the area's corner.
        /// </summary>
        [Fact]
        public void AFallingItemWaitsBelowTheAreaUntilItDrops()
        {
            using (var activity = _host.Start("ComponentTester", 9))
            {
                _host.RunUntil(() => activity.StateManager.State == 9 && activity.StateManager.Interaction > 5);

                var fallingItems = (IFallingItemsComponent)typeof(ComponentTester.ComponentTester).GetField("_fallingItems", Flags).GetValue(activity);
                var waiting = fallingItems.FallingItems.Where(item => !item.Visible).ToList();
                Assert.NotEmpty(waiting);
                Assert.All(waiting, item => Assert.Equal(800, item.ScreenY));
            }
        }

        /// <summary>
        /// The answers of a multiple choice whose data asks for radio buttons
        /// (SelectorButtonType.RadioButton, the Radio of Answer) have them: ComponentTester's data
        /// set 19 threw as each answer was made, and every frame after as it laid them out.
        /// </summary>
        [Fact]
        public void RadioButtonAnswersHaveTheirButtons()
        {
            using (var activity = _host.Start("ComponentTester", 19))
            {
                _host.RunUntil(() => activity.StateManager.State == 19 && activity.StateManager.Interaction > 2);

                var component = (IMultipleChoiceComponent)typeof(ComponentTester.ComponentTester).GetProperty("test_multipleChoiceComponentForTest", Flags).GetValue(activity);
                Assert.NotEmpty(component.TestAnswers);
                Assert.All(component.TestAnswers, answer => Assert.NotNull(answer.TestSelectorButton));
            }
        }

        /// <summary>
        /// A book of PageVisibilityOptions.Default opens on its cover and offers its forward page
        /// curl, as ComponentTester's test (data set 16) turns it from the cover to its last page.
        /// </summary>
        [Fact]
        public void ADefaultBookOpensOnItsCoverAndTurns()
        {
            using (var activity = _host.Start("ComponentTester", 16))
            {
                IBook book = null;
                _host.RunUntil(() =>
                {
                    book = (IBook)typeof(ComponentTester.ComponentTester).GetField("Book", Flags).GetValue(activity);
                    return book != null && book.IsDownloaded && book.ForwardPageTurnIndicatorGraphic != null && book.ForwardPageTurnIndicatorGraphic.Visible;
                });

                Assert.Equal(0, book.CurrentPage);
                Assert.True(book.ForwardPageTurnIndicatorGraphic.Visible);
            }
        }
    }
}
