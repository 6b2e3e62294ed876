using System;
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.WireEntities;


namespace SelvoVel.PreAndPlacementTest
{
    /// <summary>
    /// End-of-section screen that reads out and shows "N of M correct", then waits for the learner
    /// to press Continue on the nav bar.
    /// </summary>
    internal class TestSectionFeedbackPlayer : TestQuestionPlayer
    {
        private IAudio _youveFinishedAudio;
        private IAudio _outOfAudio;
        private IAudio _numTotalAudio;
        private IAudio _youGotAudio;
        private IAudio _numCorrectAudio;
        private IAudio _correctAudio;
        private IAudio _clickHereWhenDone;

        /// <summary>
        /// Captured once, in the constructor, from TestResults, so the screen shows the counts as
        /// they were when this player was built.
        /// </summary>
        private readonly int _numCorrect;
        private readonly int _numPossible;

        private IGraphic _backgroundGraphic;
        private IText _scoreText;
        private IText _sectionText;
        private IText _titleText;
        private string[] _dataStrings;
        private string _sectionName;
        private string _unitNumber;
        private string _testType = "Post";

        public TestSectionFeedbackPlayer(QuestionPlayerDependencies dependencies, string sectionName, string unitNumber) : base(dependencies)
        {
            _sectionName = sectionName;
            _unitNumber = unitNumber;
            _numPossible = TestResults.NumberQuestions;
            _numCorrect = TestResults.NumberCorrect;
        }

        public override WaitEvent[] Initialize()
        {
            var queue = new List<WaitEvent>(base.Initialize());

            _backgroundGraphic = Factory.GraphicFactory.Create(MediaSet, "PPT_endscreen");
            QuestionDisposables.Add(_backgroundGraphic);
            queue.Add(_backgroundGraphic.Download());

            _youveFinishedAudio = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_instruction_finishedpart_audio",
                GetAudioTypeByAudioName("PPT_instruction_finishedpart_audio"));

            _youGotAudio = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_instruction_questionsyougot_audio",
                GetAudioTypeByAudioName("PPT_instruction_questionsyougot_audio"));

