/*
 * Builds the passage as paged text inside the frame, doubling line breaks unless SingleSpace is
 * set, and turns on the page arrows only when the text overflows one page. It also ties passage
 * flashing to the intro sequence, so base.SetUp must run first.
 */
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    internal abstract class PagedPassagePlayer : BookQuestionPlayer
    {
        public bool SingleSpace { get; set; }

        public PagedPassagePlayer(QuestionPlayerDependencies dependencies) : base(dependencies)
        {
        }
        
        public override void SetUp()
        {
            base.SetUp();

            var passageText = Factory.TextFactory.Create("");
            passageText.Width = 337;
            passageText.FontSize = 20;
            passageText.Location = new Point(62, 28);
            passageText.SetHighlightColor(HighlightColor);
            passageText.ZIndex = 2;

            string passageTextData = Data.TestPassage.Text;
            if (!SingleSpace)
            {
                // Each "\n" becomes "\n\n", so "a\nb" turns into "a\n\nb".
                passageTextData = passageTextData.Replace("\n", "\n\n");
            }
            PassageText = new PagedText(passageText, passageTextData, 490, HighlightColor);
            QuestionDisposables.Add(PassageText);

            // A passage that fits on one page gets no arrows or turn-page prompt.
            if (PassageText.CanPageForward)
                SetUpForMultiPagePassage();
            IntroAudioSequence.Started += IntroSequenceStarted;
            IntroAudioSequence.Stopped += IntroSequenceStopped;
        }
    }
}
