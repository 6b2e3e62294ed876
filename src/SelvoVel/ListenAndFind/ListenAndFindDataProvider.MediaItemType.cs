namespace SelvoVel.ListenAndFind
{
    public partial class ListenAndFindDataProvider
    {
        /// <summary>
        /// The QuestionItemType of a Listen and Find question item.
        /// </summary>
        public enum MediaItemType
        {
            Target,
            Answer,
            Distractor,
            HotSpot
        }
    }
}
