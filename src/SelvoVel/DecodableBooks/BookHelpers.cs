/*
 * Maps book numbers to book types and turns a word on a given page into an audio media name,
 * applying per-word overrides, number handling and type-specific punctuation rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Components;

namespace SelvoVel.DecodableBooks
{
    public class BookHelpers
    {
        private static readonly string[] DIGITS = new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9" };

        /// <summary>
        /// 1 to 999 are Decodable, above 1000 SemiColon, and exactly 1000 falls through to Story;
        /// zero or negative throws.
        /// </summary>
        public static BookType GetDecodableBookType(int bookNumber)
        {
            if (bookNumber <= 0)
            {
                throw new ArgumentOutOfRangeException("bookNumber should be a value greater than 0");
            }

            if (bookNumber > 0 && bookNumber < 1000)
            {
                return BookType.Decodable;
            }

            if (bookNumber > 1000)
            {
                return BookType.SemiColon;
            }

            return BookType.Story;
            
        }

        public static bool IsReview(int bookNumber)
        {
            // E.g. 12 is a review, while 1002 is not because it is SemiColon.
            return GetDecodableBookType(bookNumber) == BookType.Decodable && (bookNumber%6) == 0; 
        }

        public static bool IsLowerDecodable(int bookNumber)
        {
            return bookNumber <= 35;
        }

        /// <summary>
        /// An override matching word, page and instance wins outright; otherwise the word is
        /// rewritten step by step.
        /// </summary>
        public static string GetAudioMediaName(BookType bookType, string word, int page, int instance, bool isStretchWord, List<IndividualWordCase> individualWordCases)
        {
            if (individualWordCases.Count > 0)
            {
                var wordCase = individualWordCases.Find(c => c.Word.Equals(word) && c.Page.Equals(page) && c.Instance.Equals(instance));
                if (wordCase != null)
                    return wordCase.AlternateFilename;
            }

            if ( word == "read" && bookType != BookType.Stage3)
            {
                return "read_asin_reed";
            }

            // The time pattern is tested before the decimal one, both may match anywhere in the
            // word, and only the leading number is kept: "10:30" and "10.5" both become "num10".
            var match = Regex.Match(word, "(\\d\\d?)\\:\\d\\d");
            var decimalMatch = Regex.Match(word, "([\\d]+)\\.[\\d]+");

            if (match.Success)
            {
                word = string.Format("num{0}", match.Groups[1]);
            }
            else if (decimalMatch.Success)
            {
                word = string.Format("num{0}", decimalMatch.Groups[1]);
            }
            else if (IsNumber(word))
            {
                word = string.Format("num{0}", word);
            }
            
            word = word.ReplaceCurlyPunctuation();
            // Runs after the num prefix, so "-5" becomes "num-5" and then "num_5".
            word = word.Replace("-", "_");
            word = word.Replace(",", "");
            word = word.Replace('ø', '°');
            word = word.Replace(".", "");
            
            // Stage3 lowercases and strips underscores and apostrophes, turning "num_5" into
            // "num5"; Decodable strips apostrophes and may add "_stretch"; SemiColon turns "don't"
            // into "don_t"; other types keep the word unchanged.
            if (bookType == BookType.Stage3)
            {
                return word.ToLower().Replace("_","").Replace("'","");
            } 

            if (bookType == BookType.Decodable)
            {
                if(isStretchWord)
                    return word.Replace("'","") + "_stretch";
                return word.Replace("'","");
            } 

            if (bookType == BookType.SemiColon)
            {
                return word.Replace("'", "_");
            }
            return word;
        }

        /// <summary>
        /// Looks only at the first character after an optional leading minus, so "12th" also counts
        /// and becomes "num12th".
        /// </summary>
        private static bool IsNumber(string text)
        {
            string t = text.StartsWith("-") ? text.Substring(1) : text;
            return DIGITS.Any(digit => t.StartsWith(digit));
        }
    }
}
