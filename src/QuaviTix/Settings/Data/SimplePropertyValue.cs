/*
 * Holds a setting property with one string value, plus the valid-value list and validators that
 * constrain it. Merge copies only the string from a matching partner into the existing
 * SimpleValue, leaving type, validators and valid values unchanged. ValueEquals compares the two
 * value strings. Copy deep-copies the value, its type, the validators and the valid-value list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix.Logging;
using QuaviTix.Settings.Merge;
using QuaviTix.Settings.Validation;

namespace QuaviTix.Settings.Data
{
    public class SimplePropertyValue : PropertyValue
    {
        private SimpleValue _valueInfo;
        private List<string> _validValues;
        private List<Validation.ValidatorBase> _validators; 

        public override string TypeName
        {
            get 
            {
                return ValueInfo.Type.TypeName;
            }
        }

        public SimpleValue ValueInfo
        {
            get 
            {
                return _valueInfo;
            }
            set { _valueInfo = value; }
        }

        public List<string> ValidValues
        {
            get { return _validValues; }
            set { _validValues = value; }
        }

        public bool OnlyUseSpecificValues
        {
            get
            {
                // This is false for a null or empty list, so only a non-empty list turns on
                // specific-value mode. For example, ["Low", "High"] gives true.
                return ValidValues != null && ValidValues.Count > 0;
            }
        }

        public List<ValidatorBase> Validators
        {
            get { return _validators; }
            set { _validators = value; }
        }

        public SimplePropertyValue()
        {
            // Both lists start empty so OnlyUseSpecificValues is false and Validators can be
            // enumerated without null checks. PropertyInformation.CreateValueInstance replaces
            // them with the lists it holds.
            ValidValues = new List<string>();
            Validators = new List<Validation.ValidatorBase>();
        }

        public override string Value
        {
            get { return ValueInfo.Value; }
        }

        public override bool Merge(PropertyValue valueToMerge, bool onlyMergeReplaceLocal, IPreLogger log = null)
        {
            var asValue = valueToMerge as SimplePropertyValue;
            if (asValue != null)
            {
                if (NormalMerge(asValue, onlyMergeReplaceLocal) || ReplaceOnlyMerge(asValue, onlyMergeReplaceLocal))
                {
                    // The string is written into the existing SimpleValue in place, so anything
                    // holding ValueInfo sees the new string. The partner's type is not taken.
                    ValueInfo.Value = asValue.ValueInfo.Value;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        protected override bool ValueEquals(PropertyValue propertyToCompare)
        {
            var asSimple = propertyToCompare as SimplePropertyValue;
            if (asSimple != null)
            {
                // This is an ordinal string comparison of the two values; two null values count as
                // equal.
                return asSimple.Value == this.Value;
            }
            return false;
        }

        public override PropertyValue Copy()
        {
            // Null lists stay null. Otherwise each validator is copied, and the valid values are
            // copied into a new list.
            return new SimplePropertyValue()
            {
                Behavior = Behavior,
                Description = Description,
                PropertyName = PropertyName,
                Debug = Debug,
                Validators = Validators == null ? Validators : new List<ValidatorBase>(Validators.Select(x => x.Copy())),
                ValidValues = ValidValues == null ? ValidValues : new List<string>(ValidValues),
                ValueInfo = ValueInfo.CopySimpleValue()
            };                
        }
    }
}
