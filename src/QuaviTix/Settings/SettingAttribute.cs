using System;

namespace QuaviTix.Settings
{
	/// <summary>
	/// This attribute marks the class as a setting.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class SettingAttribute : Attribute
	{ }

	/// <summary>
	/// This attribute marks the property or field as a calculated value, so that it will not be included in serialization for template export.
	/// </summary>
	public class CalculatedSettingAttribute : Attribute
	{ }
}
