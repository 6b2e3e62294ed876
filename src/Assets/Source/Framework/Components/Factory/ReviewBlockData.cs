using Assets.Source.Framework.Components.CommonData;
using QuaviTix;
using ValneRex.Components;

namespace Assets.Source.Framework.Components.Factory
{
    /// <summary>
    /// The data of one review block: an assessment item placed at Location, laying its items out in
    /// ItemLayoutRect.
    /// </summary>
    public class ReviewBlockData : AssessmentItemData, IReviewBlockData
    {
        public Point Location { get; set; }

        public Rect ItemLayoutRect { get; set; }
    }
}
