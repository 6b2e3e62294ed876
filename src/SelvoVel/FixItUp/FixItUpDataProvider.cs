/*
 * Maps one dataset held by an injected dynamic data provider into a typed FixItUpDataSetData,
 * including its list of words. The second constructor passes a JSON string to the provider's
 * LoadJson before any dataset is read.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.FixItUp
{
    public class FixItUpDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        /// <summary>
        /// Scalar fields are read by key: Convert.ToInt32 accepts any convertible boxed number, the
        /// "as string" casts give null for non-string values, and the IsPrefix cast throws unless
        /// the value is a boxed bool.
        /// </summary>
        public FixItUpDataSetData GetDataSetData(int dataset)
        {
            var data = _dynamicDataProvider.GetDatasetJson(dataset);

            // WordList must convert to a Dictionary<string, object> array or the cast throws; each
            // entry becomes one FixItUpWord, kept in source order.
            return new FixItUpDataSetData
            {
                CorrectDotPosition = System.Convert.ToInt32(data["CorrectDotPosition"]),
                DataSetId = System.Convert.ToInt32(data["DataSetId"]),
                DistractionWord = data["DistractionWord"] as string,
                IsPrefix = (bool)data["IsPrefix"],
                Paragraph = data["Paragraph"] as string,
                TargetAffix = data["TargetAffix"] as string,
                WordChopWord = data["WordChopWord"] as string,
                WordList = ((Dictionary<string, object>[])_dynamicDataProvider.ToArrayOfDictionaries(data["WordList"])).Select(word => new FixItUpWord
                {
                    CorrectParagraphPosition = System.Convert.ToInt32(word["CorrectParagraphPosition"]),
                    ContextHighlightWord = word["ContextHighlightWord"] as string,
                    MainWord = word["MainWord"] as string,
                    FullWord = word["FullWord"] as string,
                    SpellingCorrection = word["SpellingCorrection"] as string
                }).ToList()
            };            
        }

        public FixItUpDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chaining to the other constructor assigns the provider first, so LoadJson is not called
        /// on a null field.
        /// </summary>
        public FixItUpDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }
    }
}
