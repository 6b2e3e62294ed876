/*
 * Converts objects whose class carries SettingAttribute to and from the ObjectValue tree of the
 * settings data model, recording type schemas, descriptions, validators and merge behavior
 * alongside the values. Serialize picks members with GetMembers, sorts each by
 * GetTypeClassification, and recurses into nested settings and lists. Deserialize and
 * DeserializeObject build a fresh instance and set only the members named in the stored data, so
 * members absent from it keep their defaults. MemberAccessor lets fields and properties be read,
 * written and inspected through one interface. Members marked ExternalStore are left out of the
 * main tree and handled by the Load, Remove and Store external value methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using QuaviTix.Logging;
using QuaviTix.Settings.Data;
using QuaviTix.Settings.Validation;
using QuaviTix.Util;

namespace QuaviTix.Settings
{
	public static class SerializerWithLog
	{
		/// <summary>
		/// Wraps a field or property so serialization and population code can read, write and
		/// inspect attributes without caring which one it is; subclasses supply only GetValue and
		/// SetValue.
		/// </summary>
		private abstract class MemberAccessor
		{
			private readonly MemberInfo _memberInfo;

			public abstract object GetValue(object target);
			public abstract void SetValue(object objectToPopulate, object value);

			public Type Type { get; private set; }
			public string Name { get; private set; }

			/// <summary>
			/// The keep-local attribute is checked first, so a member carrying both behavior
			/// attributes reports UseRemoteKeepLocal; a member with neither falls back to
			/// UseRemote.
			/// </summary>
			public PropertyBehavior Behavior
			{
				get
				{
					if (_memberInfo.GetCustomAttributes(typeof(UseRemoteKeepLocalAttribute), true).Any())
						return PropertyBehavior.UseRemoteKeepLocal;
					
					if (_memberInfo.GetCustomAttributes(typeof(UseRemoteReplaceLocalAttribute), true).Any())
						return PropertyBehavior.UseRemoteReplaceLocal;

					return PropertyBehavior.UseRemote;
				}
			}

			public bool Debug
			{
				get
				{
					var attribs = _memberInfo.GetCustomAttributes(typeof(DebugAttribute), true);
					return attribs.Count() > 0;
				}
			}

			protected MemberAccessor(Type type, MemberInfo mi)
			{
				Type = type;
				Name = mi.Name;
				_memberInfo = mi;
			}

			public IEnumerable<ValidValuesAttribute> GetValidValueAttribs()
			{
				return _memberInfo.GetCustomAttributes(typeof(ValidValuesAttribute), true).OfType<ValidValuesAttribute>();
			}

			public IEnumerable<IValidationAttribute> GetValidationAttribs()
			{
				return _memberInfo.GetCustomAttributes(typeof(IValidationAttribute), true).OfType<IValidationAttribute>();
			}

			public string GetStringValue(object objectToSerialize)
			{
				var value = GetValue(objectToSerialize);
				// A null value is written as an empty string, so on reading it comes back as an
				// empty string, or goes to the parser for non-string types. Numbers are written in
				// the invariant culture, as the parser reads them.
				return value == null ? String.Empty : Convert.ToString(value, CultureInfo.InvariantCulture);
			}

			/// <summary>
			/// Uses the Text of the first Description attribute; the fallback here has no trailing
			/// period, unlike the type-level fallback in the static GetDescription.
			/// </summary>
			public string GetDescription()
			{
				var descriptAttribs = _memberInfo.GetCustomAttributes(typeof(DescriptionAttribute), true).OfType<DescriptionAttribute>();
				return descriptAttribs.Count() > 0 ? descriptAttribs.First().Text : "No description available";
			}
		}

		/// <summary>
		/// Sets and gets the field directly through reflection.
		/// </summary>
		private class FieldAccessor : MemberAccessor
		{
			private readonly FieldInfo _fieldInfo;

			public FieldAccessor(FieldInfo fieldInfo)
				: base(fieldInfo.FieldType, fieldInfo)
			{
				_fieldInfo = fieldInfo;
			}

			public override object GetValue(object target)
			{
				return _fieldInfo.GetValue(target);
			}

			public override void SetValue(object objectToPopulate, object value)
			{
				_fieldInfo.SetValue(objectToPopulate, value);
			}
		}

		/// <summary>
		/// Passes null index arguments, so only non-indexed properties are supported.
		/// </summary>
		private class PropertyAccessor : MemberAccessor
		{
			private readonly PropertyInfo _propertyInfo;

			public PropertyAccessor(PropertyInfo propertyInfo)
				: base(propertyInfo.PropertyType, propertyInfo)
			{
				_propertyInfo = propertyInfo;
			}

			public override object GetValue(object target)
			{
				return _propertyInfo.GetValue(target, null);
			}

			public override void SetValue(object objectToPopulate, object value)
			{
				_propertyInfo.SetValue(objectToPopulate, value, null);
			}
		}

		/// <summary>
		/// Builds the type schema first, then fills PropertyValues from the live object; passing an
		/// object whose type lacks SettingAttribute throws before any work is done.
		/// </summary>
		public static ObjectValue Serialize(object objectToSerialize)
		{
			var type = objectToSerialize.GetType();
			if (!IsSetting(type))
				throw new ArgumentException("Only types marked with a Setting attribute can be serialized");

			var typeToSerialize = CreateObjectType(type);

			var serializedValue = new ObjectValue
			{
				PropertyValues = new List<PropertyValue>(),
				Type = typeToSerialize,
				Description = GetDescription(type)
			};

			PopulateObjectValue(serializedValue, objectToSerialize);

			return serializedValue;
		}

		public static object Deserialize(Type targetType, ObjectValue serializedData, IPreLogger log = null)
		{
			// Accepts either an exact full-name match or a match on the last dotted segment, so
			// stored "Old.Namespace.Foo" still loads into a type named Foo in any namespace.
			if ((targetType.FullName != serializedData.Type.TypeName) && (targetType.Name != GetNonQualifiedName(serializedData.Type.TypeName)))
			{
				throw new ArgumentException(String.Format("Unable to deserialize data of type {0} to type {1}", serializedData.Type.TypeName, targetType.FullName));
			}

			// The target needs a public parameterless constructor; every member not present in the
			// stored data keeps the value that constructor gives it.
			var deserializedValue = Activator.CreateInstance(targetType);
			PopulateObject(targetType, deserializedValue, serializedData, log);

			return deserializedValue;
		}

		/// <summary>
		/// No logger is passed, so stored members that no longer exist on T are skipped without a
		/// warning.
		/// </summary>
		public static T Deserialize<T>(ObjectValue serializedData)
		{
			return (T) Deserialize(typeof(T), serializedData);
		}

		/// <summary>
		/// Walks the stored values rather than the target's members; the stored value is cast to
		/// the subclass matching the target member's current classification, so a member whose kind
		/// changed since storage makes the cast throw InvalidCastException.
		/// </summary>
		private static void PopulateObject(Type targetType, object objectToPopulate, ObjectValue serializedData, IPreLogger log = null)
		{
			foreach (var property in serializedData.PropertyValues)
			{
				var memberInfo = GetMember(targetType, property, log);

				// A stored name with no matching public property or field is dropped here after
				// GetMember has logged it.
				if (memberInfo == null)
					continue;

				switch (GetTypeClassification(memberInfo.Type))
				{
					case TypeClassification.Simple:
						var simpleProperty = (SimplePropertyValue)property;
						memberInfo.SetValue(objectToPopulate, GetSimpleValue(simpleProperty.ValueInfo));
						break;
					case TypeClassification.Object:
						var objectProperty = (ObjectPropertyValue)property;
						memberInfo.SetValue(objectToPopulate, DeserializeObject(objectProperty.ValueInfo, log));
						break;
					case TypeClassification.List:
						var listProperty = (ListPropertyValue) property;
						memberInfo.SetValue(objectToPopulate, GetListValues(memberInfo.Type, listProperty.Values, log)); //memberInfo.Type comes from the target object at run-time so it is an IList
						break;
				}
			}
		}

		/// <summary>
		/// Strings come back verbatim, enums are parsed by name through Enum.Parse using the stored
		/// assembly and type name, and every other simple type goes to PrimitiveParser.
		/// </summary>
		private static object GetSimpleValue(SimpleValue value)
		{
			if (value.Type.TypeName == typeof(string).FullName)
			{
				return value.Value;
			}

			if (value.Type.IsEnum)
			{
				var enumType = AssemblyUtil.GetType(value.Type.TypeName, value.Type.AssemblyName);
				return Enum.Parse(enumType, value.Value);
			}

			return PrimitiveParser.Parse(value);
		}

		/// <summary>
		/// Creates the list with the member's own runtime list type, then converts each stored item
		/// by its concrete Value subclass; any item that is neither ObjectValue nor SimpleValue
		/// stops the whole load with InvalidOperationException.
		/// </summary>
		private static IList GetListValues(Type listType, List<Value> values, IPreLogger log = null)
		{
			var list = Activator.CreateInstance(listType) as IList;

			foreach (var value in values)
			{
				var objectValue = value as ObjectValue;
				if (objectValue != null)
				{
					list.Add(DeserializeObject(objectValue, log));
				}
				else
				{
					var simpleValue = value as SimpleValue;
					if (simpleValue != null)
					{
						list.Add(GetSimpleValue(simpleValue));
					}
					else
						throw new InvalidOperationException(String.Format("Unsupported list value type: '{0}'", value));
				}
			}

			return list;
		}

		/// <summary>
		/// Resolves the concrete type from the stored type and assembly names, so an item can be a
		/// different setting class than the declared member type.
		/// </summary>
		public static object DeserializeObject(ObjectValue value, IPreLogger log = null)
		{
			object outObj;
			try
			{
				outObj = Activator.CreateInstance(AssemblyUtil.GetType(value.Type.TypeName, value.Type.AssemblyName));

				PopulateObject(outObj.GetType(), outObj, value, null); //All Setting inner classes have default values for properties, so there is no log needed.
			}
			catch (Exception)
			{
				// Any failure in resolving, constructing or populating is logged with this message
				// before being rethrown to the caller.
				if (log != null)
				{
					log.LogError("Unable to find type named {0}.  Setting value is NOT being used", value.Type.TypeName);
				}
				throw;
			}

			return outObj;
		}

		/// <summary>
		/// Members come from the object's runtime type, so a derived instance writes its own extra
		/// members too.
		/// </summary>
		private static void PopulateObjectValue(ObjectValue serializedValue, object objectToSerialize)
		{
			PopulateObjectValue(serializedValue, objectToSerialize, GetMembers(objectToSerialize.GetType()));
		}

		/// <summary>
		/// Properties are written before fields because GetMembers orders them that way, and the
		/// description is read once per member and shared with the created property.
		/// </summary>
		private static void PopulateObjectValue(ObjectValue serializedValue, object objectToSerialize, IEnumerable<MemberAccessor> members)
		{
			foreach (var member in members)
			{
				string description = member.GetDescription();
				switch (GetTypeClassification(member.Type))
				{
					case TypeClassification.Simple:
						CreateSimpleProperty(member, member.GetStringValue(objectToSerialize), serializedValue, description);
						break;
					case TypeClassification.Object:
						CreateObjectProperty(member, member.GetValue(objectToSerialize), serializedValue, description);
						break;
					case TypeClassification.List:
						CreateListProperty(member, member.GetValue(objectToSerialize), serializedValue, description);
						break;
				}
			}
		}

		/// <summary>
		/// Runs the same property-building path as normal serialization, but only over
		/// ExternalStore members, appending them to the existing tree.
		/// </summary>
		private static void PopulateObjectValueWithExternalValues(ObjectValue serializedValue, object objectToSerialize)
		{
			PopulateObjectValue(serializedValue, objectToSerialize, GetExternalMembers(objectToSerialize.GetType()));
		}

		/// <summary>
		/// Along with the string value, records the valid value list, validators, debug flag and
		/// merge behavior so consumers of the tree can check and merge the value.
		/// </summary>
		private static void CreateSimpleProperty(MemberAccessor member, string value, ObjectValue parentValue, string description)
		{
			var val = new SimpleValue
			{
				Type = CreateSimpleType(member.Type),
				Value = value
			}
				;

			parentValue.PropertyValues.Add(new SimplePropertyValue
			{
				PropertyName = member.Name,
				ValueInfo = val,
				ValidValues = GetValidValues(member),
				Validators = GetValidators(member),
				Description = description,
				Debug = member.Debug,
				Behavior = member.Behavior
			});
		}

		/// <summary>
		/// The nested ObjectValue always carries the member's type schema and description, even
		/// when the member itself is null.
		/// </summary>
		private static void CreateObjectProperty(MemberAccessor member, object value, ObjectValue parentValue, string description)
		{
			var objectType = CreateObjectType(member.Type);
			var val = new ObjectValue
			{
				PropertyValues = new List<PropertyValue>(),
				Type = objectType,
				Description = description
			};

			// A null nested object is written with an empty property list; reading it back through
			// DeserializeObject yields a default-constructed instance rather than null.
			if (value != null)
				PopulateObjectValue(val, value);

			parentValue.PropertyValues.Add(new ObjectPropertyValue
			{
				PropertyName = member.Name,
				ValueInfo = val,
				Description = description,
				Debug = member.Debug,
				Behavior = member.Behavior
			});
		}

		private static void CreateListProperty(MemberAccessor member, object value, ObjectValue parentValue, string description)
		{
			// A null list is written as empty, so after a round trip the member holds an empty
			// list instead of null.
			var collection = ((IList) value) ?? new ArrayList();
			var listType = CreateListType(member.Type);

			var result = new ListPropertyValue
			{
				PropertyName = member.Name,
				Type = listType,
				Values = new List<Value>(),
				Description = description,
				Debug = member.Debug,
				Behavior = member.Behavior
			};
			
			// IsValidList only admits simple or setting element types, so these two cases cover
			// every element type that reaches here.
			switch (listType.StoredType.Classification)
			{
				case TypeClassification.Simple:
					foreach (var itemToSerialize in collection)
					{
						// Simple items are stored with ToString in the invariant culture, so each item
						// is read back through GetSimpleValue using the list's shared element type.
						result.Values.Add(new SimpleValue
						{
							Type = listType.StoredType as SimpleType,
							Value = Convert.ToString(itemToSerialize, CultureInfo.InvariantCulture)
						});
					}
					break;
				case TypeClassification.Object:
					// Each item goes through the public Serialize, which uses the item's runtime
					// type and throws if that type lacks SettingAttribute.
					foreach (var itemToSerialize in collection)
					{
						result.Values.Add(Serialize(itemToSerialize));
					}
					break;
			}

			parentValue.PropertyValues.Add(result);
		}

		private static string GetDescription(Type type)
		{
			var descriptAttribs = type.GetCustomAttributes(typeof(DescriptionAttribute), true).OfType<DescriptionAttribute>();
			return descriptAttribs.Count() > 0 ? descriptAttribs.First().Text : "No description available.";
		}

		/// <summary>
		/// Keeps the text after the last dot, so "A.B.Foo" gives "Foo" and a name with no dots is
		/// returned unchanged.
		/// </summary>
		private static string GetNonQualifiedName(string qualifiedName)
		{
			string[] parts = qualifiedName.Split('.');
			return parts[parts.Length - 1];
		}

		/// <summary>
		/// Public properties are tried before fields, so a property wins when both share the stored
		/// name.
		/// </summary>
		private static MemberAccessor GetMember(Type targetType, PropertyValue property, IPreLogger log)
		{
			var propertyInfo = targetType.GetProperty(property.PropertyName);
			if (propertyInfo != null)
				return new PropertyAccessor(propertyInfo);

			var fieldInfo = targetType.GetField(property.PropertyName);
			if (fieldInfo != null)
				return new FieldAccessor(fieldInfo);

			if (log != null)
			{
				log.LogWarn(
					"Unable to find property or field named {0} on type {1}.  Setting value is NOT being returned to caller.",
					property.PropertyName, targetType);
			}
			return null;
		}

		/// <summary>
		/// Persisted members are public instance properties that have a setter and public instance
		/// fields, minus those marked NonPersistent, ExternalStore or CalculatedSetting; the
		/// CalculatedSetting lookup ignores inherited attributes.
		/// </summary>
		private static IEnumerable<MemberAccessor> GetMembers(Type type)
		{
			var members = new List<MemberAccessor>();

			var propertyMembers = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(x => !IsNonPersistent(x) && !IsExternalStored(x) && x.CanWrite && !x.GetCustomAttributes(typeof(CalculatedSettingAttribute), false).Any())
				.Select(x => new PropertyAccessor(x))
				.ToList();
			propertyMembers.ForEach(members.Add);

			var fieldMembers = type.GetFields(BindingFlags.Instance | BindingFlags.Public)
				.Where(x => !IsNonPersistent(x) && !IsExternalStored(x) && !x.GetCustomAttributes(typeof(CalculatedSettingAttribute), false).Any())
				.Select(x => new FieldAccessor(x))
				.ToList();
			fieldMembers.ForEach(members.Add);

			return members;
		}

		/// <summary>
		/// Mirror of GetMembers for ExternalStore members; properties still need a setter and must
		/// not be calculated, while fields need only the ExternalStore attribute.
		/// </summary>
		private static IEnumerable<MemberAccessor> GetExternalMembers(Type type)
		{
			var members = new List<MemberAccessor>();

			var propertyMembers = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
				.Where(x => IsExternalStored(x) && x.CanWrite && !x.GetCustomAttributes(typeof(CalculatedSettingAttribute), false).Any())
				.Select(x => new PropertyAccessor(x))
				.ToList()
				;
			propertyMembers.ForEach(members.Add);

			var fieldMembers = type.GetFields(BindingFlags.Instance | BindingFlags.Public)
				.Where(x => IsExternalStored(x))
				.Select(x => new FieldAccessor(x))
				.ToList()
				;
			fieldMembers.ForEach(members.Add);

			return members;
		}

		/// <summary>
		/// Enums always report their member names, even when a ValidValues attribute is present;
		/// otherwise the first such attribute is used, and null means any value is allowed.
		/// </summary>
		private static List<string> GetValidValues(MemberAccessor member)
		{
			if (member.Type.IsEnum)
			{
				return GetEnumNames(member.Type);
			}

			var validValueAttributes = member.GetValidValueAttribs();
			if (validValueAttributes.Count() > 0)
			{
				return validValueAttributes.First().ValidValues;
			}
			
			return null;
		}

		private static List<ValidatorBase> GetValidators(MemberAccessor member)
		{
			return member.GetValidationAttribs().Select(x => x.GetValidator()).ToList();
		}

		/// <summary>
		/// The checks run in this order, so a type that were both simple and a setting counts as
		/// Simple; types matching none throw, which also stops schema building for that member.
		/// Decimal and DateTime are not primitive, so they take this throwing path.
		/// </summary>
		private static TypeClassification GetTypeClassification(Type type)
		{
			if (IsSimpleType(type))
			{
				return TypeClassification.Simple;
			}

			if (IsSetting(type))
			{
				return TypeClassification.Object;
			}

			if (IsValidList(type))
			{
				return TypeClassification.List;
			}

			throw new ArgumentException(string.Format("Unexpected type: {0}", type));
		}

		/// <summary>
		/// An enum's public static fields are its named constants, so this lists the names that
		/// Enum.Parse accepts back.
		/// </summary>
		private static List<string> GetEnumNames(Type enumType)
		{
			return
				enumType.GetFields(BindingFlags.Static | BindingFlags.Public).Select(fi => fi.Name).ToList();
		}

		/// <summary>
		/// Dispatches to the schema builder for the type's classification and is called recursively
		/// for list element types and member types.
		/// </summary>
		private static SettingType ConvertType(Type originalType)
		{
			switch (GetTypeClassification(originalType))
			{
				case TypeClassification.Simple:
					return CreateSimpleType(originalType);
				case TypeClassification.Object:
					return CreateObjectType(originalType);
				case TypeClassification.List:
					return CreateListType(originalType);
				default:
					throw new ArgumentException("Unexpected type classification");
			}
		}

		/// <summary>
		/// The element schema comes from the first generic argument, so List&lt;int&gt; stores a
		/// SimpleType for Int32 as StoredType.
		/// </summary>
		private static ListType CreateListType(Type originalType)
		{
			return new ListType()
				{
					AssemblyName = originalType.Assembly.FullName,
					TypeName = originalType.FullName,
					StoredType = ConvertType(originalType.GetGenericArguments()[0]),
					Classification = TypeClassification.List
				}
			;
		}

		/// <summary>
		/// Builds a schema entry for each member GetMembers selects, recursing through ConvertType
		/// into nested settings and list element types.
		/// </summary>
		internal static ObjectType CreateObjectType(Type originalType)
		{
			var type = new ObjectType ()
				{
					AssemblyName = originalType.Assembly.FullName,
					TypeName = originalType.FullName,
					Classification = TypeClassification.Object,
					Properties = new List<PropertyInformation>()
				}
			;

			foreach (var member in GetMembers(originalType))
			{
				type.Properties.Add(new PropertyInformation ()
					{
						PropertyName = member.Name,
						PropertyType = ConvertType(member.Type),
						Validators = GetValidators(member),
						Description = member.GetDescription()
					}
				);
			}

			return type;
		}

		/// <summary>
		/// Enum types also carry their member names as ValidValues so the schema alone is enough to
		/// offer choices.
		/// </summary>
		private static SimpleType CreateSimpleType(Type type)
		{
			var result = new SimpleType
				{
					AssemblyName = type.Assembly.FullName,
					TypeName = type.FullName,
					Classification = TypeClassification.Simple,
					IsEnum = type.IsEnum
				};

			if (result.IsEnum)
			{
				result.ValidValues = GetEnumNames(type);
			}

			return result;
		}

		/// <summary>
		/// Returns null instead of throwing when the type cannot be resolved or constructed, which
		/// turns the external value methods into no-ops.
		/// </summary>
		private static object GetObjectWithExternalValues(ObjectValue value)
		{
			object objectWithExternalMembers;
			try
			{
				var valueType = GetValueType(value);
				objectWithExternalMembers = Activator.CreateInstance(valueType);
			} catch (Exception)
			{
				objectWithExternalMembers = null;
			}
			return objectWithExternalMembers;
		}

		private static Type GetValueType(ObjectValue value)
		{
			return AssemblyUtil.GetType(value.Type.TypeName, AssemblyNameUtility.GetName(value.Type.AssemblyName));
		}

		/// <summary>
		/// Adds the ExternalStore members to the tree using their values from a newly constructed
		/// instance, that is, the defaults its constructor sets.
		/// </summary>
		public static void LoadExternalValues(ObjectValue value)
		{
			var objectWithExternalMembers = GetObjectWithExternalValues(value);
			if (objectWithExternalMembers == null)
			{
				return;
			}

			PopulateObjectValueWithExternalValues(value, objectWithExternalMembers);
		}

		/// <summary>
		/// Drops every stored property whose name matches an ExternalStore member of the resolved
		/// type and replaces PropertyValues with the filtered list.
		/// </summary>
		public static void RemoveExternalValues(ObjectValue value)
		{
			var externalMemberNames = GetExternalMembers(GetValueType(value)).Select(x => x.Name).ToList();
			value.PropertyValues = value.PropertyValues.Where(p => !externalMemberNames.Contains(p.PropertyName)).ToList();
		}

		/// <summary>
		/// Copies the stored values onto a new instance of the resolved type, with no logger, so
		/// unknown names are skipped silently.
		/// </summary>
		public static void StoreExternalValues(ObjectValue value)
		{
			var objectWithExternalMembers = GetObjectWithExternalValues(value);
			if (objectWithExternalMembers == null)
			{
				return;
			}

			PopulateObject(GetValueType(value), objectWithExternalMembers, value);
		}

		/// <summary>
		/// Accepts a generic type whose generic definition implements non-generic IList and whose
		/// single type argument is a setting or simple type; List&lt;int&gt; passes, while
		/// Nullable&lt;int&gt; fails because it is not a list.
		/// </summary>
		public static bool IsValidList(Type type)
		{
			if (type.IsGenericType)
			{
				if (type.GetGenericTypeDefinition().GetInterfaces().Any(t => t == typeof(IList)))
				{
					if (type.GetGenericArguments().Length == 1 && (IsSetting(type.GetGenericArguments()[0]) || IsSimpleType(type.GetGenericArguments()[0])))
					{
						return true; //We are a potentially valid list
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Only these kinds are written as one string per value; everything else must be a setting
		/// or a valid list.
		/// </summary>
		public static bool IsSimpleType(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(String) || type == typeof(TimeSpan);
		}

		/// <summary>
		/// The lookup includes inherited attributes, so subclasses of a setting class also count as
		/// settings.
		/// </summary>
		public static bool IsSetting(Type type)
		{
			return type.GetCustomAttributes(typeof(SettingAttribute), true).Length > 0;
		}

		public static bool IsNonPersistent(MemberInfo member)
		{
			return member.GetCustomAttributes(typeof(NonPersistentAttribute), true).Count() > 0;
		}

		public static bool IsExternalStored(MemberInfo member)
		{
			return member.GetCustomAttributes(typeof(ExternalStoreAttribute), true).Count() > 0;
		}
	}
}
