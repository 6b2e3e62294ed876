using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using QuaviTix.Settings.Data;

namespace QuaviTix.Settings {
    /// <summary>
    /// Manages setting attribute mapping for properties.
    /// </summary>
    public class SettingPropertyManager {
        private readonly object _managedObject;
        private readonly Dictionary<string, PropertyInfo> _settingPropertyLookup;
        /// <summary>
        /// Used as a set of setting names (key and value are equal); only SetValue adds entries,
        /// and construction adds none.
        /// </summary>
        private readonly Dictionary<string, string> _initializedSettings;
        private readonly Dictionary<string, string> _propertyNameToSettingNameLookup;

        /// <summary>
        /// The number of setting properties contained within the object.
        /// </summary>
        public int PropertyCount {
            get { return _settingPropertyLookup.Count; }
        }

        /// <summary>
        /// Creates a new instance of SettingPropertyManager.
        /// </summary>
        /// <param name="managedObject">The object to manage settings for.</param>
        public SettingPropertyManager(object managedObject) {
            _settingPropertyLookup = new Dictionary<string, PropertyInfo>();
            _propertyNameToSettingNameLookup = new Dictionary<string, string>();
            _initializedSettings = new Dictionary<string, string>();
            
            // A null managedObject throws here, before any lookup is built.
            var type = managedObject.GetType();
            GetSettingProperties(type);
            _managedObject = managedObject;
        }

        /// <summary>
        /// Retrieves the setting properties stored within an objectType.
        /// </summary>
        /// <param name="objectType">The type to retrieve properties from.</param>
        /// <exception cref="System.ArgumentException">Thrown if the objectType contains
        /// more than one property with the same name.</exception>
        private void GetSettingProperties(Type objectType) {
            // Only public properties are found; a non-public property carrying the attribute is
            // ignored.
            var properties = objectType.GetProperties();
            foreach(PropertyInfo info in properties) {
                string settingName;
                if(IsSettingProperty(info, out settingName)) {
                    // Two properties mapped to one setting name make construction fail, so every
                    // name resolves to exactly one property.
                    if(_settingPropertyLookup.ContainsKey(settingName)) {
                        throw new ArgumentException(string.Format("There is more than one property with the setting name '{0}'", settingName));
                    }
                    
                    _settingPropertyLookup.Add(settingName, info);
                    _propertyNameToSettingNameLookup.Add(info.Name, settingName);
                }
            }
        }

        /// <summary>
        /// Determines if a property is a setting.
        /// </summary>
        /// <param name="property">The property to check.</param>
        /// <param name="settingName">Set to the name of the setting.</param>
        /// <returns>true if a settings property; otherwise, false.</returns>
        private static bool IsSettingProperty(PropertyInfo property, out string settingName) {
            // Inherited attributes count too; AllowMultiple is false, so First() sees the only
            // one.
            var settingProperties = property.GetCustomAttributes(typeof(SettingPropertyAttribute), true).OfType<SettingPropertyAttribute>();
            if(settingProperties != null && settingProperties.Count() > 0) {
                settingName = settingProperties.First().SettingName;
                return true;
            }

            settingName = null;
            return false;
        }

        /// <summary>
        /// Gets the property value attached to a setting.
        /// </summary>
        /// <param name="settingName">The name of the setting to retrieve.</param>
        /// <returns>The value stored in the object.</returns>
        public object GetValue(string settingName) {
            // Unknown setting names throw KeyNotFoundException from the dictionary indexer, as in
            // the other lookups; call SettingExists first when unsure.
            return _settingPropertyLookup[settingName].GetValue(_managedObject, null);
        }

        /// <summary>
        /// Sets a property value attached to a setting.
        /// </summary>
        /// <param name="settingName">The name of the setting to set the value of.</param>
        /// <param name="value">The value to set.</param>
        public void SetValue(string settingName, object value) {
            _settingPropertyLookup[settingName].SetValue(_managedObject, value, null);
            // Recorded only after the setter returns, so a setter that throws leaves the setting
            // unmarked.
            _initializedSettings[settingName] = settingName;
        }

        /// <summary>
        /// Converts the stored value to the property's declared type, then goes through the other
        /// overload so the setting is marked as initialized.
        /// </summary>
        public void SetValue(string settingName, ObjectValue value) {
            object objValue = SerializerWithLog.Deserialize(_settingPropertyLookup[settingName].PropertyType, value, null);
            SetValue(settingName, objValue);
        }

        /// <summary>
        /// Gets the properties name attached to a setting.
        /// </summary>
        /// <param name="settingName">The name of the setting.</param>
        /// <returns>The name of the property.</returns>
        public string GetPropertyName(string settingName) {
            return _settingPropertyLookup[settingName].Name;
        }

        /// <summary>
        /// Reverse of the setting-name lookup; only properties carrying SettingPropertyAttribute
        /// are present.
        /// </summary>
        public string GetSettingName(string propertyName) {
            return _propertyNameToSettingNameLookup[propertyName];
        }

        /// <summary>
        /// Determines if a setting exists.
        /// </summary>
        /// <param name="settingName">The setting to find.</param>
        /// <returns>true if the setting exists; otherwise, false.</returns>
        public bool SettingExists(string settingName) {
            return _settingPropertyLookup.ContainsKey(settingName);
        }

        /// <summary>
        /// Retrieves the type of the property attached to a setting.
        /// </summary>
        /// <param name="settingName">The setting to get the type for.</param>
        /// <returns>The type of the property attached to the setting.</returns>
        public Type GetPropertyType(string settingName) {
            return _settingPropertyLookup[settingName].PropertyType;
        }

        public IEnumerable<string> GetInitializedSettingNames() {
            // Returns a copy, so callers may keep iterating while SetValue adds names.
            return _initializedSettings.Keys.ToList();
        }
    }
}
