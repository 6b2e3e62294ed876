/*
 * Builds a typed dataset object, with its list of pages, from one dataset's entries in a dynamic
 * data provider. The JSON constructor loads data into the provider before any read, and
 * GetDatasetData then reads from it. GetNumPages does not use the provider; it returns a page
 * count from a fixed set of cases.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.OrdenandoLaLectura
{
    public class OrdenandoLaLecturaDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public OrdenandoLaLecturaDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public OrdenandoLaLecturaDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            // The chained constructor has already stored the provider in the field, so LoadJson
            // can run on it here.
            _dynamicDataProvider.LoadJson(json);
        }

        public OrdenandoLaLecturaDatasetData GetDatasetData(int dataset)
        {
            var datasetJson = _dynamicDataProvider.GetDatasetJson(dataset);
            var result = new OrdenandoLaLecturaDatasetData
            {
                DatasetNum = System.Convert.ToInt32(datasetJson["DatasetNum"]),
                BookType = (string)datasetJson["BookType"],
                FollowedByMultipleChoice = System.Convert.ToBoolean(datasetJson["FollowedByMultipleChoice"]),
                SkillName = (string)datasetJson["SkillName"],
                Pages = new List<OrdenandoLaLecturaPageData>()
            };
            // Pages are added in the order the provider lists them; Position is copied as given
            // and is not used to sort them.
            var pageDatas = _dynamicDataProvider.ToArrayOfDictionaries(datasetJson["Pages"]).ToList();
            foreach(var p in pageDatas)
            {
                var next = new OrdenandoLaLecturaPageData
                {
                    Audio = (string)p["Audio"],
                    Position = System.Convert.ToInt32(p["Position"])
                };
                result.Pages.Add(next);
            }
            return result;
        }

        public int GetNumPages(int datasetNum)
        {
            // Any dataset other than 1 or 10 gets 6 pages; for example, 5 returns 6, 1 returns 11
            // and 10 returns 12.
            int i = 6;
            switch (datasetNum)
            {
                case 1:
                    i = 11;
                    break;
                case 10:
                    i = 12;
                    break;
            }
            return i;
        }
    }
}
