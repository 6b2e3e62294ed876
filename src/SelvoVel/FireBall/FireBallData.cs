/*
 * Loads one dataset's data through the provider when constructed, then turns its three question
 * lists into FireBallQuestion objects that share the same audio factory, text factory, media set
 * and the dataset's WordPart. Each getter builds a fresh list of new questions on every call, so
 * each question's audio and text are created through the factories again.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Factory;
using ValneRex.Media;
using System.Collections.Generic;

namespace SelvoVel.FireBall
{
    public class FireBallData
    {
        private FireBallDatasetData _datasetData;

        private IAudioFactory _audioFactory;
        private ITextFactory _textFactory;
        private IMediaSet _mediaSet;

        public FireBallData(int dataset, FireBallDataProvider dataProvider, 
            IAudioFactory audioFactory, ITextFactory textFactory, IMediaSet mediaSet)
        {
            // Read once here; every getter later reads this snapshot, so the provider must already
            // hold JSON containing this dataset.
            this._datasetData = dataProvider.GetDatasetData(dataset);

            this._audioFactory = audioFactory;
            this._textFactory = textFactory;
            this._mediaSet = mediaSet;
        }

        public string GetWordPart()
        {
            return this._datasetData.WordPart;
        }

        public List<FireBallQuestion> GetQuestions()
        {
            List<FireBallQuestion> questions = new List<FireBallQuestion>();

            for (int i = 0; i < this._datasetData.Questions.Count; i++)
            {
                FireBallQuestionData questionData = this._datasetData.Questions[i];

                // Each entry yields a question with exactly two distractors and normal-speed
                // recordings for target and distractors.
                questions.Add(new FireBallQuestion(this._audioFactory, this._textFactory, this._mediaSet,
                    questionData.Target, this._datasetData.WordPart,
                    new List<string> { questionData.Distractor1, questionData.Distractor2 }));
            }

            return questions;
        }

        public List<FireBallQuestion> GetFirstDemoSetQuestions()
        {
            List<FireBallQuestion> questions = new List<FireBallQuestion>();

            for (int i = 0; i < this._datasetData.FirstDemoQuestions.Count; i++)
            {
                FireBallQuestionData questionData = this._datasetData.FirstDemoQuestions[i];

                // Every first-demo question uses the slow target recording, but only index 0 also
                // uses slow distractor recordings; with three entries, questions 1 and 2 get
                // normal distractor audio.
                questions.Add(new FireBallQuestion(this._audioFactory, this._textFactory, this._mediaSet, 
                    questionData.Target, this._datasetData.WordPart, 
                    new List<string> { questionData.Distractor1, questionData.Distractor2 }, true, i == 0));
            }

            return questions;
        }

        public List<FireBallQuestion> GetSecondDemoSetQuestions()
        {
            List<FireBallQuestion> questions = new List<FireBallQuestion>();

            for (int i = 0; i < this._datasetData.SecondDemoQuestions.Count; i++)
            {
                FireBallQuestionData questionData = this._datasetData.SecondDemoQuestions[i];

                // Same as the main questions: no slow flags, so normal-speed recordings
                // throughout.
                questions.Add(new FireBallQuestion(this._audioFactory, this._textFactory, this._mediaSet, 
                    questionData.Target, this._datasetData.WordPart, 
                    new List<string> { questionData.Distractor1, questionData.Distractor2 }));
            }

            return questions;
        }
    }
}
