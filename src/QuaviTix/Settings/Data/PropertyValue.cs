using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuaviTix.Attributes;
using QuaviTix.Logging;

namespace QuaviTix.Settings.Data
{
	/// <summary>
	/// Known types let both serializers accept the three concrete subclasses wherever PropertyValue
	/// is declared.
	/// </summary>
	[KnownType(typeof(ObjectPropertyValue))]
	[KnownType(typeof(SimplePropertyValue))]
	[KnownType(typeof(ListPropertyValue))]
	[XmlInclude(typeof(SimplePropertyValue))]
	[XmlInclude(typeof(ListPropertyValue))]
	[XmlInclude(typeof(ObjectPropertyValue))]
	[DataContract]
	public abstract class PropertyValue
	{
		#region Abstract Properties

        public abstract string TypeName { get; }
        public abstract string Value { get; }

        /// <summary>
        /// When onlyMergeReplaceLocal is true, only UseRemoteReplaceLocal properties take the
        /// remote value; see ReplaceOnlyMerge.
        /// </summary>
        public abstract bool Merge(PropertyValue valueToMerge, bool onlyMergeReplaceLocal = false, IPreLogger log = null);
        protected abstract bool ValueEquals(PropertyValue propertyToCompare);
        public abstract PropertyValue Copy();

		#endregion

		#region Concrete Properties

		[DataMember]
		public string PropertyName { get; set; }

		[DataMember]
		public string Description { get; set; }

		[DataMember]
		[DeprecatedSharedCode("Change Behavior [DataMember] attribute to [XmlIgnore] to remove direct enum serialization.", "5/19/2014", "13.5.34.17")]
		public PropertyBehavior Behavior { get; set; }

		[DataMember]
		public bool Debug { get; set; }

		#endregion

		#region Concrete Methods
		
		#region Merge Methods

		/// <summary>
		/// Merge the method used to allow a property to specify how variables with the
		/// same name and different behaviors should interact with each other.
		/// RemoteLocal = remote wins at client. LocalRemote = remote wins at engine. 
		/// ReplaceLocal = remote wins but do not sync back to engine when args updated.
		/// Precedence means that if two variables are different RemoteLocal will override 
		/// LocalRemote, and ReplaceLocal will override both, but not in the case where an 
		/// update is needed.  In that case the remote value would win, but the local value 
		/// would NOT be updated back.
		/// </summary>
		/// <param name="propertyToMerge">Property to merge this properties parameters with.</param>
		/// <returns>Whether or not this property was different from its remote.</returns>
		public bool MergeBehavior(PropertyValue propertyToMerge)
		{
			// A behavior change is adopted and reported before any value comparison. The value
			// itself is not changed here.
			if (Behavior != propertyToMerge.Behavior)
			{
				Behavior = propertyToMerge.Behavior;
				return true;
			}

			// When behaviors match, only UseRemoteReplaceLocal with differing values counts as a
			// difference.
			if (propertyToMerge.Behavior == PropertyBehavior.UseRemoteReplaceLocal && !ValueEquals(propertyToMerge))
				//this means we really need to update because we are sending the server the local value, and the exceptions thrown will result in our settings syncing, but we want to send the client our behavior as they are different.
				return true;

			return false;
		}

        protected bool ReplaceOnlyMerge(PropertyValue simpleProp, bool onlyMergeReplaceLocal)
        {
            // UseRemoteReplaceLocal needs to be reset to the remote value, even during a special "replace-only" merge.
            return onlyMergeReplaceLocal && simpleProp.Behavior == PropertyBehavior.UseRemoteReplaceLocal;
        }

        /// <summary>
        /// Normal merges skip UseLocalReplaceLocal and never run in a replace-only pass. This and
        /// ReplaceOnlyMerge are never both true for the same call.
        /// </summary>
        protected bool NormalMerge(PropertyValue simpleProp, bool onlyMergeReplaceLocal)
        {
            return (simpleProp.Behavior != PropertyBehavior.UseLocalReplaceLocal && !onlyMergeReplaceLocal);
        }


		#endregion

		#region Behavior Enumeration Helpers

		/// <summary>
		/// This is the string twin of Behavior. It is read after Behavior alphabetically and
		/// overrides it, and an unknown name resets Behavior to its zero value.
		/// </summary>
		[DataMember]
		public string BehaviorStr
		{
			get { return Behavior.ToString(); }
			set { Behavior = StringToEnumHelper.Convert<PropertyBehavior>(value); }
		}

		#endregion

		#endregion
	}
}
