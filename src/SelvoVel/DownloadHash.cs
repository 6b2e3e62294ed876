/*
 * Tracks which file names are already claimed for writing, so only the first caller per name gets
 * true. Extensions are dropped, so "a/x.png" followed by "b/x.jpg" returns false for the second.
 * Each access locks the set.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SelvoVel
{
	public class DownloadHash
	{
		protected readonly HashSet<string> _hash = new HashSet<string>();
		
		public DownloadHash()
		{
		}
		
		public bool ShouldWriteToDisk(string path)
		{
			var filename = Path.GetFileNameWithoutExtension(path);
			
			lock (_hash)
			{
				if (_hash.Contains(filename))
				{
					return false;
				}
				
				_hash.Add(filename);
				return true;
			}
		}
		
		/// <summary>
		/// Removing a name lets a later ShouldWriteToDisk call for it return true again.
		/// </summary>
		public void Remove(string path)
		{
			var filename = Path.GetFileNameWithoutExtension(path);
			
			lock (_hash)
			{
				if (_hash.Contains(filename))
				{
					_hash.Remove(filename);
				}
			}
		}
		
		public void Clear()
		{
			lock (_hash)
			{
				_hash.Clear();
			}
		}
	}
}
