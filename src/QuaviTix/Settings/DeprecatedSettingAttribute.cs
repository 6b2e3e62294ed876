using QuaviTix.Attributes;

namespace QuaviTix.Settings
{
    /// <summary>
    /// Description text that marks a setting as moved to new names.
    /// </summary>
    public class DeprecatedSettingAttribute : DescriptionAttribute
    {
        public const string MigratedDescription = "**SETTING DEPRECATED** Editing this setting here will not do anything. See Lanvania Configuration Manager to alter this setting. New setting name(s): '{0}'";

        /// <summary>
        /// Mark this setting as Deprecated and supply what other settings may be new locations of this setting.
        /// </summary>
        /// <param name="newNames">Other name(s) this setting has moved under.</param>
        public DeprecatedSettingAttribute(params string[] newNames) : base(GetFullDescription(newNames))
        {
        }

        private static string GetFullDescription(params string[] newNames)
        {
            return string.Format(MigratedDescription, string.Join(", ", newNames));
        }
    }
}
