/*
 * Describes a composite setting type as a list of PropertyInformation entries, on top of the
 * SimpleType fields. CreateValueInstance builds a fresh ObjectValue with one default value per
 * described property. CopyObjectType deep-copies the description, including each property entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace QuaviTix.Settings.Data
{
    public class ObjectType : SimpleType
    {
        public List<PropertyInformation> Properties { get; set; }

        public ObjectType()
        {
            ValidValues = new List<string>();
        }

        public override Value CreateValueInstance()
        {
            // The new value refers back to this instance, not to a copy. Its property order
            // follows Properties, and a null Properties list throws.
            return new ObjectValue()
                {
                    Type = this,
                    PropertyValues = Properties.Select(prop => prop.CreateValueInstance()).ToList()
                };
        }

        public override SettingType Copy()
        {
            return CopyObjectType();
        }

        public ObjectType CopyObjectType()
        {
            return new ObjectType()
            {
                AssemblyName = AssemblyName,
                Classification = Classification,
                IsEnum = IsEnum,
                TypeName = TypeName,
                ValidValues = ValidValues == null ? ValidValues : new List<string>(ValidValues),
                Properties = Properties.Select(x => x.Copy()).ToList()
            };
        }
    }
}
