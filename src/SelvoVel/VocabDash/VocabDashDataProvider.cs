/*
 * Reads the question list stored under the key TheList in an IDynamicDataProvider and returns
 * copies of the entries for one dataset; the JSON constructor loads data into the provider first,
 * so GetDatasetData can read it straight away.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.VocabDash
{
    public class VocabDashDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public VocabDashDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public VocabDashDataProvider(string json, IDynamicDataProvider dynamicDataProvider)
            : this(dynamicDataProvider)
        {
            _dynamicDataProvider.LoadJson(json);
        }

        public List<VocabDashQuestion> GetDatasetData(int dataSet)
        {
            var listOfQuestions = new List<VocabDashQuestion>();
            var data = _dynamicDataProvider.Get<List<VocabDashQuestion>>("TheList");
            for (int i = 0; i < data.Count; i++)
            {
                // Dataset is compared as text, so 3 matches "3" but not "03". Each match gets its
                // own copy of WordList, so editing a returned list leaves the source entry's list
                // as it was; no match returns an empty list.
                if (data[i].Dataset == dataSet.ToString())
                {
                    var words = new List<string>{};
                    for (int j = 0; j < data[i].WordList.Count; j++)
                    {
                        words.Add(data[i].WordList[j]);
                    }

                    listOfQuestions.Add(new VocabDashQuestion
                    {
                        WordList = words,
                        Question = data[i].Question,
                        Dataset = data[i].Dataset,
                        Skill = data[i].Skill
                    });
                }
            }
            return listOfQuestions;
        }
    }
}
