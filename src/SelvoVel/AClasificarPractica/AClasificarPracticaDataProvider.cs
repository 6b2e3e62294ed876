/*
 * Turns dataset JSON held by a dynamic data provider into a dataset object with one word entry per
 * question, or builds a fixed sample dataset without touching the provider. The JSON-taking
 * constructor loads the text into the provider first. GetDatasetData can then pull a dataset's
 * JSON by number, walk its QuestionInfos and each question's QuestionItems, and map every item
 * onto a word field by its Description.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Enums;
using ValneRex.Framework;

namespace SelvoVel.AClasificarPractica
{
    public class AClasificarPracticaDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public AClasificarPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor so the field is set before LoadJson is called on it;
        /// after this, GetDatasetData reads from the loaded data.
        /// </summary>
        public AClasificarPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public AClasificarPracticaDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            // The stored number comes from the JSON's own Dataset value, not from the dataset
            // argument.
            var datasetNum = Convert.ToInt32(datasetJson["Dataset"]);

            var datasetData = new AClasificarPracticaDatasetData
            {
                DatasetNum = datasetNum,
                WordData = new List<AClasificarPracticaWordData>(),
            };
            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            // A null QuestionInfos list yields a dataset with an empty WordData list rather than
            // an error.
            if (questionInfos != null)
            {
                foreach (var question in questionInfos)
                {
                    var wordData = new AClasificarPracticaWordData();

                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                    // A question whose QuestionItems is null adds no entry, so WordData can be
                    // shorter than QuestionInfos.
                    if (questionItems != null)
                    {
                        foreach (var item in questionItems)
                        {
                            var description = item["Description"];
                            // Items are matched by Description and any other description is
                            // ignored. A Text that is not a string leaves the field null through
                            // the as cast, and a later item with the same description overwrites
                            // an earlier one.
                            switch (description.ToString())
                            {
                                case "Skill Name": wordData.SkillName = item["Text"] as string; break;
                                case "Word": wordData.Word = item["Text"] as string; break;
                                case "Category": wordData.Category = item["Text"] as string; break;
                                case "Article Used": wordData.Artcle = item["Text"] as string; break;
                            }
                        }
                        datasetData.WordData.Add(wordData);
                    }
                }
            }
            return datasetData;
        }

        /// <summary>
        /// Ignores the dataset argument and returns DatasetNum 0 with seven words, three under
        /// Animales and four under Figuras geométricas, each with a SkillName of ACP_ plus the
        /// word; Artcle is never set here.
        /// </summary>
        public AClasificarPracticaDatasetData GetScratchDatasetData(int dataset)
        {
            var datasetData = new AClasificarPracticaDatasetData
            {
                DatasetNum = 0,
                WordData = new List<AClasificarPracticaWordData>(),
                
            };
            var wordData = new AClasificarPracticaWordData
                {
                    Word = "fish",
                    SkillName = "ACP_fish",
                    Category = "Animales",
                };
            datasetData.WordData.Add(wordData);
            wordData = new AClasificarPracticaWordData
                {
                    Word = "bird",
                    SkillName = "ACP_bird",
                    Category = "Animales",
                };
            datasetData.WordData.Add(wordData);

            wordData = new AClasificarPracticaWordData
                {
                    Word = "frog",
                    SkillName = "ACP_frog",
                    Category = "Animales",
                };
            datasetData.WordData.Add(wordData);

            wordData = new AClasificarPracticaWordData
                {
                    Word = "circle",
                    SkillName = "ACP_circle",
                    Category = "Figuras geométricas",
                };


            datasetData.WordData.Add(wordData);
            wordData = new AClasificarPracticaWordData
                {
                    Word = "rectangle",
                    SkillName = "ACP_rectangle",
                    Category = "Figuras geométricas",
                };
            datasetData.WordData.Add(wordData);

            wordData = new AClasificarPracticaWordData
                {
                    Word = "square",
                    SkillName = "ACP_square",
                    Category = "Figuras geométricas",
                };
            datasetData.WordData.Add(wordData);
            wordData = new AClasificarPracticaWordData
                {
                    Word = "triangle",
                    SkillName = "ACP_triangle",
                    Category = "Figuras geométricas",
                };
            datasetData.WordData.Add(wordData);
            return datasetData;
        }
       
    }
}
