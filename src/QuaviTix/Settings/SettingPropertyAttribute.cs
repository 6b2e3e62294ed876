using System;

namespace QuaviTix.Settings {
    /// <summary>
    /// One per property; SettingName must be unique within a type or SettingPropertyManager throws.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class SettingPropertyAttribute : Attribute {
        /// <summary>
        /// The name of the setting.  This name will be used to store and retrieve the setting.
        /// </summary>
        public string SettingName { get; private set; }

        public SettingPropertyAttribute(string settingName) {
            SettingName = settingName;
        }
    }
}
