/*
 * Merges two ObjectValues property by property, and compares two objects field by field. Merge and
 * MergeBehaviors walk the original's properties, find the partner property with the same name, and
 * delegate to that property's own Merge or MergeBehavior. Each change is logged as a debug line
 * when a logger is given. DetailedCompare reflects over public fields and returns one Variance per
 * field whose values differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaviTix.Logging;
using QuaviTix.Settings.Data;

namespace QuaviTix.Settings.Merge
{
    public static class ObjectValueMergeExtensions
    {
        public static bool Merge(this ObjectValue originalValue, ObjectValue valueToMerge, bool onlyMergeReplaceLocal = false, IPreLogger log = null)
        {
            // A null partner means there is nothing to merge, so no property changes.
            if (valueToMerge == null)
            {
                return false;
            }

            bool changed = false;
            // Only the first partner property with a matching name is used. Partner properties
            // with no match in the original are ignored.
            foreach (PropertyValue origProperty in originalValue.PropertyValues)
            {
                var testProperty = origProperty;
                //Match test Value from merge partner by name
                var mergeProperty = valueToMerge.PropertyValues.FirstOrDefault(x => x.PropertyName == testProperty.PropertyName);
                if (mergeProperty == null)
                    continue; //If not merge partner is found, skip merge for now.
                // The display string is captured before merging because Merge may replace or
                // overwrite the value, and the log line shows both the old and the new value.
                var oldValue = origProperty.Value;
                // The logger is not passed on, so nested ObjectPropertyValue merges write no debug
                // lines of their own.
                if (origProperty.Merge(mergeProperty, onlyMergeReplaceLocal))
                {
                    changed = true;
                    if (log != null)
                    {
                        log.LogDebug("Original value for setting property '{0}' changed from '{1}' to '{2}'", origProperty.PropertyName, oldValue, origProperty.Value);
                    }
                }
            }
            // The result is true if at least one property changed.
            return changed;
        }

        public static bool MergeBehaviors(this ObjectValue originalValue, ObjectValue valueToMerge, IPreLogger log = null)
        {
            if (valueToMerge == null)
            {
                return false;
            }
            bool changed = false;
            foreach (PropertyValue origProperty in originalValue.PropertyValues)
            {
                var testProperty = origProperty;
                //Match test Value from merge partner by name
                var mergeProperty = valueToMerge.PropertyValues.FirstOrDefault(x => x.PropertyName == testProperty.PropertyName);
                if (mergeProperty == null)
                    continue; //If not merge partner is found, skip merge for now.
                // The behavior is captured before the merge so the log line can show both the old
                // and the new behavior.
                var oldValue = origProperty.Behavior;
                if (origProperty.MergeBehavior(mergeProperty))
                {
                    changed = true;
                    if (log != null)
                    {
                        log.LogDebug("Behavior on setting property '{0}' changed from '{1}' to '{2}'", origProperty.PropertyName, oldValue, origProperty.Behavior);
                    }
                }
            }
            return changed;
        }

        public static List<Variance> DetailedCompare<T>(this T val1, T val2)
        {
            // Uses the runtime type of val1 and its public fields only; properties are not
            // inspected. A null val1 throws.
            FieldInfo[] f = val1.GetType().GetFields();
            // object.Equals treats two nulls as equal and otherwise uses the values' own Equals.
            // Reference-type fields without value equality therefore count as different unless
            // they are the same instance.
            return f.Select(field => new Variance
                          {
                              Prop = field.Name,
                              ValA = field.GetValue(val1),
                              ValB = field.GetValue(val2),
                              Obj = field
                          }
            ).Where(v => !object.Equals(v.ValA, v.ValB)).ToList();
        }
    }

    /// <summary>
    /// Records one differing field: its name, the two values, and the FieldInfo in Obj.
    /// </summary>
    public class Variance
    {
        public string Prop { get; set; }
        public object ValA { get; set; }
        public object ValB { get; set; }
        public object Obj { get; set; }

        public override string ToString()
        {
            // For example, an int field Count holding 1 and 2 renders as "Int32 Count.Count : 1 =>
            // 2", because the FieldInfo prints as its type and name.
            return Obj + "." + Prop + " : " + ValA + " => " + ValB ;
        }

    }
}
