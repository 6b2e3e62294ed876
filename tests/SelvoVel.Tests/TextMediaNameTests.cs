using Xunit;

namespace SelvoVel.Tests
{
    [Collection("ActivityHost")]
    public class TextMediaNameTests
    {
        private readonly ActivityHost _host;

        public TextMediaNameTests(ActivityHost host)
        {
            _host = host;
        }

        /// <summary>
        /// A text's media name is the text it was made with, whatever it shows later: QuestionBox
        /// puts "a) " before each answer, and Test_AnswerOnYourOwn finds the answer to press by its
        /// media name, the data's answer.
        /// </summary>
        [Fact]
        public void ATextsMediaNameIsTheTextItWasMadeWith()
        {
            using (var activity = _host.Start("EndOfProduct"))
            {
                var answer = activity.InitializeText("wax");
                answer.SetText("a) " + answer.GetText());

                Assert.Equal("a) wax", answer.GetText());
                Assert.Equal("wax", answer.MediaName);
            }
        }
    }
}
