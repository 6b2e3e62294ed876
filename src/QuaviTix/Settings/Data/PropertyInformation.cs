/*
 * Describes one property of a composite setting type: its name, its SettingType, its validators
 * and a description. CreateValueInstance turns this description into a matching PropertyValue,
 * choosing the object or simple form from the runtime type. Copy deep-copies the description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QuaviTix.Settings.Validation;

namespace QuaviTix.Settings.Data
{
    public class PropertyInformation
    {
        private string _propertyName;
        private SettingType _propType;
        private List<ValidatorBase> _validators;
        private string _description; 

        public string PropertyName
        {
            get { return _propertyName; }
            set { _propertyName = value; }
        }

        public SettingType PropertyType
        {
            get { return _propType; }
            set { _propType = value; }
        }

        public List<ValidatorBase> Validators
        {
            get { return _validators; }
            set { _validators = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public PropertyValue CreateValueInstance()
        {
            // ObjectType derives from SimpleType, so this test must come before the SimpleType
            // one. Reversing the order would give composite properties a SimplePropertyValue.
            if (PropertyType is ObjectType)
            {
                return new ObjectPropertyValue()
                {
                    PropertyName = PropertyName,
                    ValueInfo = PropertyType.CreateValueInstance() as ObjectValue
                };
            }
            var pType = PropertyType as SimpleType;
            if (pType != null)
            {
                // The valid-value and validator lists are shared with the type and this
                // description, not copied. A ListType also ends up here because it derives from
                // SimpleType.
                return new SimplePropertyValue()
                {
                    PropertyName = PropertyName,
                    ValueInfo = PropertyType.CreateValueInstance() as SimpleValue,
                    ValidValues = pType.ValidValues,
                    Validators = Validators
                };
            }
            // This is reached only for a SettingType that is not a SimpleType. A null PropertyType
            // reaches this line as well and throws NullReferenceException on TypeName.
            throw new InvalidOperationException(string.Format("Unable to create value for type '{0}'", PropertyType.TypeName));
        }

        public PropertyInformation Copy()
        {
            // Each validator is copied through its own Copy. A null Validators list or a null
            // PropertyType throws here.
            return new PropertyInformation()
            {
                Description = Description,
                PropertyName = PropertyName,
                PropertyType = PropertyType.Copy(),
                Validators = Validators.Select(x => x.Copy()).ToList()
            };
        }
    }
}
