/*
 * Builds a VocabularioComicoDatasetData from the dataset's JSON, fetched once through the dynamic
 * data provider. It copies the top-level fields and then turns each entry of "Panels" into a panel
 * object, in the order the provider lists them.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.VocabularioComico
{
    /// <summary>
    /// Reads one VocabularioComico dataset: the comic's name, its narrator and its panels in
    /// reading order. A panel without a word leaves TargetWordAudio and ReviewAnimation null.
    /// </summary>
    public class VocabularioComicoDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public VocabularioComicoDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public VocabularioComicoDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            // A missing "Dataset", "NarratorGender" or "ComicGraphic" key throws from the
            // dictionary indexer. Convert.ToInt32 accepts the dataset number whether the JSON
            // holds it as text or as a number.
            var data = new VocabularioComicoDatasetData
            {
                DatasetNum = Convert.ToInt32(datasetJson["Dataset"]),
                NarratorGender = (string)datasetJson["NarratorGender"],
                ComicGraphic = (string)datasetJson["ComicGraphic"],
                Panels = new List<VocabularioComicoPanelData>()
            };

            foreach (var panel in _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Panels"]))
            {
                object targetWordAudio, reviewAnimation;
                // TryGetValue leaves the out variable null when the key is absent. The "as string"
                // casts below also give null for a non-string value, so these two fields are
                // optional, while Graphic and Audio must be present.
                panel.TryGetValue("TargetWordAudio", out targetWordAudio);
                panel.TryGetValue("ReviewAnimation", out reviewAnimation);
                data.Panels.Add(new VocabularioComicoPanelData
                {
                    Graphic = (string)panel["Graphic"],
                    Audio = (string)panel["Audio"],
                    TargetWordAudio = targetWordAudio as string,
                    ReviewAnimation = reviewAnimation as string
                });
            }
            return data;
        }
    }
}
