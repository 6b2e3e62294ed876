using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Sprites;
using System.Collections.Generic;

namespace ValneRex.Media
{
	/// <summary>
	/// A group of audios that counts as downloaded only once every audio in it has downloaded.
	/// </summary>
	public class AudioSequence : IDownloadable
	{
		public List<IAudio> Audios { get; set; }        

		/// <summary>
		/// Create an empty AudioSequence.
		/// </summary>
		public AudioSequence()
		{
			Audios = new List<IAudio>();
		}

		/// <summary>
		/// Create AudioSequence with a list of audios.
		/// </summary>
		/// <param name="audios">List of audios</param>
		public AudioSequence(params IAudio[] audios) : this()
		{
            // Null entries are dropped, so Audios never holds null from this constructor; a null
            // array itself throws.
            foreach (var a in audios)
			{
				if (a != null) Audios.Add(a);
			}
		}

		/// <summary>
		/// Builds a one-item sequence with a Required audio; the array cast makes it call the
		/// params constructor.
		/// </summary>
		public AudioSequence(IMediaSet mediaSet, string audioName, AudioType audioType, IAudioFactory audioFactory) : this(new IAudio[] { audioFactory.Create(mediaSet, audioName, audioType, AudioRequirement.Required) }) {} //careful that this does not call another by the same name
		
		/// <summary>
		/// An empty sequence reports true, since there is nothing left to download.
		/// </summary>
		public bool IsDownloaded { get { foreach (var a in Audios) { if (!a.IsDownloaded) return false; } return true; } }
		public DownloadWaitEvent Download()
		{
			return new DownloadAudioWaitEvent(this);
		}
		
		#region Events

		/// <summary>
		/// Starting with empty delegates lets the Raise methods call them without null checks, even
		/// after every handler is removed.
		/// </summary>
		private AudioSequenceEventHandler _started = (sender, e) => { };
		private AudioSequenceEventHandler _stopped = (sender, e) => { };

		public void RaiseStartedEvent(object sender, AudioSequenceEventArgs e)
		{
			_started(sender, e);
		}

		public void RaiseStoppedEvent(object sender, AudioSequenceEventArgs e)
		{
			_stopped(sender, e);
		}

		/// <summary>
		/// Delegate for executing when the started has began.
		/// </summary>
		public event AudioSequenceEventHandler Started
		{
			add { _started += value; }
			remove { _started -= value; }
		}

		/// <summary>
		/// Delegate for executing when the started has stopped.
		/// </summary>
		public event AudioSequenceEventHandler Stopped
		{
			add { _stopped += value; }
			remove { _stopped -= value; }
		}
        #endregion
    }
}
