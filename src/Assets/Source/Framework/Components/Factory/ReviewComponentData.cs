using System.Collections.Generic;
using ValneRex.Components;
using ValneRex.Components.CommonData;

namespace Assets.Source.Framework.Components.Factory
{
    /// <summary>
    /// The data of a review component: the text formatting, the general block data every block
    /// starts from, and the blocks' own data.
    /// </summary>
    public class ReviewComponentData : IReviewComponentData
    {
        public ITextFormattingData TextFormattingData { get; set; }

        public ITextFormattingData AdditionalTextFormattingData { get; set; }

        public IReviewBlockData GeneralReviewBlockData { get; set; }

        public List<IReviewBlockData> ReviewBlocks { get; set; }
    }
}
