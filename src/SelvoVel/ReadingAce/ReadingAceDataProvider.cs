/*
 * Builds a ReadingAceDataCollection for one dataset from JSON held by an injected dynamic data
 * provider. GetDatasetData fetches that dataset's JSON and walks each QuestionInfos entry and its
 * QuestionItems, switching on each item's Description. Dataset-level fields are kept from the
 * first time they appear, while per-question fields are gathered into locals, validated, and filed
 * under their group number. Passage and question text is normalized by collapsing spaces and
 * turning pipe separators into blank lines. The JSON-taking constructor loads the JSON into the
 * provider before any lookup; the other constructor does no loading.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.ReadingAce
{
    public class ReadingAceDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private readonly ILogger _logger;

        public ReadingAceDataProvider(IDynamicDataProvider dynamicDataProvider, ILogger logger)
        {
            _dynamicDataProvider = dynamicDataProvider;
            _logger = logger;
        }

        public ReadingAceDataProvider(string json, IDynamicDataProvider dynamicDataProvider, ILogger logger) : this(dynamicDataProvider, logger)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public ReadingAceDataCollection GetDatasetData(int dataset)
        {
            var j = _dynamicDataProvider.GetDatasetJson(dataset);
            // The id stored is read from the JSON's "Dataset" field, not taken from the argument.
            // Empty strings and -1 mark fields not yet seen, which the first-wins checks and the
            // completeness check below depend on.
            var dataCollection = new ReadingAceDataCollection(Convert.ToInt32(j["Dataset"]), "", "", "", -1);
            var qi = _dynamicDataProvider.ToArrayOfDictionaries(j["QuestionInfos"]);

            // With no QuestionInfos, the collection is returned holding only its id and the
            // placeholder values, with no validation.
            if (qi != null)
                foreach (var info in qi)
                {
                    var qis = _dynamicDataProvider.ToArrayOfDictionaries(info["QuestionItems"]);
                    if (qis != null)
                    {
                        // These reset for every QuestionInfos entry, so each entry yields exactly
                        // one question. -1 and "" mean missing, while both flags default to false
                        // when their items are absent.
                        var gn = -1;
                        var qt = "";
                        var sn = "";
                        var qx = "";
                        var an = "";
                        var th = false;
                        var cs = false;
                        foreach (var item in qis)
                        {
                            // Descriptions must match a case label exactly, including case; any
                            // other value reaches the default branch and throws.
                            string text = item["Text"].ToString().Trim();
                            switch (item["Description"].ToString())
                            {
                                case "Grade Level":
                                    // The first grade level found wins, and later entries
                                    // repeating it are ignored. Int32.Parse throws on non-numeric
                                    // text.
                                    if (dataCollection.GradeLevel == -1)
                                        dataCollection.GradeLevel = Int32.Parse(text);
                                    break;
                                case "Data Set Name":
                                    if (string.IsNullOrEmpty(dataCollection.DataSetName))
                                        dataCollection.DataSetName = text;
                                    break;
                                case "Sequence Lesson":
                                    if (string.IsNullOrEmpty(dataCollection.SequenceLesson))
                                        dataCollection.SequenceLesson = text;
                                    break;
                                case "Text":
                                    if (string.IsNullOrEmpty(dataCollection.MainText))
                                    {
                                        // For example, "A   |  B" becomes "A | B", then "A|B",
                                        // then "A\n\nB".
                                        text = Regex.Replace(text, @" +", " ");
                                        text = Regex.Replace(text, @" ?\| ?", "|");
                                        text = Regex.Replace(text, @"\|", "\n\n");
                                        dataCollection.MainText = text;
                                    }
                                    break;
                                case "Question ID": // REMOVED FROM THE LOOK-UP TABLE
                                    _logger.Warning("The description \"Question ID\" is appearing in the ReadingAce data provider; it has been taken out of the LUT, but still persists sometimes...");
                                    // Handled exactly like "Group Number", with an added warning.
                                    gn = Int32.Parse(text);
                                    break;
                                case "Group Number":
                                    gn = Int32.Parse(text);
                                    break;
                                case "Question Type":
                                    qt = text;
                                    break;
                                case "Skill Name":
                                    sn = text;
                                    break;
                                case "Question Text":
                                    text = Regex.Replace(text, @" +", " ");
                                    text = Regex.Replace(text, @" ?\| ?", "|");
                                    text = Regex.Replace(text, @"\|", "\n\n");
                                    qx = text;
                                    break;
                                case "Answer":
                                    text = Regex.Replace(text, @" +", " ");
                                    text = Regex.Replace(text, @" ?\| ?", "|");
                                    // Answers keep pipes, braces and asterisks as they are, only
                                    // dropping single spaces around them, so "a { b } * c" becomes
                                    // "a{b}*c".
                                    text = Regex.Replace(text, @" ?\{ ?", "{");
                                    text = Regex.Replace(text, @" ?\} ?", "}");
                                    text = Regex.Replace(text, @" ?\* ?", "*");
                                    an = text;
                                    break;
                                case "Type Hint":
                                    // Only "y" in any case gives true; any other text gives false.
                                    th = text.ToLower() == "y";
                                    break;
                                case "Count Scaffold":
                                    cs = text.ToLower() == "y";
                                    break;
                                default:
                                    throw new ArgumentException(string.Format("Unacceptable description found in JSON: [{0}]", item["Description"]));
                            }
                        }
                        // This runs after every entry that has QuestionItems, so the first such
                        // entry must already carry all four dataset fields, or the method throws.
                        if (dataCollection.DataSetName == "" ||
                            dataCollection.MainText == "" ||
                            dataCollection.SequenceLesson == "" ||
                            dataCollection.GradeLevel == -1)
                            throw new ArgumentException(string.Format("Incomplete data found in JSON for data set: [{0}:{1}:{2}:{3}]", dataset, dataCollection.DataSetName, dataCollection.SequenceLesson, dataCollection.GradeLevel));
                        if (gn == -1 ||
                            qt == "" ||
                            sn == "" ||
                            qx == "" ||
                            an == "")
                            throw new ArgumentException(string.Format("Unacceptable or incomplete data found in JSON for question data: [{0}:{1}:{2}:{3}:{4}]", gn, qt, sn, qx, an));
                        var questionSet = dataCollection.Questions;
                        // Questions is a list of groups indexed by group number minus one. Padding
                        // with empty lists lets groups arrive in any order: a group number of 3 on
                        // an empty set adds three lists and appends to index 2. A group number of
                        // 0, or a negative one other than -1, gives a negative index, and the
                        // indexer throws.
                        while (questionSet.Count < gn)
                        {
                            questionSet.Add(new List<ReadingAceDataCollection.ReadingAceQuestionData>());
                        }
                        questionSet[gn - 1].Add(new ReadingAceDataCollection.ReadingAceQuestionData(gn, qt, sn, qx, an, th, cs));
                    }
                }
            return dataCollection;
        }

    }
}
