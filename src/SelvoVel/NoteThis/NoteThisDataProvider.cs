/*
 * Supplies sentence and sight-word text for one dataset, plus screen positions for stickers and
 * the sticker sheet in each biome. InitializeForDataset must run first, because it picks the
 * dataset record that every text method reads through GetQuestionNumber. GetSightWord and
 * GetSentence both pull typed items out of a single question, and GetSentence builds on
 * GetSightWord and GetWordBlank. The position lookups only read the two fixed tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.NoteThis
{
    public class NoteThisDataProvider
    {
        public NoteThisDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        private readonly IDynamicDataProvider _dynamicDataProvider;

        private GenericDatasetDynamicData _dataSetData;

        /// <summary>
        /// One row per biome, indexed by the Biome value cast to int, so row order must follow the
        /// enum's numeric values; each row holds six positions, one per sticker.
        /// </summary>
        protected readonly Point[][] StickerLocations =
        {
					new []{new Point(284, 265), new Point(371, 230), new Point(478, 412), new Point(500, 288), new Point(543, 176), new Point(657, 139) },//Sneaker
					new []{new Point(325, 282), new Point(345, 376), new Point(440, 193),new Point(481, 387),new Point(647, 152), new Point(610, 265)}, //Space
					new []{new Point(308, 270), new Point(359, 400),new Point(443, 204), new Point(709, 211),new Point(660, 344),new Point(631, 143)},//Ocean
					new []{new Point(311, 272), new Point(440, 198), new Point(625, 144), new Point(339, 417),new Point(435, 365),new Point(680, 266)},//Savannah
					new []{new Point(359, 400), new Point(450, 317), new Point(291, 279), new Point(480, 202),new Point(587, 202), new Point(694,154)},//Arctic
					new []{new Point(333, 265), new Point(416, 431), new Point(455, 216), new Point(490, 375), new Point(597, 185),new Point(677,183)},//Rainforest
					new []{new Point(305, 222), new Point(540, 186), new Point(590, 150), new Point(370, 424), new Point(513, 298),new Point(677,290)},//Ancient
					new []{new Point(346, 282), new Point(284, 268), new Point(443, 207), new Point(551, 178), new Point(653, 142),new Point(589,271)}//Candy Land
        };

        /// <summary>
        /// Indexed the same way as StickerLocations, with one sheet position per biome in the same
        /// row order.
        /// </summary>
        private readonly Point[] StickerSheetLocations = new[]
        {
                new Point(249, 108), //Sneaker
                new Point(249, 108), //Space
                new Point(249, 108), //Ocean
                new Point(249, 108), //Savannah
                new Point(249, 108),  //Arctic
                new Point(287, 108), //Rainforest
                new Point(249, 108), //Ancient
                new Point(249, 108), //Candy Land
        };

        /// <summary>
        /// The ds argument is 1-based: ds = 1 selects pl[0]. The choice is kept in _dataSetData
        /// until the next call.
        /// </summary>
        public void InitializeForDataset(int ds)
        {
            var pl = _dynamicDataProvider.Get<List<GenericDatasetDynamicData>>("DatasetInfos");
            this._dataSetData = pl[ds - 1];            
        }

        public string GetSightWord(int wordNum)
        {
            if (wordNum < 1 || wordNum > GetNumWords())
            {
                throw new ArgumentException("Bad Word");
            }
			// Single throws unless the question has exactly one TargetWord item.
			return this.GetQuestionNumber(wordNum).QuestionItems.Single(qi => qi.QuestionItemType == QuestionItemType.TargetWord).Text;
        }

		/// <summary>
		/// Converts the 1-based question number to a list index; callers range-check it first.
		/// </summary>
		private GenericQuestionDynamicData GetQuestionNumber (int questionNum)
	    {
			return this._dataSetData.QuestionInfos [questionNum - 1];
		}

        public string GetSentence(int wordNum, bool space)
        {
            if (wordNum < 1 || wordNum > GetNumWords())
            {
                throw new ArgumentException("Bad Word");
            }
            string targetWord = GetSightWord(wordNum);
            // When space is true the word is hidden behind one underscore per letter, so the blank
            // keeps the word's length.
            string textCopy = space ? GetWordBlank(targetWord) : targetWord;
			string sentence = this.GetQuestionNumber(wordNum).QuestionItems.Single(qi => qi.QuestionItemType == QuestionItemType.Stem).Text;
            return sentence.Replace("_", textCopy);
        }

        public string GetWordBlank(string target)
        {
            // An empty target gives an empty blank.
            int numChars = target.Length;
            string blank = "";
            for (int i = 0; i < numChars; i++)
                blank += '_';
            return blank;
        }

        public int GetNumWords()
        {
			return _dataSetData.QuestionInfos.Count;
        }

        /// <summary>
        /// The stickerNum argument is 1-based, running 1 to 6 to match the row length: sticker 1 is
        /// column 0.
        /// </summary>
        public Point GetLocationForSticker(Biome biome, int stickerNum)
        {
            return StickerLocations[(int)biome][stickerNum - 1];
        }

        public Point GetLocationForStickerSheet(Biome biome)
        {
            return StickerSheetLocations[(int)biome];
        }
    }
}
