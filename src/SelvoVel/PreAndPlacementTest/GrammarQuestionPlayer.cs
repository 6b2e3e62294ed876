/*
 * Base class for grammar questions. It shows the question text centred near the top, lays out the
 * answer options in a column below it inside a coloured box, and can place a framed picture to the
 * left of that box. A subclass that wants the picture calls AddFramedPicture before SetUp, because
 * SetUp places the frame only when it already exists. The single question audio highlights the
 * text while it plays and enables user input when it stops. Created sprites go into
 * QuestionDisposables.
 */
using System;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    internal abstract class GrammarQuestionPlayer : TestQuestionPlayer
    {
        protected IAudio QuestionAudio;
        protected IText QuestionText;
        protected IRectangleSprite WhiteBox;
        protected int OptionIndent = 25;
        protected int BoxMargin = 100;
        protected int TextMargin = 50;
        protected int OptionGap = 20;
        private IGraphic _pictureFrame;
        private IGraphic _picture;

        protected GrammarQuestionPlayer(QuestionPlayerDependencies dependencies) : base(dependencies, false) { }

        public override void SetUp()
        {
            base.SetUp();
            // Single() throws unless there is exactly one question audio.
            QuestionAudio = QuestionAudios.Single();

            QuestionText = Factory.TextFactory.Create(Data.Text);
            QuestionText.FontSize = 24;
            QuestionText.SetHighlightColor(HighlightColor);
            QuestionText.ZIndex = 2;
            // Centres the text on the point (400, 100). For example, a text 300 wide and 40 high
            // is placed at (250, 80).
            QuestionText.Location = new Point(400 - (QuestionText.Width) / 2, 100 - QuestionText.Height / 2);
            QuestionText.Enable();
            QuestionDisposables.Add(QuestionText);

            Options = SetUpAnswerTextBoxes(Data.TestQuestionTestOptions.ToList(), 32);
            // Finds the widest option so the whole column can be centred on it; Options[0] throws
            // if there are no options.
            ISprite longestOption = Options[0];
            foreach (ISprite option in Options) if (option.Width > longestOption.Width) longestOption = option;

            // The column's left edge is the question's centre minus half the widest option. For
            // example, with X 250 and width 300 the centre is 400, and a widest option of 200
            // gives x = 300.
            double optionXLocation = QuestionText.X + QuestionText.Width / 2 - longestOption.Width / 2;
            // The options are spread with the same x, from OptionGap below the question's bottom
            // edge down to y 500.
            Options.EvenlyDistribute(new Point(optionXLocation, QuestionText.ScreenRect.Bottom + OptionGap), new Point(optionXLocation, 500));

            // The box is built from the options' final positions, so it must follow the layout
            // above.
            WhiteBox = Factory.RectangleFactory.Create(Options.BoundingRect(15));
            WhiteBox.SetColor(BoxBackgoundColor);
            QuestionDisposables.Add(WhiteBox);

            // The frame exists only if AddFramedPicture ran before SetUp; otherwise no picture is
            // shown.
            if (_pictureFrame != null)
            {
                _pictureFrame.ZIndex = ContentZIndex;
                // The picture is sized and placed inside the frame first; the frame is then
                // positioned from WhiteBox, so WhiteBox must already exist.
                _picture.ChangeParentTo(_pictureFrame);
                _picture.Resize(FrameGraphicSize, FrameGraphicSize);
                _picture.Location = GetIconPointInFrame(_pictureFrame, _picture);
                // Left of the answer box, level with its middle.
                _pictureFrame.Location = new Point(WhiteBox.X - _pictureFrame.Width - WhiteBoxMargin, WhiteBox.Y + WhiteBox.Height / 2 - _pictureFrame.Height / 2);
            }

            QuestionAudio.Started += QuestionAudioStarted;
            QuestionAudio.Stopped += QuestionAudioStopped;
        }

        /// <summary>
        /// Shows the named picture in a frame left of the answer box (laid out in SetUp); call from
        /// Initialize and wait on the returned downloads.
        /// </summary>
        protected WaitEvent[] AddFramedPicture(string pictureName)
        {
            _pictureFrame = Factory.GraphicFactory.Create(MediaSet, "image_icon_frame");
            _picture = Factory.GraphicFactory.Create(MediaSet, pictureName);
            QuestionDisposables.Add(_pictureFrame);
            QuestionDisposables.Add(_picture);
            return new WaitEvent[] { new DownloadWaitEvent(_pictureFrame), new DownloadWaitEvent(_picture) };
        }

        private void QuestionAudioStopped(object s, AudioEventArgs e)
        {
            QuestionText.Unhighlight();
            // User input is enabled only once the question audio has finished.
            EnableUserInput();
        }

        private void QuestionAudioStarted(object s, AudioEventArgs e)
        {
            QuestionText.Highlight();
        }

        public override void Dispose()
        {
            // Removes the handlers added in SetUp before the base class disposes.
            QuestionAudio.Started -= QuestionAudioStarted;
            QuestionAudio.Stopped -= QuestionAudioStopped;
            base.Dispose();
        }
    }
}
