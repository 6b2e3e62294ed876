/*
 * Declares assessment item data that adds a location and an item layout rectangle.
 */
using QuaviTix;
using ValneRex.Components.CommonData;

namespace ValneRex.Components
{
    public interface IReviewBlockData : IAssessmentItemData
    {
        Point Location { get; set; }

        Rect ItemLayoutRect { get; set; }
    }
}
