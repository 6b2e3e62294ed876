/*
 * Plain data for one segment, holding its blanks, option groups and branching records plus a
 * shared-options flag; every list starts null.
 */
using System.Collections.Generic;
using QuaviTix;

namespace Assets.Source.Framework.Components.Implementation.SentenceBuilderComponent
{
    public class SentenceBuilderSegmentPOCO
    {

        public SentenceBuilderSegmentPOCO()
        {
        }

        public bool SharedOptions { get; set; }

        public List<SentenceBuilderBlankPOCO> Blanks { get; set; }

        public List<SentenceBuilderOptionGroupPOCO> OptionGroups { get; set; }

        public List<SentenceBuilderBranchingPOCO> BranchingData { get; set; }

    }
}
