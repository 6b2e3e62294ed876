/*
 * Builds a VocrabIslandData for one dataset number by reading dataset records from an
 * IDynamicDataProvider and turning each question info into one VocrabIslandWordInfo. The numeric
 * QuestionItemType of each question item decides which word-info field its Text fills, and type 4
 * further dispatches on the item's Description string. Two private helpers split skill-name and
 * alternate-word-form texts into lists. When built from JSON, the provider's LoadJson runs in the
 * constructor, so data is loaded before any lookup.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.VocrabIsland
{
    public class VocrabIslandDataProvider
    {
        readonly IDynamicDataProvider _dynamicDataProvider;

        public VocrabIslandDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor first so the field is assigned before LoadJson is called
        /// on it.
        /// </summary>
        public VocrabIslandDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public VocrabIslandData GetDatasetData(int datasetNumber)
        {
            var dataset = _dynamicDataProvider.GetDatasetJson(datasetNumber);
            // The returned Dataset number comes from the record's own "Dataset" value, converted
            // with Convert.ToInt32, not from the datasetNumber argument.
            var datasetNum = System.Convert.ToInt32(dataset["Dataset"]);
            var data = new VocrabIslandData { Dataset = datasetNum };
            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(dataset["QuestionInfos"]);
            // A null QuestionInfos list yields data with only Dataset set and no question data;
            // the inner QuestionItems list gets no such check.
            if(questionInfos != null)
            {
                foreach (var questionInfo in questionInfos)
                {
                    var wordInfo = new VocrabIslandWordInfo();
                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    foreach (var questionItem in questionItems)
                    {
                        int questionItemType = System.Convert.ToInt32(questionItem["QuestionItemType"]);
                        // Type numbers not listed here are ignored. Types 1, 2 and 7 overwrite a
                        // single field, so a later item of the same type wins, while types 3, 5
                        // and 6 append to lists.
                        switch (questionItemType)
                        {
                            case 6:
                                var skillNames = formatSkillNames(questionItem["Text"] as string);
                                foreach (string skill in skillNames)
                                {
                                    wordInfo.SkillNames.Add(skill);
                                }
                                break;

                            case 1:
                                wordInfo.TargetWord = questionItem["Text"] as string;
                                break;

                            case 2:
                                wordInfo.CorrectDefinition = questionItem["Text"] as string;
                                break;

                            case 3:
                                wordInfo.Distractors.Add(questionItem["Text"] as string);
                                break;

                            case 5:
                                var altwords = formatAltWords(questionItem["Text"] as string);
                                foreach (string altword in altwords)
                                {
                                    wordInfo.AltWordForms.Add(altword);
                                }
                                break;

                            case 4:
                                // Descriptions other than these four leave the word info
                                // unchanged.
                                switch (questionItem["Description"] as string)
                                {
                                    case "Part of Speech":
                                        wordInfo.PartOfSpeech = questionItem["Text"] as string;
                                        break;
                                    case "Sentence":
                                        wordInfo.Sentence = questionItem["Text"] as string;
                                        break;
                                    case "Clickable Word in Sentence":
                                        wordInfo.WordInSentence = questionItem["Text"] as string;
                                        break;
                                    case "Illustration Type":
                                        wordInfo.IllustrationType = questionItem["Text"] as string;
                                        break;
                                }

                                break;

                            case 7:
                                wordInfo.DatasetName = questionItem["Text"] as string;
                                break;
                        }
                    }
                    // Each question info adds exactly one word info, even when none of its items
                    // matched a known type.
                    data.QuestionData.Add(wordInfo);
                }
            }

            return data;
        }

        /// <summary>
        /// Splits on semicolons and drops empty pieces, so "A;;B;" gives ["A", "B"]. Pieces are not
        /// trimmed, so "A; B" gives "A" and " B".
        /// </summary>
        private List<string> formatSkillNames(string altwords)
        {
            var altDict = altwords.Split(new[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries);
            var skillList = new List<string>();
            foreach (string skill in altDict)
            {
                skillList.Add(skill);
            }
            return skillList;
        }
        private List<string> formatAltWords(string altwords)
        {
            // Splits on either line ending and drops empty entries, so "run\r\nran\n\nruns" gives
            // ["run", "ran", "runs"].
            var altDict = altwords.Split(new[] {"\n","\r\n"}, System.StringSplitOptions.RemoveEmptyEntries);
            var skillList = new List<string>();
            foreach (string skill in altDict)
            {
                skillList.Add(skill);
            }
            return skillList;
          

        }
    }
}
