/*
 * Maps the path interface onto Unity's Application folders and builds unique temporary file paths
 * under the persistent data folder.
 */
using System;
using System.IO;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityPaths : IPaths
	{
		public string DataPath
		{
			get
			{
				return Application.dataPath;
			}
		}

		public string PersistentDataPath
		{
			get
			{
				return Application.persistentDataPath;
			}
		}

		public string StreamingAssetsPath
		{
			get
			{
				return Application.streamingAssetsPath;
			}
		}

		/// <summary>
		/// A fresh GUID names each file, e.g. extension "png" gives
		/// "&lt;persistent&gt;/&lt;guid&gt;.png"; a null or empty extension leaves a trailing dot.
		/// </summary>
		public string GetTempFilePath(string extension)
		{
			return Path.Combine(PersistentDataPath, Guid.NewGuid() + "." + extension);
		}
	}
}
