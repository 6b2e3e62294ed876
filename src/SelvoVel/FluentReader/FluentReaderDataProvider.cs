/*
 * Builds a FluentReaderDataCollection for one dataset from dynamic JSON, then flattens part of it
 * into a string-keyed dictionary. GetDatasetData reads the dataset JSON and walks each
 * QuestionInfos entry and its QuestionItems. It routes every non-blank Text value into a
 * collection field chosen by the item's Description. An unknown description throws
 * ArgumentException, and so does a collection that fails IsComplete. GetDatasetDataDictionary
 * calls GetDatasetData and copies six fields under fixed keys. The second constructor loads JSON
 * into the dynamic provider before anything is read.
 */
using System;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.FluentReader
{
    public class FluentReaderDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ILogger _logger;

        public FluentReaderDataProvider(IDynamicDataProvider dynamicDataProvider, ILogger logger)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _logger = logger;
        }

        /// <summary>
        /// Because this constructor loads the json into the provider, later GetDatasetData calls
        /// read from that content.
        /// </summary>
        public FluentReaderDataProvider(string json, IDynamicDataProvider dynamicDataProvider, ILogger logger)
            :this(dynamicDataProvider, logger)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Only load the data necessary for modules to build themselves
        /// </summary>
        public IDictionary<string, object> GetDatasetDataDictionary(int dataset)
        {
            // Only six fields go into the dictionary, and FluentReader.State1 hands it to the
            // module deserializer. DataSetName, SkillName, GradeLevel, WordCount and Notes are
            // left out.
            var retval = new Dictionary<string, object>();
            FluentReaderDataCollection data = GetDatasetData(dataset);
            retval["Dataset"] = data.DataSet;
            retval["Author"] = data.AuthorName;
            retval["Title"] = data.BookTitle;
            retval["Passage"] = data.ReadingPassage;
            retval["FontSize"] = data.FontSize;
            retval["RecordingName"] = data.RecordingName;
            return retval;
        }

        /// <summary>
        /// Load all activity data into a POCO instance
        /// </summary>
        public FluentReaderDataCollection GetDatasetData(int dataset)
        {
            var datasetData = _dynamicDataProvider.GetDatasetJson(dataset);
            // Convert.ToInt32 accepts a number or a numeric string; for example, "3" becomes 3.
            int datasetNum = Convert.ToInt32(datasetData["Dataset"]);
            var dataCollection = new FluentReaderDataCollection(datasetNum);

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["QuestionInfos"]);
            // If QuestionInfos is null, the loops are skipped and the collection holds only its
            // dataset number, which must still pass IsComplete.
            if (questionInfos != null)
            {
                foreach (var questionInfo in questionInfos)
                {
                    // A QuestionInfo with null QuestionItems is skipped, and the next QuestionInfo
                    // is processed.
                    var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    if (questionItems != null)
                    {
                        foreach (var questionItem in questionItems)
                        {
                            // Text is trimmed before the blank check, so whitespace-only text such
                            // as "  " is skipped and that field stays unset.
                            var text = questionItem["Text"].ToString().Trim();
                            if (string.IsNullOrEmpty(text))
                                continue;

                            // Descriptions must match exactly and case-sensitively. If two items
                            // share a description, the later one overwrites the earlier.
                            switch (questionItem["Description"].ToString())
                            {
                                case "Data Set Name": dataCollection.DataSetName = text; break;
                                case "Skill Name": dataCollection.SkillName = text; break;
                                case "Grade Level": dataCollection.GradeLevel = text; break;
                                case "Book Title": dataCollection.BookTitle = text; break;
                                case "Author Name": dataCollection.AuthorName = text; break;
                                case "Reading Passage": dataCollection.ReadingPassage = text; break;
                                // int.Parse throws a FormatException on non-numeric text such as
                                // "120 words". Font Size behaves the same way.
                                case "Word Count": dataCollection.WordCount = int.Parse(text); break;
                                case "Notes": dataCollection.Notes = text; break;
                                case "Font Size": dataCollection.FontSize = int.Parse(text); break;
                                // The Fluency Assessment text is stored as the recording name.
                                case "Fluency Assessment": dataCollection.RecordingName = text; break;
                                default:
                                    throw new ArgumentException(string.Format("Unacceptable description found in FluentReader JSON: [{0}]", questionItem["Description"]));
                            }
                        }
                    }
                }
            }

            // Completeness is checked only after every item has been applied, so the required
            // fields may come from different QuestionInfos.
            if (!dataCollection.IsComplete())
                throw new ArgumentException(string.Format("Unacceptable data set found in FluentReader JSON (DS {0})", datasetNum));

            return dataCollection;
        }
    }
}
