using System;
using System.Globalization;

namespace QuaviTix.Attributes
{
	/// <summary>
	/// Deprecated shared code attribute. Used to opt-out of checking if Deployment shared code files are out of sync across .NET/C++ projects.
	/// > If file/class is no longer used, the code can be deleted but <b>the file must remain in the project.</b>
	/// > To remove the deprecated attribute from a class, the file must also be updated in the deployment projects that extend .NET and C++ shared files.
	/// </summary>
	/// <remarks>
	/// Apply to struct, enum, class, constructors, methods, properties, fields, events, interfaces, and delegates.
	/// </remarks>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
	public class DeprecatedSharedCodeAttribute : Attribute
	{
		#region Properties

		/// <summary>
		/// Deprecation message.
		/// </summary>
		public string Message { get; private set; }

		/// <summary>
		/// Date the item was deprecated.
		/// </summary>
		public DateTime DateDeprecated { get; private set; }

		/// <summary>
		/// Version Number the item was deprecated in.
		/// </summary>
		public Version SharedCodeVersion { get; private set; }

		#endregion

		#region Constructors

		/// <summary>Use as a marker in the shared code sections to show something is deprecated and can be removed or to track how many devices still use an enum value/string attribute.</summary>
		public DeprecatedSharedCodeAttribute(string message, string dateDepricated, string sharedCodeVersion)
			: this(message, DateTime.Parse(dateDepricated, UsEnglishFormatProvider), new Version(sharedCodeVersion))
		{
		}

		/// <summary>
		/// An empty message or a null version throws ArgumentNullException. Any DateTime is
		/// accepted.
		/// </summary>
		public DeprecatedSharedCodeAttribute(string message, DateTime dateDepricated, Version sharedCodeVersion)
		{
			if (string.IsNullOrEmpty(message))
				throw new ArgumentNullException("message");
			if (sharedCodeVersion == null)
				throw new ArgumentNullException("sharedCodeVersion");

			Message = message;
			DateDeprecated = dateDepricated;
			SharedCodeVersion = sharedCodeVersion;
		}

		#endregion
		/// <summary>
		/// The fixed en-US culture makes month/day/year strings parse the same way on any machine
		/// culture.
		/// </summary>
		private static readonly IFormatProvider UsEnglishFormatProvider = new CultureInfo("en-US");
	}

	/// <summary>
	/// Use this attribute to tell the shared code validation to not
	/// care that code has been added to one project and not the others.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
	public class IgnoreForSharedCodeValidationAttribute : Attribute
	{
		/// <summary>Set for class types or namespace strings. If null, will ignore this item in all shared code checks.</summary>
		public string TargetTypeOrNamespace { get; private set; }

		/// <summary>
		/// With a null target, the item is ignored in all shared code checks.
		/// </summary>
		public IgnoreForSharedCodeValidationAttribute()
		{
		}

		/// <summary>
		/// The target is stored lowercased, so anything compared with it must be lowercased too. A
		/// null argument throws NullReferenceException; use the parameterless constructor instead.
		/// </summary>
		public IgnoreForSharedCodeValidationAttribute(string targetTypeOrNamespace)
		{
			TargetTypeOrNamespace = targetTypeOrNamespace.ToLower();
		}
	}
}
