/*
 * Builds the per-dataset data for the syllable introduction screen. GetDatasetData reads one
 * dataset's JSON through the injected dynamic data provider and takes its Dataset number. That
 * number picks hard-coded rotation, letter-position and collider-position tables from the three
 * lookup methods. It then walks the QuestionInfos and their QuestionItems, routing each item's
 * Text by its Description tag into the target word, the grayed-out vowel or the review-syllable
 * list. When constructed with JSON, the provider loads it first, so GetDatasetData can be called
 * straight away.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;


namespace SelvoVel.SilabasIntroduccion
{
 
	public class SilabasIntroduccionDataProvider
	{
		/// <summary>
		///     Dynamic data provider of type IDynamicDataProvider.
		/// </summary>
		private readonly IDynamicDataProvider _dynamicDataProvider;

		/// <summary>
		/// Only stores the provider; no JSON is loaded here, so GetDatasetData relies on the
		/// provider already holding data.
		/// </summary>
		public SilabasIntroduccionDataProvider(IDynamicDataProvider dynamicDataProvider)
		{
			_dynamicDataProvider = dynamicDataProvider;
		}

		/// <summary>
		/// Chains to the one-argument constructor first, so the field is set before LoadJson is
		/// called on it.
		/// </summary>
		public SilabasIntroduccionDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this(dynamicDataProvider)
		{
			_dynamicDataProvider.LoadJson(json);
		}

		public SilabasIntroduccionDatasetData GetDatasetData(int dataset)
		{
            // The argument only selects which JSON dataset to read; the lookup tables below are
            // keyed by the number stored inside that JSON, not by this argument.
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            // Convert.ToInt32 turns a null value into 0, which falls through to the default case
            // of every table; a value that cannot be converted throws instead.
            var datasetNum = Convert.ToInt32(datasetJson["Dataset"]);
            var datasetData = new SilabasIntroduccionDatasetData()
            {
                DatasetNum = datasetNum,
                LetterRotation = GetRotationAngleForLetters(datasetNum),
                LetterLocationsRotated = GetRotatedLetterlocation(datasetNum),
                LetterColliderLocations = GetRotatedLetterColliderlocation(datasetNum),
            };

            // A missing QuestionInfos key throws from the dictionary indexer; the null check only
            // covers a value the provider cannot turn into an array.
            Dictionary<string, object>[] arrQuestionInfos = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["QuestionInfos"]);
            if (arrQuestionInfos != null)
            {
                foreach (Dictionary<string, object> questInfo in arrQuestionInfos)
                {
                    // A fresh list is made per QuestionInfo, and the assignment after the item
                    // loop replaces the previous one. The result is the list from the last
                    // QuestionInfo whose items array was non-null.
                    List<string> reviewSyllables = new List<string>();
                    Dictionary<string, object>[] arrQuestionItems = _dynamicDataProvider.ToArrayOfDictionaries(questInfo["QuestionItems"]);
                    if (arrQuestionItems != null)
                    {
                        foreach (Dictionary<string, object> questItem in arrQuestionItems)
                        {
                            var tag = questItem["Description"];
                            // Tags not listed here are skipped. A null Description value throws on
                            // ToString, and a missing Description key throws from the indexer.
                            switch (tag.ToString())
                            {
                                case "TargetWord":
                                    // The "as string" cast gives null for a non-string Text. If
                                    // the tag appears more than once, the last item wins,
                                    // including across QuestionInfos.
                                    datasetData.TargetWord = questItem["Text"] as string;
                                    break;
                                case "GrayedOutVowel":
                                    datasetData.GrayedOutVowel = questItem["Text"] as string;
                                    break;
                                case "ReviewScreen1":
                                    // Syllables are appended in the JSON item order, not by screen
                                    // number. For example, items tagged ReviewScreen2 then
                                    // ReviewScreen1 give a list with the screen-2 text first.
                                    reviewSyllables.Add(questItem["Text"] as string);
                                    break;
                                case "ReviewScreen2":
                                    reviewSyllables.Add(questItem["Text"] as string);
                                    break;
                                case "ReviewScreen3":
                                    reviewSyllables.Add(questItem["Text"] as string);
                                    break;
                                case "ReviewScreen4":
                                    reviewSyllables.Add(questItem["Text"] as string);
                                    break;
                                case "ReviewScreen5":
                                    reviewSyllables.Add(questItem["Text"] as string);
                                    break;

                            }

                        }
                        datasetData.ReviewScreenSyllables = reviewSyllables;
                    }
                }
            }

            // With no QuestionInfos or no items, the result still carries the dataset number and
            // the three tables, while the text fields keep their initial values.
            return datasetData;
		}

        /// <summary>
        /// Each case has the same entry count as the two position tables for that dataset: datasets
        /// 1 to 4 have four, 15, 17, 18 and 20 have five, and 13, 14, 16 and 19 have six. Any other
        /// number, including 0 and 5 to 12, gets six zeros.
        /// </summary>
        public List<int> GetRotationAngleForLetters(int dataset)
        {
            switch (dataset)
            {
                case 1:
                    return new List<int> { 25, 25, 25, -23 };
                case 2:
                    return new List<int> { 0, 24, 27, -20 };
                case 3:
                    return new List<int> { 25, 25, 25, -23 };
                case 4:
                    return new List<int> { 0, 24, 27, -20 };
                case 13:
                    return new List<int> { -18, -7, -15, 5, -10, 20 };
                case 14:
                    return new List<int> { -18, -7, -15, 5, -10, 20 };
                case 15:
                    return new List<int> { -18, -10, 0, 14, 0 };
                case 16:
                    return new List<int> { -18, -7, -15, 10, -10, 20 };
                case 17:
                    return new List<int> { 10, -10, -15, -18, 0 };
                case 18:
                    return new List<int> { 12, -10, -18, -20, -8 };
                case 19:
                    return new List<int> { 12, -10, -12, -17, -10, -15 };
                case 20:
                    return new List<int> { 5, -15, 2, -10, -15 };
                default:
                    return new List<int> { 0, 0, 0, 0, 0, 0 };
            }
        }

        /// <summary>
        /// The default list is dataset 1's four points followed by dataset 13's fifth and sixth
        /// points, giving six entries to match the other defaults.
        /// </summary>
        public List<Point> GetRotatedLetterlocation(int dataset)
        {
            switch (dataset)
            {
                case 1:
                    return new List<Point> { new Point(424, 347), new Point(93, 320), new Point(575, 285), new Point(267, 278) };
                case 2:
                    return new List<Point> { new Point(409, 347), new Point(105, 284), new Point(572, 273), new Point(240, 275) };

                case 3:
                    return new List<Point> { new Point(409, 347), new Point(110, 316), new Point(575, 285), new Point(240, 275) };

                case 4:
                    return new List<Point> { new Point(454, 311), new Point(113, 322), new Point(574, 251), new Point(264, 271) };
                case 13:
                    return new List<Point> { new Point(620, 330), new Point(327, 233), new Point(507, 260), new Point(176, 383), new Point(385, 336), new Point(56, 290) };
                case 14:
                    return new List<Point> { new Point(639, 338), new Point(327, 233), new Point(502, 265), new Point(211, 385), new Point(385, 378), new Point(56, 290) };
                case 15:
                    return new List<Point> { new Point(594, 341), new Point(225, 275), new Point(318, 370), new Point(59, 344), new Point(463, 316) };
                case 16:
                    return new List<Point> { new Point(657, 303), new Point(327, 233), new Point(503, 256), new Point(198, 364), new Point(386, 378), new Point(74, 291) };
                case 17:
                    return new List<Point> { new Point(493, 297), new Point(357, 366), new Point(625, 337), new Point(258, 307), new Point(93, 355) };
                case 18:
                    return new List<Point> { new Point(491, 292), new Point(371, 367), new Point(662, 315), new Point(258, 307), new Point(93, 355) };
                case 19:
                    return new List<Point> { new Point(204, 297), new Point(533, 332), new Point(411, 299), new Point(613, 318), new Point(324, 369), new Point(67, 339) };
                case 20:
                    return new List<Point> { new Point(218, 313), new Point(464, 330), new Point(612, 320), new Point(351, 375), new Point(75, 351) };
                default:
                    return new List<Point> { new Point(424, 347), new Point(93, 320), new Point(575, 285), new Point(267, 278), new Point(385, 336), new Point(56, 290) };

            }
            }
        /// <summary>
        /// The default list is identical to dataset 13's, so an unlisted dataset number gets
        /// dataset 13's collider positions.
        /// </summary>
        public List<Point> GetRotatedLetterColliderlocation(int dataset)
        {
            switch (dataset)
            {
                case 1:
                    return new List<Point> { new Point(155, 119), new Point(286, 116), new Point(400, 116), new Point(524, 116) };
                case 2:
                    return new List<Point> { new Point(182, 117), new Point(317, 73), new Point(370, 115), new Point(497, 117) };
                case 3:
                    return new List<Point> { new Point(155, 119), new Point(292, 116), new Point(375, 116), new Point(505, 116) };
                case 4:
                    return new List<Point> { new Point(258, 78), new Point(317, 115), new Point(412, 73), new Point(465, 117) };
                case 13:
                    return new List<Point> { new Point(79, 104), new Point(197, 65), new Point(247, 104), new Point(355, 103), new Point(516, 57), new Point(634, 103) };
                case 14:
                    return new List<Point> { new Point(102, 104), new Point(220, 65), new Point(272, 103), new Point(395, 104), new Point(486, 103), new Point(604, 103) };
                case 15:
                    return new List<Point> { new Point(158, 104), new Point(279, 65), new Point(325, 103), new Point(440, 64), new Point(556, 103) };
                case 16:
                    return new List<Point> { new Point(131, 66), new Point(238, 65), new Point(289, 104), new Point(411, 104), new Point(482, 104), new Point(601, 104) };
                case 17:
                    return new List<Point> { new Point(145, 104), new Point(249, 104), new Point(365, 105), new Point(490, 105), new Point(562, 105) };
                case 18:
                    return new List<Point> { new Point(157, 103), new Point(292, 103), new Point(380, 79), new Point(491, 104), new Point(563, 104) };
                case 19:
                    return new List<Point> { new Point(108, 104), new Point(231, 68), new Point(282, 103), new Point(397, 65), new Point(524, 104), new Point(594, 104) };
                case 20:
                    return new List<Point> { new Point(138, 103), new Point(246, 103), new Point(367, 65), new Point(489, 104), new Point(559, 104) };
                default:
                    return new List<Point> { new Point(79, 104), new Point(197, 65), new Point(247, 104), new Point(355, 103), new Point(516, 57), new Point(634, 103) };


            }
        }
	}
}
