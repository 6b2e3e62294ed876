/*
 * Wraps an ObjectValue, a nested set of named property values, as one setting property, and takes
 * its type name and display string from that value. Merge either replaces the whole nested value
 * with a deep copy, or falls back to merging the nested properties through the ObjectValue.Merge
 * extension. In the fallback, a partial update reaches the matching child properties by name.
 */
using QuaviTix.Logging;
using QuaviTix.Settings.Merge;

namespace QuaviTix.Settings.Data
{
    public class ObjectPropertyValue : PropertyValue
    {
        private ObjectValue _valueInfo;

        public override string TypeName
        {
            get { return ValueInfo.Type.TypeName; }
        }

        public ObjectValue ValueInfo
        {
            get { return _valueInfo; }
            set { _valueInfo = value; }
        }

        public override string Value
        {
            get { return ValueInfo.ToString(); }
        }

        public override bool Merge(PropertyValue valueToMerge, bool onlyMergeReplaceLocal, IPreLogger log = null)
        {
            var asValue = valueToMerge as ObjectPropertyValue;
            if (asValue != null)
            {
                if (NormalMerge(asValue, onlyMergeReplaceLocal) ||
                    ReplaceOnlyMerge(asValue, onlyMergeReplaceLocal))
                {
                    ValueInfo = asValue.ValueInfo.CopyObjectValue();
                    return true;
                }

                // This is the fallback when neither base check passes: child properties are merged
                // one by one, and the result is true if any child changed.
                return ValueInfo.Merge(asValue.ValueInfo, onlyMergeReplaceLocal, log);
            }
            // A partner of another property kind gives false.
            return false;
        }

        protected override bool ValueEquals(PropertyValue propertyToCompare)
        {
            return false;
        }

        public override PropertyValue Copy()
        {
            return new ObjectPropertyValue()
            {
                Behavior = Behavior,
                Description = Description,
                PropertyName = PropertyName,
                Debug = Debug,
                ValueInfo = ValueInfo.CopyObjectValue()
            };
        }
    }
}
