/*
 * One sentence segment: its blanks, its option groups, branching rules that map chosen options to
 * new groups, and a flag for shared options.
 */
using ValneRex.Components.CommonData;
using System.Collections.Generic;

namespace ValneRex.Components.SentenceBuilderComponent
{
    public interface ISentenceBuilderSegmentData
    {
        bool SharedOptions { get; set; }

        List<ISentenceBuilderBlankData> Blanks { get; set; }

        List<ISentenceBuilderOptionGroupData> OptionGroups { get; set; }

        List<ISentenceBuilderBranchingData> BranchingData { get; set; }
    }
}
