/*
 * Drives voice recording as steps of an activity. An abstract base holds the recording name, the
 * save flag, the recording manager and the uploader, and it can queue the named recording's raw
 * audio for upload. One module starts recording, another stops it and optionally saves, and a
 * third records for a fixed interval, stops and optionally saves. A separate module plays a named
 * recording back and waits for it. Each module handles one step per InternalRun call, keyed by the
 * state manager's interaction, and then finishes along its own connection; all of them refer to a
 * recording by RecordingName.
 */
using System.Collections.Generic;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.UI;
using ValneRex.Enum;
using QuaviTix;


namespace SelvoVel.FluentReader
{
    abstract class BaseRecordingModule : BaseMultiStateActivityModule
    {
        #region Public Fields 

        /// <summary>
        /// Name passed to the recording manager when starting and when fetching raw audio to save.
        /// It starts as an empty string, so modules meant to share a recording must be given the
        /// same name.
        /// </summary>
        public string RecordingName { get; set; }
        /// <summary>
        /// Starts false, so a save step uploads nothing unless this is set to true.
        /// </summary>
        public bool SaveRecording { get; set; }

        #endregion

        #region Protected Fields
        // Recording Manager handles all the recording
        protected IRecordingManager _recordingManager;
        // Uploader that stores the recordings
        protected IRecordingsUploader _recordingUploader;
        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// The uploader may be null when a subclass never stores audio, as with
        /// StartRecordingModule; StoreAudioRecording calls it whenever the recording has data.
        /// </summary>
        protected BaseRecordingModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar,
            IRecordingManager recordingManager, IRecordingsUploader recordingsUploader)
            : base(stateManager, audioManager, timeoutManager, navbar)
        {
            _recordingManager = recordingManager;
            _recordingUploader = recordingsUploader;
            this.RecordingName = "";
            this.SaveRecording = false;
        }
        #endregion

        #region Protected Methods
        // Queues the current recording for upload
        protected void StoreAudioRecording()
        {
            // Builds a one-entry batch from the raw audio the recording manager returns for
            // RecordingName, so the empty-array check in StoreRecordings never fires on this path.
            this.StoreRecordings(new RecordingInfo[]
            {
                new RecordingInfo
                {
                    RawAudioData = _recordingManager.GetRawAudioData(RecordingName),
                    RecordingName = RecordingName
                }
            });
        }
        #endregion

