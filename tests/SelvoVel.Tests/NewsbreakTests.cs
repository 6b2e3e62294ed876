using System.Reflection;
using ValneRex.Sprites;
using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class NewsbreakTests
    {
        private readonly ActivityHost _host;

        public NewsbreakTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// The article's body wraps in its 410-wide column, left of the photo.
        /// </summary>
        [Fact]
        public void TheArticleWrapsInItsColumn()
        {
            var field = typeof(Newsbreak.Newsbreak).GetField("_articleBodyText", BindingFlags.Instance | BindingFlags.NonPublic);
            using (var activity = _host.Start("Newsbreak"))
            {
                // The article is made after the introduction's half-second delay, which runs on the clock.
                _host.RunUntil(() => field.GetValue(activity) != null);
                var body = (IText)field.GetValue(activity);

                Assert.InRange(body.NaturalWidth, 1, 410);
            }
        }
    }
}
