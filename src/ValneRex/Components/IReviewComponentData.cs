using System.Collections.Generic;


namespace ValneRex.Components
{
	/// <summary>
	/// Groups the formatting and blocks that make up one review; the general block is shared by
	/// every entry in ReviewBlocks.
	/// </summary>
	public interface IReviewComponentData
    {
        /// <summary>
        /// Describes formatting for everything but name text
        /// </summary>
        CommonData.ITextFormattingData TextFormattingData { get; set; }

        /// <summary>
        /// Describes formatting for name text
        /// </summary>
        CommonData.ITextFormattingData AdditionalTextFormattingData { get; set; }

        /// <summary>
        /// This part of the data will appear for every review block
        /// </summary>
        IReviewBlockData GeneralReviewBlockData { get; set; }

        /// <summary>
        /// These parts of the review will appear in the order listed here
        /// </summary>
        List<IReviewBlockData> ReviewBlocks { get; set; }
    }
}