        #region Private Methods
        private void StoreRecordings(RecordingInfo[] recordingData)
        {
            // An empty batch returns before a list is built or the uploader is touched.
            if (recordingData.Length == 0)
                return;

            // Only queue the recordings that hold audio
            List<RecordingInfo> recordings = new List<RecordingInfo>();
            foreach (RecordingInfo recording in recordingData)
            {
                // Entries with zero-length audio are dropped: for example, a batch of three in
                // which one entry has no data queues an array of two.
                if (recording.RawAudioData.Length > 0)
                    recordings.Add(recording);
            }

            // If every entry was dropped nothing is queued, so a recording that captured no audio
            // makes no upload call.
            if (recordings.Count > 0)
                _recordingUploader.QueueRecording(recordings.ToArray());
        }
        #endregion

    }
    class StartRecordingModule : BaseRecordingModule
    {
        #region Interactions
        private enum INTERACTION
        {
            RECORDING = 0,
            SUCCESS = 1
        }
        #endregion

        #region Public Fields
        public IActivityModule OnRecordingStart
        {
            get
            {
                return this.Connections["OnRecordingStart"];
            }
            set
            {
                this.Connections["OnRecordingStart"] = value;
            }
        }
        #endregion

        /// <summary>
        /// Passes no uploader, and none of this module's steps call StoreAudioRecording.
        /// </summary>
        public StartRecordingModule(IStateManager stateManager, ITimeOutManager timeoutManager, INavBar navbar, IAudioManager audioManager, 
            IRecordingManager recordingManager)
            : base(stateManager, audioManager,timeoutManager, navbar, recordingManager, null)
        {
            
        }

        protected override void InternalRun()
        {
            // Starts recording under RecordingName at index 0 and finishes at index 1. No stop or
            // save happens here; those are done elsewhere, for example by StopRecordingModule.
            switch ((INTERACTION)this._stateManager.Interaction)
            {
                // if not recording, then start recording
                case INTERACTION.RECORDING:
                    {
                        // Start recording
                        _recordingManager.Start( RecordingName);

                        break;
                    }
                    // Fire the success connection
                case INTERACTION.SUCCESS:
                    {
                        this.FinishModule(this.OnRecordingStart);

                        break;
                    }
                default:
                    {
                        this._stateManager.RepeatInteraction();

                        break;
                    }
            }

        }
    }
    /// <summary>
    /// Stops the current recording, uploads it if SaveRecording is set, then follows
    /// OnRecordingStop. Stop takes no name, but saving reads the audio for RecordingName, so that
    /// property must match the name the recording was started with for the right data to be queued.
    /// </summary>
    class StopRecordingModule : BaseRecordingModule
    {
        #region Interactions
        private enum INTERACTION
        {
            STOP = 0,
            SAVE = 1,
            SUCCESS = 2
        }
        #endregion

        #region Public Fields

        public IActivityModule OnRecordingStop
        {
            get
            {
                return this.Connections["OnRecordingStop"];
            }
            set
            {
                this.Connections["OnRecordingStop"] = value;
            }
        }

        #endregion


        #region Constructors and Destructors


        public StopRecordingModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, 
            INavBar navbar, IRecordingManager recordingManager, IRecordingsUploader recordingUploader)
            : base(stateManager, audioManager,timeoutManager, navbar, recordingManager, recordingUploader)
        {
            
        }

        #endregion

        protected override void InternalRun()
        {
            switch ((INTERACTION)this._stateManager.Interaction)
            {
                case INTERACTION.STOP:
                    {
                        // Stop recording
                        _recordingManager.Stop();

                        break;
                    }
                // Runs after STOP, so the audio is read once recording has been stopped; with
                // SaveRecording false this step does nothing.
                case INTERACTION.SAVE:
                    {
                        // Store the audio recording
                        if (this.SaveRecording)
                            this.StoreAudioRecording();
                        break;
                    }
                case INTERACTION.SUCCESS:
                    {
                        // Fire the success connection
                        this.FinishModule(this.OnRecordingStop);
                        break;
                    }
                default:
                    {
                        // Go to the next interaction
                        this._stateManager.RepeatInteraction();
                        break;
                    }
            }
        } 
    }

    /// <summary>
    /// Plays a recording back by name and waits for it before following OnRecordingEnded. It does
    /// not derive from BaseRecordingModule, so it keeps its own RecordingName, which stays null
    /// unless set, and its own reference to the recording manager.
    /// </summary>
    class PlayRecordingModule : BaseMultiStateActivityModule
    {
        #region Interactions
        private enum INTERACTION
        {
            PLAY = 0,
            SUCCESS = 1
        }
        #endregion

        #region Public Fields
        public string RecordingName { get; set; }

        public IActivityModule OnRecordingEnded
        {
            get
            {
                return this.Connections["OnRecordingEnded"];
            }
            set
            {
                this.Connections["OnRecordingEnded"] = value;
            }
        }
        #endregion

        #region Private Fields
        private IRecordingManager _recordingManager;
        #endregion


        public PlayRecordingModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar, 
            IRecordingManager recordingManager)
            : base(stateManager, audioManager,timeoutManager, navbar)
        {
            _recordingManager = recordingManager;

        }

        protected override void InternalRun()
        {
            switch ((INTERACTION)this._stateManager.Interaction)
            {
                case INTERACTION.PLAY:
                    {
                        // No audio manager call is made; the recording manager's play request is
                        // itself what the state manager waits on.
                        this._stateManager.WaitFor(_recordingManager.PlayRecording(RecordingName));

                        break;
                    }
                case INTERACTION.SUCCESS:
                    {
                        this.FinishModule(this.OnRecordingEnded);
                        break;
                    }
                default:
                    {
                        // Go to the next interaction
                        this._stateManager.RepeatInteraction();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Combines start, timed wait, stop and optional save in one module. With an interval of 5 the
    /// steps run as: start recording, wait 5 through the timer factory, stop, save if SaveRecording
    /// is true, and finish through OnRecordingStop.
    /// </summary>
    class RecordForTimeIntervalModule : BaseRecordingModule
    {
        #region Interactions
        private enum INTERACTION
        {
            RECORDING = 0,
            TIMER = 1,
            STOP = 2,
            SAVE = 3,
            SUCCESS = 4
        }
        #endregion

        #region Public Fields
      
        public IActivityModule OnRecordingStop
        {
            get
            {
                return this.Connections["OnRecordingStop"];
            }
            set
            {
                this.Connections["OnRecordingStop"] = value;
            }
        }

        #endregion

        #region Private Fields
        // Activity timer to determing the duration for recording
        private IActivityTimerFactory _activityTimerFactory;

        /// <summary>
        /// Duration of the recording wait, fixed at construction and passed as is to WaitForDelay.
        /// </summary>
        private int _interval;
        #endregion

        public RecordForTimeIntervalModule(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar, 
            IRecordingManager recordingManager, IActivityTimerFactory timerFactory, IRecordingsUploader recordingsUploader, int interval)
            :base(stateManager, audioManager,timeoutManager, navbar, recordingManager, recordingsUploader)
        {
            _activityTimerFactory = timerFactory;
            _interval = interval;
        }

        protected override void InternalRun()
        {
            switch ((INTERACTION)this._stateManager.Interaction)
            {
                case INTERACTION.RECORDING:
                {
                    // Set the name and start recording
                    _recordingManager.Start(RecordingName);

                    break;
                }
                case INTERACTION.TIMER:
                {
                    // Wait for the time interval 
                    WaitForDelay(_interval, this._activityTimerFactory);

                    break;
                }
                // Comes after the TIMER step, so the recording covers the waited interval before
                // it is stopped.
                case INTERACTION.STOP:
                {
                    // Stop recording
                    this._recordingManager.Stop();

                    break;
                }
                case INTERACTION.SAVE:
                { 
                    // Store the audio recording
                    if (this.SaveRecording)
                        this.StoreAudioRecording(); 
                    break;
                }
                case INTERACTION.SUCCESS:
                {
                    // Fire the success connection
                    this.FinishModule(this.OnRecordingStop);
                    
                    break;
                }
                default:
                {
                    // Go to the next interaction
                    this._stateManager.RepeatInteraction();
                    break;
                }
            }
        }
    }
}
