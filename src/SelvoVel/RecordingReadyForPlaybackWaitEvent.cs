/*
 * Wait event that finishes once the media set holds an audio entry under the given name; Interrupt
 * does nothing.
 */
using ValneRex.Event;
using ValneRex.Media;

namespace SelvoVel
{
	public class RecordingReadyForPlaybackWaitEvent : WaitEvent
	{
		private IMediaSet _mediaSet;
		private string _recordingName;

		public RecordingReadyForPlaybackWaitEvent(IMediaSet mediaSet, string recordingName)
		{
			_mediaSet = mediaSet;
			_recordingName = recordingName;
		}

        public override bool IsFinished => _mediaSet.Audios.ContainsKey(new AudioLookup(_recordingName));

        public override void Interrupt()
        {
        }
	}
}
