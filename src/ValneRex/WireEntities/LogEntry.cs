/*
 * Gathers one log record as plain settable properties. They cover where the record came from
 * (device, session, platform, user, site), what happened (severity, category, message, details,
 * exception, source location, measurement) and the hardware it ran on. Nothing is checked or
 * computed: every setter stores its value as given, and only Source is fixed. Value-typed fields
 * such as TimeStamp and the counters read as their defaults until assigned, while the nullable
 * ones read as null.
 */
using System;
using UnityEngine;
using Lanvania.WordGen.Utilities;
using Platform = QuaviTix.Platform;

namespace ValneRex.WireEntities
{
	public class LogEntry
	{
		private string deviceId;
		public string DeviceId
		{
			get { return this.deviceId; }
			set { this.deviceId = value; }
		}

		private string sessionId;
		public string SessionId
		{
			get { return this.sessionId; }
			set { this.sessionId = value; }
		}

		/// <summary>
		/// Nullable, so an entry can say the platform is unknown instead of holding the enum's zero
		/// value.
		/// </summary>
		private Platform? platform;
		public Platform? Platform
		{
			get { return this.platform; }
			set { this.platform = value; }
		}

		private string operatingSystem;
		public string OperatingSystem
		{
			get { return this.operatingSystem; }
			set { this.operatingSystem = value; }
		}

		private string deviceModel;
		public string DeviceModel
		{
			get { return this.deviceModel; }
			set { this.deviceModel = value; }
		}

		private string version;
		public string Version
		{
			get { return this.version; }
			set { this.version = value; }
		}

		/// <summary>
		/// Left unset, this reads as DateTime.MinValue, and its Kind is whatever the caller's
		/// DateTime carries.
		/// </summary>
		private DateTime timeStamp;
		public DateTime TimeStamp
		{
			get { return this.timeStamp; }
			set { this.timeStamp = value; }
		}

		private Severity severity;
		public Severity Severity
		{
			get { return this.severity; }
			set { this.severity = value; }
		}

		private string category;
		public string Category
		{
			get { return this.category; }
			set { this.category = value; }
		}

		private string message;
		public string Message
		{
			get { return this.message; }
			set { this.message = value; }
		}

		private string description;
		public string Description
		{
			get { return this.description; }
			set { this.description = value; }
		}

		private string detailsXml;
		public string DetailsXml
		{
			get { return this.detailsXml; }
			set { this.detailsXml = value; }
		}

		/// <summary>
		/// Like the other plain int fields here, this reads as 0 when unset, so a real zero cannot
		/// be told apart from a missing value.
		/// </summary>
		private int processId;
		public int ProcessId
		{
			get { return this.processId; }
			set { this.processId = value; }
		}

		private int threadId;
		public int ThreadId
		{
			get { return this.threadId; }
			set { this.threadId = value; }
		}

		private string threadName;
		public string ThreadName
		{
			get { return this.threadName; }
			set { this.threadName = value; }
		}

		private string username;
		public string Username
		{
			get { return this.username; }
			set { this.username = value; }
		}

		private string filename;
		public string Filename
		{
			get { return this.filename; }
			set { this.filename = value; }
		}

		private string classification;
		public string Class
		{
			get { return this.classification; }
			set { this.classification = value; }
		}

		private string method;
		public string Method
		{
			get { return this.method; }
			set { this.method = value; }
		}

		/// <summary>
		/// Unlike ProcessId this is nullable, so a missing line number stays null rather than
		/// becoming 0.
		/// </summary>
		private int? line;
		public int? Line
		{
			get { return this.line; }
			set { this.line = value; }
		}

		private string exception;
		public string Exception
		{
			get { return this.exception; }
			set { this.exception = value; }
		}

		private string engineAddress;
		public string EngineAddress
		{
			get { return this.engineAddress; }
			set { this.engineAddress = value; }
		}

		private string siteCode;
		public string SiteCode
		{
			get { return this.siteCode; }
			set { this.siteCode = value; }
		}

		/// <summary>
		/// Null when no measurement was given, so a real reading of 0.0 stays distinct from no
		/// reading.
		/// </summary>
		private double? measurement;
		public double? Measurement
		{
			get { return this.measurement; }
			set { this.measurement = value; }
		}

		/// <summary>
		/// This getter has no backing field and no setter, so every entry reports the same constant
		/// and callers cannot change it.
		/// </summary>
		public string Source
		{
			get { return "Client"; }
		}

		private int ram;
		public int Ram
		{
			get { return this.ram; }
			set { this.ram = value; }
		}

		private string cpuModel;
		public string CpuModel
		{
			get { return this.cpuModel; }
			set { this.cpuModel = value; }
		}

		private int cpuSpeed;
		public int CpuSpeed
		{
			get { return this.cpuSpeed; }
			set { this.cpuSpeed = value; }
		}

		private int cpuCores;
		public int CpuCores
		{
			get { return this.cpuCores; }
			set { this.cpuCores = value; }
		}

		private string gpuVendor;
		public string GpuVendor
		{
			get { return this.gpuVendor; }
			set { this.gpuVendor = value; }
		}

		private string gpuVersion;
		public string GpuVersion
		{
			get { return this.gpuVersion; }
			set { this.gpuVersion = value; }
		}

		private int shaderGenerations;
		public int ShaderGenerations
		{
			get { return this.shaderGenerations; }
			set { this.shaderGenerations = value; }
		}

		/// <summary>
		/// Holds a UnityEngine.RuntimePlatform value; left unset, it reads as that enum's zero
		/// value.
		/// </summary>
		private RuntimePlatform osArchitecture;
		public RuntimePlatform OsArchitecture
		{
			get { return this.osArchitecture; }
			set { this.osArchitecture = value; }
		}
	}
}
