/*
 * Supplies MegaMazels word entries for the Spanish activity from a dataset's QuestionInfos and
 * records which skill name belongs to each target word. GetWordsForDataSet builds one
 * MegaMazelsData for each question whose QuestionItems are present, reads the items by their
 * Description and rebuilds the word-to-skill map on each call. GetScoringString answers lookups
 * from that map, so it must follow at least one GetWordsForDataSet call.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoVel.MegaMazels;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.PreparacionParaLeerPractica
{
    public class PreparacionParaLeerPracticaDataProvider : MegaMazelsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        /// <summary>
        /// Maps each target word to its skill name; replaced by each GetWordsForDataSet call.
        /// </summary>
        private IDictionary<string, string> _scoreStrings;

        public PreparacionParaLeerPracticaDataProvider(IDynamicDataProvider dynamicDataProvider)
            : base(dynamicDataProvider)
        {
            // The provider is kept here as well for the dataset reads below.
            _dynamicDataProvider = dynamicDataProvider;
        }

        public PreparacionParaLeerPracticaDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : base(json, dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Returns an empty array when QuestionInfos is missing; a question without QuestionItems
        /// is skipped, and items with other descriptions are ignored.
        /// </summary>
        public override MegaMazelsData[] GetWordsForDataSet(int dataSetNum)
        {
            var fichasDataset = _dynamicDataProvider.GetDatasetJson(dataSetNum);
            List<MegaMazelsData> fichaDatasets = new List<MegaMazelsData>();
            _scoreStrings = new Dictionary<string, string>();
            var entries = _dynamicDataProvider.ToArrayOfDictionaries(fichasDataset["QuestionInfos"]);
            if (entries != null)
            {
                foreach (var entry in entries)
                {
                    var ficha = new MegaMazelsData();
                    // Reset to "" for each question; the map takes the skill name seen so far, so
                    // if the Target Word item comes before Skill Name, the word is mapped to "".
                    var skillName = "";
                    var targetWords = _dynamicDataProvider.ToArrayOfDictionaries(entry["QuestionItems"]);
                    if (targetWords != null)
                    {
                        foreach (var targetWord in targetWords)
                        {
                            var desc = targetWord["Description"];
                            switch (desc.ToString())
                            {
                                case "Skill Name":
                                    skillName = targetWord["Text"] as string;
                                    break;
                                case "Target Word":
                                    ficha.TargetWord = targetWord["Text"] as string;
                                    // Syllables gets the same unsplit text as the target word.
                                    ficha.Syllables = targetWord["Text"] as string;
                                    // A target word that appears twice in one dataset keeps the
                                    // skill name of its last occurrence.
                                    _scoreStrings[ficha.TargetWord] = skillName;
                                    break;
                                case "Distractor1":
                                    ficha.Distractor1 = targetWord["Text"] as string;
                                    break;
                                case "Distractor2":
                                    ficha.Distractor2 = targetWord["Text"] as string;
                                    break;
                            }
                        }
                        fichaDatasets.Add(ficha);
                    }
                }
            }


            return fichaDatasets.ToArray();
        }


        /// <summary>
        /// Ignores dataSetNum and always returns the same four fixed words, with syllables split by
        /// hyphens and no commercial; it leaves the skill-name map untouched.
        /// </summary>
        public MegaMazelsData[] GetScratchWordsForDataSet(int dataSetNum)
        {
            List<MegaMazelsData> imageFichaDatasets = new List<MegaMazelsData>();

            MegaMazelsData td = new MegaMazelsData { TargetWord = "tengo", Syllables = "ten-go", Distractor1 = "tango", Distractor2 = "tiendo", Commercial = null };
            imageFichaDatasets.Add(td);

            td = new MegaMazelsData { TargetWord = "gusta", Syllables = "gus-ta", Distractor1 = "justa", Distractor2 = "gusano", Commercial = null };
            imageFichaDatasets.Add(td);

            td = new MegaMazelsData { TargetWord = "antenas", Syllables = "an-ten-as", Distractor1 = "andina", Distractor2 = "anchoa", Commercial = null };
            imageFichaDatasets.Add(td);

            td = new MegaMazelsData { TargetWord = "once", Syllables = "on-ce", Distractor1 = "onda", Distractor2 = "doce", Commercial = null };
            imageFichaDatasets.Add(td);

            return imageFichaDatasets.ToArray();
        }

        // it actually returns the skill name, which are used for scoring.
        public string GetScoringString(string skill)
        {
            // Despite the parameter name, the key is a target word; an unknown word returns null.
            if (_scoreStrings.ContainsKey(skill)) return _scoreStrings[skill];
            
            return null;
        }
    }
}
