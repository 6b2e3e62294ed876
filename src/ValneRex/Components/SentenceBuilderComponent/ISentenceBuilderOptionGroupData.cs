/*
 * One group of selectable options, identified by id, tied to blanks through their ids and placed
 * at a screen point.
 */
using QuaviTix;
using ValneRex.Components.CommonData;
using System.Collections.Generic;

namespace ValneRex.Components.SentenceBuilderComponent
{
    public interface ISentenceBuilderOptionGroupData
    {
        string Id { get; set; }

        List<string> BlankIds { get; set; }

        List<ISentenceBuilderOptionData> Options { get; set; }

        Point Location { get; set; }
    }
}
