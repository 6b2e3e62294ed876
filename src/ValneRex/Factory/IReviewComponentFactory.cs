/*
 * Creates a review component from its settings, lists of assessment items keyed by string and
 * review texts keyed by string.
 */
using ValneRex.Components;
using ValneRex.Components.CommonData;
using System.Collections.Generic;

namespace ValneRex.Factory
{
    public interface IReviewComponentFactory
    {
        IReviewComponent Create(IReviewComponentData reviewComponentData, Dictionary<string, List<IAssessmentItem>> reviewDictionary, Dictionary<string, string> reviewTextDictionary);
    }
}
