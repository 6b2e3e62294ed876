namespace QuaviTix.DynamicDataPOCOs
{
    /// <summary>
    /// Specifies whether a string 
    /// is displayed along with a panel
    /// during a review
    /// </summary>
    public enum DisplayReviewType
    {
        /// <summary>
        /// No display type
        /// </summary>
        None,
        /// <summary>
        /// The correct
        /// </summary>
        Correct,

        /// <summary>
        /// The incorrect
        /// </summary>
        Incorrect,

        /// <summary>
        /// The target identifier
        /// </summary>
        TargetId,
        /// <summary>
        /// All
        /// </summary>
        All
    }
}
