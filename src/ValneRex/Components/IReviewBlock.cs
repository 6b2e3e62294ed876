/*
 * Declares an assessment item that holds other assessment items within a settable layout
 * rectangle.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Components.CommonData;
using ValneRex.Sprites;

namespace ValneRex.Components
{
    public interface IReviewBlock : IAssessmentItem
    {
        Rect LayoutRect { get; set; }
        List<IAssessmentItem> AssessmentItems { get; set; }
    }
}
