/*
 * Queues recording infos, any number per call through params, and is disposable.
 */
using System;
using ValneRex.WireEntities.ActivityCompleted;

namespace ValneRex.Framework
{
    public interface IRecordingsUploader : IDisposable
    {
        void QueueRecording(params RecordingInfo[] recordingInfos);
    }
}
