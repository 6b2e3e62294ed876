using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System;
using System.Collections.Generic;

namespace SelvoVel.LexileTests
{
    /// <summary>
    /// This provider converts the raw JSON caught by the IDynamicData interface
    /// to a parsed list of LexileTestsData objects.
    /// </summary>
    public class LexileTestsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ILogger _logger;
        
        /// <summary>
        /// This is useful for configuring with an CMS-loaded data provider; or pre-
        /// configured with a set of JSON data already loaded. Or you could use the other 
        /// constructor instead, and it will load the JSON into the given
        /// IDynamicDataProvider after its instantiation, overwriting provided
        /// handling of JSON data.
        /// </summary>
        /// <param name="dynamicDataProvider"></param>
        public LexileTestsDataProvider(IDynamicDataProvider dynamicDataProvider, ILogger logger)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _logger = logger;
        }

        /// <summary>
        /// This loads the given JSON into the data provider on construction. Or you could
        /// use the other constructor instead, and load the data after instantiation.
        /// </summary>
        /// <param name="json"></param>
        /// <param name="dynamicDataProvider"></param>
        public LexileTestsDataProvider(string json, IDynamicDataProvider dynamicDataProvider, ILogger logger) : this(dynamicDataProvider, logger)
        {
            _dynamicDataProvider.LoadJson(json);
        }
        
        /// <summary>
        /// Gets the Lexile tests data for the specified dataset.
        /// </summary>
        /// <param name="dataset">Dataset</param>
        /// <returns>List of LexileTestsData, each containing a single Lexile assessment along with associated data</returns>
        public LexileTestsDataCollection GetDatasetData(int dataset)
        {
            // The dataset number stored on the collection comes from the JSON's own "Dataset"
            // field, not from the requested dataset argument.
            Dictionary<string, object> jsonDict = _dynamicDataProvider.GetDatasetJson(dataset);
            int d = Convert.ToInt32(jsonDict["Dataset"]);
            LexileTestsDataCollection dc = new LexileTestsDataCollection(d);

            // A null array means the dataset has no questions; an empty collection is returned
            // rather than an error.
            Dictionary<string, object>[] questions = _dynamicDataProvider.ToArrayOfDictionaries(jsonDict["QuestionInfos"]);
            if (questions != null)
            {
                foreach (Dictionary<string, object> thisQuestion in questions)
                {
                    // Questions without any QuestionItems are skipped silently instead of being
                    // rejected by the completeness check below.
                    Dictionary<string, object>[] questionItems = _dynamicDataProvider.ToArrayOfDictionaries(thisQuestion["QuestionItems"]);
                    if (questionItems != null)
                    {
                        // A fresh question object per QuestionInfo; items from one QuestionInfo
                        // never leak into another.
                        LexileTestsDataCollection.LexileTestsData ltQuestion = new LexileTestsDataCollection.LexileTestsData();
                        foreach (Dictionary<string, object> thisItem in questionItems)
                        {
                            // Blank or whitespace-only items are ignored entirely, so they neither
                            // set a field nor trip the unknown-description check.
                            string trimmedValue = thisItem["Text"].ToString().Trim();

                            if (!string.IsNullOrEmpty(trimmedValue))
                            {
                                // Set the property or add the option.
                                switch (thisItem["Description"].ToString())
                                {
                                    case "Data Set Name":
                                        // Dataset and skill names repeat across questions; only
                                        // the first non-empty value is kept and later ones are
                                        // ignored.
                                        if (string.IsNullOrEmpty(dc.DataSetName))
                                        {
                                            dc.DataSetName = trimmedValue;
                                        }
                                        break;
                                    case "Skill Name":
                                        if (string.IsNullOrEmpty(dc.SkillName))
                                        {
                                            dc.SkillName = trimmedValue;
                                        }
                                        break;
                                    case "Question Number":
                                        // int.Parse throws on non-numeric text, aborting the whole
                                        // dataset load.
                                        ltQuestion.QuestionNumber = int.Parse(trimmedValue);
                                        break;
                                    case "Passage Text":
                                        ltQuestion.PassageText = trimmedValue;
                                        break;
                                    case "Stem":
                                        // The "[[]]" marker is the blank in a cloze stem; it
                                        // becomes eight underscores, e.g. "The cat [[]] away" ->
                                        // "The cat ________ away".
                                        ltQuestion.Stem = trimmedValue.Replace("[[]]", "________");
                                        break;
                                    case "Key":
                                        ltQuestion.Key = trimmedValue;
                                        break;
                                    case "Distractor 1":
                                        ltQuestion.Distractor1 = trimmedValue;
                                        break;
                                    case "Distractor 2":
                                        ltQuestion.Distractor2 = trimmedValue;
                                        break;
                                    case "Distractor 3":
                                        ltQuestion.Distractor3 = trimmedValue;
                                        break;
                                    case "Audio Filename":
                                        ltQuestion.AudioFilename = trimmedValue;
                                        break;

                                    // Any description not listed here fails the whole dataset, so
                                    // a new JSON field needs a case added.
                                    default:
                                        throw new ArgumentException(
                                            string.Format("Unacceptable description found in LexileTests JSON: [{0}]", thisItem["Description"]));
                                }
                            }
                        }
                        // One incomplete question rejects the entire dataset rather than being
                        // dropped.
                        if (ltQuestion.IsComplete())
                        {
                            dc.Questions.Add(ltQuestion);
                        }
                        else
                        {
                            throw new ArgumentException(string.Format("Unacceptable question found in LexileTests JSON (DS {0})", d));
                        }
                    }
                }
            }

            // return data
            return dc;
        }
    }
} // End namespace
