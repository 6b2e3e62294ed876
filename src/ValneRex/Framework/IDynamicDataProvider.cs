/*
 * Loads JSON into string-keyed dictionaries of parsed objects, kept apart for activities and for
 * templated activities. It also converts parsed values into typed arrays, lists and dictionaries.
 */
using System.Collections.Generic;

namespace ValneRex.Framework
{
    public interface IDynamicDataProvider
    {
        Dictionary<string, object> ParsedObjects { get; }
        Dictionary<string, object> TemplatedActivityParsedObjects { get; }

        string SaveJson(object obj);

        /// <summary>
        /// The void loaders return nothing, while the generic LoadJson and LoadJsonFile return a T.
        /// </summary>
        void LoadJson(string json);

        void LoadTemplatedActivityJson(string json);

        T LoadJson<T>(string json);

        void LoadJsonFile(string filename);

        void LoadTemplatedActivityJsonFile(string filename);

        T LoadJsonFile<T>(string filename);

        /// <summary>
        /// Get reads by key, while GetFromJson converts either a string or an object.
        /// </summary>
        T Get<T>(string key);

        T GetFromJson<T>(string json);

        T GetFromJson<T>(object json);

        string GetJson(object obj);

        Dictionary<string, object> GetActivityDataJson();

        /// <summary>
        /// Gets one data set by integer number; GetDatasetObjects returns the data sets as an array
        /// of dictionaries.
        /// </summary>
        Dictionary<string, object> GetDatasetJson(int dataset);

        /// <summary>
        /// These converters take an object parameter, not a string type.
        /// </summary>
        Dictionary<string, object>[] ToArrayOfDictionaries(object jsonString);

        IEnumerable<Dictionary<string, object>> ToEnumberableOfDictionaries(object jsonString);

        Dictionary<string, object> ToDictionary(object jsonString);

        object[] ToObjectArray(object jsonString);

        string[] ToStringArray(object jsonString);

        List<string> ToStringList(object jsonString);

        Dictionary<string, object>[] GetDatasetObjects();

        int[] ToIntArray(object jsonString);
    }
}
