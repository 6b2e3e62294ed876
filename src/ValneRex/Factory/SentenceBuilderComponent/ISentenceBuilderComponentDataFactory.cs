/*
 * Parses JSON into sentence builder settings or into a list of segment data.
 */
using ValneRex.Components.SentenceBuilderComponent;
using System.Collections.Generic;

namespace ValneRex.Factory.SentenceBuilderComponent
{
    public interface ISentenceBuilderComponentDataFactory
    {
    	ISentenceBuilderComponentData Create(string json);
        List<ISentenceBuilderSegmentData> CreateSegmentData(string json);
    }
}
