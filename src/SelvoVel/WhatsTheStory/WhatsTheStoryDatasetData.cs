/*
 * Holds one numbered dataset of a story activity, read from a WhatsTheStoryDataProvider: glossary
 * words with definitions and parts of speech, the text, screen points and clickable words of each
 * page, and the story-map text. The constructor reads the glossary and the pages once, into
 * private dictionaries and a page list. The story-map and title getters instead ask the provider
 * again on each call. Page points come from the nested PointData table for the same dataset,
 * looked up by page number. Page getters take 1-based page numbers, and the clickable words of all
 * pages are merged into one map from each word to its glossary word.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;

// ReSharper disable ConvertPropertyToExpressionBody
#pragma warning disable 1591

namespace SelvoVel.WhatsTheStory
{
    /// <summary>
    /// Instances do not change after construction, since no public member edits the glossary, the
    /// page list or the clickable-word map. GetPageClickableWords is the one exception: it hands
    /// out the stored list itself.
    /// </summary>
    public class WhatsTheStoryDatasetData
    {
        /// <summary>
        /// Every call to the provider passes _dataset, so an instance only ever reads its own
        /// dataset.
        /// </summary>
        private readonly WhatsTheStoryDataProvider _dataProvider;

        /// <summary>
        /// Maps a glossary word to its definition and part of speech. BuildGlossaryWordDictionary
        /// fills it once. Keys match with the default string comparer, which is case-sensitive.
        /// </summary>
        private Dictionary<string, GlossaryWordData> _glossaryWordDictionary;
        /// <summary>
        /// Maps a word as it appears on a page to its glossary word. BuildPageData fills it from
        /// all pages, and the first mapping seen for a word wins.
        /// </summary>
        private Dictionary<string, string> _clickableWordToGlossaryWordDictionary;

        /// <summary>
        /// Pages in order: index 0 holds page 1, which is why every page accessor subtracts one
        /// from the page number.
        /// </summary>
        private List<PageData> _pages;
        /// <summary>
        /// The dataset number selects the provider data, the PointData table, the blank page text
        /// of dataset 9 and the even/odd rule in GetCompletedStoryMapTitle.
        /// </summary>
        private readonly int _dataset;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public WhatsTheStoryDatasetData(WhatsTheStoryDataProvider dataProvider, int dataset)
        {
            // Both fields must be set before the two builders below run, because the builders read
            // them.
            _dataset = dataset;
            _dataProvider = dataProvider;

            // Both builders run eagerly here. A failure from the provider or the point table
            // therefore surfaces as an exception from this constructor, not later from a getter.
            BuildGlossaryWordDictionary();
            BuildPageData();
        }
        #endregion

        #region Completed Story Map
        /// <summary>
        /// The completed-story-map getters keep nothing cached. Each call goes back to the provider
        /// with this dataset number.
        /// </summary>
        public string GetCompletedStoryMapSetting()
        {
            return _dataProvider.GetCompletedStoryMapSetting(_dataset);
        }

        public string GetCompletedStoryMapCharacter()
        {
            return _dataProvider.GetCompletedStoryMapCharacter(_dataset);
        }

        public string GetCompletedStoryMapProblem()
        {
            return _dataProvider.GetCompletedStoryMapProblem(_dataset);
        }

        public string GetCompletedStoryMapSolution()
        {
            return _dataProvider.GetCompletedStoryMapSolution(_dataset);
        }
        #endregion

        #region Completed Story Map Title
        public string GetBookTitle()
        {
            return _dataProvider.GetBookTitle(_dataset);
        }

        /// <summary>
        /// Even datasets return the book title of the dataset just before them, and odd datasets
        /// return null. For example, dataset 4 returns GetBookTitle of dataset 3, while dataset 3
        /// returns null, so callers must handle a null title.
        /// </summary>
        public string GetCompletedStoryMapTitle()
        {
            if ((_dataset % 2 == 0)) // even
            {
                return _dataProvider.GetBookTitle(_dataset - 1);
            }
            return null;
        }
        #endregion

        #region Glossary Words and Data
        /// <summary>
        /// Counts distinct glossary words, since a repeated word would already have stopped the
        /// build with an exception.
        /// </summary>
        public int GetNumberOfWords()
        {
            return _glossaryWordDictionary.Count;
        }

        /// <summary>
        /// ToList copies the keys into a new list, so a caller can change the result without
        /// touching the glossary.
        /// </summary>
        public List<string> GetGlossaryWords()
        {
            return _glossaryWordDictionary.Keys.ToList();
        }

        /// <summary>
        /// The indexer throws KeyNotFoundException for a word that is not in the glossary and
        /// ArgumentNullException for null. Because the match is case-sensitive, pass words exactly
        /// as they are stored, for example as returned by GetGlossaryWords or
        /// GetGlossaryWordFromClickableWord.
        /// </summary>
        public string GetGlossaryWordPartOfSpeech(string word)
        {
            return _glossaryWordDictionary[word].PartOfSpeech;
        }

        /// <summary>
        /// Follows the same lookup rules as GetGlossaryWordPartOfSpeech: an unknown word throws,
        /// and the case must match.
        /// </summary>
        public string GetGlossaryWordDefinition(string word)
        {
            return _glossaryWordDictionary[word].Definition;
        }

        /// <summary>
        /// Reads the glossary by 0-based index. The word, definition and part of speech for one
        /// entry all come from the same index, so the provider must keep the three in step. The
        /// page builder, by contrast, asks the provider for 1-based page numbers.
        /// </summary>
        private void BuildGlossaryWordDictionary()
        {
            _glossaryWordDictionary = new Dictionary<string, GlossaryWordData>();

            // The loop condition asks the provider for the count again on every pass. A count of 0
            // leaves the dictionary empty, and every later glossary lookup then throws.
            for (int i = 0; i < _dataProvider.GetGlossaryWordCount(_dataset); i++)
            {
                string glossaryWord = _dataProvider.GetGlossaryWord(_dataset, i);
                string definition = _dataProvider.GetGlossaryWordDefinition(_dataset, i);
                string partOfSpeech = _dataProvider.GetGlossaryWordPartOfSpeech(_dataset, i);

                // Add throws ArgumentException if the provider repeats a word, and
                // ArgumentNullException for a null word. Either one aborts the constructor.
                _glossaryWordDictionary.Add(glossaryWord, new GlossaryWordData { Definition = definition, PartOfSpeech = partOfSpeech });
            }
        }
        #endregion

        #region Page Accessors
        /// <summary>
        /// Equals the page count the provider reported during construction. The page getters accept
        /// page numbers from 1 up to this value.
        /// </summary>
        public int GetNumberOfPages()
        {
            return _pages.Count;
        }

        /// <summary>
        /// Valid page numbers run from 1 to GetNumberOfPages. For example, with 6 pages, page 6
        /// reads _pages[5], while page 0 or page 7 throws IndexOutOfRangeException.
        /// </summary>
        public Point GetPageIllustrationLocation(int pageNumber)
        {
            if (pageNumber > 0 && pageNumber <= _pages.Count)
            {
                return _pages[pageNumber - 1].PageIllustrationLocation;
            }
            throw new IndexOutOfRangeException("Invalid page number");
        }

        /// <summary>
        /// For dataset 9 this returns an empty string for every valid page, whatever text the
        /// provider gave. The range check still runs first, so an invalid page number throws even
        /// in dataset 9.
        /// </summary>
        public string GetPageLeftSideText(int pageNumber)
        {
            if (pageNumber > 0 && pageNumber <= _pages.Count)
            {
                // not included in dataset 9, so indicate so => empty string value
                return (_dataset == 9) ? "" : _pages[pageNumber - 1].PageLeftSideText;
            }
            throw new IndexOutOfRangeException("Invalid page number");
        }

        /// <summary>
        /// Returns the point copied from the dataset's "textPoint{n}a" table entry when the page
        /// was built. In dataset 9 every point in the table is (0, 0).
        /// </summary>
        public Point GetPageLeftSideTextLocation(int pageNumber)
        {
            if (pageNumber > 0 && pageNumber <= _pages.Count)
            {
                return _pages[pageNumber - 1].PageLeftSideLocation;
            }
            throw new IndexOutOfRangeException("Invalid page number");
        }

        /// <summary>
        /// Follows the same dataset 9 rule and range check as GetPageLeftSideText.
        /// </summary>
        public string GetPageRightSideText(int pageNumber)
        {
            if (pageNumber > 0 && pageNumber <= _pages.Count)
            {
                // not included in dataset 9, so indicate so => empty string value
                return (_dataset == 9) ? "" : _pages[pageNumber - 1].PageRightSideText;
            }
            throw new IndexOutOfRangeException("Invalid page number");
        }

        /// <summary>
        /// Returns the point copied from the "textPoint{n}b" table entry for this page.
        /// </summary>
        public Point GetPageRightSideTextLocation(int pageNumber)
        {
            if (pageNumber > 0 && pageNumber <= _pages.Count)
            {
                return _pages[pageNumber - 1].PageRightSideLocation;
            }
            throw new IndexOutOfRangeException("Invalid page number");
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so any change a caller makes shows up in
        /// later calls. The result is null when the provider had no clickable-word data for the
        /// page, and empty when it gave an empty array. A word listed twice on a page appears twice
        /// here.
        /// </summary>
        public List<string> GetPageClickableWords(int pageNumber)
        {
            if (pageNumber > 0 && pageNumber <= _pages.Count)
            {
                return _pages[pageNumber - 1].PageClickableWords;
            }
            throw new IndexOutOfRangeException("Invalid page number");
        }
        #endregion

        #region Clickable Word Accessors
        /// <summary>
        /// The keys come from every page, with each word once however many pages list it. ToList
        /// returns a fresh list.
        /// </summary>
        public List<string> GetClickableWords()
        {
            return _clickableWordToGlossaryWordDictionary.Keys.ToList();
        }

        /// <summary>
        /// Throws KeyNotFoundException for a word found on no page. If two pages map the same word
        /// to different glossary words, this returns the mapping from the earlier page.
        /// </summary>
        public string GetGlossaryWordFromClickableWord(string clickableWord)
        {
            return _clickableWordToGlossaryWordDictionary[clickableWord];
        }
        #endregion

        #region Data Set Up - Page Data
        /// <summary>
        /// Builds one PageData per page and merges every page's clickable words into
        /// _clickableWordToGlossaryWordDictionary. Each page n needs "graphicLocation{n}",
        /// "textPoint{n}a" and "textPoint{n}b" in the dataset's table, so the page count must not
        /// exceed what the table covers. For example, dataset 1 has text points only up to page 5,
        /// so a sixth page would throw KeyNotFoundException here.
        /// </summary>
        private void BuildPageData()
        {
            _clickableWordToGlossaryWordDictionary = new Dictionary<string, string>();

            // build the page data
            _pages = new List<PageData>();

            // Read once, unlike the glossary count, which is re-read on each pass. A count of 0
            // leaves the page list empty and skips every point lookup.
            int pages = _dataProvider.GetPageCount(_dataset);
            // For a dataset outside 1 to 10, no switch case sets PointDictionary, so it stays
            // null. The first point lookup below then throws NullReferenceException, but with zero
            // pages no lookup happens at all.
            PointData pointData = new PointData(_dataset);

            for (int i = 0; i < pages; i++)
            {
                // get the clickable word data
                Dictionary<string, object>[] pageClickableWordData = _dataProvider.GetPageClickableWordData(_dataset, i + 1);

                // Created for every page. When the page's data array is null, it is left unused
                // and the page stores null in its place.
                List<string> clickableWords = new List<string>();

                // A null array means the page has no clickable-word data. The page is built
                // anyway, without words.
                if (pageClickableWordData != null)
                {
                    foreach (Dictionary<string, object> clickableWordEntry in pageClickableWordData)
                    {
                        // Each entry must have a "Word" key holding a string; otherwise the
                        // indexer throws KeyNotFoundException or the cast throws
                        // InvalidCastException. "GlossaryBoxWord" has the same requirement, but it
                        // is read only the first time a word is seen.
                        string clickableWord = (string)clickableWordEntry["Word"];

                        // add the word to the clickable word list for the page
                        clickableWords.Add(clickableWord);

                        // add the word to the clickable word dictionary if the word is not already in the dictionary
                        if (!_clickableWordToGlossaryWordDictionary.ContainsKey(clickableWord))
                        {
                            // Only the first occurrence, in page order, sets the mapping. For
                            // example, if page 2 maps a word to one glossary word and page 4 maps
                            // it to another, page 4's glossary word is never read.
                            _clickableWordToGlossaryWordDictionary.Add(clickableWord, (string)clickableWordEntry["GlossaryBoxWord"]);
                        }
                    }
                }

                // build the page data and add it to the page list
                PageData pageData = new PageData
                                    {
                                      PageNumber = (i + 1),
                                      PageLeftSideText = _dataProvider.GetPageLeftSideText(_dataset, (i + 1)),
                                      PageLeftSideLocation = pointData.PointDictionary[string.Format("textPoint{0}a", (i + 1))],
                                      PageRightSideText = _dataProvider.GetPageRightSideText(_dataset, (i + 1)),
                                      PageRightSideLocation = pointData.PointDictionary[string.Format("textPoint{0}b", (i + 1))],
                                      PageIllustrationLocation = pointData.PointDictionary[string.Format("graphicLocation{0}", (i + 1))],
                                      PageClickableWords = (pageClickableWordData == null) ? null : clickableWords
                                    };

                // Pages are appended in loop order, so list index i holds page i + 1. The 1-based
                // accessors rely on this.
                _pages.Add(pageData);
            }
        }
        #endregion

        #region Story Map Component Accessors
        /// <summary>
        /// Each story-map component has a correct text and two distractors, each fetched from the
        /// provider by a separate call on every request. Nothing in this class combines or orders
        /// them.
        /// </summary>
        public string GetSettingCorrectText()
        {
            return _dataProvider.GetSettingCorrectText(_dataset);
        }

        public string GetSettingDistractor1()
        {
            return _dataProvider.GetSettingDistractor1(_dataset);
        }

        public string GetSettingDistractor2()
        {
            return _dataProvider.GetSettingDistractor2(_dataset);
        }


        /// <summary>
        /// The character texts follow the same pattern: the correct text, then two distractors, all
        /// read without caching.
        /// </summary>
        public string GetCharacterCorrectText()
        {
            return _dataProvider.GetCharacterCorrectText(_dataset);
        }

        public string GetCharacterDistractor1()
        {
            return _dataProvider.GetCharacterDistractor1(_dataset);
        }

        public string GetCharacterDistractor2()
        {
            return _dataProvider.GetCharacterDistractor2(_dataset);
        }


        /// <summary>
        /// The problem texts come straight from the provider for this dataset.
        /// </summary>
        public string GetProblemCorrectText()
        {
            return _dataProvider.GetProblemCorrectText(_dataset);
        }

        public string GetProblemDistractor1()
        {
            return _dataProvider.GetProblemDistractor1(_dataset);
        }

        public string GetProblemDistractor2()
        {
            return _dataProvider.GetProblemDistractor2(_dataset);
        }


        /// <summary>
        /// The solution texts come straight from the provider for this dataset.
        /// </summary>
        public string GetSolutionCorrectText()
        {
            return _dataProvider.GetSolutionCorrectText(_dataset);
        }

        public string GetSolutionDistractor1()
        {
            return _dataProvider.GetSolutionDistractor1(_dataset);
        }

        public string GetSolutionDistractor2()
        {
            return _dataProvider.GetSolutionDistractor2(_dataset);
        }


        /// <summary>
        /// These four getters are separate from the completed-story-map getters and also read
        /// uncached provider values for this dataset.
        /// </summary>
        public string GetStoryMapSetting()
        {
            return _dataProvider.GetStoryMapSetting(_dataset);
        }

        public string GetStoryMapCharacter()
        {
            return _dataProvider.GetStoryMapCharacter(_dataset);
        }

        public string GetStoryMapProblem()
        {
            return _dataProvider.GetStoryMapProblem(_dataset);
        }

        public string GetStoryMapSolution()
        {
            return _dataProvider.GetStoryMapSolution(_dataset);
        }
        #endregion

        #region Nested Classes
        /// <summary>
        /// Holds the value stored for each glossary word. It is reached only through the dictionary
        /// lookups above.
        /// </summary>
        private class GlossaryWordData
        {
            public string Definition { get; set; }
            public string PartOfSpeech { get; set; }
        }

        /// <summary>
        /// One page as captured at construction. PageNumber is stored, but the accessors find a
        /// page by its list position, not by this value.
        /// </summary>
        private class PageData
        {
            public int PageNumber { get; set; }

            public Point PageIllustrationLocation { get; set; }

            public string PageLeftSideText { get; set; }
            public Point PageLeftSideLocation { get; set; }

            public string PageRightSideText { get; set; }
            public Point PageRightSideLocation { get; set; }

            /// <summary>
            /// Null when the provider gave no clickable-word data for the page, and otherwise a
            /// list that may contain duplicates.
            /// </summary>
            public List<string> PageClickableWords { get; set; }
        }

        /// <summary>
        /// A fixed table of screen points for each dataset, selected by dataset number in the
        /// constructor. For page n, the keys are "graphicLocation{n}", "textPoint{n}a" and
        /// "textPoint{n}b", and BuildPageData formats the same strings to look them up.
        /// </summary>
        private class PointData
        {
            private readonly int _dataset;

            /// <summary>
            /// Set only inside the switch, so it stays null for a dataset without a case. Each
            /// PointData builds its own new dictionary.
            /// </summary>
            public Dictionary<string, Point> PointDictionary { get; private set; }

            public PointData(int dataset)
            {
                _dataset = dataset;

                InitializePointDictionary();
            }

            /// <summary>
            /// Each case covers a different number of pages. The highest page with all three keys
            /// is 5 for dataset 1, 6 for datasets 2 and 7, 7 for datasets 4 and 6, 8 for dataset 5,
            /// and 9 for datasets 3, 8, 9 and 10.
            /// </summary>
            private void InitializePointDictionary()
            {
                // There is no default case, so a dataset that matches no case leaves
                // PointDictionary null.
                switch (_dataset)
                {
                    // Dataset 1 lists six graphic points but text points only up to page 5, so a
                    // page beyond 5 fails on the text lookup.
                    case 1:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(124, 70) },
                                                  { "graphicLocation2", new Point(55, 70) },
                                                  { "graphicLocation3", new Point(435, 70) },
                                                  { "graphicLocation4", new Point(55, 70) },
                                                  { "graphicLocation5", new Point(162, 70) },
                                                  { "graphicLocation6", new Point(162, 70) },

                                                  { "textPoint1a", new Point(55, 264) },
                                                  { "textPoint1b", new Point(0, 0) },
                                                  { "textPoint2a", new Point(55, 335) },
                                                  { "textPoint2b", new Point(435, 335) },
                                                  { "textPoint3a", new Point(55, 100) },
                                                  { "textPoint3b", new Point(0, 0) },
                                                  { "textPoint4a", new Point(55, 290) },
                                                  { "textPoint4b", new Point(435, 355) },
                                                  { "textPoint5a", new Point(55, 250) },
                                                  { "textPoint5b", new Point(0, 0) }
                                              };
                            break;
                        }
                    // Dataset 2 covers pages 1 to 6. Its graphic points vary by page, while the
                    // left text point stays at (55, 100).
                    case 2:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(441, 76) },
                                                  { "graphicLocation2", new Point(441, 111) },
                                                  { "graphicLocation3", new Point(441, 158) },
                                                  { "graphicLocation4", new Point(441, 76) },
                                                  { "graphicLocation5", new Point(441, 118) },
                                                  { "graphicLocation6", new Point(446, 128) },

                                                  { "textPoint1a", new Point(55, 100) },
                                                  { "textPoint1b", new Point(0, 0) },
                                                  { "textPoint2a", new Point(55, 100) },
                                                  { "textPoint2b", new Point(435, 335) },
                                                  { "textPoint3a", new Point(55, 100) },
                                                  { "textPoint3b", new Point(0, 0) },
                                                  { "textPoint4a", new Point(55, 100) },
                                                  { "textPoint4b", new Point(435, 355) },
                                                  { "textPoint5a", new Point(55, 100) },
                                                  { "textPoint5b", new Point(0, 0) },
                                                  { "textPoint6a", new Point(55, 100) },
                                                  { "textPoint6b", new Point(0, 0) }
                                              };
                            break;
                        }
                    // Dataset 3 covers pages 1 to 9, with the same graphic point on every page.
                    case 3:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(440, 75) },
                                                  { "graphicLocation2", new Point(440, 75) },
                                                  { "graphicLocation3", new Point(440, 75) },
                                                  { "graphicLocation4", new Point(440, 75) },
                                                  { "graphicLocation5", new Point(440, 75) },
                                                  { "graphicLocation6", new Point(440, 75) },
                                                  { "graphicLocation7", new Point(440, 75) },
                                                  { "graphicLocation8", new Point(440, 75) },
                                                  { "graphicLocation9", new Point(440, 75) },

                                                  { "textPoint1a", new Point(55, 100) },
                                                  { "textPoint1b", new Point(0, 0) },
                                                  { "textPoint2a", new Point(55, 100) },
                                                  { "textPoint2b", new Point(435, 335) },
                                                  { "textPoint3a", new Point(55, 100) },
                                                  { "textPoint3b", new Point(0, 0) },
                                                  { "textPoint4a", new Point(55, 100) },
                                                  { "textPoint4b", new Point(435, 355) },
                                                  { "textPoint5a", new Point(55, 100) },
                                                  { "textPoint5b", new Point(0, 0) },
                                                  { "textPoint6a", new Point(55, 100) },
                                                  { "textPoint6b", new Point(0, 0) },
                                                  { "textPoint7a", new Point(55, 100) },
                                                  { "textPoint7b", new Point(0, 0) },
                                                  { "textPoint8a", new Point(55, 100) },
                                                  { "textPoint8b", new Point(0, 0) },
                                                  { "textPoint9a", new Point(55, 100) },
                                                  { "textPoint9b", new Point(0, 0) }
                                              };
                                    break;
                        }
                    // Dataset 4 covers pages 1 to 7, with points that differ from page to page.
                    case 4:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(55, 67) },
                                                  { "graphicLocation2", new Point(0, 0) },
                                                  { "graphicLocation3", new Point(55, 150) },
                                                  { "graphicLocation4", new Point(440, 75) },
                                                  { "graphicLocation5", new Point(440, 100) },
                                                  { "graphicLocation6", new Point(0, 0) },
                                                  { "graphicLocation7", new Point(489, 71) },

                                                  { "textPoint1a", new Point(55, 315) },
                                                  { "textPoint1b", new Point(0, 0) },
                                                  { "textPoint2a", new Point(55, 60) },
                                                  { "textPoint2b", new Point(435, 60) },
                                                  { "textPoint3a", new Point(0, 0) },
                                                  { "textPoint3b", new Point(435, 150) },
                                                  { "textPoint4a", new Point(55, 60) },
                                                  { "textPoint4b", new Point(0, 0) },
                                                  { "textPoint5a", new Point(55, 150) },
                                                  { "textPoint5b", new Point(0, 0) },
                                                  { "textPoint6a", new Point(55, 130) },
                                                  { "textPoint6b", new Point(435, 130) },
                                                  { "textPoint7a", new Point(55, 130) },
                                                  { "textPoint7b", new Point(0, 0) }
                                              };
                            break;
                        }
                    // Dataset 5 covers pages 1 to 8, and every right text point is (0, 0).
                    case 5:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(440, 75) },
                                                  { "graphicLocation2", new Point(440, 75) },
                                                  { "graphicLocation3", new Point(440, 75) },
                                                  { "graphicLocation4", new Point(440, 75) },
                                                  { "graphicLocation5", new Point(440, 75) },
                                                  { "graphicLocation6", new Point(440, 75) },
                                                  { "graphicLocation7", new Point(440, 75) },
                                                  { "graphicLocation8", new Point(440, 75) },

                                                  { "textPoint1a", new Point(55, 100) },
                                                  { "textPoint1b", new Point(0, 0) },
                                                  { "textPoint2a", new Point(55, 100) },
                                                  { "textPoint2b", new Point(0, 0) },
                                                  { "textPoint3a", new Point(55, 100) },
                                                  { "textPoint3b", new Point(0, 0) },
                                                  { "textPoint4a", new Point(55, 100) },
                                                  { "textPoint4b", new Point(0, 0) },
                                                  { "textPoint5a", new Point(55, 100) },
                                                  { "textPoint5b", new Point(0, 0) },
                                                  { "textPoint6a", new Point(55, 100) },
                                                  { "textPoint6b", new Point(0, 0) },
                                                  { "textPoint7a", new Point(55, 100) },
                                                  { "textPoint7b", new Point(0, 0) },
                                                  { "textPoint8a", new Point(55, 100) },
                                                  { "textPoint8b", new Point(0, 0) }
                                              };

                            break;
                        }
                    // Dataset 6 covers pages 1 to 7 and repeats dataset 3's points for those
                    // pages.
                    case 6:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(440, 75) },
                                                  { "graphicLocation2", new Point(440, 75) },
                                                  { "graphicLocation3", new Point(440, 75) },
                                                  { "graphicLocation4", new Point(440, 75) },
                                                  { "graphicLocation5", new Point(440, 75) },
                                                  { "graphicLocation6", new Point(440, 75) },
                                                  { "graphicLocation7", new Point(440, 75) },

                                                  { "textPoint1a", new Point(55, 100) },
                                                  { "textPoint1b", new Point(0, 0) },
                                                  { "textPoint2a", new Point(55, 100) },
                                                  { "textPoint2b", new Point(435, 335) },
                                                  { "textPoint3a", new Point(55, 100) },
                                                  { "textPoint3b", new Point(0, 0) },
                                                  { "textPoint4a", new Point(55, 100) },
                                                  { "textPoint4b", new Point(435, 355) },
                                                  { "textPoint5a", new Point(55, 100) },
                                                  { "textPoint5b", new Point(0, 0) },
                                                  { "textPoint6a", new Point(55, 100) },
                                                  { "textPoint6b", new Point(0, 0) },
                                                  { "textPoint7a", new Point(55, 100) },
                                                  { "textPoint7b", new Point(0, 0) }
                                              };

                            break;
                        }
                    // Dataset 7 covers pages 1 to 6. Its graphic points vary by page, while
                    // datasets 3, 5, 6 and 8 use (440, 75) on every page.
                    case 7:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(440, 55) },
                                                  { "graphicLocation2", new Point(50, 75) },
                                                  { "graphicLocation3", new Point(440, 75) },
                                                  { "graphicLocation4", new Point(440, 135) },
                                                  { "graphicLocation5", new Point(55, 260) },
                                                  { "graphicLocation6", new Point(440, 75) },

                                                  { "textPoint1a", new Point(55, 75) },
                                                  { "textPoint1b", new Point(435, 305) },
                                                  { "textPoint2a", new Point(0, 0) },
                                                  { "textPoint2b", new Point(435, 75) },
                                                  { "textPoint3a", new Point(55, 75) },
                                                  { "textPoint3b", new Point(0, 0) },
                                                  { "textPoint4a", new Point(55, 170) },
                                                  { "textPoint4b", new Point(0, 0) },
                                                  { "textPoint5a", new Point(55, 75) },
                                                  { "textPoint5b", new Point(435, 430) },
                                                  { "textPoint6a", new Point(55, 75) },
                                                  { "textPoint6b", new Point(435, 460) }
                                              };
                    
                            break;
                        }
                    // Dataset 8 covers pages 1 to 9, with the same graphic point and left text
                    // point on every page.
                    case 8:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(440, 75) },
                                                  { "graphicLocation2", new Point(440, 75) },
                                                  { "graphicLocation3", new Point(440, 75) },
                                                  { "graphicLocation4", new Point(440, 75) },
                                                  { "graphicLocation5", new Point(440, 75) },
                                                  { "graphicLocation6", new Point(440, 75) },
                                                  { "graphicLocation7", new Point(440, 75) },
                                                  { "graphicLocation8", new Point(440, 75) },
                                                  { "graphicLocation9", new Point(440, 75) },

                                                  { "textPoint1a", new Point(55, 100) },
                                                  { "textPoint1b", new Point(0, 0) },
                                                  { "textPoint2a", new Point(55, 100) },
                                                  { "textPoint2b", new Point(0, 0) },
                                                  { "textPoint3a", new Point(55, 100) },
                                                  { "textPoint3b", new Point(0, 0) },
                                                  { "textPoint4a", new Point(55, 100) },
                                                  { "textPoint4b", new Point(0, 0) },
                                                  { "textPoint5a", new Point(55, 100) },
                                                  { "textPoint5b", new Point(0, 0) },
                                                  { "textPoint6a", new Point(55, 100) },
                                                  { "textPoint6b", new Point(0, 0) },
                                                  { "textPoint7a", new Point(55, 100) },
                                                  { "textPoint7b", new Point(0, 0) },
                                                  { "textPoint8a", new Point(55, 100) },
                                                  { "textPoint8b", new Point(0, 0) },
                                                  { "textPoint9a", new Point(55, 100) },
                                                  { "textPoint9b", new Point(0, 0) }
                                              };
                    
                            break;
                        }
                    // Dataset 9 uses (0, 0) for every point. Its page text is also replaced by
                    // empty strings in the left and right text getters.
                    case 9:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(0, 0) },
                                                  { "graphicLocation2", new Point(0, 0) },
                                                  { "graphicLocation3", new Point(0, 0) },
                                                  { "graphicLocation4", new Point(0, 0) },
                                                  { "graphicLocation5", new Point(0, 0) },
                                                  { "graphicLocation6", new Point(0, 0) },
                                                  { "graphicLocation7", new Point(0, 0) },
                                                  { "graphicLocation8", new Point(0, 0) },
                                                  { "graphicLocation9", new Point(0, 0) },

                                                  { "textPoint1a", new Point(0, 0) },
                                                  { "textPoint1b", new Point(0, 0) },
                                                  { "textPoint2a", new Point(0, 0) },
                                                  { "textPoint2b", new Point(0, 0) },
                                                  { "textPoint3a", new Point(0, 0) },
                                                  { "textPoint3b", new Point(0, 0) },
                                                  { "textPoint4a", new Point(0, 0) },
                                                  { "textPoint4b", new Point(0, 0) },
                                                  { "textPoint5a", new Point(0, 0) },
                                                  { "textPoint5b", new Point(0, 0) },
                                                  { "textPoint6a", new Point(0, 0) },
                                                  { "textPoint6b", new Point(0, 0) },
                                                  { "textPoint7a", new Point(0, 0) },
                                                  { "textPoint7b", new Point(0, 0) },
                                                  { "textPoint8a", new Point(0, 0) },
                                                  { "textPoint8b", new Point(0, 0) },
                                                  { "textPoint9a", new Point(0, 0) },
                                                  { "textPoint9b", new Point(0, 0) }
                                              };

                            break;
                        }
                    // Dataset 10 covers pages 1 to 9. Page 9's left text point, (55, 30), differs
                    // from the (55, 55) used on the other pages.
                    case 10:
                        {
                            PointDictionary = new Dictionary<string, Point>()
                                              {
                                                  { "graphicLocation1", new Point(440, 60) },
                                                  { "graphicLocation2", new Point(440, 60) },
                                                  { "graphicLocation3", new Point(440, 60) },
                                                  { "graphicLocation4", new Point(440, 60) },
                                                  { "graphicLocation5", new Point(440, 60) },
                                                  { "graphicLocation6", new Point(440, 60) },
                                                  { "graphicLocation7", new Point(440, 60) },
                                                  { "graphicLocation8", new Point(440, 60) },
                                                  { "graphicLocation9", new Point(440, 60) },

                                                  { "textPoint1a", new Point(55, 55) },
                                                  { "textPoint1b", new Point(0, 0) },
                                                  { "textPoint2a", new Point(55, 55) },
                                                  { "textPoint2b", new Point(0, 0) },
                                                  { "textPoint3a", new Point(55, 55) },
                                                  { "textPoint3b", new Point(0, 0) },
                                                  { "textPoint4a", new Point(55, 55) },
                                                  { "textPoint4b", new Point(0, 0) },
                                                  { "textPoint5a", new Point(55, 55) },
                                                  { "textPoint5b", new Point(0, 0) },
                                                  { "textPoint6a", new Point(55, 55) },
                                                  { "textPoint6b", new Point(0, 0) },
                                                  { "textPoint7a", new Point(55, 55) },
                                                  { "textPoint7b", new Point(0, 0) },
                                                  { "textPoint8a", new Point(55, 55) },
                                                  { "textPoint8b", new Point(0, 0) },
                                                  { "textPoint9a", new Point(55, 30) },
                                                  { "textPoint9b", new Point(0, 0) }
                                              };

                            break;
                        }
                }
            }
        }
        #endregion
    }
}
