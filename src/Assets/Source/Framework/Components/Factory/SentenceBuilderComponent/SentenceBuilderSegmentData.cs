/*
 * Holds one sentence segment: a shared-options flag, its blanks, its option groups and optional
 * branching entries. SentenceBuilderComponentDataFactory.CreateSegmentData builds it.
 */
using System.Collections.Generic;
using ValneRex.Components.CommonData;
using ValneRex.Components.SentenceBuilderComponent;

namespace Assets.Source.Framework.Components.Factory.SentenceBuilderComponent
{
    public class SentenceBuilderSegmentData: ISentenceBuilderSegmentData
    {
        public SentenceBuilderSegmentData()
        {
        }

        public bool SharedOptions { get; set; }

        public List<ISentenceBuilderBlankData> Blanks { get; set; }
        public List<ISentenceBuilderOptionGroupData> OptionGroups { get; set; }
        /// <summary>
        /// Null when the segment's JSON record has no branching data; otherwise one entry per
        /// record.
        /// </summary>
        public List<ISentenceBuilderBranchingData> BranchingData { get; set; }
    }
}
