/*
 * Ends a pretest section by announcing the score and then playing feedback that depends on
 * mastery, without recording results. Initialize builds the audio and video asset names from the
 * test results, the mastery threshold and one random number, then returns their download waits.
 * SetUp shows the section name and an "N out of M correct" line in a box, and attaches handlers to
 * a four-clip audio sequence. Play runs that sequence. When the affirmation clip stops, the reward
 * video becomes visible; when the reward clip starts, the text is hidden and the video plays; when
 * the reward clip stops, the screen reports answered. A single-question test skips all of this and
 * answers at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.PreAndPlacementTest
{
    internal class PretestConclusion : TestQuestionPlayer
    {
        #region Private Members

        /// <summary>
        /// _previousType chooses the section title and the affirmation clip, and _minPortion is
        /// compared with TestResults.Score to decide mastery.
        /// </summary>
        private readonly ClientTestFormatType _previousType;
        private readonly double _minPortion;
        private IAudio _correctScoreAudio, _outOfScoreAudio;
        private IAudio _feedbackAudio, _feedbackRewardAudio;
        private IVideo _feedbackRewardVideo;
        private IText _numCorrectText, _sectionName;
        private AudioSequence _conclusionAudioSequence;
        private IRectangleSprite _whitebox;

        #endregion

        #region Constructor

        public PretestConclusion(QuestionPlayerDependencies dependencies, ClientTestFormatType previousType,
            double minPortion) :
                base(dependencies, false)
        {
            _previousType = previousType;
            _minPortion = minPortion;
            ShouldRecordResults = false;
        }

        #endregion

        #region Public Methods

        public override WaitEvent[] Initialize()
        {
            var previousItems = base.Initialize();

            // Audio
            var correctScoreString = "PT_score_" + TestResults.NumberCorrect;
            // The clip name carries the number of correct answers, so 3 correct gives PT_score_3,
            // and the audio type is looked up from that name.
            _correctScoreAudio = Factory.AudioFactory.Create(MediaSet, correctScoreString,
                GetAudioTypeByAudioName(correctScoreString));
            // A one-question test asks for PT_score_outof_2 rather than _1, although Play never
            // plays the sequence in that case.
            var numQuestions = TestResults.NumberQuestions == 1 ? 2 : TestResults.NumberQuestions;
            var outOfScoreString = "PT_score_outof_" + numQuestions;
            _outOfScoreAudio = Factory.AudioFactory.Create(MediaSet, outOfScoreString,
                GetAudioTypeByAudioName(outOfScoreString));

            // Feedback
            var isMastered = TestResults.Score >= _minPortion;
            // Mastery means Score >= _minPortion, so 0.8 against 0.75 counts as mastered. The
            // result picks the prefix shared by the affirmation clip and the reward video.
            var feedbackAffirmStringPrefix = isMastered ? "PT_mstrd_" : "PT_unmstrd_";
            // This single random number feeds into both the reward clip name and the reward video
            // name.
            var randFeedbackNumber = RandomFactory.Next(0, 4);
            // For example, mastered letter recognition gives PT_mstrd_letrec.
            var feedbackAffirmString = feedbackAffirmStringPrefix + GetPretestAffirmationAudioString(_previousType);
            _feedbackAudio = Factory.AudioFactory.Create(MediaSet, feedbackAffirmString,
                GetAudioTypeByAudioName(feedbackAffirmString));

            // Reward
            var feedbackRewardString = "PT_reward_" + (isMastered ? randFeedbackNumber + 1 : randFeedbackNumber + 8);
            // Mastered rewards are numbered at the random number plus 1 and unmastered ones at
            // plus 8. A draw of 2 gives PT_reward_3 with PT_mstrd_vid_2, or PT_reward_10 with
            // PT_unmstrd_vid_2.
            _feedbackRewardAudio = Factory.AudioFactory.Create(MediaSet, feedbackRewardString,
                GetAudioTypeByAudioName(feedbackRewardString));

            var feedbackRewardVideoString = feedbackAffirmStringPrefix + "vid_" + randFeedbackNumber;
            _feedbackRewardVideo = Factory.VideoFactory.Create(AudioManager, MediaSet, feedbackRewardVideoString);
            // Only the video is added to QuestionDisposables, not the four audio clips.
            QuestionDisposables.Add(_feedbackRewardVideo);

            // Waits for the base items come first, followed by one download wait per clip and one
            // for the video.
            return
                previousItems.Concat(
                        new[]
                        {
                            new DownloadWaitEvent(_correctScoreAudio),
                            new DownloadWaitEvent(_outOfScoreAudio),
                            new DownloadWaitEvent(_feedbackAudio),
                            new DownloadWaitEvent(_feedbackRewardAudio),
                            new DownloadWaitEvent(_feedbackRewardVideo)
                        })
                    .ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            // The check button is hidden because the screen ends when the reward clip stops.
            CheckButton.Visible = false;

            // This produces text such as "3 out of 5 correct". It is created first because its
            // width drives the layout below.
            _numCorrectText =
                Factory.TextFactory.Create(string.Format("{0} out of {1} correct", TestResults.NumberCorrect,
                    TestResults.NumberQuestions));
            _numCorrectText.FontSize = 32;
            _numCorrectText.ZIndex = 2;
            _numCorrectText.TextAlignment = TextAlignment.Center;

            _sectionName = Factory.TextFactory.Create(GetCurriculumAreaName(_previousType));
            _sectionName.FontSize = 24;
            _sectionName.ZIndex = 2;
            // The section name is given the score text's width so that both texts start from the
            // same x.
            _sectionName.Width = _numCorrectText.Width;
            _sectionName.TextAlignment = TextAlignment.Center;

            var sprites = new List<ISprite> {_sectionName, _numCorrectText};

            // Both texts are distributed between y 0 and 600 at x = 400 minus half the score
            // text's width, so a width of 300 gives x 250.
            sprites.EvenlyDistribute(new Point(400 - (_numCorrectText.Width/2), 0),
                new Point(400 - (_numCorrectText.Width/2), 600));

            // Create whitebox
            _whitebox = Factory.RectangleFactory.Create(sprites.BoundingRect(15));
            // The box is built from the bounding rectangle of both texts, with 15 as the margin.
            _whitebox.SetColor(BoxBackgoundColor);
            // The box sits under the texts (1 below 2).
            _whitebox.ZIndex = 1;

            _feedbackRewardVideo.Location = new Point(0, 0);
            _feedbackRewardVideo.ZIndex = 3;
            // The video sits above everything (3), but stays hidden until the affirmation clip
            // stops.
            _feedbackRewardVideo.Visible = false;

            // The clips play in the order: correct count, out-of count, affirmation, reward. The
            // handlers below respond to the last two.
            _conclusionAudioSequence = new AudioSequence(new[]
            {
                _correctScoreAudio,
                _outOfScoreAudio,
                _feedbackAudio,
                _feedbackRewardAudio
            });
            
            _feedbackAudio.Stopped += FeedbackAudioStopped;
            _feedbackRewardAudio.Started += FeedbackRewardAudioStarted;
            _feedbackRewardAudio.Stopped += FeedbackRewardAudioStopped;
        }

        private void FeedbackRewardAudioStopped(object s, AudioEventArgs e)
        {
            // The end of the reward clip ends the screen.
            FireAnswered(this, new EventArgs());
        }

        private void FeedbackRewardAudioStarted(object s, AudioEventArgs e)
        {
            // The start of the reward clip clears the score panel and plays the video, which was
            // made visible when the affirmation clip ended.
            _numCorrectText.Visible = false;
            _sectionName.Visible = false;
            _whitebox.Visible = false;
            
            _feedbackRewardVideo.Play();
        }

        private void FeedbackAudioStopped(object s, AudioEventArgs e)
        {
            _feedbackRewardVideo.Visible = true;
        }

        public override void Play()
        {
            base.Play();

            // With only one question, the whole sequence is skipped and the screen answers
            // immediately.
            if (TestResults.NumberQuestions == 1)
            {
                FireAnswered(this, new EventArgs());
            }
            else
            {
                // The reward clip is registered as the last instruction before the sequence
                // starts.
                AudioManager.SetLastInstruction(_feedbackRewardAudio);
                AudioManager.Play(_conclusionAudioSequence);
            }
        }

        public override void Dispose()
        {
            // Removes the three handlers attached in SetUp.
            _feedbackAudio.Stopped -= FeedbackAudioStopped;
            _feedbackRewardAudio.Started -= FeedbackRewardAudioStarted;
            _feedbackRewardAudio.Stopped -= FeedbackRewardAudioStopped;
            base.Dispose();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Maps the format type to the affirmation clip's topic suffix. Several types share the
        /// same suffix, and any type not listed returns an empty string.
        /// </summary>
        private string GetPretestAffirmationAudioString(ClientTestFormatType formatType)
        {
            var typeString = string.Empty;
            switch (formatType)
            {
                case ClientTestFormatType.MultipleChoiceLetterRecognition:
                    typeString = "letrec";
                    break;
                case ClientTestFormatType.MultipleChoiceWordRecognition:
                case ClientTestFormatType.MultipleChoiceOSRSentenceCompletion:
                case ClientTestFormatType.MultipleChoiceOSRWordRecognition:
                    typeString = "wordrec";
                    break;
                case ClientTestFormatType.MultipleChoiceBeginningBookAudio:
                case ClientTestFormatType.MultipleChoiceBeginningBook:
                    typeString = "pascomp";
                    break;
                case ClientTestFormatType.MultipleChoiceAcademicVocabGraphic:
                case ClientTestFormatType.MultipleChoiceAcademicVocabAudio:
                case ClientTestFormatType.MultipleChoiceBasicVocabAudio:
                case ClientTestFormatType.WordMeaning:
                    typeString = "vocab";
                    break;
                case ClientTestFormatType.MultipleChoiceListeningCompGraphic:
                case ClientTestFormatType.MultipleChoiceListeningCompAudio:
                    typeString = "liscomp";
                    break;
                case ClientTestFormatType.YesNoGrammarAudio:
                case ClientTestFormatType.YesNoGrammarGraphic:
                case ClientTestFormatType.MultipleChoiceGrammarAudio:
                case ClientTestFormatType.MultipleChoiceGrammarText:
                case ClientTestFormatType.MultipleChoiceGrammarSubject:
                case ClientTestFormatType.SentenceCompletion:
                    typeString = "gram";
                    break;
            }
            return typeString;
        }

        /// <summary>
        /// Maps the format type to the section title shown above the score. This grouping differs
        /// from the clip suffixes: the OSR types show "Word Knowledge" here but use wordrec for
        /// their clip. WordMeaning and SentenceCompletion are not listed, so they get an empty
        /// title.
        /// </summary>
        private string GetCurriculumAreaName(ClientTestFormatType formatType)
        {
            var curriculumString = string.Empty;
            switch (formatType)
            {
                case ClientTestFormatType.MultipleChoiceLetterRecognition:
                    curriculumString = "Letter Recognition";
                    break;
                case ClientTestFormatType.MultipleChoiceWordRecognition:
                    curriculumString = "Word Recognition";
                    break;
                case ClientTestFormatType.MultipleChoiceBeginningBookAudio:
                case ClientTestFormatType.MultipleChoiceBeginningBook:
                case ClientTestFormatType.MultipleChoiceOSRSentenceCompletion:
                case ClientTestFormatType.MultipleChoiceOSRWordRecognition:
                    curriculumString = "Word Knowledge";
                    break;
                case ClientTestFormatType.MultipleChoiceBasicVocabAudio:
                    curriculumString = "Basic Vocabulary";
                    break;
                case ClientTestFormatType.MultipleChoiceAcademicVocabGraphic:
                case ClientTestFormatType.MultipleChoiceAcademicVocabAudio:
                    curriculumString = "Academic Vocabulary";
                    break;
                case ClientTestFormatType.MultipleChoiceListeningCompAudio:
                    curriculumString = "Listening Comprehension 1";
                    break;
                case ClientTestFormatType.MultipleChoiceListeningCompGraphic:
                    curriculumString = "Listening Comprehension 2";
                    break;
                case ClientTestFormatType.YesNoGrammarAudio:
                case ClientTestFormatType.YesNoGrammarGraphic:
                    curriculumString = "Grammar 1";
                    break;
                case ClientTestFormatType.MultipleChoiceGrammarAudio:
                case ClientTestFormatType.MultipleChoiceGrammarSubject:
                    curriculumString = "Grammar 2";
                    break;
            }
            return curriculumString;
        }

        #endregion
    }
}
