/*
 * Builds a ProblemSolutionData from dataset JSON held by an injected dynamic data provider.
 * GetDatasetData reads the dataset's QuestionInfos and turns each into a Passage by matching the
 * Description of each of its QuestionItems. AddDistractors then splits the passage text into
 * sentences and keeps those that are neither the problem nor a solution. The JSON constructor
 * loads data into the provider, so later GetDatasetData calls read from it.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs.English;
using ValneRex.Framework;

namespace SelvoVel.SolveIt.Utilities
{
    public class SolveItDataProvider
    {

        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SolveItDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public SolveItDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            // The chained constructor has already stored the provider, so the field is set before
            // LoadJson runs.
            _dynamicDataProvider.LoadJson(json);
        }

        public ProblemSolutionData GetDatasetData(int dataset)
        {
            var datasetData = _dynamicDataProvider.GetDatasetJson(dataset);
            var problemData = new ProblemSolutionData { Dataset = Convert.ToInt32(datasetData["Dataset"]) };
            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetData["QuestionInfos"]);
            // With no QuestionInfos the result carries only the Dataset number and no passages.
            if (questionInfos == null)
                return problemData;

            foreach (var questionInfo in questionInfos)
            {
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                var passage = new ProblemSolutionData.Passage();
                foreach (var questionItem in questionItems)
                {
                    switch (questionItem["Description"] as string)
                    {
                        case "Passage Title":
                            passage.Title = questionItem["Text"] as string;
                            break;
                        case "Passage Text":
                            passage.FullText = questionItem["Text"] as string;
                            break;
                        case "Image Caption":
                            passage.ImageCaption = questionItem["Text"] as string;
                            break;
                        case "Problem":
                            passage.Problem = questionItem["Text"] as string;
                            break;
                        case "Simplified Problem":
                            passage.SimplifiedProblem = questionItem["Text"] as string;
                            break;
                        case "Solution 1":
                            passage.Solutions.Add(questionItem["Text"] as string);
                            break;
                        case "Simplified Solution 1":
                            // The simplified text is keyed by the first solution's text, so a
                            // "Solution 1" item must appear earlier in QuestionItems or this index
                            // lookup fails; the same holds for indexes 1 and 2 below.
                            passage.SimplifiedSolutions.Add(passage.Solutions[0], questionItem["Text"] as string);
                            break;
                        case "Solution 2":
                            passage.Solutions.Add(questionItem["Text"] as string);
                            break;
                        case "Simplified Solution 2":
                            passage.SimplifiedSolutions.Add(passage.Solutions[1], questionItem["Text"] as string);
                            break;
                        case "Solution 3":
                            passage.Solutions.Add(questionItem["Text"] as string);
                            break;
                        case "Simplified Solution 3":
                            passage.SimplifiedSolutions.Add(passage.Solutions[2], questionItem["Text"] as string);
                            break;
                        case "Skill Name":
                            passage.Skillname = questionItem["Text"] as string;
                            break;
                        case "Should Play Intro":
                            var text = questionItem["Text"] as string;
                            // Boolean.Parse accepts only "true" or "false" and throws a
                            // FormatException for any other text; a missing Text value fails at
                            // ToLower.
                            var should_play_intro = Boolean.Parse(text.ToLower());
                            passage.ShouldShowIntro = should_play_intro;
                            break;
                    }
                }
                // Runs after all items are read, because it needs FullText, Problem and Solutions
                // already filled in.
                AddDistractors(ref passage);
                problemData.Passages.Add(passage);
            }
            return problemData;
        }

        private void AddDistractors(ref ProblemSolutionData.Passage passage)
        {
            // Splits after '.', '!', '?' or ':' when whitespace and then an uppercase letter
            // follow; the lookarounds keep the punctuation with its sentence. For example, "It
            // rained. Then sun" gives "It rained." and "Then sun", while "e.g. the" stays whole.
            var sentences = Regex.Split(passage.FullText, @"(?<=[.!?:])\s+(?=[A-Z])");
            passage.Sentences = new List<string>(sentences);
            var nonDistractors = new HashSet<string> { passage.Problem };
            foreach (var solution in passage.Solutions)
            {
                nonDistractors.Add(solution);
            }
            // HashSet.Add returns false for text already in the set, so this drops sentences equal
            // to the problem or a solution and keeps only the first copy of a repeated sentence.
            var distractors = sentences.Where(text => nonDistractors.Add(text)).ToList();
            passage.Distractors.AddRange(distractors);
        }
    }
}
