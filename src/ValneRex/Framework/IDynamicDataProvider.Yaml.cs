using System;
using YamlDotNet.Serialization;
using System.Collections.Generic;

namespace ValneRex.Framework
{
    /// <summary>
    /// Provides the dynamic activity data.
    /// </summary>
    public interface IDynamicDataProvider
    {
        /// <summary>
        /// Loads a given Yaml file as a string and deserializes it.
        /// </summary>
        /// <param name="file">The relative path to the file.</param>
        void Load(string file);

        /// <summary>
        /// Loads a given yaml string and deserialises it.
        /// </summary>
        /// <param name="str">The string to deserialise.</param>
        void LoadString(string str);

        /// <summary>
        /// Loads a given json string and deserializes it
        /// </summary>
        /// <param name="json">The string to deserialize</param>
        void LoadJson(string json);

        /// <summary>
        /// Gets the loaded data of the given dataset
        /// </summary>
        /// <param name="dataset">The dataset to locate</param>
        /// <returns>The dataset data</returns>
        Dictionary<string, object> GetDatasetJson(int dataset);

        /// <summary>
        /// Converts the given value to an array of dictionaries
        /// </summary>
        /// <param name="value">The value to convert</param>
        /// <returns>The converted value</returns>
        Dictionary<string, object>[] ToArrayOfDictionaries(object value);

        /// <summary>
        /// Calls the builtin converter for the given type
        /// </summary>
        /// <param name="type">The type to convert to</param>
        /// <param name="value">The given value to convert</param>
        /// <returns>The converted value</returns>
        object CallBuiltin(Type type, object value);

        /// <summary>
        /// Calls the builtin converter for the given type
        /// </summary>
        /// <typeparam name="TResult">The result type</typeparam>
        /// <param name="value">The given value to convert</param>
        /// <returns>The converted value</returns>
        TResult CallBuiltin<TResult>(object value);

        /// <summary>
        /// Forces the builtin converter for the given type
        /// </summary>
        /// <param name="type">The type to convert to</param>
        /// <param name="value">The given value to convert</param>
        /// <returns>The converted value</returns>
        object ForceBuiltin(Type type, object value);

        /// <summary>
        /// Forces the builtin converter for the given type
        /// </summary>
        /// <typeparam name="TResult">The result type</typeparam>
        /// <param name="value">The given value to convert</param>
        /// <returns>The converted value</returns>
        TResult ForceBuiltin<TResult>(object value);
    }
}
