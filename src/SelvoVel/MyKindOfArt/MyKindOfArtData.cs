/*
 * Holds fixed layout coordinates for two stories in each of five numbered data sets, and hands
 * back one data set's stories when asked. GetCoordinateData builds the whole table as a dictionary
 * from data-set number to a list of StoryData. Each StoryData holds an ordered list of PageData.
 * Each PageData carries one or more text points and a single graphic point, all as Common.Point
 * values. Callers find stories and pages by list position, so the order of the literals matters as
 * much as their values.
 */
using System.Collections.Generic;

/*
  Story number 1.  Layout for story 1.
     Page 1-Text position, graphic position
     Page 2 -Text position
     More pages...
  Story number 2.
    Page 1-Text position, Graphic position
    Page 2-Text position, Graphic position 
    More pages...   
 */

namespace SelvoVel.MyKindOfArt
{
    /// <summary>
    /// Keeps no state between calls, because every call to GetCoordinateData builds its data anew.
    /// </summary>
    public static class MyKindOfArtData
    {
        /// <summary>
        /// Layout of one story. StoryNumber labels it, and Pages lists its page layouts in order.
        /// No constructor sets Pages, so a StoryData made without an initializer has Pages equal to
        /// null.
        /// </summary>
        public class StoryData
        {
            /// <summary>
            /// In every data set below, the story at list position 0 has StoryNumber 1 and the
            /// story at position 1 has StoryNumber 2.
            /// </summary>
            public int StoryNumber { get; set; }
            public List<PageData> Pages { get; set; }
        }

        /// <summary>
        /// Layout of a single page: any number of text points plus exactly one graphic point.
        /// </summary>
        public class PageData
        {
            public PageData()
            {
                // With an empty list in place, a PageData made without an initializer can be added
                // to without a null check. The object initializers in GetCoordinateData replace
                // this list with their own.
                TextPositions = new List<Common.Point>();
            }

            public List<Common.Point> TextPositions { get; set; }
            /// <summary>
            /// Every page in the table sets this value explicitly. That includes several pages set
            /// to X=0, Y=0 and one set to X=0, Y=30.
            /// </summary>
            public Common.Point GraphicPosition { get; set; }
        }

        /// <summary>
        /// Returns the stories for one data set, keyed 1 through 5. The dictionary is rebuilt on
        /// every call, so each caller gets its own objects, and changes made to them are not seen
        /// by later calls. A number outside 1 to 5, such as 0 or 6, has no key, and the indexer at
        /// the return throws KeyNotFoundException instead of returning null.
        /// </summary>
        public static List<StoryData> GetCoordinateData(int dataSet)
        {
            // Keys are data-set numbers. Each value is that set's list of stories, with story 1
            // first and story 2 second.
            var result = new Dictionary<int, List<StoryData>>
            {
                {1, new List<StoryData>
                {
                    new StoryData {StoryNumber = 1,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Data set 1: both stories have a single page, so a caller
                                // counting pages gets 1 for each.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=147}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            }
                        }
                    },
                    new StoryData {StoryNumber = 2,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Story 2 of set 1 uses the same graphic point as story 1, X=441,
                                // Y=76. Its text Y is 160 against 147.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=160}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            }
                        }
                    }
                }},


                {2, new List<StoryData>
                {
                    new StoryData {StoryNumber = 1,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Data set 2: both stories have three pages. This first page of
                                // story 1 has two text points, so its TextPositions.Count is 2,
                                // while the next two pages have 1 each.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=379},
                                    new Common.Point() {X=441, Y=131}
                                },
                                GraphicPosition = new Common.Point() {X=71, Y=90}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=100}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=100}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            },
                        }
                    },
                    new StoryData {StoryNumber = 2,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Story 2 of set 2 has three pages. Each page has two text points
                                // and a graphic point of its own.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=123},
                                    new Common.Point() {X=441, Y=311}
                                },
                                GraphicPosition = new Common.Point() {X=425, Y=50}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=356},
                                    new Common.Point() {X=441, Y=354}
                                },
                                GraphicPosition = new Common.Point() {X=45, Y=65}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=331},
                                    new Common.Point() {X=441, Y=310}
                                },
                                GraphicPosition = new Common.Point() {X=6, Y=50}
                            }
                        }
                    }
                }},


                {3, new List<StoryData>
                {
                    new StoryData {StoryNumber = 1,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Data set 3: story 1 has three pages but story 2 has four, so the
                                // two stories of a set need not have the same page count.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=152}
                                },
                                GraphicPosition = new Common.Point() {X=454, Y=45}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=115}
                                },
                                GraphicPosition = new Common.Point() {X=362, Y=58}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=116}
                                },
                                GraphicPosition = new Common.Point() {X=431, Y=72}
                            },
                        }
                    },
                    new StoryData {StoryNumber = 2,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Story 2 of set 3 has four pages, and the first has two text
                                // points. The graphic points are X=0, Y=0 on the first three pages
                                // and X=0, Y=30 on the last.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=64, Y=331},
                                    new Common.Point() {X=443, Y=331}
                                },
                                GraphicPosition = new Common.Point() {X=0, Y=0}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=91}
                                },
                                GraphicPosition = new Common.Point() {X=0, Y=0}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=163}
                                },
                                GraphicPosition = new Common.Point() {X=0, Y=0}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=73}
                                },
                                GraphicPosition = new Common.Point() {X=0, Y=30}
                            }
                        }
                    }
                }},


                {4, new List<StoryData>
                {
                    new StoryData {StoryNumber = 1,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Data set 4: story 1 has three pages, and only its last page
                                // carries two text points.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=188}
                                },
                                GraphicPosition = new Common.Point() {X=433, Y=90}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=264}
                                },
                                GraphicPosition = new Common.Point() {X=51, Y=60}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=337},
                                    new Common.Point() {X=441, Y=225}
                                },
                                GraphicPosition = new Common.Point() {X=18, Y=26}
                            },
                        }
                    },
                    new StoryData {StoryNumber = 2,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Story 2 of set 4 has three pages, each with one text point, and
                                // all share the graphic point X=441, Y=76.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=117}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=168}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=102}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            }
                        }
                    }
                }},


                {5, new List<StoryData>
                {
                    new StoryData {StoryNumber = 1,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Data set 5: story 1 has three pages whose graphic points are all
                                // X=0, Y=0. Its third page has two text points, both at Y=410.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=250}
                                },
                                GraphicPosition = new Common.Point() {X=0, Y=0}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=95}
                                },
                                GraphicPosition = new Common.Point() {X=0, Y=0}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=410},
                                    new Common.Point() {X=441, Y=410}
                                },
                                GraphicPosition = new Common.Point() {X=0, Y=0}
                            },
                        }
                    },
                    new StoryData {StoryNumber = 2,
                        Pages = new List<PageData>
                        {
                            new PageData
                            {
                                // Story 2 of set 5 has three pages, each with one text point, and
                                // the same graphic point throughout.
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=114}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=73}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            },
                            new PageData
                            {
                                TextPositions = new List<Common.Point>
                                {
                                    new Common.Point() {X=61, Y=58}
                                },
                                GraphicPosition = new Common.Point() {X=441, Y=76}
                            }
                        }
                    }
                }},
            };

            // Worked example: GetCoordinateData(3) returns two stories, and
            // result[3][1].Pages.Count is 4. Any key not in the table throws here.
            return result[dataSet];
        }

    }
}
