/*
 * Fetches the product's global media set, wires it into the stub, and starts loading the bundle of
 * each record whose priority is zero or more. Once ready, the set is kept in MediaSet and is
 * disposed with the container.
 */
using System;
using System.Linq;
using SelvoVel.Media;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Enum;
using ValneRex.Media;
using Lanvania.Framework;

namespace SelvoVel
{
    public class GlobalMediaContainer : IDisposable
    {
        private readonly MediaSetFactory _mediaSetFactory;
        protected readonly MediaElementLoaderFactory _mediaElementLoaderFactory;
        private readonly ProductConfigurator _configurator;
        private readonly Stub _stub;
        private readonly ISessionData _sessionData;
        public IMediaSet MediaSet { get; protected set; }

        public GlobalMediaContainer(MediaSetFactory mediaSetFactory, MediaElementLoaderFactory mediaElementLoaderFactory,
                                    ProductConfigurator configurator, Stub stub, ISessionData sessionData)
        {
            _mediaSetFactory = mediaSetFactory;
            _mediaElementLoaderFactory = mediaElementLoaderFactory;
            _configurator = configurator;
            _stub = stub;
            _sessionData = sessionData;
        }

        public virtual Task<IMediaSet> DownloadGlobalMediaAndPrepareStubs()
        {
            var tcs = new TaskCompletionSource<IMediaSet>();

            // If the configurator's task does not run to completion, this continuation is skipped
            // and the returned task never completes.
            _configurator.GetGlobalMediaSetForProduct(_mediaSetFactory).ContinueWith(task =>

            {
                var mediaSet = task.Result;

                _stub.SetStubMediaReferences(mediaSet, _mediaElementLoaderFactory, _sessionData);

                // Records with negative priority are not loaded here; Load is called on each of
                // the rest, and the task is completed once all of those calls have been made.
                foreach (var mr in mediaSet.GetMediaRecords().Where(mr => mr.Priority >= 0))
                {
                    var mediaElement = _mediaElementLoaderFactory.Create(mr, MediaElementCreationFlags.RequestBundle);
                    mediaElement.Load();
                }

                this.MediaSet = mediaSet;

                tcs.SetResult(this.MediaSet);
            },
            TaskContinuationOptions.OnlyOnRanToCompletion);

            return tcs.Task;
        }

        public void Dispose()
        {
            // MediaSet is null until the download finishes, so disposing earlier does nothing.
            if (MediaSet != null)
                MediaSet.Dispose();
        }
    }
}
