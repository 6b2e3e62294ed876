/*
 * Reads one dataset from a dynamic data provider and flattens its question records into page
 * objects, and also holds fixed text layout tables indexed by dataset and page. GetDatasetData
 * picks a dataset by its one-based number and reads its Dataset field. For each entry in
 * QuestionInfos it builds one page by matching every QuestionItem's Description against known
 * field names and copying that item's Text. The static getters index the layout tables by dataset
 * minus one and by a zero-based page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.SemillasCulturales
{
    public class SemillasCulturalesDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public SemillasCulturalesDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The JSON is loaded into the provider during construction, so later GetDatasetData calls
        /// read from it.
        /// </summary>
        public SemillasCulturalesDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        /// <summary>
        /// dataset is one-based: dataset 1 reads element 0 of GetDatasetObjects, and 0 or a number
        /// past the count fails at the indexer. Pages come out in QuestionInfos order.
        /// </summary>
        public SemillasCulturalesDatasetData GetDatasetData(int dataset)
        {
            //just get the dataset we want
            var ds = _dynamicDataProvider.GetDatasetObjects()[dataset-1];

            var sCData = new SemillasCulturalesDatasetData();
            // Convert.ToInt32 accepts a number or a numeric string and turns null into 0.
            sCData.DatasetNum = Convert.ToInt32(ds["Dataset"]);
                        
            sCData.PageData = new List<SemillasCulturalesPageData>();

            var questions = _dynamicDataProvider.ToArrayOfDictionaries(ds["QuestionInfos"]).ToList();
            foreach (var question in questions)
            {
                var questionItems = _dynamicDataProvider.ToArrayOfDictionaries(question["QuestionItems"]);
                var pageData = new SemillasCulturalesPageData();


                // Items whose Description matches no case are skipped. If two items share a
                // Description, the later Text overwrites the earlier one. Fields with no matching
                // item keep their defaults.
                foreach (var qI in questionItems)
                {
                    var itemDescription = qI["Description"].ToString();
                    switch (itemDescription)
                    {
                        case "PageNum":
                            pageData.PageNum = qI["Text"].ToString();
                            break;
                        case "ImageAudio":
                            pageData.ImageAudio = qI["Text"].ToString();
                            break;
                        case "ImageName":
                            pageData.ImageName = qI["Text"].ToString();
                            break;
                        case "ImageLocation":
                            pageData.ImageLocation = qI["Text"].ToString();
                            break;
                        case "ImageText":
                            pageData.ImageText = qI["Text"].ToString();
                            break;
                        case "ImageTextEnglish":
                            pageData.ImageTextEnglish = qI["Text"].ToString();
                            break;
                        case "ImageNum":
                            pageData.ImageNum = qI["Text"].ToString();
                            break;
                    }
                }
                // Every question adds a page, even one with no recognised items.
                sCData.PageData.Add(pageData);
            }
            return sCData;
        }

        /// <summary>
        /// Rows go by dataset minus one and columns by page 0 to 2. Rows seven to nine are null, so
        /// lookups for datasets 7, 8 and 9 hit a null row. For example, dataset 2, page 1 gives
        /// Point(145,440).
        /// </summary>
        public static readonly Point[][] textPosition = {
            new[]{new Point(50,40), new Point(260,15), new Point(70,40)},
            new[]{new Point(50,40), new Point(145,440), new Point(180,25)},
            new[]{new Point(40,20), new Point(50,30), new Point(110,60)},
            new[]{new Point(47,35), new Point(415,20), new Point(20,30)},
            new[]{new Point(50,35), new Point(405,35), new Point(43,35)},
            new[]{new Point(50,40), new Point(390,25), new Point(40,37)}, 
            null, null, null, 
            new[]{new Point(50,40), new Point(422,345), new Point(45,65)},
            new[]{new Point(50,40), new Point(55,42), new Point(52,38)}
            };
            
        /// <summary>
        /// Has the same shape and null rows as textPosition. For example, dataset 1, page 1 gives a
        /// width of 500.
        /// </summary>
        public static readonly int[][] textWidth = {
            new[] {325, 500, 325},
            new[] {325, 550, 550},
            new[] {340, 450, 575},
            new[] {340, 350, 395},
            new[] {320, 320, 325},
            new[] {320, 335, 330},
            null, null, null, 
            new[] {325, 320, 330},
            new[] {325, 320, 325}
            };
         
        /// <summary>
        /// Most heights are 200. For example, dataset 2, page 1 gives 150.
        /// </summary>
        public static readonly int[][] textHeight = {
            new[] {200, 150, 200},
            new[] {200, 150,150},
            new[] {200, 200, 150},
            new[] {200, 200,200},
            new[] {200, 200,200},
            new[] {200, 200,200},
            null, null, null,
            new[] {200, 200,200},
            new[] {200, 200,200}
            };
             
        /// <summary>
        /// Each row holds three entries, so page must be 0, 1 or 2. Unlike dataset, page is not
        /// shifted by one.
        /// </summary>
        public static Point GetTextPosition(int dataset, int page)
        {
            return textPosition[dataset-1][page];
        }
        
        /// <summary>
        /// Uses the same indexing and range as GetTextPosition.
        /// </summary>
        public static int GetTextWidth(int dataset, int page)
        {
            return textWidth[dataset-1][page];
        }

        /// <summary>
        /// Uses the same indexing and range as GetTextPosition.
        /// </summary>
        public static int GetTextHeight(int dataset, int page)
        {
            return textHeight[dataset-1][page];
        }   
    }
}
