/*
 * Defines the abstract Value root for setting values, and ObjectValue, a composite value whose
 * PropertyValues list is mirrored into a name-to-display-string dictionary on each assignment.
 * CopyObjectValue deep-copies both the type and every property. KnownTypes exposes a fixed array
 * of the concrete setting data and validator types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QuaviTix.Attributes;
using QuaviTix.Settings.Data;
using QuaviTix.Settings.Validation;

namespace QuaviTix.Settings.Data
{
    [XmlInclude(typeof(SimpleValue))]
    [XmlInclude(typeof(ObjectValue))]
    public abstract class Value
    {
        public abstract Value Copy();        
    }

    public class ObjectValue : Value
    {        
        private List<PropertyValue> _propertyValues; 

        public ObjectType Type { get; set; }

        public List<PropertyValue> PropertyValues
        {
            get { return _propertyValues; }
            set
            {
                //Recreate the properties dictionary when propertyValues list is updated
                _propertyValues = value;
                // The dictionary is a snapshot that is rebuilt only when the list itself is
                // assigned, so later edits to the items or the list are not reflected. A null list
                // throws here, and so do duplicate property names.
                Properties = value.ToDictionary(x => x.PropertyName, x => x.Value);
            }
        }

        /// <summary>
        /// The dictionary is derived from PropertyValues, so it is left out of XML serialization.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> Properties { get; private set; }

        public static IEnumerable<Type> KnownTypes
        {
            get { return _knownTypes; }
        }
        
        public int Version { get; set; }

        public string Description { get; set; }

        public override Value Copy()
        {
            return CopyObjectValue();
        }

        public ObjectValue CopyObjectValue()
        {
            // Assigning through the PropertyValues setter also rebuilds the copy's Properties
            // dictionary.
            return new ObjectValue()
            {                                
                Type = Type.CopyObjectType(),
                PropertyValues = PropertyValues.Select(prop => prop.Copy()).ToList(),
                Version = Version,
                Description = Description
            };
        }

        static readonly Type[] _knownTypes = new[] 
        { 
            typeof(SimplePropertyValue), 
            typeof(SimpleType), 
            typeof(SimpleValue), 
            typeof(ObjectPropertyValue), 
            typeof(ObjectType), 
            typeof(ObjectValue), 
            typeof(ListPropertyValue), 
            typeof(ListType),
            typeof(MinValidator),
            typeof(MaxValidator),
            typeof(NotNullOrEmptyValidator),
            typeof(PathValidator)
        };
    }
}
