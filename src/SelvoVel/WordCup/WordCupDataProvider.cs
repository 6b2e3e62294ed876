/*
 * Builds the WordCupQuestion list for one dataset from JSON held by an IDynamicDataProvider. The
 * second constructor loads a JSON string into that provider. GetQuestionsForDataset then reads the
 * dataset's ModelQuestion and Questions entries and turns each dictionary into a question through
 * GetQuestion. The model question comes first, followed by the Questions entries in array order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;

namespace SelvoVel.WordCup
{
    public class WordCupDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public WordCupDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public WordCupDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public List<WordCupQuestion> GetQuestionsForDataset(ITextFactory textFactory, IAudioFactory audioFactory, IMediaSet mediaSet,  int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var questionArray = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Questions"]);
            var returnList = new List<WordCupQuestion>();
            var modelQuestion = _dynamicDataProvider.ToDictionary(datasetJson["ModelQuestion"]);
            // The model question is added before the loop, so the list holds one more entry than
            // the Questions array, and an empty array still yields a one-item list.
            returnList.Add(GetQuestion(textFactory, audioFactory, mediaSet, modelQuestion));
            foreach (var jsonQuestion in questionArray)
            {
                var question = GetQuestion(textFactory, audioFactory, mediaSet, jsonQuestion);
                returnList.Add(question);
            }

            return returnList;
        }

        private WordCupQuestion GetQuestion(ITextFactory textFactory, IAudioFactory audioFactory, IMediaSet mediaSet, Dictionary<string,object>  jsonQuestion)
        {
            // QuestionNumber is shifted by one, so a stored 0 becomes question 1. That number
            // names the audio, such as question1Target, and question 1 is the only number that
            // gets completed-sentence audio.
            int questionNumber = Convert.ToInt32(jsonQuestion["QuestionNumber"]) + 1;
            string target = (string) jsonQuestion["Target"];
            string distractor1 = (string) jsonQuestion["Distractor1"];
            string distractor2 = (string) jsonQuestion["Distractor2"];
            string sentenceWithBlank = (string) jsonQuestion["SentenceWithBlank"];
            string redoSentenceWithBlank = null;
            // The redo sentence is optional; when the key is absent null is passed on, and a retry
            // reuses the first sentence.
            if(jsonQuestion.ContainsKey("RedoSentenceWithBlank"))
                redoSentenceWithBlank = (string) jsonQuestion["RedoSentenceWithBlank"];
            
            var question = new WordCupQuestion(textFactory, audioFactory, mediaSet, questionNumber, target,
                sentenceWithBlank, new List<string>(){distractor1, distractor2}, redoSentenceWithBlank);
            
            return question;
        }

    }
}
