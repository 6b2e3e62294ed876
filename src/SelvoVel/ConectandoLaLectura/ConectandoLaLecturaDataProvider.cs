/*
 * Reads one dataset from a dynamic data provider, copies it into typed dataset, question and
 * option objects, and answers per-dataset layout questions from hard-coded tables. The JSON-taking
 * constructor loads data into the provider before any lookup, while the other expects the provider
 * to hold it already. GetDatasetData walks dataset, then Questions, then Options, keeping source
 * order at each level. The page-count and page-audio methods key on the same fifteen dataset
 * numbers: those get audio and their own page count, and every other dataset gets five pages and
 * no audio.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ConectandoLaLectura
{
    public class ConectandoLaLecturaDataProvider
    {
        /// <summary>
        /// Shared by every lookup; it is passed in, not created, so one provider can serve several
        /// instances.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public ConectandoLaLecturaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor first so the field is set before LoadJson runs on it.
        /// </summary>
        public ConectandoLaLecturaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public ConectandoLaLecturaDatasetData GetDatasetData(int dataset)
        {
            var datasetData = _dynamicDataProvider.GetDatasetJson(dataset);

            // Convert.ToInt32 takes any convertible numeric value the parser returns (long,
            // double, string), where a direct (int) cast on a boxed long would throw.
            var datasetReturn = new ConectandoLaLecturaDatasetData
                                    {
                                        DatasetNum = Convert.ToInt32(datasetData["DatasetNum"]),
                                        QuestionType = (string) datasetData["QuestionType"],                    
                                        Questions = new List<ConectandoLaLecturaQuestionData>(),
                                    };

            // Each question dictionary is mapped in list order, so question positions match the
            // source array.
            var questions = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["Questions"]).ToList();

            foreach (var question in questions)
            {
                var questionReturn = new ConectandoLaLecturaQuestionData
                {
                    QuestionText = (string) question["QuestionText"],                                       
                    SkillName = (string) question["SkillName"],
                    QuestionAudio = (string) question["QuestionAudio"],                
                    Options = new List<ConectandoLaLecturaOptionData>(),
                };

                // Options are nested one level deeper and are read the same way, per question.
                var options =
                    _dynamicDataProvider.ToArrayOfDictionaries(question["Options"]).ToList
                        ();

                foreach (var option in options)
                {
                    var optionReturn = new ConectandoLaLecturaOptionData
                    {
                        OptionText = (string)option["OptionText"],
                        OptionAudio = (string) option["OptionAudio"],
                    };

                    questionReturn.Options.Add(optionReturn);
                }

                datasetReturn.Questions.Add(questionReturn);
            }

            return datasetReturn;
        }

        /// <summary>
        /// Returns false only for the listed dataset and question pairs; any other pair, including
        /// unknown datasets, returns true. For dataset 29, question 1 gives true and question 2 or
        /// later gives false.
        /// </summary>
        public bool RepeatTargetWord(int dataset, int questionNum)
        {
            if (dataset == 27 && questionNum == 3) return false;
            if (dataset == 28 && questionNum == 3) return false;
            if (dataset == 29 && questionNum > 1) return false;
            if (dataset == 30 && questionNum == 3) return false;
            if (dataset == 31 && questionNum > 1) return false;
            if (dataset == 77 && questionNum == 3) return false;
            if (dataset == 78 && questionNum == 3) return false;
            return true;
        }

        public int GetNumPages(int datasetNum)
        {
            // Only the listed datasets have their own count; for example dataset 5 gives 15, while
            // dataset 6 falls to the default of 5.
            switch (datasetNum)
            {
                case 1:
                    return 11;
                case 2:
                    return 10;
                case 3:
                    return 9;
                case 4:
                    return 9;
                case 5:
                    return 15;
                case 8:
                    return 11;
                case 11:
                    return 17;
                case 14:
                    return 11;
                case 18:
                    return 14;
                case 23:
                    return 11;
                case 28:
                    return 8;
                case 33:
                    return 11;
                case 36:
                    return 11;
                case 41:
                    return 7;
                case 44:
                    return 7;   
                default:
                    return 5;
            }
        }

        public bool PlayPageAudio(int datasetNum)
        {
            // These cases match the ones with an explicit count in GetNumPages, so adding a
            // dataset to one switch usually means adding it to the other.
            switch (datasetNum)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 8:
                case 11:
                case 14:
                case 18:
                case 23:
                case 28:
                case 33:
                case 36:
                case 41:
                case 44:
                    return true;
            }

            // Reached by any dataset not listed above.
            return false;
        }
    }
}