            _outOfAudio = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_instruction_outof_audio",
                GetAudioTypeByAudioName("PPT_instruction_outof_audio"));

            _correctAudio = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_instruction_correct_audio",
                GetAudioTypeByAudioName("PPT_instruction_correct_audio"));

            // The spoken number is a clip named after the count; a score of 7 loads
            // "PPT_number_7_audio". A clip must exist for every count that can occur.
            _numTotalAudio = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_number_" + _numPossible + "_audio",
                GetAudioTypeByAudioName("PPT_number_" + _numPossible + "_audio"));

            _clickHereWhenDone = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_instruction_clickwhendone_audio",
                GetAudioTypeByAudioName("PPT_instruction_clickwhendone_audio"));

            _numCorrectAudio = Factory.AudioFactory.Create(
                MediaSet,
                "PPT_number_" + _numCorrect + "_audio",
                GetAudioTypeByAudioName("PPT_number_" + _numCorrect + "_audio"));

            _scoreText = Factory.TextFactory.Create(SetScoreText());

            _sectionText = Factory.TextFactory.Create(SetSectionText());

            _titleText = Factory.TextFactory.Create(SetTitleText());

            QuestionDisposables.Add(_scoreText);
            QuestionDisposables.Add(_sectionText);
            QuestionDisposables.Add(_titleText);

            // Every clip, including the "you've finished" clip, is queued for download here.
            queue.Add(_youveFinishedAudio.Download());
            queue.Add(_numTotalAudio.Download());
            queue.Add(_clickHereWhenDone.Download());
            queue.Add(_numCorrectAudio.Download());
            queue.Add(_youGotAudio.Download());
            queue.Add(_outOfAudio.Download());
            queue.Add(_correctAudio.Download());

            return queue.ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            _backgroundGraphic.Location = new Point(17, 25);

            _scoreText.FontFamily = FontFamily.Arvo;
            _scoreText.FontSize = 48;
            _scoreText.TextAlignment = TextAlignment.Center;
            _scoreText.Width = 200.0;
            // Centers the 200-wide box on x = 300, so it starts at x = 200.
            _scoreText.Location = new Point(300.0 - (_scoreText.Width / 2), 300);

            //_sectionText is used to hold the title of the section the student has just finished. It changes based on what section just finished.
            _sectionText.FontFamily = FontFamily.Arvo;
            _sectionText.FontSize = 36;
            _sectionText.TextAlignment = TextAlignment.Center;
            _sectionText.Width = 350.0;
            _sectionText.Location = new Point(300.0 - (_sectionText.Width / 2), 175);

            //_titleText is the main text of the prompt that refers back to what Unit the tests are over.
            _titleText.FontFamily = FontFamily.Arvo;
            _titleText.FontSize = 48;
            _titleText.SetColor(new Color(119, 97, 168));
            // No width is set on the title, so this centers on x = 400 by whatever width the text
            // itself takes.
            _titleText.Location = new Point(400.0 - (_titleText.Width / 2), 70);

            _clickHereWhenDone.Started += ClickHereWhenDoneStarted;
            _clickHereWhenDone.Stopped += ClickHereWhenDoneStopped;
        }

        public override void Play()
        {
            base.Play();

            // Hide check button so they can't hurry through answers
            CheckButton.Opacity = 0;

            // Read out as: finished, out of, total, you got, correct count, correct, then click
            // when done.
            AudioManager.Play(
                new AudioSequence(new IAudio[]
                {
                    _youveFinishedAudio,
                    _outOfAudio,
                    _numTotalAudio,
                    _youGotAudio,
                    _numCorrectAudio,
                    _correctAudio,
                    _clickHereWhenDone
                }));
            AudioManager.SetLastInstruction(_clickHereWhenDone);
        }

        /// <summary>
        /// Sets up the scoreText text.
        /// </summary>
        /// <returns>The string that imbues _scoreText for this section</returns>
        private string SetScoreText()
        {
            return _numCorrect + " of " + _numPossible + " correct";
        }

        /// <summary>
        /// Sets up the sectionText text. Used to display the current section the student has just completed. Has to be replace the "." with a "," for spacing issues. 
        /// </summary>
        /// <returns>The string that imbues _sectionText for this section</returns>
        private string SetSectionText()
        {
            return _sectionName.Replace(".", ",");
        }

        /// <summary>
        /// Sets up the titleText text. Used to show which unit the student just completed and how they did on that unit. 
        /// </summary>
        /// <returns>The string that imbues _titleText for this activity</returns>
        private string SetTitleText()
        {
            // _testType is always "Post", so the title reads, for example, "Unit 3 Post Test".
            return "Unit " + _unitNumber + " " + _testType + " Test";
        }

        /// <summary>
        /// Move On is shown and flashes while the prompt plays.
        /// </summary>
        private void ClickHereWhenDoneStarted(object sender, AudioEventArgs audioEventArgs)
        {
            NavBar.EnableButton(NavBarButton.MoveOn, false);
            NavBar.LegacyShow(false, false);
            NavBar.StartFlashing(NavBarButton.MoveOn);
        }

        private void ClickHereWhenDoneStopped(object sender, AudioEventArgs e)
        {
            // The learner can press Continue once the prompt has ended.
            if (!UserInput.IsEnabled)
            {
                EnableUserInput();
            }
            NavBar.StopFlashing(NavBarButton.MoveOn);
        }



        /// <summary>
        /// Continue counts as the answer for this screen; the base move-on action passed in is
        /// never called.
        /// </summary>
        public override void MoveOnButton(Action baseMoveOn)
        {
            FireAnswered(this, new EventArgs());
        }

        public override void Dispose()
        {
            _clickHereWhenDone.Started -= ClickHereWhenDoneStarted;
            _clickHereWhenDone.Stopped -= ClickHereWhenDoneStopped;

            base.Dispose();
        }
    }
}
