/*
 * Builds the word list for a reading-vocabulary introduction activity, either from a fixed in-code
 * set or from JSON held by an injected dynamic data provider. The JSON constructor loads data into
 * that provider first, so GetDatasetData relies on the provider already holding data.
 * GetDatasetData turns each question info of a dataset into one word record by matching each
 * item's Description label to a field. A separate lookup maps a dataset and word number pair to a
 * small integer, with 0 for all unlisted pairs.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.VocabularioDeLecturaIntroduccion
{
    public class VocabularioDeLecturaIntroduccionDataProvider
    {
        /// <summary>
        /// Set by both constructors and read only by GetDatasetData; GetScratchDatasetData never
        /// touches it.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public VocabularioDeLecturaIntroduccionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public VocabularioDeLecturaIntroduccionDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            // Runs after the chained constructor has stored the provider, so the JSON goes into
            // the same instance that later lookups read from.
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Returns the same four hard-coded words whatever number is passed; the argument only
        /// fills DatasetNum, and TargetWordWithArticle and AuxiliaryVerb stay unset on every
        /// record.
        /// </summary>
        public VocabularioDeLecturaIntroduccionDatasetData GetScratchDatasetData(int dataset)
        {
            var theData = new VocabularioDeLecturaIntroduccionDatasetData
            {
                DatasetNum = dataset,
                WordData = new List<VocabularioDeLecturaIntroduccionWordData>()
            };

            var vocabularioDeLecturaIntroduccionWordData = new VocabularioDeLecturaIntroduccionWordData
            {
                SkillName = "esp_readingvocab_once",
                TargetWord = "once",
                TargetWordAudio = "once",
                Definition = "Número que sigue después del diez.",
                Sentence = "A mí me encanta tener once hermanos. ",
                SentenceAudio = "once_def",
            };

            theData.WordData.Add(vocabularioDeLecturaIntroduccionWordData);



            // From here on SentenceAudio is an empty string rather than an audio name, so only the
            // first record carries sentence audio.
            vocabularioDeLecturaIntroduccionWordData = new VocabularioDeLecturaIntroduccionWordData
            {
                SkillName = "esp_readingvocab_la_aleta",
                TargetWord = "la aleta",
                TargetWordAudio = "aleta",
                Definition = "Parte del cuerpo de un pez que le ayuda a nadar y moverse en el agua.",
                Sentence = "Yo no tengo aletas anchas y fuertes como mis hermanos.",
                SentenceAudio = ""
            };

            theData.WordData.Add(vocabularioDeLecturaIntroduccionWordData);
            
        
            vocabularioDeLecturaIntroduccionWordData = new VocabularioDeLecturaIntroduccionWordData
            {
                SkillName = "esp_readingvocab_esconderse",
                TargetWord = "esconderse",
                TargetWordAudio = "esconderse",
                Definition = "Hacer que otras personas no te vean o no te encuentren.",
                Sentence = "Como soy pequeño, me puedo esconder en muchos lugares.",
                SentenceAudio = ""
            };

            theData.WordData.Add(vocabularioDeLecturaIntroduccionWordData);

            
            vocabularioDeLecturaIntroduccionWordData = new VocabularioDeLecturaIntroduccionWordData
            {
                SkillName = "esp_readingvocab_el_ancla",
                TargetWord = "la ancla",
                TargetWordAudio = "ancla",
                Definition = "Cosa de metal pesada que se echa al fondo del mar para que un barco no se mueva.",
                Sentence = "Me escondo detrás de anclas viejas.",
                SentenceAudio = ""
            };

            theData.WordData.Add(vocabularioDeLecturaIntroduccionWordData);

            return theData;
        }

        public VocabularioDeLecturaIntroduccionDatasetData GetDatasetData(int dataset)
        {
			var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
			// DatasetNum comes from the JSON "Dataset" value, not from the requested number, so
			// the two can differ; Convert.ToInt32 throws on a value it cannot convert and returns
			// 0 for null.
			int datasetValue = Convert.ToInt32(datasetJson["Dataset"]);

			var theData = new VocabularioDeLecturaIntroduccionDatasetData
            {
                DatasetNum = datasetValue,
                WordData = new List<VocabularioDeLecturaIntroduccionWordData>()
            };


            var questionInfosArray = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            // When QuestionInfos cannot be turned into an array, the result keeps an empty
            // WordData list instead of failing.
            if(questionInfosArray != null)
			{
				foreach(var questionInfo in questionInfosArray)
				{
                    // One record per question info, added even when it has no items, so the list
                    // order and count follow the JSON entries.
                    var wordData = new VocabularioDeLecturaIntroduccionWordData();
					var questionItemsArray = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    

                    if(questionItemsArray != null)
					{
						foreach(var questionItem in questionItemsArray)
						{		

							object description= questionItem["Description"];

							// A null Description throws here. Labels not listed below are skipped,
							// and a label that repeats overwrites the earlier value. Because of
							// the "as string" casts, a non-string Text leaves the field null.
							switch (description.ToString())
							{
							case "Skill Name":
								wordData.SkillName = questionItem["Text"] as string;
								break;
							case "Target Word":
								wordData.TargetWord = questionItem["Text"] as string;
								break;
							case "Target Word With Article":
								wordData.TargetWordWithArticle = questionItem["Text"] as string;
								break;
							case "Target Word Audio":
								wordData.TargetWordAudio = questionItem["Text"] as string;
								break;
							case "Auxiliary Verb":
								wordData.AuxiliaryVerb = questionItem["Text"] as string;
								break;
							case "Definition":
								wordData.Definition = questionItem["Text"] as string;
								break;
							case "Sentence":
								wordData.Sentence = questionItem["Text"] as string;
								break;
							case "Sentence Audio":
                                wordData.SentenceAudio= questionItem["Text"] as string;
								break;
							}
						}
					}       


                    theData.WordData.Add(wordData);
				}
			}

			return theData;
        }

        /// <summary>
        /// Checks exact (dataset, word) pairs in order and returns the value of the first match.
        /// For example, (3,1) and (6,2) both give 8, (7,3) gives 9, (11,4) gives 3, and any pair
        /// that is not listed, such as (2,1), gives 0.
        /// </summary>
        public int UnderScoreSpecialCases(int dataset, int word)
        {
            if ((dataset == 2 && word == 2))
            {
                return 2;
            }
            else if ((dataset == 3 && word == 1) || (dataset == 6  && word == 2))
            {
                return 8;
            }
            else if ((dataset == 5 && word == 2))
            {
                return 2;
            }
            else if ((dataset == 5 && word == 3))
            {
                return 2;
            }
            else if ((dataset == 5 && word == 4))
            {
                return 2;
            }
            else if ((dataset == 7 && word == 3))
            {
                return 9;
            }
            else if ((dataset == 6 && word == 1))
            {
                return 2;
            }
            else if ((dataset == 8 && word == 1))
            {
                return 2;
            }
            else if ((dataset == 11 && word == 4))
            {
                return 3;
            }
            else
                return 0;
        }
    }

}
