/*
 * Gathers the services, screens, bars, data providers and session state an activity runs with into
 * one object, so an activity constructor can take a single argument instead of thirty-four. Every
 * value is set once in the constructor and afterwards only read, through properties whose setters
 * are private. Nothing is checked or created here: a null argument stays null in its property, and
 * reference-type values, the two dictionaries included, are the very objects the caller passed.
 */
using System.Collections.Generic;
using Lanvania.Framework;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;

namespace SelvoVel
{
    /// <summary>
    /// Everything an activity is given when it is created. ActivityFactory builds one per activity
    /// and binds it for the activity's constructor; each value is handed on as it was given.
    /// </summary>
    public class ActivityDependencies
    {
        /// <summary>
        /// Arguments are positional and some share a type: mediaSet and globalMediaSet are both
        /// IMediaSet, so swapping them still compiles but gives the activity the shared set as its
        /// own and the reverse. Keep every caller in step with this parameter order when a
        /// dependency is added.
        /// </summary>
        public ActivityDependencies(
            IStateManager stateManager,
            IAudioManager audioManager,
            ITimeOutManager timeOutManager,
            IPauseManager pauseManager,
            IRecordingManager recordingManager,
            IInputManager inputManager,
            IProtectedKeysManager protectedKeysManager,
            IMediaSet mediaSet,
            NavBar navBar,
            UtilBar utilBar,
            Dictionary<string, object> sessionVariables,
            Dictionary<string, string> activitySpecific,
            IDynamicDataProvider dynamicDataProvider,
            IFactory factory,
            ILogger logger,
            IMediaSetFactory mediaSetFactory,
            IMediaElementLoaderFactory mediaElementLoaderFactory,
            IRandomFactory randomFactory,
            IApplication application,
            IPreferenceScreen preferenceScreen,
            IPauseScreen pauseScreen,
            IRewardManager rewardManager,
            IPrintManager printManager,
            ISequenceDataProvider sequenceDataProvider,
            ISessionData sessionData,
            IAuthenticationInfo authenticationInfo,
            IBlinkManager blinkManager,
            IRecordingsUploader recordingsUploader,
            IStub stub,
            IMeasurementReporter measurementReporter,
            IClientNetworkInfo networkMonitor,
            IRewardInterceptor rewardInterceptor,
            IMediaSet globalMediaSet,
            ActivityMetaData activityMetaData)
        {
            // Plain assignments in parameter order with no null checks; a missing service surfaces
            // only where the property is later dereferenced.
            StateManager = stateManager;
            AudioManager = audioManager;
            TimeOutManager = timeOutManager;
            PauseManager = pauseManager;
            RecordingManager = recordingManager;
            InputManager = inputManager;
            ProtectedKeysManager = protectedKeysManager;
            MediaSet = mediaSet;
            NavBar = navBar;
            UtilBar = utilBar;
            // The dictionaries are stored by reference, not copied: entries the activity adds to
            // SessionVariables are seen by any other holder of the same dictionary, and changes
            // made elsewhere reach the activity.
            SessionVariables = sessionVariables;
            ActivitySpecific = activitySpecific;
            DynamicDataProvider = dynamicDataProvider;
            Factory = factory;
            Logger = logger;
            MediaSetFactory = mediaSetFactory;
            MediaElementLoaderFactory = mediaElementLoaderFactory;
            RandomFactory = randomFactory;
            Application = application;
            PreferenceScreen = preferenceScreen;
            PauseScreen = pauseScreen;
            RewardManager = rewardManager;
            PrintManager = printManager;
            SequenceDataProvider = sequenceDataProvider;
            SessionData = sessionData;
            AuthenticationInfo = authenticationInfo;
            BlinkManager = blinkManager;
            RecordingsUploader = recordingsUploader;
            Stub = stub;
            MeasurementReporter = measurementReporter;
            NetworkMonitor = networkMonitor;
            RewardInterceptor = rewardInterceptor;
            GlobalMediaSet = globalMediaSet;
            ActivityMetaData = activityMetaData;
        }

        /// <summary>
        /// With private setters, only this class could change a value after construction, and it
        /// never does.
        /// </summary>
        public IStateManager StateManager { get; private set; }

        public IAudioManager AudioManager { get; private set; }

        public ITimeOutManager TimeOutManager { get; private set; }

        public IPauseManager PauseManager { get; private set; }

        /// <summary>
        /// Built for this activity alone, on its own media set.
        /// </summary>
        public IRecordingManager RecordingManager { get; private set; }

        public IInputManager InputManager { get; private set; }

        public IProtectedKeysManager ProtectedKeysManager { get; private set; }

        /// <summary>
        /// The activity's own media set, empty until the activity looks its media up.
        /// </summary>
        public IMediaSet MediaSet { get; private set; }

        /// <summary>
        /// NavBar and UtilBar are concrete classes, not interfaces like most of the others, so a
        /// substitute must be one of those types or derive from them.
        /// </summary>
        public NavBar NavBar { get; private set; }

        public UtilBar UtilBar { get; private set; }

        public Dictionary<string, object> SessionVariables { get; private set; }

        public Dictionary<string, string> ActivitySpecific { get; private set; }

        public IDynamicDataProvider DynamicDataProvider { get; private set; }

        public IFactory Factory { get; private set; }

        public ILogger Logger { get; private set; }

        public IMediaSetFactory MediaSetFactory { get; private set; }

        public IMediaElementLoaderFactory MediaElementLoaderFactory { get; private set; }

        public IRandomFactory RandomFactory { get; private set; }

        public IApplication Application { get; private set; }

        public IPreferenceScreen PreferenceScreen { get; private set; }

        public IPauseScreen PauseScreen { get; private set; }

        public IRewardManager RewardManager { get; private set; }

        public IPrintManager PrintManager { get; private set; }

        public ISequenceDataProvider SequenceDataProvider { get; private set; }

        public ISessionData SessionData { get; private set; }

        public IAuthenticationInfo AuthenticationInfo { get; private set; }

        public IBlinkManager BlinkManager { get; private set; }

        public IRecordingsUploader RecordingsUploader { get; private set; }

        public IStub Stub { get; private set; }

        public IMeasurementReporter MeasurementReporter { get; private set; }

        /// <summary>
        /// Holds the IClientNetworkInfo passed as networkMonitor; the property keeps the
        /// parameter's name rather than the type's.
        /// </summary>
        public IClientNetworkInfo NetworkMonitor { get; private set; }

        public IRewardInterceptor RewardInterceptor { get; private set; }

        /// <summary>
        /// The product's global media set, shared by every activity.
        /// </summary>
        public IMediaSet GlobalMediaSet { get; private set; }

        public ActivityMetaData ActivityMetaData { get; private set; }
    }
}
