/*
 * Reads launch parameters from a URL's query string and stores them in the shared Persistent state
 * so that the named activity can be started later. Nothing is stored unless both an activity name
 * and an integer dataset are present. When they are, each optional value is added only if it is
 * non-empty, and three of them are unescaped first.
 */
using SelvoVel;
using SelvoVel.Framework;
using QuaviTix.Web;
using ValneRex.Framework;
using ValneRex.Static;
using System;

namespace Lanvania.Framework
{
    public class UrlActivityLoader : IUrlActivityLoader
    {
        private readonly ILogger _logger;

        public UrlActivityLoader(ILogger logger)
        {
            _logger = logger;
        }

        public void LoadActivityParameters(string url)
        {
            // new Uri throws on a null or relative URL string. The query is parsed once here, and
            // every key below is looked up from this one collection.
            var query = HttpUtility.ParseQueryString(new Uri(url).Query);
            _logger.Debug("Parsing query parameters...");

            string activityName;
            query.TryGetValue("activity", out activityName);

            string datasetParameter;
            // The dataset is null when the key is absent and otherwise is whatever TryConvertToInt
            // returns. The guard below treats null as missing, so "?activity=Foo&dataset=3" stores
            // NextActivity "Foo" and DataSet 3.
            int? dataset = query.TryGetValue("dataset", out datasetParameter) ? datasetParameter.TryConvertToInt() : null;

            string activitySpecificData;
            query.TryGetValue("activityspecificdata", out activitySpecificData);

            string previewIml;
            query.TryGetValue("previewiml", out previewIml);

            string activityData;
            query.TryGetValue("activitydata", out activityData);

            string datasetData;
            query.TryGetValue("datasetdata", out datasetData);

            // Both values are needed together. If either is missing, every other parameter is
            // ignored and Persistent is left unchanged.
            if (!String.IsNullOrEmpty(activityName) && dataset != null)
            {
                Persistent.NextActivity = activityName;
                Persistent.DataSet = dataset.Value;

                _logger.Debug("Setting next activity to: " + activityName);
                _logger.Debug("Setting next dataset to: " + dataset.Value);

                if (!String.IsNullOrEmpty(activitySpecificData))
                {
                    // The value is unescaped before it is turned into the dictionary that replaces
                    // Persistent.ActivitySpecific.
                    var activitySpecificDataString = Uri.UnescapeDataString(activitySpecificData);

                    IActivitySpecificDataBuilder activitySpecificDataBuilder = new ActivitySpecificDataBuilder();
                    var activitySpecificDictionary = activitySpecificDataBuilder.BuildActivitySpecificDictionary(activitySpecificDataString);
                    Persistent.ActivitySpecific = activitySpecificDictionary;
                    _logger.Debug("Setting activityspecificdata to: " + activitySpecificDataString);
                }

                if (!String.IsNullOrEmpty(previewIml))
                {
                    // Unlike the three other optional values, previewiml is stored exactly as
                    // parsed, without Uri.UnescapeDataString.
                    Persistent.SessionVariables.Add("PreviewIml", previewIml);
                    _logger.Debug("Setting preview iml to: " + previewIml);
                }

                if (!String.IsNullOrEmpty(activityData))
                {
                    var activityDataString = Uri.UnescapeDataString(activityData);
                    // The unescaped value is stored under the fixed key "ActivityDataFile", and
                    // datasetdata below is stored the same way under "DatasetDataFile".
                    Persistent.SessionVariables.Add("ActivityDataFile", activityDataString);
                    _logger.Debug("Setting activity data file to: " + activityDataString);
                }

                if (!String.IsNullOrEmpty(datasetData))
                {
                    var datasetDataString = Uri.UnescapeDataString(datasetData);
                    Persistent.SessionVariables.Add("DatasetDataFile", datasetDataString);
                    _logger.Debug("Setting dataset data file to: " + datasetDataString);
                }
            }
        }
    }
}
