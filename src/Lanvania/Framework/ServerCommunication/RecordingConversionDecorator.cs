/*
 * Decorates server communication so that recordings are converted before they are stored; every
 * other member is forwarded unchanged. StoreRecordingsAsync starts converting the first recording,
 * and each ConversionComplete event writes the converted data back and starts the next, so
 * conversions run strictly one after another. After the last one the converter is reset, the whole
 * array goes to the inner store and the returned task completes.
 */
using System;
using System.Collections.Generic;
using QuaviTix.Tasks;
using ValneRex;
using ValneRex.Framework;
using Uniject;

namespace Lanvania.Framework.ServerCommunication
{
    public class RecordingConversionDecorator : IServerCommunication
    {
        private readonly IServerCommunication _serverCommunication;
        private readonly IWaveConverter _waveConverter;
        /// <summary>
        /// These three fields describe the single batch in progress; a new StoreRecordingsAsync
        /// call replaces them.
        /// </summary>
        private TaskCompletionSource<object> _tcs;
        private int _currentIndex;
        private RecordingInfo[] _recordingData;

        public RecordingConversionDecorator(IServerCommunication serverCommunication, IWaveConverter waveConverter)
        {
            if (serverCommunication == null) { throw new ArgumentNullException("serverCommunication"); }
            if (waveConverter == null) { throw new ArgumentNullException("waveConverter"); }
            _serverCommunication = serverCommunication;
            _waveConverter = waveConverter;
            // The handler is attached once for the decorator's lifetime and serves every batch.
            _waveConverter.ConversionComplete += OnConversionComplete;
        }

        public IServerCommunication DecoratedServerCommunication
        {
            get { return _serverCommunication; }
        }

        public Task StoreRecordingsAsync(RecordingInfo[] recordingData)
        {
            _recordingData = recordingData;
            _tcs = new TaskCompletionSource<object>();
            _currentIndex = 0;
            // Needs at least one recording; an empty array throws IndexOutOfRangeException at
            // index 0.
            _waveConverter.ConvertFromBytesAsync(_recordingData[_currentIndex].RawAudioData);
            return _tcs.Task;
        }

        private void OnConversionComplete(object sender, WaveConvertCompletedArgs args)
        {
            // Recordings are updated in place, so the caller's RecordingInfo objects end up
            // holding the converted bytes, with the converter's format in Url.
            _recordingData[_currentIndex].RawAudioData = args.Bytes;
            _recordingData[_currentIndex].Url = args.Format;
            if (_currentIndex == _recordingData.Length - 1)
            {
                _waveConverter.Reset();
                // The inner store's task is not awaited. The returned task completes with false as
                // soon as that store starts, so callers waiting on it are released when conversion
                // ends.
                _serverCommunication.StoreRecordingsAsync(_recordingData);
                _tcs.SetResult(false);
                _recordingData = null;
            }
            else
            {
                _currentIndex++;
                _waveConverter.ConvertFromBytesAsync(_recordingData[_currentIndex].RawAudioData);
            }
        }

        public void SaveActivityProgress(Dictionary<string, string> activitySavedData)
        {
            _serverCommunication.SaveActivityProgress(activitySavedData);
        }

        public Task<RequestResult> RequestActivityFromEngine()
        {
            return _serverCommunication.RequestActivityFromEngine();
        }

        public Task<RequestResult> SendActivityCompleted(ActivityEndedEventArgs activityEndedEventArgs)
        {
            return _serverCommunication.SendActivityCompleted(activityEndedEventArgs);
        }

        public Task TerminateSession(SessionEndingStatus sessionEndingStatus)
        {
            return _serverCommunication.TerminateSession(sessionEndingStatus);
        }

        public Task<SettingsRequestResult> GetSettingsBundle()
        {
            return _serverCommunication.GetSettingsBundle();
        }

        public Task<RequestResult> GetSequenceAssignments(int productRevision)
        {
            return _serverCommunication.GetSequenceAssignments(productRevision);
        }

        public Task<RequestResult> ReportCompletedSequenceAssignments(int productRevision, bool levelCompleted, Dictionary<string, string> saveData, bool omitNextAssignment)
        {
            return _serverCommunication.ReportCompletedSequenceAssignments(productRevision, levelCompleted, saveData, omitNextAssignment);
        }
    }
}
