/*
 * Builds a ProblemSolutionData for one dataset from JSON held by an IDynamicDataProvider. The
 * provider's dataset entry supplies the dataset number and a list of question infos. Each question
 * info's items are sorted by their Description tag into three passage slots, filling title,
 * caption, text, problem and solutions. After a question info is processed, its passages are put
 * on the result and AddDistractors runs on it.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;
using QuaviTix.DynamicDataPOCOs.English;

namespace SelvoVel.WhatsTheProblem
{
    public class WhatsTheProblemDataProvider
    {
        /// <summary>
        /// Holds the parsed data. Every lookup in GetDatasetData goes through it, so JSON must
        /// already be loaded, either here or by the caller.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public WhatsTheProblemDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }
        /// <summary>
        /// The chained constructor runs first, so the field is set before LoadJson is called on it.
        /// </summary>
        public WhatsTheProblemDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Reads the dataset through the provider and maps each question item onto one of three
        /// passages by its Description value.
        /// </summary>
        public ProblemSolutionData GetDatasetData(int dataset)
        {
            var rawDatasetProps = _dynamicDataProvider.GetDatasetJson(dataset);

            // Convert.ToInt32 accepts the boxed JSON value, such as a long or a string, and turns
            // a null into 0.
            var oneDataset = new ProblemSolutionData
            {
                Dataset = System.Convert.ToInt32(rawDatasetProps["Dataset"])
            };
            var rawQuestionInfos = _dynamicDataProvider.ToArrayOfDictionaries(rawDatasetProps["QuestionInfos"]);
            // With no question infos, the result carries only its dataset number and Passages is
            // not assigned here.
            if (rawQuestionInfos == null) return oneDataset;

            foreach (var oneRawQuestionInfo in rawQuestionInfos)
            {
                var items = _dynamicDataProvider.ToArrayOfDictionaries(oneRawQuestionInfo["QuestionItems"]);
                // Three fixed slots, one per Passage1 to Passage3 prefix, are created anew for
                // each question info.
                var passages =
                    new List<ProblemSolutionData.Passage> { new ProblemSolutionData.Passage(), new ProblemSolutionData.Passage(), new ProblemSolutionData.Passage() };

                foreach (var item in items)
                {
                    var p = passages;
                    // The digit in the tag picks the slot, so "Passage2Caption" lands in index 1.
                    // Tags that match no case are ignored. A repeated Title, Caption, Text or
                    // Problem tag overwrites the earlier value, while each Solution tag appends.
                    switch (item["Description"] as string)
                    {
                        case "Passage1Title":
                            p[0].Title = item["Text"] as string;
                            break;
                        case "Passage1Caption":
                            p[0].ImageCaption = item["Text"] as string;
                            break;
                        case "Passage1Text":
                            p[0].FullText = item["Text"] as string;
                            break;
                        case "Passage1Problem":
                            p[0].Problem = item["Text"] as string;
                            // The simplified problem starts out equal to the full problem text.
                            p[0].SimplifiedProblem = p[0].Problem;
                            break;
                        case "Passage1Solution":
                            // Solutions keep the order in which their items appear in
                            // QuestionItems.
                            p[0].Solutions.Add(item["Text"] as string);
                            // Each simplified solution is keyed by its own solution text.
                            p[0].SimplifiedSolutions.Add(p[0].Solutions[p[0].Solutions.Count - 1], item["Text"] as string);
                            break;

                        case "Passage2Title":
                            p[1].Title = item["Text"] as string;
                            break;
                        case "Passage2Caption":
                            p[1].ImageCaption = item["Text"] as string;
                            break;
                        case "Passage2Text":
                            p[1].FullText = item["Text"] as string;
                            break;
                        case "Passage2Problem":
                            p[1].Problem = item["Text"] as string;
                            p[1].SimplifiedProblem = p[1].Problem;
                            break;
                        case "Passage2Solution":
                            p[1].Solutions.Add(item["Text"] as string);
                            p[1].SimplifiedSolutions.Add(p[1].Solutions[p[1].Solutions.Count - 1], item["Text"] as string);
                            break;

                        case "Passage3Title":
                            p[2].Title = item["Text"] as string;
                            break;
                        case "Passage3Caption":
                            p[2].ImageCaption = item["Text"] as string;
                            break;
                        case "Passage3Text":
                            p[2].FullText = item["Text"] as string;
                            break;
                        case "Passage3Problem":
                            p[2].Problem = item["Text"] as string;
                            p[2].SimplifiedProblem = p[2].Problem;
                            break;
                        case "Passage3Solution":
                            p[2].Solutions.Add(item["Text"] as string);
                            p[2].SimplifiedSolutions.Add(p[2].Solutions[p[2].Solutions.Count - 1], item["Text"] as string);
                            break;
                    }

                }
                // Passages is set for each question info, and AddDistractors runs right after
                // every assignment.
                oneDataset.Passages = passages;
                oneDataset.AddDistractors();
            }
            return oneDataset;
        }
    }
}
