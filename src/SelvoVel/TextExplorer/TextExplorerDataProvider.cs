/*
 * Reads one dataset out of JSON held by an IDynamicDataProvider and copies it into
 * TextExplorerDatasetData objects. The JSON-taking constructor loads that JSON into the provider
 * first. GetDatasetData then splits the dataset into one non-list record and a list of per-entry
 * records, turning every empty string into null.
 */
using System;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.TextExplorer
{
    public class TextExplorerDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public TextExplorerDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Chains to the other constructor first, so the provider field is set before LoadJson is
        /// called on it.
        /// </summary>
        public TextExplorerDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
        : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Does not cache its result: each call goes back to the provider and builds new objects,
        /// so edits made to one result do not reach another.
        /// </summary>
        public TextExplorerDatasetData GetDatasetData(int datasetNum)
        {
            var dataSetJson = _dynamicDataProvider.GetDatasetJson(datasetNum);
            // The two parts are converted separately: one dictionary for the non-list fields and
            // an array of dictionaries, one per list entry.
            var textbookNonlistJson = _dynamicDataProvider.ToDictionary(dataSetJson["TextbookNonlistData"]);
            var textbookListJson = _dynamicDataProvider.ToArrayOfDictionaries(dataSetJson["TextbookListData"]);

            return new TextExplorerDatasetData()
            {
                Dataset = Convert.ToInt16(dataSetJson["Dataset"]),
                TextbookNonlistData = new TextExplorerNonlistData()
                {
                    Title = ReplaceEmpty((string)textbookNonlistJson["Title"]),
                    SectionTitle = ReplaceEmpty((string)textbookNonlistJson["SectionTitle"]),
                    SectionText = ReplaceEmpty((string)textbookNonlistJson["SectionText"]),
                    IndexText = ReplaceEmpty((string)textbookNonlistJson["IndexText"]),
                    SidebarText = ReplaceEmpty((string)textbookNonlistJson["SidebarText"]),
                },
                TextbookListData = textbookListJson.Select(listDictionary => new TextExplorerListData()
                {
                    ToCSectionTitle = ReplaceEmpty((string)listDictionary["ToCSectionTitle"]),
                    ToCPageNumber = Convert.ToInt32(listDictionary["ToCPageNumber"]),
                    Heading = ReplaceEmpty((string)listDictionary["Heading"]),
                    HeadingText = ReplaceEmpty((string)listDictionary["HeadingText"]),
                    LeftVisualAidText = ReplaceEmpty((string)listDictionary["LeftVisualAidText"]),
                    RightVisualAidText = ReplaceEmpty((string)listDictionary["RightVisualAidText"]),
                    GlossaryWord = ReplaceEmpty((string)listDictionary["GlossaryWord"]),
                    GlossaryWordText = ReplaceEmpty((string)listDictionary["GlossaryWordText"])
                }).ToList(),
            };
        }

        /// <summary>
        /// Treats null and empty alike, so consumers such as TextExplorerData only need null
        /// checks: "" becomes null, and "x" stays "x".
        /// </summary>
        private string ReplaceEmpty(string text)
        {
            return string.IsNullOrEmpty(text) ? null : text;
        }
    }
}
