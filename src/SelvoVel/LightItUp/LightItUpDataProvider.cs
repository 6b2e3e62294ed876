/*
 * Reads the "ThePointDatas" list from the dynamic data provider and returns copies of the entries
 * that belong to one dataset. The JSON constructor loads its text into the provider, so
 * GetDatasetData can read from it without a separate load step.
 */
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;
using System.Collections.Generic;

namespace SelvoVel.LightItUp
{
    public class LightItUpDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public LightItUpDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public LightItUpDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        #region Get Dataset

        public List<LightItUpPointData> GetDatasetData(int dataSet)
        {
            List<LightItUpPointData> accessList = new List<LightItUpPointData>();

            List<LightItUpPointData> fullList = _dynamicDataProvider.Get<List<LightItUpPointData>>("ThePointDatas");
            for (int i = 0; i < fullList.Count; i++)
            {
                // Dataset is matched as a string, so dataSet 3 matches "3" but not "03". If
                // nothing matches, an empty list is returned.
                if (fullList[i].Dataset == dataSet.ToString())
                {
                    // Copying into a new list means callers can change the returned PointList
                    // without changing the entries in fullList.
                    List<string> pointdataList = new List<string>();
                    for (int j = 0; j < fullList[i].PointList.Count; j++)
                    {
                        pointdataList.Add(fullList[i].PointList[j]);
                    }
                    LightItUpPointData pointData = new LightItUpPointData
                    {
                        PointList = pointdataList,
                        Dataset = fullList[i].Dataset,
                        Reason = fullList[i].Reason,
                        Skill = fullList[i].Skill
                    };
                    accessList.Add(pointData);
                }
            }
            return accessList;
        }

        #endregion
    }
}
