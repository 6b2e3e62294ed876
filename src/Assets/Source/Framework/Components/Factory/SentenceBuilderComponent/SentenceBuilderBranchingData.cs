/*
 * Holds one branching entry as three string ids, filled by
 * SentenceBuilderComponentDataFactory.GetBranchingData from the parsed JSON.
 */
using ValneRex.Components.SentenceBuilderComponent;

namespace Assets.Source.Framework.Components.Factory.SentenceBuilderComponent
{
    public class SentenceBuilderBranchingData: ISentenceBuilderBranchingData
    {
        public SentenceBuilderBranchingData()
        {
        }

        public string SelectedOptionId { get; set; }
        public string BlankId { get; set; }
        public string NewOptionGroupId { get; set; }
    }
}
