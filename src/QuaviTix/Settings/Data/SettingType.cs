/*
 * Defines the type descriptions used by settings: abstract SettingType, the SimpleType holding
 * name, assembly, enum flag, valid values and classification, and ListType, which adds the type of
 * its stored items. Each description can create a default value instance and deep-copy itself.
 * Classification is published as a data member twice, once as the enum and once as its string
 * form.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuaviTix.Attributes;

namespace QuaviTix.Settings.Data
{
    [DataContract]
    [XmlInclude(typeof (SimpleType))]
    [XmlInclude(typeof (ObjectType))]
    [XmlInclude(typeof (ListType))]
    public abstract class SettingType
    {
        [DataMember]
        public abstract string TypeName { get; set; }

        [DataMember]
        public abstract TypeClassification Classification { get; set; }

        public abstract Value CreateValueInstance();

        public abstract SettingType Copy();
    }

    [DataContract]
    public class SimpleType : SettingType
    {
        private string _assemblyName;
        private string _typeName;
        private bool _isEnum;
        private List<string> _validValues;
        private TypeClassification _classification;

        [DataMember]
        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        [DataMember]
        public override string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        [DataMember]
        public bool IsEnum
        {
            get { return _isEnum; }
            set { _isEnum = value; }
        }

        [DataMember]
        public List<string> ValidValues
        {
            get { return _validValues; }
            set { _validValues = value; }
        }

        [DataMember]
        [DeprecatedSharedCode("Change Classification [DataMember] attribute to [XmlIgnore] to remove direct enum serialization.", "5/19/2014", "13.5.34.17")]
        public override TypeClassification Classification
        {
            get { return _classification; }
            set { _classification = value; }
        }

        [DataMember]
        public string ClassificationStr 
        {
            // The getter yields the enum member's name, and the setter converts the name back
            // through StringToEnumHelper.
            get { return Classification.ToString(); }
            set { Classification = StringToEnumHelper.Convert<TypeClassification>(value); }
        }

        public SimpleType()
        {        
            // The list starts empty, which SimplePropertyValue.OnlyUseSpecificValues reads as no
            // restriction once the list is handed on by PropertyInformation.
            ValidValues = new List<string>();
        }

        public override Value CreateValueInstance()
        {
            // The default value is an empty string that refers back to this description instance,
            // not to a copy.
            return new SimpleValue()
            {
                Type = this,
                Value = string.Empty,
            };
        }

        public override SettingType Copy()
        {
            return CopySimpleType();
        }

        public SimpleType CopySimpleType()
        {
            // A null ValidValues stays null; otherwise the list is copied, so edits to the copy's
            // list do not reach the source.
            return new SimpleType()
            {
                AssemblyName = AssemblyName,
                Classification = Classification,
                IsEnum = IsEnum,
                TypeName = TypeName,
                ValidValues = ValidValues == null ? ValidValues : new List<string>(ValidValues)
            }; 
        }
    }

    /// <summary>
    /// ListType inherits SimpleType.CreateValueInstance, so creating an instance from it yields a
    /// SimpleValue.
    /// </summary>
    public class ListType : SimpleType
    {
        public SettingType StoredType { get; set; }

        public ListType CopyListType()
        {
            // StoredType is deep-copied through its own virtual Copy, so a nested ListType or
            // ObjectType keeps its own kind.
            return new ListType()
            {
                AssemblyName = AssemblyName,
                Classification = Classification,
                IsEnum = IsEnum,
                StoredType = StoredType.Copy(),
                TypeName = TypeName,
                ValidValues = new List<string>(ValidValues)
            };
        }

        /// <summary>
        /// Overriding Copy lets calls through SettingType, such as SimpleValue.CopySimpleValue,
        /// keep the ListType kind.
        /// </summary>
        public override SettingType Copy()
        {
            return CopyListType();
        }
    }
}
