using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.WordMaze
{
    /// <summary>
    /// Reads a WordMaze dataset: its "Questions", each a target word, two distractor words, the
    /// sentence the target word completes and the skill it scores.
    /// </summary>
    public class WordMazeDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public WordMazeDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public WordMazeData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);

            return new WordMazeData
            {
                Dataset = dataset,
                QuestionDatas = _dynamicDataProvider.GetFromJson<List<WordMazeQuestionData>>(datasetJson["Questions"])
            };
        }
    }
}
