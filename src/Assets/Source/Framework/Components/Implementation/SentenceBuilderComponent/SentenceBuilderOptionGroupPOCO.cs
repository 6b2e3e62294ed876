/*
 * Plain data for one option group: its id, the blank ids it applies to, its options and a
 * location; both lists start null.
 */
using System.Collections.Generic;
using Assets.Source.Framework.Components.CommonData;
using QuaviTix;

namespace Assets.Source.Framework.Components.Implementation.SentenceBuilderComponent
{
    public class SentenceBuilderOptionGroupPOCO
    {
        public SentenceBuilderOptionGroupPOCO()
        {
        }

        public string Id { get; set; }

        public List<string> BlankIds { get; set; }

        public List<SentenceBuilderOptionPOCO> Options { get; set; }

        public Point Location { get; set; }
    }

}
