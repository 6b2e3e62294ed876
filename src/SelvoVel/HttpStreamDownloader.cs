/*
 * Performs a minimal HTTP/1.1 GET over an already open, two-way stream and copies the response
 * body into a destination stream. The request is written raw, the status line and headers are read
 * back one line at a time through the ReadLine extension, and the body length comes from
 * Content-Length.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;

namespace SelvoVel
{
	public class HttpException : Exception
	{
		public HttpException(int code, string message) : base(message)
		{
			Code = code;
		}

		public int Code { get; private set; }
	}

	public class HttpStreamDownloader
	{
		private readonly Stream _source;
		private readonly Stream _dest;

		public HttpStreamDownloader(Stream source, Stream dest)
		{
			_source = source;
			_dest = dest;
		}

		public int BytesDownloaded { get; private set; }

		public int TotalBytes { get; private set; }


		public void DownloadStream(Uri url)
		{
			var writer = new StreamWriter(_source);
			
			writer.WriteLine("GET {0} HTTP/1.1", url.PathAndQuery);
			writer.WriteLine("Host: " + url.Host);
			writer.WriteLine("User-Agent: PreCache");
			writer.WriteLine();
			writer.Flush();

			var reader = new BinaryReader(_source);
			string line = reader.ReadLine();
			var m = Regex.Match(line, @"HTTP/1\.1 ([\d]+) (.*)");
			// A status line that does not match the pattern skips everything below, so the method
			// returns without reading or writing anything.
			if (m.Success)
			{
				var status = int.Parse(m.Groups[1].Value);
				if (status != 200)
				{
					throw new HttpException(status, string.Format("{0} {1}", status, m.Groups[2].Value));
				}

				var result = new List<KeyValuePair<string, string>>();
				// Headers end at the first blank line, and lines without a colon are dropped.
				while (!string.IsNullOrEmpty(line = reader.ReadLine()))
				{
					m = Regex.Match(line, @"([^:]+):(.*)");
					if (m.Success)
					{
						result.Add(new KeyValuePair<string, string>(m.Groups[1].Value, m.Groups[2].Value));
					}
				}

				// Exactly one Content-Length header is required, or Single throws. Names match
				// case-insensitively, and the leading space kept in the value is accepted by
				// int.Parse.
				TotalBytes = int.Parse(result.Single(x => string.Equals(x.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)).Value);

				var data = new byte[4096];
				int bytesread;
				// Each read asks for at most the bytes still owed, capped at 4096, so a 10000-byte
				// body arrives as 4096, 4096 and 1808. A read of 0 ends the loop early, and the
				// check below then throws.
				do
				{
					var len = Math.Min(TotalBytes - BytesDownloaded, data.Length);
					bytesread = reader.Read(data, 0, len);
					_dest.Write(data, 0, bytesread);
					BytesDownloaded += bytesread;
				} while (BytesDownloaded < TotalBytes && bytesread > 0);

				if (BytesDownloaded != TotalBytes)
				{
					throw new EndOfStreamException(string.Format("Expected {0} but only received {1}", TotalBytes, BytesDownloaded));
				}
			}
		}
	}

	public static class Extension
	{
		public static string ReadLine(this BinaryReader reader)
		{
			var str = string.Empty;
			char c;
			// ReadChar throws EndOfStreamException if the stream ends before a newline; Trim drops
			// the trailing '\r' of a CRLF line ending.
			while ((c = reader.ReadChar()) != '\n')
			{
				str += c;
			}
			return str.Trim();
		}
	}
}
