/*
 * Turns one dataset from an IDynamicDataProvider into a typed TextExpertDatasetData: a non-list
 * record plus a list of records. Each string is normalized so that empty becomes null, which lets
 * TextExpertData test fields against null alone.
 */
using System;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System.Linq;

namespace SelvoVel.TextExpert
{
    public class TextExpertDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public TextExpertDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The chained constructor assigns the provider first, so LoadJson runs on it before any
        /// GetDatasetData call.
        /// </summary>
        public TextExpertDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// Builds a new object on each call, so callers never share or change another caller's
        /// dataset.
        /// </summary>
        public TextExpertDatasetData GetDatasetData(int datasetNum)
        {
            var dataset = _dynamicDataProvider.GetDatasetJson(datasetNum);

            var textbookNonlist = _dynamicDataProvider.ToDictionary(dataset["TextbookNonlistData"]);

            var textbookList = _dynamicDataProvider.ToArrayOfDictionaries(dataset["TextbookListData"]);


            // Convert.ToInt32 and Convert.ToInt16 return 0 for a null value, and ToInt16 throws
            // OverflowException outside the short range.
            return new TextExpertDatasetData
            {
                Dataset = Convert.ToInt16(dataset["Dataset"]),
                TextbookNonlistData = new TextExpertNonlistData
                {
                    Title = ReplaceEmpty((string)textbookNonlist["Title"]),
                    ToCCorrectPageNumber = Convert.ToInt32(textbookNonlist["ToCCorrectPageNumber"]),
                    SectionTitle = ReplaceEmpty((string)textbookNonlist["SectionTitle"]),
                    SectionText = ReplaceEmpty((string)textbookNonlist["SectionText"]),
                    CorrectHeading = ReplaceEmpty((string)textbookNonlist["CorrectHeading"]),
                    CorrectGlossaryWord = ReplaceEmpty((string)textbookNonlist["CorrectGlossaryWord"]),
                    SidebarText = ReplaceEmpty((string)textbookNonlist["SidebarText"])
                },
                TextbookListData = textbookList.Select(listDictionary => new TextExpertListData
                {
                    ToCSectionTitle = ReplaceEmpty((string)listDictionary["ToCSectionTitle"]),
                    ToCPageNumber = Convert.ToInt32(listDictionary["ToCPageNumber"]),
                    Heading = ReplaceEmpty((string)listDictionary["Heading"]),
                    HeadingText = ReplaceEmpty((string)listDictionary["HeadingText"]),
                    LeftVisualAidText = ReplaceEmpty((string)listDictionary["LeftVisualAidText"]),
                    RightVisualAidText = ReplaceEmpty((string)listDictionary["RightVisualAidText"]),
                    GlossaryWord = ReplaceEmpty((string)listDictionary["GlossaryWord"]),
                    GlossaryWordText = ReplaceEmpty((string)listDictionary["GlossaryWordText"])
                }).ToList()
            };
        }

        /// <summary>
        /// Returns null for both null and "", so downstream code has only one "absent" value to
        /// handle.
        /// </summary>
        private string ReplaceEmpty(string text)
        {
            return String.IsNullOrEmpty(text) ? null : text;
        }
    }
}
