/*
 * Reads one dataset's JSON into SilabasPracticaAvanzadaDatasetData, which holds a dataset number
 * plus one SilabasPracticaAvanzadaData per usable question. Each question's items are matched by
 * their Description text to button, target and skill-name fields, and the item's Text becomes the
 * value. The json constructor loads the JSON into the provider before GetDatasetData reads it.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System;

namespace SelvoVel.SilabasPracticaAvanzada
{
    public class SilabasPracticaAvanzadaDataProvider
    {
        public SilabasPracticaAvanzadaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            this._dynamicDataProvider = dynamicDataProvider;
        }

        public SilabasPracticaAvanzadaDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public SilabasPracticaAvanzadaDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            // The stored number comes from the JSON's own "Dataset" field, not from the dataset
            // argument used for the lookup.
            var datasetNum = Convert.ToInt32(datasetJson["Dataset"]);

            var SilabasPracticaAvanzadaDatasetData = new SilabasPracticaAvanzadaDatasetData { DatasetNum = datasetNum };

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);

            // A null QuestionInfos leaves the result with only DatasetNum set.
            if (questionInfos != null)
            {
                foreach (var questionInfo in questionInfos)
                {
                    // A data object is created for each question info but added only when that
                    // question has a non-null QuestionItems array, so any other question leaves no
                    // entry.
                    var silabasPracticaAvanzadaData = new SilabasPracticaAvanzadaData();

                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    if (questionItems != null)
                    {
                        foreach (var item in questionItems)
                        {
                            var description = item["Description"];
                            // Descriptions must match exactly, including spaces and case, and any
                            // other description is ignored. A later item with the same description
                            // overwrites the earlier one, and a Text that is not a string becomes
                            // null through the as cast. Example: the items {Description: "Button
                            // 2", Text: "pa"} and {Description: "Skill Name", Text: "x"} set
                            // Button2 to "pa" and SkillName to "x" and leave every other field
                            // untouched.
                            switch (description.ToString())
                            {
                                case "Button 1":
                                    silabasPracticaAvanzadaData.Button1 = item["Text"] as string;
                                    break;
                                case "Button 2":
                                    silabasPracticaAvanzadaData.Button2 = item["Text"] as string;
                                    break;
                                case "Button 3":
                                    silabasPracticaAvanzadaData.Button3 = item["Text"] as string;
                                    break;
                                case "Button 4":
                                    silabasPracticaAvanzadaData.Button4 = item["Text"] as string;
                                    break;
                                case "Target 1":
                                    silabasPracticaAvanzadaData.Target1 = item["Text"] as string;
                                    break;
                                case "Target 2":
                                    silabasPracticaAvanzadaData.Target2 = item["Text"] as string;
                                    break;
                                case "Target 3":
                                    silabasPracticaAvanzadaData.Target3 = item["Text"] as string;
                                    break;
                                case "Target 4":
                                    silabasPracticaAvanzadaData.Target4 = item["Text"] as string;
                                    break;
                                case "Target 5":
                                    silabasPracticaAvanzadaData.Target5 = item["Text"] as string;
                                    break;
                                case "Target 6":
                                    silabasPracticaAvanzadaData.Target6 = item["Text"] as string;
                                    break;
                                case "Target 7":
                                    silabasPracticaAvanzadaData.Target7 = item["Text"] as string;
                                    break;
                                case "Target 8":
                                    silabasPracticaAvanzadaData.Target8 = item["Text"] as string;
                                    break;
                                case "Skill Name":
                                    silabasPracticaAvanzadaData.SkillName = item["Text"] as string;
                                    break;
                            }
                        }

                        // Questions are appended in JSON order, so Data follows the order of
                        // QuestionInfos, leaving out the skipped ones.
                        SilabasPracticaAvanzadaDatasetData.Data.Add(silabasPracticaAvanzadaData);
                    }
                }
            }

            return SilabasPracticaAvanzadaDatasetData;
        }

        private readonly IDynamicDataProvider _dynamicDataProvider;
    }
}
