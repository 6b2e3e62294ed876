/*
 * Builds one practice dataset object from JSON held by an injected dynamic data provider.
 * GetDatasetData reads the dataset's number and its list of question infos, and turns each info
 * into a book record by matching each item's description text. The second constructor loads the
 * JSON into the provider first, so reads can happen right after construction.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.FiccionYNoFiccionPractica
{
    public class FiccionYNoFiccionPracticaDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public FiccionYNoFiccionPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the first constructor so the provider field is set before LoadJson uses it.
        /// </summary>
        public FiccionYNoFiccionPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public FiccionYNoFiccionPracticaDatsetData GetDatasetData(int dataset)
        {
            var dictionaryForDataset = _dynamicDataProvider.GetDatasetJson(dataset);

            // Convert.ToInt32 accepts a boxed number or a numeric string, so "3" gives 3, and null
            // gives 0.
            var dataSetNumber = Convert.ToInt32(dictionaryForDataset["Dataset"]);

            var ficcionYNoFiccionTask = new FiccionYNoFiccionPracticaDatsetData
            {
                DatasetNum = dataSetNumber
            };

            var questionInfo = _dynamicDataProvider.ToArrayOfDictionaries(dictionaryForDataset["QuestionInfos"]);

            // With no question infos, no books are added to the task.
            if (questionInfo != null)
            {
                foreach (var questionInfos in questionInfo)
                {
                    var bookData = new FiccionYNoFiccionPracticaBookData();

                    var questionItem = _dynamicDataProvider.ToArrayOfDictionaries(questionInfos["QuestionItems"]);

                    if (questionItem != null)
                    {
                        foreach (var propItem in questionItem)
                        {
                            // Descriptions that match no case are skipped, and a repeated
                            // description overwrites the earlier value.
                            switch (propItem["Description"].ToString())
                            {
                                case "Book Type":
                                    // A value that is not a string becomes null here; BookType and
                                    // SkillName get no empty-string default below.
                                    bookData.BookType = propItem["Text"] as string;
                                    break;
                                case "Skill Name":
                                    bookData.SkillName = propItem["Text"] as string;
                                    break;
                                case "Left Page Text":
                                    bookData.SentenceOne = propItem["Text"] as string;
                                    break;
                                case "Right Page Text":
                                    bookData.SentenceTwo = propItem["Text"] as string;
                                    break;
                                case "Random Audio":
                                    bookData.AudioFile = propItem["Text"] as string;
                                    break;
                                case "Random Animation":
                                    bookData.AnimationFile = propItem["Text"] as string;
                                    break;
                            }

                            // These defaults run after every item, so a null left by one item
                            // becomes "" unless a later item sets it again.
                            bookData.SentenceOne = bookData.SentenceOne ?? "";

                            bookData.SentenceTwo = bookData.SentenceTwo ?? "";

                            bookData.AnimationFile = bookData.AnimationFile ?? "";

                            bookData.AudioFile = bookData.AudioFile ?? "";
                        }

                        // A question info whose QuestionItems is null adds no book at all.
                        ficcionYNoFiccionTask.Books.Add(bookData);
                    }
                }
            }

             return ficcionYNoFiccionTask;
        }
    }
}
