/*
 * Holds a setting property whose value is an ordered list of Value items, typed by a ListType.
 * Merge takes the incoming list as a whole when either base merge check passes; it does not merge
 * item by item. Both Merge and Copy deep-copy each item through Value.Copy, so the list they
 * produce shares no entries with the source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.Logging;
using QuaviTix.Settings.Merge;

namespace QuaviTix.Settings.Data
{
    public class ListPropertyValue : PropertyValue
    {        
        public override string TypeName
        {
            get
            {
                return Type.TypeName;
            }
        }

        public ListType Type { get; set; }

        public List<Value> Values { get; set; }

        public override string Value
        {
            get
            {
                // Items are joined with ", ": SimpleValue items give their raw string and others
                // give ToString(). For example, simple items a, b and c render as "a, b, c". A
                // null Values list throws here.
                return string.Join(", ", Values.Select(x => x is SimpleValue ? ((SimpleValue)x).Value : x.ToString()).ToArray());
            }
        }

        public override bool Merge(PropertyValue valueToMerge, bool onlyMergeReplaceLocal, IPreLogger log = null)
        {
            var asValue = valueToMerge as ListPropertyValue;
            if (asValue != null)
            {
                // When either check passes, the whole list is replaced by copies, so later edits
                // to the partner's items do not reach this list.
                if (NormalMerge(asValue, onlyMergeReplaceLocal) || ReplaceOnlyMerge(asValue, onlyMergeReplaceLocal))
                {
                    Values = asValue.Values.Select(x => x.Copy()).ToList();
                    return true;
                }
            }
            // Partners that are not lists, including null, are never merged.
            return false;
        }

        protected override bool ValueEquals(PropertyValue propertyToCompare)
        {
            return false;
        }

        public override PropertyValue Copy()
        {
            return new ListPropertyValue()
                {
                    Behavior = Behavior,
                    Debug = Debug,
                    Description = Description,
                    PropertyName = PropertyName,
                    Type = Type.CopyListType(),
                    Values = Values.Select(x=>x.Copy()).ToList()
                };
        }
    }
}
