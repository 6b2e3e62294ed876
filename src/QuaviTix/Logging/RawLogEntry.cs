/*
 * Serializable log record holding the message, its level, its type, optional detail payloads and
 * origin fields such as host, process, thread and user. Level and LogType are serialized both as
 * enums and as string mirrors.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using QuaviTix.Attributes;
using QuaviTix.Diagnostics;
using QuaviTix.Util;
using LogLevel = ValneRex.Framework.LogLevel;

namespace QuaviTix.Logging
{
	#region Raw Log Entry Class

	/// <summary>
	/// Raw log entry class defines the structure of the entries that are kept in the Raw log
	/// </summary>
	[DataContract]
	public class RawLogEntry
	{
		#region Entry Fields

		[DataMember]
		public string LogName { get; set; }

		/// <summary>
		/// Serialized directly as an enum and also as text through LevelStr.
		/// </summary>
		[DataMember]
		[DeprecatedSharedCode("Change Level [DataMember] attribute to [XmlIgnore] to remove direct enum serialization.", "5/19/2014", "13.5.34.17")]
		public LogLevel Level { get; set; }

		[DataMember]
		[DeprecatedSharedCode("Change LogType [DataMember] attribute to [XmlIgnore] to remove direct enum serialization.", "5/19/2014", "13.5.34.17")]
		public LogType LogType { get; set; }

		[DataMember]
		public string Message { get; set; }

		[DataMember]
		public string[] DetailsStrings { get; set; }

		[DataMember]
		public byte[] DetailsBytes { get; set; }

		/// <summary>
		/// The string and byte arrays, this dictionary and the exception below are alternative
		/// detail payloads, each of which may be null.
		/// </summary>
		[DataMember]
		public SerializableDictionary DetailsDictionary { get; set; }

		/// <summary>
		/// A SerializableException keeps inner exceptions recursively, and only the root sets
		/// FullDetails.
		/// </summary>
		[DataMember]
		public SerializableException DetailsException { get; set; }

		[DataMember]
		public string HostName { get; set; }

		[DataMember]
		public string AppName { get; set; }

		[DataMember]
		public int ThreadId { get; set; }

		[DataMember]
		public int ProcessId { get; set; }

		[DataMember]
		public DateTime TimeStamp { get; set; }

		[DataMember]
		public string UserName { get; set; }

		#endregion

		[DataMember]
		public string LevelStr
		{
			get { return Level.ToString(); }
			// Convert returns default(LogLevel) for any name that is not defined, and the match is
			// case-sensitive: "Warn" gives LogLevel.Warn, but "warn" gives the default.
			set { Level = StringToEnumHelper.Convert<LogLevel>(value); }
		}

		[DataMember]
		public string LogTypeStr
		{
			get { return LogType.ToString(); }
			// Follows the same rule as LevelStr: an undefined name gives default(LogType) rather
			// than an error.
			set { LogType = StringToEnumHelper.Convert<LogType>(value); }
		}
	}

	#endregion
}
