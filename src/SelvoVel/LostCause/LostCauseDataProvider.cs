/*
 * Turns one dataset of loaded JSON into a validated LostCauseDataCollection. The JSON is either
 * already loaded in the injected provider or loaded by the second constructor. GetDatasetData then
 * walks each question's items and switches on each item's Description. Each value goes either to a
 * dataset-level field or to the question being built, and ParseList splits pipe-delimited values
 * into lists. An unknown description, or a question or dataset whose IsComplete returns false,
 * raises ArgumentException, so no partial collection is returned.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SelvoVel.LostCause
{
    public class LostCauseDataProvider
    {
        /// <summary>
        /// Every dictionary and array read below comes through this provider, so GetDatasetData
        /// depends on JSON having been loaded into it beforehand.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ILogger _logger;

        public LostCauseDataProvider(IDynamicDataProvider dynamicDataProvider, ILogger logger)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _logger = logger;
        }

        /// <summary>
        /// Chaining to the first constructor assigns the fields first, so LoadJson is called on the
        /// provider that was passed in.
        /// </summary>
        public LostCauseDataProvider(string json, IDynamicDataProvider dynamicDataProvider, ILogger logger) :
            this(dynamicDataProvider, logger)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        //Gets the correct part of the json by dataset.
        public LostCauseDataCollection GetDatasetData(int dataset)
        {
            var datasets = _dynamicDataProvider.GetDatasetJson(dataset);
            // The number stored in the collection and shown in error messages is read from the
            // JSON's "Dataset" field, not taken from the dataset argument.
            int datasetNumber = Convert.ToInt32(datasets["Dataset"]);
            var dataCollection = new LostCauseDataCollection(datasetNumber);

            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasets["QuestionInfos"]);
            // When there are no question infos the loop is skipped, but the collection still has
            // to pass its own IsComplete check below.
            if (questionInfos != null)
            {
                //loop over questions, parsing them correcly to the data collection
                foreach (var questionInfo in questionInfos)
                {
                    var items = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                    // A question whose items come back null is skipped entirely and never goes
                    // through the question completeness check.
                    if (items != null)
                    {
                        var q = new LostCauseDataCollection.LostCauseData();
                        List<string> selectables = new List<string>();

                        //parse the items from a question
                        foreach (var item in items)
                        {
                            //get the text of the item and clean it up
                            string text = item["Text"].ToString().Trim();
                            // Items with blank text are ignored before the switch, so even an
                            // unknown description does not throw if its text is empty.
                            if (!String.IsNullOrEmpty(text))
                            {
                                switch (item["Description"].ToString())
                                {
                                    case "Data Set Name":
                                        // For dataset-level fields the first non-empty value wins,
                                        // and later questions that repeat them do not overwrite
                                        // it.
                                        if (string.IsNullOrEmpty(dataCollection.DataSetName))
                                        {
                                            dataCollection.DataSetName = text;
                                        }
                                        break;
                                    case "Grade Level":
                                        if (string.IsNullOrEmpty(dataCollection.GradeLevel))
                                        {
                                            dataCollection.GradeLevel = text;
                                        }
                                        break;
                                    case "Skill Name":
                                        if (string.IsNullOrEmpty(dataCollection.SkillName))
                                        {
                                            dataCollection.SkillName = text;
                                        }
                                        break;
                                    case "PassageAudioFile":
                                        q.PassageAudioFile = text;
                                        break;
                                    case "Passage":
                                        // Turns the two-character sequence backslash-n in the JSON
                                        // text into a real line break.
                                        q.Passage = text.Replace("\\n", "\n");
                                        break;
                                    case "Selectables":
                                        selectables = ParseList(text);
                                        break;
                                    case "Corrected Selectables":
                                        // This pairing depends on item order: "Selectables" must
                                        // come before this item, otherwise selectables is still
                                        // the empty list. For example, "a|b" and "A|B" give (a,A)
                                        // and (b,B), while lists of different lengths add no pairs
                                        // at all.
                                        var correctedselectables = ParseList(text);
                                        //we expect selectables and correctedselectables to have the same size
                                        if (selectables.Count == correctedselectables.Count)
                                        {
                                            //iterate over the selectables and add them to the current question
                                            for (int i = 0; i < correctedselectables.Count; i++)
                                            {
                                                q.Selectables.Add(new KeyValuePair<string, string>(selectables[i], correctedselectables[i]));
                                            }
                                        }
                                        break;
                                    case "Cause Count":
                                        // int.Parse throws FormatException on non-numeric text, so
                                        // a bad count aborts the whole dataset.
                                        q.CauseCount = int.Parse(text);
                                        break;
                                    case "Effect Count":
                                        q.EffectCount = int.Parse(text);
                                        break;
                                    case "Causes":
                                        q.Causes.AddRange(ParseList(text));
                                        break;
                                    case "Effects":
                                        q.Effects.AddRange(ParseList(text));
                                        break;
                                    case "Selectable Signals":
                                        q.SelectableSignals.AddRange(ParseList(text));
                                        break;
                                    case "Correct Signals":
                                        q.CorrectSignals.AddRange(ParseList(text));
                                        break;
                                    default:
                                        // Any non-blank item whose description matches none of the
                                        // cases stops parsing of the whole dataset.
                                        throw new ArgumentException(String.Format("Unacceptable description found in LostCause JSON: [{0}]", item["Description"]));
                                }
                            }
                        }

                        //if we have a full question we add it to the collection else we throw an exception
                        if (q.IsComplete())
                        {
                            dataCollection.Questions.Add(q);
                        }
                        else
                        {
                            // One incomplete question fails the whole dataset instead of being
                            // dropped.
                            throw new ArgumentException(String.Format("Unacceptable question found in LostCause JSON (DS {0})", datasetNumber));
                        }
                    }
                }
            }

            // Checked after all questions, so the dataset-level fields may come from any question.
            if (!dataCollection.IsComplete())
            {
                throw new ArgumentException(String.Format("Unacceptable data set found in LostCause JSON (DS {0})", datasetNumber));
            }

            return dataCollection;
        }

        /// <summary>
        /// Collapses runs of spaces, removes one space on each side of every pipe, and then drops
        /// empty entries when splitting. For example, "a  |  b||c" becomes "a | b||c", then
        /// "a|b||c", and finally [a, b, c]. Spaces at the very ends are kept, but callers here pass
        /// text that is already trimmed.
        /// </summary>
        public static List<string> ParseList(string input)
        {
            //remove duplicate spaces
            input = Regex.Replace(input, " +", " ");
            //remove spaces around the pipe and replace multiple with single pipes
            input = Regex.Replace(input, @" ?\| ?", "|");

            //split the set by pipes ('|') and put them in a list
            return input.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }
    }
}
