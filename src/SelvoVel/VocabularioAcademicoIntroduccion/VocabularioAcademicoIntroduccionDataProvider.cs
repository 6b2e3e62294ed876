/*
 * Turns one dataset from a dynamic JSON provider into a typed
 * VocabularioAcademicoIntroduccionDatasetData. Each entry in QuestionInfos becomes one data item.
 * The item's fields are filled from its QuestionItems by matching each item's Description label
 * and taking its Text.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.VocabularioAcademicoIntroduccion
{
    class VocabularioAcademicoIntroduccionDataProvider
    {
        readonly IDynamicDataProvider _dynamicDataProvider;

        public VocabularioAcademicoIntroduccionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the given JSON into the provider first. The other constructor uses the provider in
        /// whatever state it already holds.
        /// </summary>
        public VocabularioAcademicoIntroduccionDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public VocabularioAcademicoIntroduccionDatasetData GetDatasetData(int dataset)
        {
            var datasetJSON = _dynamicDataProvider.GetDatasetJson(dataset);
            // The Dataset value is converted to int, so a stored 3 or "3" both give 3.
            var datasetNumber = Convert.ToInt32(datasetJSON["Dataset"]);

            var datasetData = new VocabularioAcademicoIntroduccionDatasetData { DatasetNum = datasetNumber };

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJSON["QuestionInfos"]);

            // With no QuestionInfos, the result carries the dataset number and no added items.
            if (questionInfos != null)
            {
                foreach (var qi in questionInfos)
                {
                    var dataItem = new VocabularioAcademicoIntroduccionData();

                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(qi["QuestionItems"]);
                    // A QuestionInfo with no QuestionItems adds nothing to the result, not even an
                    // empty item.
                    if (questionItems != null)
                    {
                        foreach (var qItem in questionItems)
                        {
                            var description = qItem["Description"];
                            // Labels must match exactly, case included. Unknown labels are
                            // ignored, and a repeated label overwrites the field set earlier for
                            // the same item.
                            switch (description.ToString())
                            {
                                case "Skill Name":
                                    // "as string" leaves the field null when Text holds a value
                                    // that is not a string.
                                    dataItem.SkillName = qItem["Text"] as string;
                                    break;
                                case "Target Word Esp":
                                    dataItem.TargetWordEsp = qItem["Text"] as string;
                                    break;
                                case "Target Word Eng":
                                    dataItem.TargetWordEng = qItem["Text"] as string;
                                    break;
                                case "Definition":
                                    dataItem.Definition = qItem["Text"] as string;
                                    break;
                                case "Context Sentence":
                                    dataItem.ContextSentenceEsp = qItem["Text"] as string;
                                    break;
                                case "Personal Question":
                                    dataItem.PersonalQuestionEsp = qItem["Text"] as string;
                                    break;
                                case "Context Sentence English":
                                    dataItem.ContextSentenceEng = qItem["Text"] as string;
                                    break;
                                case "Personal Question Eng":
                                    dataItem.PersonalQuestionEng = qItem["Text"] as string;
                                    break;
                                case "Is phrase":
                                    var text = qItem["Text"] as string;
                                    // IsPhrase depends only on whether Text is a string. An empty
                                    // string or any other text, whatever it says, gives true; null
                                    // or a non-string value gives false.
                                    if (text == null)
                                        dataItem.IsPhrase = false;
                                    else
                                        dataItem.IsPhrase = true;
                                    break;
                                case "Noun With Article":
                                    dataItem.NounWithArticle = qItem["Text"] as string;
                                    break;
                            }
                        }
                        // Items are added in the same order as QuestionInfos.
                        datasetData.Data.Add(dataItem);
                    }
                }
            }

            return datasetData;
        }
    }
}
