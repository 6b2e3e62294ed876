using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class AffixActionTests
    {
        private const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        private readonly ActivityHost _host;

        public AffixActionTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// After the second wrong word every part is grayed and disabled; the correct part that
        /// then flashes is the one the child must press, so it is enabled and no longer gray.
        /// </summary>
        [Fact]
        public void TheFlashedCorrectPartCanBePressed()
        {
            using (var activity = _host.Start("AffixAction"))
            {
                _host.RunUntil(() => activity.StateManager.State == 2 && activity.StateManager.Interaction >= 3);

                var type = typeof(AffixAction.AffixAction);
                var columns = ((IEnumerable)type.GetField("_columns", Private).GetValue(activity)).Cast<object>().ToList();
                // As after a first wrong word: the columns the word needs are marked, then all are
                // grayed as after the second.
                foreach (var column in columns)
                {
                    column.GetType().GetProperty("NeedsThisColumn").SetValue(column, (string)Get(column, "CorrectEntry") != "");
                    type.GetMethod("GrayColumn", Private).Invoke(activity, new[] { column });
                }
                Assert.True((bool)type.GetMethod("FlashNextCorrectPart", Private).Invoke(activity, null));

                var flashed = columns.First(c => (bool)Get(c, "NeedsThisColumn") && !(bool)Get(c, "ChosenEntryIsCorrect"));
                var correct = ((IEnumerable)Get(flashed, "AffixList")).Cast<object>()
                    .Select(e => (IText)Get(e, "Affix"))
                    .First(t => t.GetText() == (string)Get(flashed, "CorrectEntry"));
                Assert.True(correct.IsEnabled);
                Assert.False(correct.IsGrayed);
            }
        }

        /// <summary>
        /// At the reward's end the replay button is shown for the child to press (Test_AffixAction
        /// presses it on the reward page; it never took the press).
        /// </summary>
        [Fact]
        public void TheRewardsReplayButtonCanBePressed()
        {
            using (var activity = _host.Start("AffixAction"))
            {
                _host.RunUntil(() => activity.StateManager.State == 2 && activity.StateManager.Interaction >= 3);
                var type = typeof(AffixAction.AffixAction);
                // Six words solved with no move chosen (0): the show is the two bows.
                ((List<int>)type.GetField("_chosenActionNumbers", Private).GetValue(activity)).AddRange(new int[6]);

                activity.StateManager.GoToState(9);
                _host.RunUntil(() => activity.StateManager.State == 9 && activity.StateManager.Interaction > 8);

                Assert.True(((IGraphic)type.GetProperty("ReplyButton", Private).GetValue(activity)).IsClickable);
            }
        }

        private static object Get(object item, string property)
        {
            return item.GetType().GetProperty(property).GetValue(item);
        }
    }
}
