/*
 * Builds an EvidenceNeededData object from one dataset's JSON, which it reads through the injected
 * dynamic-data provider. GetDatasetData walks every question item of every question info in order.
 * For each item it uses the Description to decide which field or nested object the Text fills.
 * Sections attach to the most recently added paragraph, and evidence attaches to the most recent
 * section, so the JSON order matters: a paragraph must come before its sections, and a section's
 * evidence text must come before its evidence type. Badly formatted content raises
 * EvidenceNeededDataException.
 */
using System;
using System.Linq;
using ValneRex.Framework;
using ValneRex.Sprites;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.EvidenceNeeded
{
    class EvidenceNeededDataProvider
    {
        #region Fields
        readonly IDynamicDataProvider _dynamicDataProvider;
        #endregion


        /// <summary>
        /// Constructs a new instance of EvidenceNeededDataProvider.
        /// </summary>
        /// <param name="dynamicDataProvider">The data provider from which this provider will parse its information.</param>
        public EvidenceNeededDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public EvidenceNeededData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            // The ID stored in the result comes from the JSON "Dataset" field, not from the
            // dataset argument.
            var datasetID = Convert.ToInt32(datasetJson["Dataset"]);
            var dataToReturn = new EvidenceNeededData(datasetID);
            var questionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            // A dataset without question infos yields data that holds only its ID.
            if (questionInfos == null)
                return dataToReturn;
            foreach (var questionInfo in questionInfos)
            {
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(questionInfo["QuestionItems"]);
                if (questionItems == null)
                    continue;
                foreach (var questionItem in questionItems)
                {
                    var itemText = questionItem["Text"].ToString();
                    // Placeholder text is skipped before any checks run. Only the exact spellings
                    // "n/a" and "N/A" count, so "N/a" would still be processed.
                    if (itemText == "n/a" || itemText == "N/A" || string.IsNullOrEmpty(itemText))
                        continue;
                    switch (questionItem["Description"].ToString())
                    {
                        // Grade, Dataset Name and the Evidence Present items are accepted and
                        // ignored, so they don't fall through to the default case and throw.
                        case "Grade":
                            break;
                        case "Skill Name":
                            dataToReturn.Skillname = itemText;
                            break;
                        case "Passage Title":
                            dataToReturn.Title = itemText;
                            break;
                        case "Passage Author":
                            dataToReturn.Author = itemText;
                            break;
                        case "Dataset Name":
                            break;
                        case "Paragraph 1":
                            dataToReturn.IntroParagraph = itemText;
                            break;
                        case "Topic Sentence":
                            // This relies on a "Paragraph 1" item having set IntroParagraph
                            // earlier. For example, an intro "Cats sleep a lot. They nap daily."
                            // accepts the topic "Cats sleep a lot." but rejects "cats sleep a lot"
                            // because Contains is case-sensitive.
                            if (!dataToReturn.IntroParagraph.Contains(itemText))
                                throw new EvidenceNeededDataException("The topic must be an exact substring of the intro paragraph.");
                            dataToReturn.MainPoint = itemText;
                            break;
                        case "Paragraph 2":
                        case "Paragraph 3":
                        case "Paragraph 4":
                            // Paragraphs 2 to 4 are appended in the order they are met, while
                            // Paragraph 1 lives separately as IntroParagraph.
                            dataToReturn.Paragraphs.Add(new EvidenceNeededData.EN_Paragraph(itemText));
                            break;
                        case "Paragraph 2 Section 1":
                        case "Paragraph 2 Section 2":
                        case "Paragraph 3 Section 1":
                        case "Paragraph 3 Section 2":
                        case "Paragraph 4 Section 1":
                        case "Paragraph 4 Section 2":
                            // The paragraph number in the description is not used; the section is
                            // checked against, and added to, whichever paragraph was added last.
                            if (!dataToReturn.Paragraphs.Last().Text.Contains(itemText))
                                throw new EvidenceNeededDataException("All sections must be exact substrings of their paragraphs.");
                            dataToReturn.Paragraphs.Last().Sections.Add(new EvidenceNeededData.Section(itemText));
                            break;
                        case "Paragraph 2 Section 1 Evidence Present":
                        case "Paragraph 2 Section 2 Evidence Present":
                        case "Paragraph 3 Section 1 Evidence Present":
                        case "Paragraph 3 Section 2 Evidence Present":
                        case "Paragraph 4 Section 1 Evidence Present":
                        case "Paragraph 4 Section 2 Evidence Present":
                            break;
                        case "Paragraph 2 Section 1 Evidence Text":
                        case "Paragraph 2 Section 2 Evidence Text":
                        case "Paragraph 3 Section 1 Evidence Text":
                        case "Paragraph 3 Section 2 Evidence Text":
                        case "Paragraph 4 Section 1 Evidence Text":
                        case "Paragraph 4 Section 2 Evidence Text":
                            // Evidence must be found inside the last added section's text, the
                            // same way sections are checked against their paragraph.
                            if (!dataToReturn.Paragraphs.Last().Sections.Last().Text.Contains(itemText))
                                throw new EvidenceNeededDataException("All evidence texts must be exact substrings of their sections.");
                            dataToReturn.Paragraphs.Last().Sections.Last().Evidence = new EvidenceNeededData.Evidence(itemText);
                            break;
                        case "Paragraph 2 Section 1 Evidence Type":
                        case "Paragraph 2 Section 2 Evidence Type":
                        case "Paragraph 3 Section 1 Evidence Type":
                        case "Paragraph 3 Section 2 Evidence Type":
                        case "Paragraph 4 Section 1 Evidence Type":
                        case "Paragraph 4 Section 2 Evidence Type":
                            // This needs the Evidence Text item for the same section to have set
                            // Evidence already. Enum.Parse is case-sensitive here and throws
                            // ArgumentException for a name that EvidenceType doesn't define.
                            dataToReturn.Paragraphs.Last().Sections.Last().Evidence.Type = (EvidenceType)Enum.Parse(typeof(EvidenceType), itemText); ;
                            break;
                        default:
                            // Any unrecognised description stops the whole parse rather than being
                            // skipped.
                            throw new EvidenceNeededDataException(string.Format("Unacceptable description found in JSON: [{0}]",questionItem["Description"]));
                    }

                }
            }
            // The intro paragraph isn't checked for presence, so a dataset can return without one.
            return dataToReturn;
        }
        #region Custom Exceptions
        //These Exceptions are used for misformatting in JSON.
        public class EvidenceNeededDataException : ArgumentException
        {
            /// <summary>
            /// Because this derives from ArgumentException, callers that catch ArgumentException
            /// also catch these JSON formatting errors.
            /// </summary>
            public EvidenceNeededDataException(string msg) : base(msg) { }
        }
        #endregion
    }
}
