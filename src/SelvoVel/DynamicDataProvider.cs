/*
 * Turns JSON text into string-keyed dictionaries and reads typed values and dataset or activity
 * records back out of them. The text comes either directly or from a text asset fetched through
 * the resource loader. The provider keeps two stores: ParsedObjects for dataset data and
 * TemplatedActivityParsedObjects for templated activity data, and each load call replaces its
 * whole store. Readers such as Get, GetDatasetObjects, GetDatasetJson and GetActivityDataJson take
 * values from these stores and re-parse them through their ToString text, so the matching load
 * must run first. The extension and helper classes cast stored values or object arrays directly
 * instead of re-parsing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;
using ValneRex.Primitives;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SelvoVel
{
    /// <summary>
    /// Holds the two parsed stores and one shared serializer setup, which the constructor builds
    /// before any load or read can run.
    /// </summary>
    public class DynamicDataProvider : IDynamicDataProvider
    {
        private readonly IResourceLoader _resourceLoader;
        private readonly ILogger _logger;

        public DynamicDataProvider(IResourceLoader resourceLoader, ILogger logger)
        {
            _resourceLoader = resourceLoader;
            _logger = logger;

            // These settings go to LoadJson, Get, GetFromJson and GetJson. Null JSON members are
            // skipped, and StringEnumConverter writes enums by name and reads them back by name.
            _settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            _settings.Converters.Add(new StringEnumConverter());
        }

        /// <summary>
        /// Under the shared settings these values are read and written as the names Dataset and
        /// Activity, not as numbers.
        /// </summary>
        public enum DataTypes
        {
            Dataset,
            Activity
        }

        /// <summary>
        /// Null until a load runs, and set to null again when a load reads nothing or hits
        /// malformed text.
        /// </summary>
        public Dictionary<string, object> ParsedObjects { get; private set; }
        public Dictionary<string, object> TemplatedActivityParsedObjects { get; private set; }

        /// <summary>
        /// Uses default settings rather than _settings, so unlike GetJson it writes null members
        /// and writes enums as numbers.
        /// </summary>
        public string SaveJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public void LoadJson(string json)
        {
            ParsedObjects = LoadJson<Dictionary<string, object>>(json);
        }

        public void LoadTemplatedActivityJson(string json)
        {
            TemplatedActivityParsedObjects = LoadJson<Dictionary<string, object>>(json);
        }

        /// <summary>
        /// Only JsonReaderException, raised for malformed text, is logged and turned into
        /// default(T), which is null for the dictionary loads. Other Json.NET exceptions, such as a
        /// type mismatch, reach the caller.
        /// </summary>
        public T LoadJson<T>(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(json, _settings);
            }
            catch (JsonReaderException ex)
            {
                _logger.Error("JSON deserialization failed: " + ex.Message);
                return default(T);
            }
        }

        public void LoadJsonFile(string filename)
        {
            ParsedObjects = LoadJsonFile<Dictionary<string, object>>(filename);
        }

        public void LoadTemplatedActivityJsonFile(string filename)
        {
            TemplatedActivityParsedObjects = LoadJsonFile<Dictionary<string, object>>(filename);
        }

        /// <summary>
        /// A missing asset or empty text returns default(T) without parsing, so the store loaders
        /// then set their store to null.
        /// </summary>
        public T LoadJsonFile<T>(string filename)
        {
            var jsonDataFile = _resourceLoader.LoadTextAsset(filename);

            if (jsonDataFile != null && !string.IsNullOrEmpty(jsonDataFile.Text))
            {
                return LoadJson<T>(jsonDataFile.Text);
            }

            return default(T);
        }

        /// <summary>
        /// A missing key or an unloaded store gives default(T). Strings are cast directly, so the
        /// stored value must already be a string.
        /// </summary>
        public T Get<T>(string key)
        {
            object value;

            if (ParsedObjects != null && ParsedObjects.TryGetValue(key, out value))
            {
                if (typeof(T) == typeof(string))
                {
                    return (T)value;
                }

                // Other types are re-parsed from the stored value's text. For example, a stored
                // number 5 gives the text "5" and becomes int 5, and a nested object gives its
                // JSON text and is deserialized into T.
                return JsonConvert.DeserializeObject<T>(value.ToString(), _settings);
            }

            return default(T);
        }

        public T GetFromJson<T>(string json)
        {
            if (json == null)
            {
                return default(T);
            }

            return JsonConvert.DeserializeObject<T>(json, _settings);
        }

        public string GetJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Formatting.None, _settings);
        }

        /// <summary>
        /// Turns any value into text and parses it with the string overload. A caller holding a
        /// string variable binds to that overload directly.
        /// </summary>
        public T GetFromJson<T>(object json)
        {
            if (json == null)
            {
                return default(T);
            }

            return GetFromJson<T>(json.ToString());
        }

        private JsonSerializerSettings _settings;

        /// <summary>
        /// "ActivityData" is checked before "activityData", so it wins when both are present.
        /// Returns null when neither is present. The templated store must be loaded, because the
        /// lookup is not guarded against null. Parsing here uses default settings.
        /// </summary>
        public Dictionary<string, object> GetActivityDataJson()
        {
            Dictionary<string, object> activityDataJsonObject = null;
            if (TemplatedActivityParsedObjects.ContainsKey("ActivityData")) // New Json Naming Format
            {
                activityDataJsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(TemplatedActivityParsedObjects["ActivityData"].ToString());
            }
            else if (TemplatedActivityParsedObjects.ContainsKey("activityData")) // Old Json Naming Format
            {
                activityDataJsonObject = JsonConvert.DeserializeObject<Dictionary<string, object>>(TemplatedActivityParsedObjects["activityData"].ToString());
            }
            return activityDataJsonObject;
        }

        /// <summary>
        /// The first key present, in the order Datasets, datasets, DatasetInfos, datasetInfos,
        /// supplies the array. Returns null when none of them is present, and ParsedObjects must be
        /// loaded.
        /// </summary>
        public Dictionary<string, object>[] GetDatasetObjects()
        {
            Dictionary<string, object>[] datasetsJson = null;
            if (ParsedObjects.ContainsKey("Datasets")) // New Json Naming Format
            {
                datasetsJson = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(ParsedObjects["Datasets"].ToString()).ToArray();
            }
            else if (ParsedObjects.ContainsKey("datasets")) // Old Json Naming Format
            {
                datasetsJson = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(ParsedObjects["datasets"].ToString()).ToArray();
            }
            else if (ParsedObjects.ContainsKey("DatasetInfos")) // New Json Naming Format
            {
                datasetsJson = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(ParsedObjects["DatasetInfos"].ToString()).ToArray();
            }
            else if (ParsedObjects.ContainsKey("datasetInfos")) // Old Json Naming Format
            {
                datasetsJson = JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(ParsedObjects["datasetInfos"].ToString()).ToArray();
            }

            return datasetsJson;
        }

        /// <summary>
        /// The id field is the first name in this fixed list that any record carries. Single then
        /// needs exactly one record whose value in that field converts to the requested number, or
        /// it throws InvalidOperationException. Every record must carry the chosen field, else the
        /// lookup throws KeyNotFoundException. For example, with records {"DS":1} and {"DS":2}, a
        /// request for 2 returns the second record.
        /// </summary>
        public Dictionary<string, object> GetDatasetJson(int dataset)
        {
            Dictionary<string, object>[] datasetsObjects = GetDatasetObjects();

            // Throws ArgumentNullException when GetDatasetObjects found no dataset key and
            // returned null.
            if (datasetsObjects.Any(x => x.ContainsKey("Dataset")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["Dataset"]) == dataset); // New Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("dataset")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["dataset"]) == dataset); // Old Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("DatasetNumber")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["DatasetNumber"]) == dataset); // New Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("datasetNumber")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["datasetNumber"]) == dataset); // Old Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("DS")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["DS"]) == dataset); // Old Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("ds")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["ds"]) == dataset); // Old Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("DatasetNum")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["DatasetNum"]) == dataset); // Oldest Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("datasetNum")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["datasetNum"]) == dataset); // Oldest Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("Number")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["Number"]) == dataset); // Ancient Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("number")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["number"]) == dataset); // Ancient Json Naming Format
            }

            if (datasetsObjects.Any(x => x.ContainsKey("DataSetId")))
            {
                return datasetsObjects.Single(d => Convert.ToInt32(d["DataSetId"]) == dataset); // Mediaeval Json Naming Format
            }

            // Reached when no earlier name matched, without checking the key. An empty array makes
            // Single throw InvalidOperationException, and records without "dataSetId" throw
            // KeyNotFoundException.
            return datasetsObjects.Single(d => Convert.ToInt32(d["dataSetId"]) == dataset); // Mediaeval Json Naming Format
        }

        /// <summary>
        /// Like each To* converter below, this returns null for null input. Otherwise it parses the
        /// value's text with the shared settings, and the array forms go through a List and then
        /// ToArray.
        /// </summary>
        public Dictionary<string, object>[] ToArrayOfDictionaries(object jsonString)
        {
            if (jsonString == null)
            {
                return null;
            }

            return GetFromJson<List<Dictionary<string, object>>>(jsonString.ToString()).ToArray();
        }

        public Dictionary<string, object> ToDictionary(object jsonString)
        {
            if (jsonString == null)
            {
                return null;
            }

            return GetFromJson<Dictionary<string, object>>(jsonString.ToString());
        }

        public IEnumerable<Dictionary<string, object>> ToEnumberableOfDictionaries(object jsonString)
        {
            if (jsonString == null)
            {
                return null;
            }

            // Json.NET builds a concrete collection to fill the IEnumerable target, so callers get
            // a materialized sequence, not a lazy one.
            return GetFromJson<IEnumerable<Dictionary<string, object>>>(jsonString.ToString());
        }

        public object[] ToObjectArray(object jsonString)
        {
            if (jsonString == null)
            {
                return null;
            }

            return GetFromJson<object[]>(jsonString.ToString());
        }

        public string[] ToStringArray(object jsonString)
        {
            if (jsonString == null)
            {
                return null;
            }

            return GetFromJson<List<string>>(jsonString.ToString()).ToArray();
        }

        public List<string> ToStringList(object jsonString)
        {
            if (jsonString == null)
            {
                return null;
            }

            return GetFromJson<List<string>>(jsonString.ToString());
        }

        public int[] ToIntArray(object jsonString)
        {
            if (jsonString == null)
            {
                return null;
            }

            return GetFromJson<List<int>>(jsonString.ToString()).ToArray();
        }
    }

    /// <summary>
    /// These extensions read ParsedObjects without re-parsing and cast with as. Each returns null
    /// when the key is missing or when the stored value is not already of the target runtime type.
    /// ParsedObjects must be non-null.
    /// </summary>
    public static class DynamicDataProviderExtensions
    {
        public static Dictionary<string, object>[] GetDeserializedDictionary(this IDynamicDataProvider dynamicDataProvider, string key)
        {
            Dictionary<string, object>[] result = null;
            if (dynamicDataProvider.ParsedObjects.ContainsKey(key))
            {
                result = dynamicDataProvider.ParsedObjects[key] as Dictionary<string, object>[];
            }
            return result;
        }

        public static object[] GetDeserializedArray(this IDynamicDataProvider dynamicDataProvider, string key)
        {
            object[] result = null;
            if (dynamicDataProvider.ParsedObjects.ContainsKey(key))
            {
                result = dynamicDataProvider.ParsedObjects[key] as object[];
            }
            return result;
        }

        public static List<int> GetDeserializedIntArray(this IDynamicDataProvider dynamicDataProvider, string key)
        {
            List<int> result = null;
            if (dynamicDataProvider.ParsedObjects.ContainsKey(key))
            {
                // Only a stored int[] is copied into a new List; any other stored type leaves the
                // result null.
                var ints = dynamicDataProvider.ParsedObjects[key] as int[];
                if (ints != null)
                {
                    result = new List<int>(ints);
                }
            }
            return result;
        }
    }

    public static class DynamicDataHelpers
    {
        /// <summary>
        /// Each element is cast to string: null elements are kept as null, a non-string element
        /// throws InvalidCastException, and a null array throws when enumerated.
        /// </summary>
        public static List<string> GetStringListFromJsonObjectArray(object[] jsonObjects)
        {
            var stringList = new List<string>();
            foreach (var o in jsonObjects)
            {
                stringList.Add((string)o);
            }
            return stringList;
        }
    }
}
