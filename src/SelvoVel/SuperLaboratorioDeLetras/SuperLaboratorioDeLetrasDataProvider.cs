/*
 * Reads one dataset's JSON from the dynamic data provider and copies it into
 * SuperLaboratorioDeLetrasDatasetData: the dataset number and a list of assessments. Each
 * assessment carries NumTimesAssessed plus Target and Distractors lists of letter and audio names.
 * Assessments and letters keep the order of their JSON arrays. The JSON-string constructor loads
 * data into the provider first, so GetDatasetData can then read from it.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.SuperLaboratorioDeLetras
{
    public class SuperLaboratorioDeLetrasDataProvider
    {
        /// <summary>
        /// Source of both the raw dataset JSON and the conversion of nested arrays into
        /// dictionaries.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SuperLaboratorioDeLetrasDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Loads the given JSON into the provider before any dataset is read.
        /// </summary>
        public SuperLaboratorioDeLetrasDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Builds the result in one pass. For each assessment, the Target entries are converted
        /// before the Distractors, and then the assessment is appended.
        /// </summary>
        public SuperLaboratorioDeLetrasDatasetData GetDatasetData(int dataset)
        {
            var jsonData = _dynamicDataProvider.GetDatasetJson(dataset);

            var dataJson = new SuperLaboratorioDeLetrasDatasetData
            {
                DatasetNum = System.Convert.ToInt32(jsonData["DatasetNum"]),
                Assessment = new List<SuperLaboratorioDeLetrasAssessmentData>(),
            };

            // Each array element becomes a dictionary whose keys are read by name below.
            var assessmentJson = _dynamicDataProvider.ToArrayOfDictionaries(jsonData["Assessment"]).ToList();

            foreach (var assessment in assessmentJson)
            {
                var assessmentData = new SuperLaboratorioDeLetrasAssessmentData
                {
                    NumTimesAssessed = System.Convert.ToInt32(assessment["NumTimesAssessed"]),
                    Target = new List<SuperLaboratorioDeLetrasLetterData>(),
                    Distractors = new List<SuperLaboratorioDeLetrasLetterData>()
                };
                // Targets and distractors share one letter type, so they differ only by the list
                // they are added to.
                var targetJson = _dynamicDataProvider.ToArrayOfDictionaries(assessment["Target"]).ToList();
                foreach (var target in targetJson)
                {
                    var targetData = new SuperLaboratorioDeLetrasLetterData
                    {
                        Letter = (string) target["Letter"],
                        Audio = (string) target["Audio"]
                    };
                    assessmentData.Target.Add(targetData);
                }
                var distractorJson = _dynamicDataProvider.ToArrayOfDictionaries(assessment["Distractors"]).ToList();
                foreach (var distractor in distractorJson)
                {
                    var distractorData = new SuperLaboratorioDeLetrasLetterData
                    {
                        Letter = (string)distractor["Letter"],
                        Audio = (string)distractor["Audio"]
                    };
                    assessmentData.Distractors.Add(distractorData);
                }

                dataJson.Assessment.Add(assessmentData);
            }

            return dataJson;
        }
    }
}
