/*
 * Builds a scoreboard graphic and five ball graphics as its children, each ball carrying a
 * highlight sprite for a correct answer and a gray sprite for a wrong one. Setup places the board,
 * lines the balls up beside it and clears their marks, and Score then marks one ball per question.
 * Show raises the board and puts the balls one layer above it, and Hide clears marks and hides
 * everything. IsDownloaded combines the state of the board, every ball and both overlays of each
 * ball.
 */
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Sprites;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.WordCup
{
    public class ScoreBoard : IDownloadable
    {
        /// <summary>
        /// Fixes the ball count, so Score accepts only question numbers 0 to 4.
        /// </summary>
        private const int NUMBEROFBALLS = 5;

        public List<ValneRex.Sprites.IGraphic> Balls {get;set;}
        public ValneRex.Sprites.IGraphic ScoreBoardGraphic {get;set;}

        #region implementation

        public ScoreBoard(IGraphicFactory graphicFactory, ValneRex.Media.IMediaSet mediaSet, string correctBall, string incorrectBall, string scoreBoard, string unscoredBall)
        {
            Balls = new List<ValneRex.Sprites.IGraphic>();

            ScoreBoardGraphic = graphicFactory.Create(mediaSet, scoreBoard, null, false);

            for (int i = 0; i < NUMBEROFBALLS; i++)
            {
                // Each ball is parented to the board, and its overlays are parented to the ball.
                var normalBall = graphicFactory.Create(mediaSet, unscoredBall, ScoreBoardGraphic, false);

                normalBall.HighlightSprite = graphicFactory.Create(mediaSet, correctBall, normalBall, false);
                normalBall.GraySprite = graphicFactory.Create(mediaSet, incorrectBall, normalBall, false);
                normalBall.Visible = false;

                Balls.Add(normalBall);
            }
        }

        public void Setup(QuaviTix.Point scoreBoardPoint)
        {
            ScoreBoardGraphic.Location = scoreBoardPoint;
            ScoreBoardGraphic.Visible = false;

            for (int i = 0; i < Balls.Count; i++)
            {
                // Balls sit 36 apart in a row offset from the board's corner; a board at (100,50)
                // puts ball 0 at (220,115) and ball 4 at (364,115).
                Balls[i].Location = new QuaviTix.Point(scoreBoardPoint.X + 120 + 36 * i, scoreBoardPoint.Y + 65);
                Balls[i].Ungray();
                Balls[i].Unhighlight();
            }
        }

        public void Score(int questionNum, bool correct)
        {
            // The question number is zero-based and indexes Balls directly, so a value outside 0
            // to 4 throws from the list indexer.
            if(correct)
                Balls[questionNum].Highlight();
            else
                Balls[questionNum].Gray();
        }

        public void Show()
        {
            ScoreBoardGraphic.Visible = true;
            ScoreBoardGraphic.ZIndex = 10;

            for (int i = 0; i < Balls.Count; i++)
            {
                Balls[i].Visible = true;
                Balls[i].HighlightSprite.Visible = false;
                Balls[i].GraySprite.Visible = false;
                // Gives the balls a z-index of 11, one above the board's 10.
                Balls[i].ZIndex = ScoreBoardGraphic.ZIndex + 1;
            }
        }

        public void Hide()
        {
            ScoreBoardGraphic.Visible = false;
            foreach (var ball in Balls)
            {
                ball.Unhighlight();
                ball.Ungray();
                ball.Visible = false;
            }
        }

        #endregion

        public bool IsDownloaded { 
            get 
            { 
                return ScoreBoardGraphic.IsDownloaded 
                    && Balls.All(x => x.IsDownloaded && ((IDownloadable)x.HighlightSprite).IsDownloaded && ((IDownloadable)x.GraySprite).IsDownloaded); 
            } 
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }
    }
}
