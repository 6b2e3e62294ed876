/*
 * Holds one option group as an id, the blank ids it belongs to, its options and a location.
 * SentenceBuilderComponentDataFactory.GetOptionGroups fills it in.
 */
using System.Collections.Generic;
using QuaviTix;
using ValneRex.Components.CommonData;
using ValneRex.Components.SentenceBuilderComponent;

namespace Assets.Source.Framework.Components.Factory.SentenceBuilderComponent
{
    public class SentenceBuilderOptionGroupData: ISentenceBuilderOptionGroupData
    {
        public SentenceBuilderOptionGroupData()
        {
        }

        public string Id { get; set; }
        /// <summary>
        /// The list from the loaded JSON record is assigned directly, not copied.
        /// </summary>
        public List<string> BlankIds { get; set; }
        public List<ISentenceBuilderOptionData> Options { get; set; }
        public Point Location { get; set; }
    }
}
