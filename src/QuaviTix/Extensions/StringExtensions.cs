/*
 * Extension methods on string that break text into word and punctuation tokens and find a word by
 * its occurrence number, plus small conversions for enums, URLs, query strings and colour tags.
 * The search helpers fall into two groups: substring searches (GetAllIndicesOf, NthIndexOf) and
 * whole-word searches (NthWholeIndexOf, WholeWordIndexOf, CountWholeWordInstances), and each group
 * has its own rule for word boundaries. GetPartialIndexFromWholeIndex links the two groups by
 * turning the nth whole-word hit into its position among all substring hits. The tokenizers share
 * the static regex patterns declared in the middle of the class. Many searches ignore case, either
 * by lowering the strings or with RegexOptions.IgnoreCase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuaviTix.Web.Util;

namespace QuaviTix.Extensions {
	public static class StringExtensions {
		/// <summary>
		/// Each search restarts at i + 1, so overlapping hits are included. With ignoreCase, both
		/// sides are lowered first, so the positions refer to the lowered copy.
		/// </summary>
		public static List<int> GetAllIndicesOf(this string s, char character, bool ignoreCase = false) {
			var list = new List<int>();
			if (ignoreCase) {
				s = s.ToLower();
				character = char.ToLower(character);
			}

			for (var i = s.IndexOf(character); i != -1; i = s.IndexOf(character, i + 1)) {
				list.Add(i);
			}
			return list;
		}

		/// <summary>
		/// Same scan for a substring, e.g. "aaa" with "aa" gives positions 0 and 1.
		/// </summary>
		public static List<int> GetAllIndicesOf(this string s, string str, bool ignoreCase = false) {
			var list = new List<int>();
			if (ignoreCase) {
				s = s.ToLower();
				str = str.ToLower();
			}
			for (var i = s.IndexOf(str); i != -1; i = s.IndexOf(str, i + 1)) {
				list.Add(i);
			}
			return list;
		}

		/// <summary>
		/// Returns the 1-based rank of the nth whole-word hit among all case-insensitive substring
		/// hits. For example, in "cat concat cat" with "cat" and occurrence 2, the whole-word hits
		/// are at 0 and 11, the substring hits are at 0, 7 and 11, and 11 is third, so the result
		/// is 3.
		/// </summary>
		public static int GetPartialIndexFromWholeIndex(this string s, string word, int wholeWordOccurrence) {
			var wordCharacterIndex = s.NthWholeIndexOf(word, wholeWordOccurrence);
			if (wordCharacterIndex == -1) return -1;
			var allIndices = s.GetAllIndicesOf(word, true);
			return allIndices.Select((x, i) => x == wordCharacterIndex ? i : -1).FirstOrDefault(x => x != -1) + 1;
		}

		public static int GetNumberOfNewLinesBeforeWord(this string s, string word, int occurrence = 1) {
			var indices = s.GetAllIndicesOf(word, true);
			// occurrence is 1-based and counts case-insensitive substring hits, including hits
			// inside longer words; a value below 1 or above the hit count makes the list indexer
			// throw.
			var subStr = s.Substring(0, indices[occurrence - 1]);
			return subStr.NumberOfInstances("\n");
		}

        public static string[] SplitWords(this string sentence) {
            var matches = sentence.SplitWordsRegEx();
            // Each match of the default words pattern becomes one string, so the spaces and
            // separators between tokens are dropped.
            return matches.Cast<object>().Select(match => match.ToString()).ToArray();
        }

        public static string[] SplitWords(this string sentence, string[] delimiters) {
            string regexString = "";
            foreach (var delim in delimiters) {
                // The delimiters go in as raw regex alternatives ahead of the words pattern. They
                // therefore win wherever they match, and any special characters in them keep their
                // regex meaning.
                regexString += delim + "|";
            }
            regexString += WordsOnlyRegexString;

            var matches = sentence.SplitWordsRegEx(regexString);
            return matches.Cast<object>().Select(match => match.ToString()).ToArray();
        }

        public static MatchCollection SplitWordsRegEx(this string sentence, string regex = "") {
            // A null or empty pattern falls back to WordsOnlyRegexString.
            return Regex.Matches(sentence, String.IsNullOrEmpty(regex) ? WordsOnlyRegexString : regex);
        }

	    public static string ReplaceFirst(this string s, string oldValue, string newValue, int startIndex = 0) {
            // Only the first hit at or after startIndex is replaced; when there is no hit, s comes
            // back unchanged.
            var index = s.IndexOf(oldValue, startIndex);
            if (index < 0) return s;
            return s.Substring(0, index) + newValue + s.Substring(index + oldValue.Length);
	    }

	    public static int NumberOfInstances(this string s, string target) {
		    var ls = s.ToLower();
		    // Counts non-overlapping, case-insensitive hits from how much the string shrinks, e.g.
		    // "a\nb\n" with "\n" gives (4 - 2) / 1 = 2.
		    return ((ls.Length - ls.Replace(target.ToLower(), "").Length) / target.Length);
	    }

		public static string ToAscii(this string s) {
			var result = s;

			// Only lowercase ñ is mapped; every other character passes through unchanged.
			result = Regex.Replace(result, @"ñ", "n");

			return result;
	    }

	    public static int WholeWordIndexOf(this string text, string word, int startIndex) {
            // Bare punctuation marks are found with a plain case-sensitive ordinal search, because
            // the boundary logic below does not apply to them.
            if (Punctuation.PunctuationMarks.Contains(word)) {
                return text.IndexOf(word, startIndex, StringComparison.Ordinal);
            }

		    // When a hyphenated word appears in the text only with a line break after its hyphen,
		    // the search uses that broken form instead, e.g. "well-known" is found as
		    // "well-\nknown".
		    if (!text.Contains(word) && word.Contains("-") && text.Contains(word.Replace("-","-\n"))) {
				word = word.Replace("-", "-\n");
		    }

			string regParamString = "{0}";
			// word must not be empty, because its first and last characters are read directly.
			var startsWithPunctuation = Punctuation.ExtendedPunctuationMarks.Contains(word[0].ToString());
			var endsWithPunctuation = Punctuation.ExtendedPunctuationMarks.Contains(word[word.Length - 1].ToString());
		    // Used after a word that ends in a letter or digit: it requires a boundary and rejects
		    // an apostrophe followed by a letter, so "don" is not found inside "don't".
		    var endExtra = "\\b(?!['|’][a-z])";
			// \b is added only on a side that touches a word character, because a boundary cannot
			// match between punctuation and a space; e.g. "(hi" gets no leading \b.
			if (!startsWithPunctuation) {
				if (endsWithPunctuation) {
					regParamString = @"\b" + regParamString;
				} else {
					regParamString = @"\b" + regParamString + endExtra;
				}
			} else if (!endsWithPunctuation) {
				regParamString = regParamString + endExtra;
			}
			var regex = new Regex(string.Format(regParamString, Regex.Escape(word)), RegexOptions.IgnoreCase);
			MatchCollection matches = regex.Matches(text);
			for (var i = 0; i < matches.Count; i++) {
				// Matches are taken from the start of the text, and the first one at or after
				// startIndex is returned; when there is none, the result is -1.
				if (matches[i].Index < startIndex) continue;
				return matches[i].Index;
			}
            return -1;
		}

		public static int NthIndexOf(this string target, string value, int n, bool ignoreCase = true) {
			var opts = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
			// In ((value).*?){n}, group 2 captures successive non-overlapping hits, and the index
			// of the nth capture is returned. n must be at least 1, and because . skips newlines
			// without Singleline, the gaps between those n hits cannot contain a newline.
			Match m = Regex.Match(target, "((" + Regex.Escape(value) + ").*?){" + n + "}", opts);

			if (m.Success) return m.Groups[2].Captures[n - 1].Index;
			return -1;
		}

		public static int NthWholeIndexOf(this string target, string value, int n, bool ignoreCase = true) {
			var opts = ignoreCase ? RegexOptions.IgnoreCase : RegexOptions.None;
			// value must sit between non-word characters or the ends of the string. If value ends
			// in a digit that is followed by ':' or ',', that mark must be followed by a
			// non-digit, so "10" is not found in "10:15" and "1" is not found in "1,000".
			// Otherwise, an apostrophe followed by a word character fails the match, so "don" is
			// not found in "don't".
			var regString = @"(?<=(\W)|^)" + Regex.Escape((value)) + @"(?=\W|$)" +
				@"(?((?<=\d)(?=[:,]))(?=[:,]\D)|(?(?=['|’]\w)(?!)))";
			MatchCollection matches = Regex.Matches(target, regString, opts);
			// n is 1-based; fewer than n hits gives -1.
			if (matches.Count >= n) return matches[n - 1].Index;
			return -1;
		}

		/// <summary>
		/// Alternatives are tried left to right at each position, so earlier steps take precedence;
		/// e.g. "A.B." is taken as an acronym. The number step rejects digits next to a colon, so a
		/// clock time such as "10:15" falls through to the last alternative and stays one token.
		/// </summary>
		static readonly string _wordsAndPunctuationRegexString =
			// Step 1. Match Words with numbers
			@"\b[A-Za-zÑÁÉÍÓÚÜáéíóúüñ]+\d+\b" +
			// Step 2. Match Acronyms
			@"|\b[A-Za-z]\.(?:[a-zA-Z]\.)+" +
			// Step 3. Match Pure Words with internal '’'
			@"|(?:(?:\b|')" +
				// 3a. Optional number and hyphen before the word
				@"([0-9]+-)?" +
				// 3b. Words (may include hyphen / accents / tildes / underscores) + optional ending 's' or lone apostrophe with 's'
				@"[A-Za-zÑÁÉÍÓÚÜñáéíóúü_\-’'\u2022]+(?:(?:s')?|\b))" +
			// Step 4. Match Salient Punctuation
			@"|[.!'“”\""\?]|,(?=\W|$)" +
			// Step 5. Separate dash used to indicate a negative number from those used to separate compound words (one of which could be a number) before matching a number by itself
				@"|(?:(?<![\w-])(?=[\w-])|(?<=[\w-])(?![\w-]))-?" +
					// make ':' negative to avoid matching part of a time like 10:15
				@"(?<!:)" +
					// Match a number with optional ',' and '.' characters.
				@"(?:\d+(?:,\d{3})*(?:\.\d+)*" +
					// Match Ending S at end of number (not really necessary)
				@"(?:(?:'|’)s)?" +
					// Match Degree Celcius, Fahrenheit or Kelvin symbol
				@"(?:°F|°C|°K)?" +
					// Match ordinal suffixes
					@"(?:st|nd|rd|th)?)" +
				// Ignore matches followed by a colon and a digit
				@"(?!:[0-9])(?=:?)\b" +
					// STEP 6. Match Individual Superscripts
					@"|[\u00B9\u00B2\u00B3]" +
			@"|\b\d\d?(?::\d\d)+\b";


		/// <summary>
		/// Static initializers run in textual order, so the pattern string must stay declared above
		/// the two Regex fields that read it.
		/// </summary>
		static readonly Regex RgxWordsAndPunctuation = new Regex(_wordsAndPunctuationRegexString);
	    /// <summary>
	    /// Adds fallback alternatives (word runs, single punctuation marks, + $ =, whitespace runs
	    /// and the HtmlParse.RgxStripTags pattern) so that text the main pattern skips still
	    /// becomes tokens.
	    /// </summary>
	    static readonly Regex RgxWordsPunctWhitespaceAndTags =
			new Regex(_wordsAndPunctuationRegexString + @"|\w+|\p{P}|[+$=]|\s+|" + Web.Util.HtmlParse.RgxStripTags);

		/// <summary>
		/// Titles and "etc." are tried first, ignoring case, so their period stays attached.
		/// Otherwise a token is a run of characters outside the negated class, with an optional
		/// leading -, +, $ or ., optional trailing apostrophes, and one more period after ".x", so
		/// "e.g." stays whole.
		/// </summary>
		static readonly string WordsOnlyRegexString =
			@"(?i:(Mr\.|Mrs\.|Ms\.|Dr\.|Jr\.|Sr\.|St\.|etc\.))|((\-?\+?\$?\.?\b[^\s|(^—|^–|^…)]+\b'?’?)((?<=\.\w)\.)?)";


	    public static string StripBeginningAndEndingPunctuation(this string text) {
			// Removes leading and trailing runs of characters that are neither word characters nor
			// whitespace, while inner ones stay; e.g. "“don't!”" becomes "don't".
			return Regex.Replace(text, @"^[^\w\s]+|[^\w\s]+$", "");
	    }

        /// <summary>
        /// Splits a sentence/word into its words and punctuation marks, treating line breaks as spaces.
        /// </summary>
        public static string[] SplitSentence(this string text) {
            return _splitSentence(text, RgxWordsAndPunctuation, true);
        }

		public static string[] SplitSentenceWithWhitespace(this string text) {
			// Keeps newlines as they are and also returns whitespace runs as tokens.
			return _splitSentence(text, RgxWordsPunctWhitespaceAndTags, false);
		}

		private static string[] _splitSentence(string text, Regex regex, bool removeNewlines) {
			if (string.IsNullOrEmpty(text)) {
				return new string[] { };
			}
			if (removeNewlines) {
				// Words split by a hyphen at a line end are rejoined before the other newlines
				// become spaces; in the reverse order, "well-\nknown" would become "well- known".
				text = text.Replace("-\n", "-");
				text = text.Replace("\n", " ");
			}
			var parts = regex.Matches(text);
			string[] output = new string[parts.Count];
			for (int i = 0; i < parts.Count; i++) {
				output[i] = parts[i].ToString();
			}
			return output;
		}

	    public static int WholeWordInstanceNum(this string text, string word, int start) {
			// Counts whole-word hits in the prefix that ends two characters past the word at
			// start, which gives that occurrence's 1-based number. The two extra characters let
			// the next and twoNext checks see real text. E.g. "the cat and the dog" with "the" and
			// start 12 uses "the cat and the d", which holds 2 hits.
			return text.Substring(0 , Math.Min(start + word.Length + 2 , text.Length)).CountWholeWordInstances(word);
	    }

		private static readonly string ALPHA_NUMERIC_CHARS = "abcdefghijklmnñopqrstuvwxyzABCDEFGHIJKLMNÑOPQRSTUVWXYZ" + "1234567890" + "áéíóúÁÉÍÓÚ";
		private static readonly string MID_WORD_PUNCTUATION = "'-,";

		/// <summary>
		/// Lowers both strings and checks every substring hit, overlapping ones included, against
		/// its neighbours; '\0' stands in for positions before or after the text.
		/// </summary>
		public static int CountWholeWordInstances(this string text, string word) {
			text = text.ToLower();
			word = word.ToLower();
			var count = 0;
			var indexPosition = text.IndexOf(word);
			while (indexPosition != -1) {
				char previous;
				char twoPrevious;
				if (indexPosition > 0) {
					previous = text[indexPosition - 1];
					twoPrevious = indexPosition > 1 ? text[indexPosition - 2] : '\0';
				} else {
					previous = '\0';
					twoPrevious = '\0';
				}
				char next;
				char twoNext;
				if (indexPosition + word.Length < text.Length) {
					next = text[indexPosition + word.Length];
					twoNext = indexPosition + word.Length + 1 < text.Length ? text[indexPosition + word.Length + 1] : '\0';
				} else {
					next = '\0';
					twoNext = '\0';
				}
				// A hit starts a word when the character before it is not alphanumeric, unless
				// that character is ', - or , sitting right after an alphanumeric. For example,
				// "000" in "1,000" is rejected because ',' follows '1'. The end check works the
				// same way on the next two characters.
				var isBeginningWordMatch =
					!ALPHA_NUMERIC_CHARS.Contains(previous) &&
						!(MID_WORD_PUNCTUATION.Contains(previous) && ALPHA_NUMERIC_CHARS.Contains(twoPrevious));
				var isEndingWordMatch =
					!ALPHA_NUMERIC_CHARS.Contains(next) &&
						!(MID_WORD_PUNCTUATION.Contains(next) && ALPHA_NUMERIC_CHARS.Contains(twoNext));
				if (isBeginningWordMatch && isEndingWordMatch) {
					count++;
				}
				indexPosition = text.IndexOf(word, indexPosition + 1);
			}
			return count;
		}

		public static string ReplaceCurlyPunctuation(this string source) {
			// Maps the right single quote and the curly double quotes to their straight forms.
			return source.Replace("’", "'")
				.Replace("“", "\"")
				.Replace("”", "\"");
		}

        public static bool ToEnum<T>(this string str, out T outEnum) {
			try {
				// Trims and parses ignoring case. Any exception, such as for an unknown name, a
				// null string or a T that is not an enum, gives false and leaves outEnum at its
				// default.
				outEnum = (T)Enum.Parse(typeof(T), str.Trim(), true);
				return true;
			} catch (Exception) {
				outEnum = default(T);
				return false;
			}
		}

		public static Uri ToUrl(this string str) {
			Uri url;
			// An absolute URI is accepted only with http or https. Any other scheme gives null,
			// without a retry using the prefix.
			if (Uri.IsWellFormedUriString(str, UriKind.Absolute)) {
				url = new Uri(str);
				if (url.Scheme == "http" || url.Scheme == "https") {
					return url;
				} else {
					return null;
				}
			}

			string urlWithHttp = "http://" + str;
			if (Uri.IsWellFormedUriString(urlWithHttp, UriKind.Absolute)) {
				return new Uri(urlWithHttp);
			}

			return null;
		}

		public static string AddQueryParameter(this string url, string parameter, string value) {
			string queryIndicator = "?";
			// Uses "&" when the URL already contains "?" anywhere, e.g. "a?x=1" with y and 2 gives
			// "a?x=1&y=2". The parameter and value are appended as given.
			if (url.Contains("?")) {
				queryIndicator = "&";
			}
			return url + queryIndicator + parameter + "=" + value;
		}

		/// <summary>
		/// The colour of the first color tag in the text, "&lt;color=#RRGGBB&gt;" or "#RRGGBBAA";
		/// the default colour when there is none.
		/// </summary>
		public static Color GetColorFromText(this string s) {
			var match = Regex.Match(s, "<color=#([0-9a-fA-F]{6})([0-9a-fA-F]{2})?>");
			if (!match.Success) {
				return default(Color);
			}
			// Six hex digits get the alpha "FF", and each pair is parsed as a byte, e.g.
			// "<color=#FF8000>" gives 255, 128, 0, 255.
			var hex = match.Groups[1].Value + (match.Groups[2].Success ? match.Groups[2].Value : "FF");
			return new Color(Convert.ToInt32(hex.Substring(0, 2), 16), Convert.ToInt32(hex.Substring(2, 2), 16),
				Convert.ToInt32(hex.Substring(4, 2), 16), Convert.ToInt32(hex.Substring(6, 2), 16));
		}
	}
}
