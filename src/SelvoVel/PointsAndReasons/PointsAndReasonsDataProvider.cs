/*
 * Gives the reasoning sets for one dataset by reading the "ReasoningSets" list from the dynamic
 * data provider. It filters that list on the Dataset field. One constructor only keeps the
 * provider, while the other also loads a JSON string into it first.
 */
using System.Collections.Generic;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Framework;

namespace SelvoVel.PointsAndReasons
{
    public class PointsAndReasonsDataProvider
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public PointsAndReasonsDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        public PointsAndReasonsDataProvider(string json, IDynamicDataProvider dynamicDataProvider) : this (dynamicDataProvider)
        {
            // The JSON is loaded before any Get call, so GetDatasetData reads the data that was
            // just loaded.
            _dynamicDataProvider.LoadJson(json);
        }

        public List<PointsAndReasonsSet> GetDatasetData(int dataSet)
        {
            var dataset = new PointsAndReasonsDatasetData { ReasoningSets = new List<PointsAndReasonsSet>() };
            var reasoningSets = _dynamicDataProvider.Get<List<PointsAndReasonsSet>>("ReasoningSets");
           

            for (int i = 0; i < reasoningSets.Count; i++)
            {
                // The Dataset value is matched as a string, so dataSet 3 matches only "3". If
                // nothing matches, the result is an empty list.
                if (reasoningSets[i].Dataset == dataSet.ToString())
                {
                    // Each match gets a new answer list, so adding or removing answers in the
                    // result leaves the provider's list unchanged; the strings themselves are
                    // shared.
                    var answerList = new List<string>();

                    for (int j = 0; j < reasoningSets[i].AnswerList.Count; j++)
                    {
                        answerList.Add(reasoningSets[i].AnswerList[j]);
                    }

                    // Copies every listed field into a new set, and matches keep their source
                    // order.
                    dataset.ReasoningSets.Add(new PointsAndReasonsSet()
                    {
                        AnswerList = answerList,
                        PlayIntro = reasoningSets[i].PlayIntro,
                        Dataset = reasoningSets[i].Dataset,
                        Paragraph = reasoningSets[i].Paragraph,
                        Point = reasoningSets[i].Point,
                        Skill = reasoningSets[i].Skill
                    });
                }
            }

            return dataset.ReasoningSets;
        }
    }
}
