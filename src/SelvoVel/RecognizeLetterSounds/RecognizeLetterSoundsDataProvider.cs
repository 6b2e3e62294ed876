using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.RecognizeLetterSounds
{
    /// <summary>
    /// Reads the questions of one RecognizeLetterSounds dataset: its "Questions" list, each entry
    /// giving the letters of its "Target", "Distractor1" and "Distractor2" (at most eight
    /// questions, one per little button).
    /// </summary>
    public class RecognizeLetterSoundsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public RecognizeLetterSoundsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The questions in file order; a missing key throws.
        /// </summary>
        public List<RLSQuestion> GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            return _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Questions"])
                .Select(question => new RLSQuestion
                {
                    Target = new RLSChoice { Letters = (string)question["Target"] },
                    Distractor1 = new RLSChoice { Letters = (string)question["Distractor1"] },
                    Distractor2 = new RLSChoice { Letters = (string)question["Distractor2"] }
                })
                .ToList();
        }
    }
}
