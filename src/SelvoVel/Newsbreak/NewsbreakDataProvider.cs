/*
 * Turns one Newsbreak dataset into a NewsbreakDataPOCOs. The dynamic data provider returns the
 * dataset as a string-keyed dictionary, and each entry is converted to text, field by field.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.Newsbreak
{
    /// <summary>
    /// Reads one Newsbreak lesson, the dataset stored under its number as text ("12"): the article
    /// and its main-idea question. Every key must be present.
    /// </summary>
    public class NewsbreakDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public NewsbreakDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public NewsbreakDataPOCOs GetDatasetData(int dataset)
        {
            // The invariant culture keeps the key the same under any culture setting, so dataset
            // 12 is always looked up as "12". A missing key throws KeyNotFoundException from the
            // indexer, while a key present with a null value becomes an empty string through
            // Convert.ToString.
            var data = _dynamicDataProvider.Get<Dictionary<string, object>>(dataset.ToString(CultureInfo.InvariantCulture));
            return new NewsbreakDataPOCOs
            {
                ArticleTitle = Convert.ToString(data["ArticleTitle"]),
                ArticleText = Convert.ToString(data["ArticleText"]),
                ArticleByline = Convert.ToString(data["ArticleByline"]),
                ArticlePublicationDate = Convert.ToString(data["ArticlePublicationDate"]),
                PhotoCaption = Convert.ToString(data["PhotoCaption"]),
                SkillName = Convert.ToString(data["SkillName"]),
                QuestionPrompt = Convert.ToString(data["QuestionPrompt"]),
                CorrectAnswer = Convert.ToString(data["CorrectAnswer"]),
                Distractor1 = Convert.ToString(data["Distractor1"]),
                Distractor2 = Convert.ToString(data["Distractor2"]),
                Distractor3 = Convert.ToString(data["Distractor3"])
            };
        }
    }
}
