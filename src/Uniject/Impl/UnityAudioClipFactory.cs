/*
 * Creates audio clips in one of two ways. The first writes encoded bytes to a temporary file and
 * loads that file through a web client, completing its returned task from the client's completion.
 * The second converts raw sample bytes straight into a Unity AudioClip and returns at once.
 */
using System;
using System.IO;
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Primitives;
using UnityEngine;
using Assets.Plugins.csvorbis;

namespace Uniject.Impl
{
    public class UnityAudioClipFactory : IAudioClipFactory
    {
        readonly IWebClientFactory _webClientFactory;
        readonly IFile _file;

        public UnityAudioClipFactory(IWebClientFactory webClientFactory, IFile file)
        {
            _webClientFactory = webClientFactory;
            _file = file;
        }

        public Task<IAudioClip> Create(byte[] oggBytes, string audioType)
        {
            var tcs = new TaskCompletionSource<IAudioClip>();
            // A fresh GUID gives each call its own file; for example, audioType "ogg" gives "SIL",
            // then the GUID, then ".ogg".
            var filename = "SIL" + Guid.NewGuid() + "." + audioType;
            var filePath = Path.Combine(Application.persistentDataPath, filename); ;

            using (var fileStream = _file.OpenWrite(filePath))
            {
                fileStream.Write(oggBytes, 0, oggBytes.Length);
            }

            // Backslashes become forward slashes so that a Windows path forms a valid file URL.
            var client = _webClientFactory.Create("file:///" + filePath.Replace("\\", "/"), CallFlags.None);
            client.CompletionTask.ContinueWith(x =>
            {
                // The temporary file is deleted only on success, before the clip result is set.
                if (!x.IsFaulted)
                {
                    _file.Delete(filePath);
                    tcs.SetResult(x.Result.AudioClip);
                }
                else
                {
                    tcs.SetException(x.Exception);
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
            
            return tcs.Task;
        }

        public IAudioClip Create(byte[] bytes, int channels, int frequency)
        {
            var shorts = SampleConverter.Convert(bytes);
            // For example, 8000 converted samples over 2 channels give a clip length of 4000
            // below.
            var convertedSamples = SampleConverter.Convert(shorts);
            // The length given is the per-channel sample count, derived from the converted array's
            // total sample count.
            var clip = AudioClip.Create("AudioClip", convertedSamples.Length / channels, channels, frequency, false);

            clip.SetData(convertedSamples, 0);

            return new UnityAudioClip(clip, false);
        }
    }
}
