/*
 * Builds a sentence builder component from segment data, a skill name and component settings, the
 * types the sentence builder data factory returns.
 */
using ValneRex.Components.SentenceBuilderComponent;
using System.Collections.Generic;

namespace ValneRex.Factory.SentenceBuilderComponent
{
    public interface ISentenceBuilderComponentFactory
    {
    	ISentenceBuilderComponent Create(List<ISentenceBuilderSegmentData> sentenceBuilderSegments, 
                                                      string skillName, ISentenceBuilderComponentData sentenceBuilderComponentData);
    }
}
