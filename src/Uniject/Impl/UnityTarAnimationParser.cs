/*
 * Builds a TarAnimation from a tar archive held in memory. Each entry is routed by name: names
 * containing "json" become the JSON text and "atlas" becomes a texture. "sound" entries whose
 * names match the compression type are decoded asynchronously. Audio decodes go into a TaskQueue,
 * and the returned task completes with the animation only after that queue finishes, so Sound is
 * set before callers see the result.
 */
using System.IO;
using System.Text;
using QuaviTix.Tasks;
using ValneRex.Primitives;
using SharpCompress.Archives;
using SharpCompress.Archives.Tar;
using SharpCompress.Common;
using UnityEngine;

namespace Uniject.Impl
{
    public class UnityTarAnimationParser : ITarAnimationParser
	{
		private readonly IResourceLoader _resourceLoader;
		private readonly IAudioClipFactory _audioClipFactory;

		public UnityTarAnimationParser(IResourceLoader resourceLoader, IAudioClipFactory audioClipFactory)
		{
			_resourceLoader = resourceLoader;
			_audioClipFactory = audioClipFactory;
		}

		public Task<TarAnimation> Parse(byte[] tarBytes, string audioCompressionType)
		{
			var tcs = new TaskCompletionSource<TarAnimation>();
			var taskQueue = new TaskQueue();
			using (var inputStream = new MemoryStream(tarBytes))
			{
				var archive = TarArchive.Open(inputStream);
				var animation = new TarAnimation();
				foreach (var file in archive.Entries)
				{
					var entryName = file.Key;
					// Checks run in order, so a name containing both "json" and "atlas" is treated
					// as JSON, and a later matching entry overwrites an earlier one.
					if (entryName.Contains("json"))
					{
						using (var outputStream = new MemoryStream())
						{
							file.WriteTo(outputStream);
							animation.JSON = Encoding.UTF8.GetString(outputStream.ToArray(), 0, (int) outputStream.Length);
						}
					}
					else if (entryName.Contains("atlas"))
					{
						using (var outputStream = new MemoryStream())
						{
							file.WriteTo(outputStream);
							animation.Atlas = _resourceLoader.LoadTexture2D(outputStream.ToArray());
						}
					}
					else if (entryName.Contains("sound") && entryName.ToLower().Contains(audioCompressionType.ToLower()))
					{
						using (var outputStream = new MemoryStream())
						{
							file.WriteTo(outputStream);
							// The continuation is what gets queued, so the queue waits for Sound
							// to be assigned, not just for decoding; a faulted decode never sets
							// it.
							taskQueue.Add(_audioClipFactory.Create(outputStream.ToArray(), audioCompressionType).ContinueWith(x => { animation.Sound = x.Result; }, TaskContinuationOptions.OnlyOnRanToCompletion));
						}
					}
				}

				// Attached before DoneCollectingTasks so the completion handler is in place once
				// collection is marked finished.
				taskQueue.ContinueWith(x => { tcs.SetResult(animation);}, TaskContinuationOptions.OnlyOnRanToCompletion);

				taskQueue.DoneCollectingTasks();

			    archive.Dispose();
			}

			return tcs.Task;
		}
	}
}
