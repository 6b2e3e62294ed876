/*
 * Answers single-field questions about a WhatsTheStory dataset and keeps no state beyond the
 * provider. Each call fetches the dataset JSON afresh and digs one value out of it. Page and
 * glossary lookups go through GetPages or GetGlossaryWords, which turn a top-level list into an
 * array of dictionaries. Story-map and choice getters go through GetPart, which reads one key from
 * a nested group. Every string result ends in GetString, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;

namespace SelvoVel.WhatsTheStory
{
    /// <summary>
    /// Reads a WhatsTheStory dataset: its book ("BookTitle", "Pages", each with its
    /// "LeftSideText", "RightSideText" and "ClickableWords", page numbers counting from 1), its
    /// "GlossaryWords" ("Word", "Definition", "PartOfSpeech"), the story map's part texts
    /// ("StoryMap"), the choices for each part ("Setting", "Character", "Problem", "Solution",
    /// each "CorrectText", "Distractor1", "Distractor2") and the completed story map an even
    /// dataset shows of the book before it ("CompletedStoryMap"). A field a dataset leaves out
    /// reads as null.
    /// </summary>
    public class WhatsTheStoryDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public WhatsTheStoryDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Returns null when the dataset has no "BookTitle" or holds null there.
        /// </summary>
        public string GetBookTitle(int dataset)
        {
            return GetString(_dynamicDataProvider.GetDatasetJson(dataset), "BookTitle");
        }

        /// <summary>
        /// Unlike the optional fields, "Pages" must be present: if it is missing, the dictionary
        /// indexer in GetPages throws.
        /// </summary>
        public int GetPageCount(int dataset)
        {
            return GetPages(dataset).Length;
        }

        /// <summary>
        /// pageNumber counts from 1, so page 1 reads index 0. Page 0, or any number above
        /// GetPageCount, throws IndexOutOfRangeException.
        /// </summary>
        public string GetPageLeftSideText(int dataset, int pageNumber)
        {
            return GetString(GetPages(dataset)[pageNumber - 1], "LeftSideText");
        }

        public string GetPageRightSideText(int dataset, int pageNumber)
        {
            return GetString(GetPages(dataset)[pageNumber - 1], "RightSideText");
        }

        /// <summary>
        /// The page's clickable words, each a "Word" as the text has it and the "GlossaryBoxWord"
        /// it opens; null for a page without them.
        /// </summary>
        public Dictionary<string, object>[] GetPageClickableWordData(int dataset, int pageNumber)
        {
            // The page is looked up before the key check, so a bad page number still throws rather
            // than returning null.
            var page = GetPages(dataset)[pageNumber - 1];
            return page.ContainsKey("ClickableWords") ? _dynamicDataProvider.ToArrayOfDictionaries(page["ClickableWords"]) : null;
        }

        /// <summary>
        /// "GlossaryWords" must be present, or the indexer in GetGlossaryWords throws.
        /// </summary>
        public int GetGlossaryWordCount(int dataset)
        {
            return GetGlossaryWords(dataset).Length;
        }

        /// <summary>
        /// index counts from 0 here, unlike page numbers, so index 2 reads the third glossary
        /// entry.
        /// </summary>
        public string GetGlossaryWord(int dataset, int index)
        {
            return GetString(GetGlossaryWords(dataset)[index], "Word");
        }

        public string GetGlossaryWordDefinition(int dataset, int index)
        {
            return GetString(GetGlossaryWords(dataset)[index], "Definition");
        }

        public string GetGlossaryWordPartOfSpeech(int dataset, int index)
        {
            return GetString(GetGlossaryWords(dataset)[index], "PartOfSpeech");
        }

        /// <summary>
        /// Each story-map getter returns null when the dataset has no "StoryMap" group or the group
        /// lacks that part.
        /// </summary>
        public string GetStoryMapSetting(int dataset)
        {
            return GetPart(dataset, "StoryMap", "Setting");
        }

        public string GetStoryMapCharacter(int dataset)
        {
            return GetPart(dataset, "StoryMap", "Character");
        }

        public string GetStoryMapProblem(int dataset)
        {
            return GetPart(dataset, "StoryMap", "Problem");
        }

        public string GetStoryMapSolution(int dataset)
        {
            return GetPart(dataset, "StoryMap", "Solution");
        }

        /// <summary>
        /// Reads the "CompletedStoryMap" group the same way, with the same null results when the
        /// group or the part is absent.
        /// </summary>
        public string GetCompletedStoryMapSetting(int dataset)
        {
            return GetPart(dataset, "CompletedStoryMap", "Setting");
        }

        public string GetCompletedStoryMapCharacter(int dataset)
        {
            return GetPart(dataset, "CompletedStoryMap", "Character");
        }

        public string GetCompletedStoryMapProblem(int dataset)
        {
            return GetPart(dataset, "CompletedStoryMap", "Problem");
        }

        public string GetCompletedStoryMapSolution(int dataset)
        {
            return GetPart(dataset, "CompletedStoryMap", "Solution");
        }

        /// <summary>
        /// Choice getters read the group named after the part. This one reads "CorrectText" inside
        /// "Setting", and an absent group or key gives null.
        /// </summary>
        public string GetSettingCorrectText(int dataset)
        {
            return GetPart(dataset, "Setting", "CorrectText");
        }

        public string GetSettingDistractor1(int dataset)
        {
            return GetPart(dataset, "Setting", "Distractor1");
        }

        public string GetSettingDistractor2(int dataset)
        {
            return GetPart(dataset, "Setting", "Distractor2");
        }

        public string GetCharacterCorrectText(int dataset)
        {
            return GetPart(dataset, "Character", "CorrectText");
        }

        public string GetCharacterDistractor1(int dataset)
        {
            return GetPart(dataset, "Character", "Distractor1");
        }

        public string GetCharacterDistractor2(int dataset)
        {
            return GetPart(dataset, "Character", "Distractor2");
        }

        public string GetProblemCorrectText(int dataset)
        {
            return GetPart(dataset, "Problem", "CorrectText");
        }

        public string GetProblemDistractor1(int dataset)
        {
            return GetPart(dataset, "Problem", "Distractor1");
        }

        public string GetProblemDistractor2(int dataset)
        {
            return GetPart(dataset, "Problem", "Distractor2");
        }

        public string GetSolutionCorrectText(int dataset)
        {
            return GetPart(dataset, "Solution", "CorrectText");
        }

        public string GetSolutionDistractor1(int dataset)
        {
            return GetPart(dataset, "Solution", "Distractor1");
        }

        public string GetSolutionDistractor2(int dataset)
        {
            return GetPart(dataset, "Solution", "Distractor2");
        }

        /// <summary>
        /// Calls GetDatasetJson and ToArrayOfDictionaries on every call, because nothing is cached
        /// between getters.
        /// </summary>
        private Dictionary<string, object>[] GetPages(int dataset)
        {
            return _dynamicDataProvider.ToArrayOfDictionaries(_dynamicDataProvider.GetDatasetJson(dataset)["Pages"]);
        }

        private Dictionary<string, object>[] GetGlossaryWords(int dataset)
        {
            return _dynamicDataProvider.ToArrayOfDictionaries(_dynamicDataProvider.GetDatasetJson(dataset)["GlossaryWords"]);
        }

        /// <summary>
        /// Only a missing group yields null here. A group that is present is handed to ToDictionary
        /// as it stands, and GetString then handles the missing or null key.
        /// </summary>
        private string GetPart(int dataset, string group, string key)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            return datasetJson.ContainsKey(group) ? GetString(_dynamicDataProvider.ToDictionary(datasetJson[group]), key) : null;
        }

        /// <summary>
        /// A missing key and an explicit null both give null. Any other value goes through
        /// Convert.ToString, so a stored number 3 reads as "3".
        /// </summary>
        private static string GetString(Dictionary<string, object> json, string key)
        {
            return json.ContainsKey(key) && json[key] != null ? Convert.ToString(json[key]) : null;
        }
    }
}
