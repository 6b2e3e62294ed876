using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ResponseToText
{
    /// <summary>
    /// Reads one ResponseToText dataset: the book to read and the writing prompt about it. Every
    /// key must be present.
    /// </summary>
    public class ResponseToTextDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public ResponseToTextDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public ResponseToTextDataPOCOs GetDatasetData(int dataset)
        {
            var data = _dynamicDataProvider.GetDatasetJson(dataset);
            return new ResponseToTextDataPOCOs
            {
                Dataset = dataset,
                BookTitle = Convert.ToString(data["BookTitle"]),
                LexileLevel = Convert.ToInt32(data["LexileLevel"]),
                GradeLevel = Convert.ToInt32(data["GradeLevel"]),
                PassageType = Convert.ToString(data["PassageType"]),
                PromptText = Convert.ToString(data["PromptText"])
            };
        }
    }
}
