/*
 * Uploads queued recordings one at a time through the server communication service. The queue, the
 * lock and the in-flight recording are static, so every instance feeds and drains the same queue;
 * each instance only supplies the service used to send. Construction, queuing and upload
 * completion all call the check that dequeues the next recording when none is in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;

namespace Assets.Source.Framework.ServerCommunication
{
    public class RecordingsUploader : IDisposable, IRecordingsUploader
    {
        private Lanvania.Framework.ServerCommunication.IServerCommunication _serverCommunication;
        protected static readonly object LockObject = new object();
        protected static readonly Queue<RecordingInfo> Recordings = new Queue<RecordingInfo>();

        protected static RecordingInfo CurrentlyBeingUploaded;

        public RecordingsUploader(Lanvania.Framework.ServerCommunication.IServerCommunication serverCommunication)
        {
            lock (LockObject)
            {
                _serverCommunication = serverCommunication;
            }

            // Starts any recordings already waiting in the shared queue, now that a service is
            // available.
            CheckIfWeShouldStartAnUpload();
        }

        public void QueueRecording(params RecordingInfo[] recordingInfos)
        {
            lock (LockObject)
            {
                foreach (var recordingInfo in recordingInfos)
                {
                    // Each entry is queued as a new RecordingInfo built from its fields rather
                    // than as the caller's object.
                    Recordings.Enqueue(new RecordingInfo(recordingInfo.RawAudioData, recordingInfo.RecordingName, recordingInfo.Url));
                }
            }
            CheckIfWeShouldStartAnUpload();
        }

        private void CheckIfWeShouldStartAnUpload()
        {
            lock (LockObject)
            {
                if (CurrentlyBeingUploaded == null && _serverCommunication != null && Recordings.Any())
                {
                    CurrentlyBeingUploaded = Recordings.Dequeue();
                    SendRecording(CurrentlyBeingUploaded);
                }
            }
        }

        protected virtual void SendRecording(RecordingInfo recordingInfo)
        {
            _serverCommunication.StoreRecordingsAsync(new []{recordingInfo}).ContinueWith(OnRecordingUploadComplete, QuaviTix.Tasks.TaskContinuationOptions.ExecuteSynchronously);
        }

        private void OnRecordingUploadComplete(QuaviTix.Tasks.Task task)
        {
            lock (LockObject)
            {
                // The slot is cleared whether the upload task succeeded or faulted, so the queue
                // keeps moving.
                CurrentlyBeingUploaded = null;
            }
            CheckIfWeShouldStartAnUpload();
        }

        public void Dispose()
        {
            lock (LockObject)
            {
                // After disposal no further upload starts from this instance; queued recordings
                // stay in the shared queue for another instance.
                _serverCommunication = null;
            }
        }
    }
}
