using ValneRex.Components;
using ValneRex.Enum;
using QuaviTix;

namespace ValneRex.Framework
{
    /// <summary>
    /// Options holding levels of progress before completing activity
    /// </summary>
    public class ProgressOptions
    {
        /// <summary>
        /// The type of progress either progress bar or star series or none
        /// </summary>
        public ProgressType ProgressType { get; set; }

        /// <summary>
        /// Location of the progress UI
        /// </summary>
        public Point Location { get; set; }

        /// <summary>
        /// Is the location the center of the UI or the top left corner
        /// </summary>
        public bool CenterProgressComponent { get; set; }

        /// <summary>
        /// Different levels for which the progress bar will be kept. i.e 5 levels, 10 levels, etc
        /// </summary>
        public int CenterAt { get; set; }

        /// <summary>
        /// In the progress bar we indicate the uncompleted progress based on the number of incorrect answers
        /// This variable determines after how many wrong answers the progress bar will be updated
        /// </summary>
        public int QuestionCountForIncorrect { get; set; }
    }
}
