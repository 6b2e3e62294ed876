using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.FrasesDeLugarIntroduccion
{
    /// <summary>
    /// Reads a dataset's crayons (where each is hidden and the prepositional phrase that tells
    /// where); the things in each dataset's picture that are not crayons are the activity's own.
    /// </summary>
    public class FrasesDeLugarIntroduccionDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public FrasesDeLugarIntroduccionDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public FrasesDeLugarIntroduccionDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var datasetData = new FrasesDeLugarIntroduccionDatasetData
            {
                DatasetNum = Convert.ToInt32(datasetJson["Dataset"]),
                CrayonPointsList = new List<FrasesDeLugarIntroduccionPreposition>()
            };

            foreach (var crayon in _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["CrayonPointsList"]))
            {
                datasetData.CrayonPointsList.Add(_dynamicDataProvider.GetFromJson<FrasesDeLugarIntroduccionPreposition>(_dynamicDataProvider.GetJson(crayon)));
            }

            return datasetData;
        }

        /// <summary>
        /// The things in the dataset's picture that are not crayons: dataset 0 is a bedroom, every
        /// other dataset a classroom.
        /// </summary>
        public static List<FrasesDeLugarIntroduccionDistractor> DistractorObjects(int dataset)
        {
            if (dataset == 0)
            {
                return new List<FrasesDeLugarIntroduccionDistractor>
                {
                    new FrasesDeLugarIntroduccionDistractor { Distractor = "cama", Location = new Point(40, 300) },
                    new FrasesDeLugarIntroduccionDistractor { Distractor = "lampara", Location = new Point(330, 120) },
                    new FrasesDeLugarIntroduccionDistractor { Distractor = "pelota", Location = new Point(600, 420) }
                };
            }

            return new List<FrasesDeLugarIntroduccionDistractor>
            {
                new FrasesDeLugarIntroduccionDistractor { Distractor = "pizarron", Location = new Point(260, 40) },
                new FrasesDeLugarIntroduccionDistractor { Distractor = "globo_terraqueo", Location = new Point(620, 160) },
                new FrasesDeLugarIntroduccionDistractor { Distractor = "mochila", Location = new Point(80, 430) }
            };
        }
    }
}
