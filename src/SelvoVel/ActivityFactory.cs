/*
 * Builds an Activity from its name in stages: it looks up the activity's metadata, loads the
 * activity and dataset JSON into a shared dynamic data provider, then binds one
 * ActivityDependencies bundle in a temporary container scope and resolves the activity's concrete
 * type through it. Loading runs as a chain of task continuations, each feeding a
 * TaskCompletionSource, so data fetched through IDataFileRetriever can finish later while local
 * files complete at once. Activity data always loads before dataset data, and the scope is
 * disposed right after the activity is resolved. The previewer entry first adds the container
 * bindings that the file retriever path needs.
 */
using Assets.Source.Framework;
using SelvoVel.Helpers;
using SelvoVel.Media;
using QuaviTix;
using QuaviTix.Tasks;
using Lanvania.Framework;
using Lanvania.Framework.ServerCommunication;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Static;
using ValneRex.UI;
using System;
using System.Collections.Generic;
using Zenject;

namespace SelvoVel
{
    /// <summary>
    /// Holds the services that every created activity shares; only the RecordingManager and the
    /// dependency bundle are made new on each call.
    /// </summary>
    public class ActivityFactory
    {
        private readonly IMediaSetFactory _mediaSetFactory;
        private readonly IStateManager _stateManager;
        private readonly IPauseManager _pauseManager;
        private readonly IProtectedKeysManager _protectedKeysManager;
        private readonly ILogger _logger;
        private readonly IFactory _factory;
        private readonly IMicrophone _microphone;
        private readonly IMediaElementLoaderFactory _mediaElementLoaderFactory;
        private readonly IRandomFactory _randomFactory;
        private readonly IActivityTimerFactory _activityTimerFactory;
        private readonly IMediaSet _globalMediaSet;
        private readonly IApplication _application;
        private readonly ITimeOutManager _timeOutManager;
        private readonly DiContainer _container;
        private readonly IActivityNameMap _activityNameMap;

        /// <summary>
        /// Several parameters are concrete classes but are stored as their interfaces, and only the
        /// MediaSet of the GlobalMediaContainer is kept.
        /// </summary>
        public ActivityFactory(IMediaSetFactory mediaSetFactory, StateManager stateManager, PauseManager pauseManager, ProtectedKeysManager protectedKeysManager, ILogger logger, Factory factory, IMicrophone microphone, MediaElementLoaderFactory mediaElementLoaderFactory, IRandomFactory randomFactory, IActivityTimerFactory activityTimerFactory, GlobalMediaContainer globalMediaContainer, IApplication application, ITimeOutManager timeOutManager, IActivityNameMap activityNameMap, DiContainer container)
        {
            _mediaSetFactory = mediaSetFactory;
            _stateManager = stateManager;
            _pauseManager = pauseManager;
            _protectedKeysManager = protectedKeysManager;
            _logger = logger;
            _factory = factory;
            _microphone = microphone;
            _mediaElementLoaderFactory = mediaElementLoaderFactory;
            _randomFactory = randomFactory;
            _activityTimerFactory = activityTimerFactory;
            // The global media set is read once here, so every activity this factory creates gets
            // this same reference.
            _globalMediaSet = globalMediaContainer.MediaSet;
            _application = application;
            _timeOutManager = timeOutManager;
            _activityNameMap = activityNameMap;
            _container = container;
        }

        /// <summary>
        /// The task is complete on return when the activity's data is bundled; data the session
        /// names as preview files is fetched first, so the task completes later.
        /// </summary>
        public Task<Activity> Create(string activityName, int dataset)
        {
            return CreateActivityTask(activityName);
        }

        public Task<Activity> CreateActivityForPreviewer(string activityName, int dataset)
        {
            //this is done here so that we get a new root container that has these bindings
            //ClientInstaller does these bindings but the previewer would create a new root container
            _container.Rebind<IMediaServerChooser>().ToSingle<CysatoMediaServerChooser>();
            // The load methods resolve IDataFileRetriever whenever the session names a preview
            // data file, so this binding must exist before loading starts; Rebind replaces an
            // existing IMediaServerChooser binding, while Bind only adds one.
            _container.Bind<IDataFileRetriever>().ToTransient<DataFileRetriever>();

            return CreateActivityTask(activityName);
        }

        private Task<Activity> CreateActivityTask(string activityName)
        {
            // The returned task is completed by hand, with either the created Activity or the
            // first exception raised by loading or construction.
            var tcs = new TaskCompletionSource<Activity>();

            var activityData = _activityNameMap.GetActivityDetailsFromName(activityName);
            // An unknown name throws straight out of this call instead of faulting the returned
            // task.
            if (activityData == null)
                throw new ArgumentException("Could not find activity '" + activityName + "' in activity list. It must be invalid");

            // Setup a Scope for the Bindings created below, so that they can all be disposed at once
            var scope = _container.CreateScope();

            // Always resolve this no matter what, as we require it at runtime for templated activities
            var dynamicDataProvider = _container.Resolve<IDynamicDataProvider>();

            // Construction waits for both loads because the activity is resolved with the same
            // dynamicDataProvider that those loads fill.
            LoadActivityAndDatasetData(activityData, dynamicDataProvider).ContinueWith(loadDataTask =>
            {
                try
                {
                    // Reading Result inside the try lets a failed load reach the catch and fault
                    // tcs before any binding is made.
                    var loaded = loadDataTask.Result;
                    // Exceptions from binding the dependencies or resolving the activity type also
                    // land in the catch and fault the task.
                    var createdActivity = CompletePostDatasetDataSetup(scope, activityData, dynamicDataProvider);

                    tcs.SetResult(createdActivity);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            }, TaskContinuationOptions.ExecuteSynchronously);

            return tcs.Task;
        }

        private Task<string> LoadActivityAndDatasetData(ActivityMetaData activityData, IDynamicDataProvider dataProvider)
        {
            var loadingTask = new TaskCompletionSource<string>();

            // This name is used as the dataset file name for non-templated activities and appears
            // in every error message below.
            var activityFilename = ActivityFilenameHelpers.GetActivityFilename(activityData.ActivityName, _activityNameMap);

            // Dataset loading starts only after activity loading has completed, and only if it
            // succeeded; a synchronous throw from LoadActivityData itself (such as a missing
            // ActivityJsonFile) escapes this method before any continuation exists, while throws
            // from LoadDatasetData are caught below.
            LoadActivityData(dataProvider, activityData, activityFilename).ContinueWith(x =>
            {
                try
                {
                    var activityResult = x.Result;
                    LoadDatasetData(dataProvider, activityData, activityFilename).ContinueWith(y =>
                    {
                        try
                        {
                            var datasetResult = y.Result;
                            // The combined task always completes with an empty string; callers
                            // only wait on it for completion or failure.
                            loadingTask.SetResult(string.Empty);
                        }
                        catch (Exception e)
                        {
                            loadingTask.SetException(e);
                        }
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }
                catch (Exception e)
                {
                    // Reached when the activity load failed or when LoadDatasetData threw
                    // synchronously.
                    loadingTask.SetException(e);
                }
            }, TaskContinuationOptions.ExecuteSynchronously);

            return loadingTask.Task;
        }

        private Task<string> LoadActivityData(IDynamicDataProvider dataProvider, ActivityMetaData activityData, string activityFilename)
        {
            var activityDataTask = new TaskCompletionSource<string>();

            // Only templated activities have a separate activity JSON; for any other activity this
            // step completes at once with an empty string.
            if (activityData.IsTemplatedActivity)
            {
                // This check runs before the session lookup, so a templated activity without
                // ActivityJsonFile fails even when the session names a preview file.
                if (string.IsNullOrEmpty(activityData.ActivityJsonFile))
                    throw new ArgumentException(string.Format("Templated activity: [{0}] is missing its activity json file.", activityFilename));

                // A session ActivityDataFile value takes precedence over the bundled file: the
                // text is fetched through the retriever and parsed with LoadTemplatedActivityJson,
                // so this task completes only when that retrieval does.
                if (Persistent.SessionVariables.ContainsKey("ActivityDataFile"))
                {
                    var retriever = _container.Resolve<IDataFileRetriever>();

                    // ToString is applied to whatever object the session stores under this key.
                    string fileName = Persistent.SessionVariables["ActivityDataFile"].ToString();

                    _logger.Debug("Retrieving activity data from file: " + fileName);

                    retriever.RetrievePreviewData(fileName).ContinueWith(task =>
                    {
                        try
                        {
                            // Parsing must come before the emptiness check, and the retrieved text
                            // becomes this task's result.
                            dataProvider.LoadTemplatedActivityJson(task.Result);
                            EnsureActivityDataExists(dataProvider, activityFilename);
                            activityDataTask.SetResult(task.Result);
                        }
                        catch (Exception e)
                        {
                            activityDataTask.SetException(e);
                        }
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }
                else
                {
                    // Example: ActivityJsonFile "Demo" loads "ActivityData/Demo.json", and the
                    // task is completed synchronously.
                    dataProvider.LoadTemplatedActivityJsonFile("ActivityData/" + activityData.ActivityJsonFile + ".json");
                    EnsureActivityDataExists(dataProvider, activityFilename);

                    activityDataTask.SetResult(string.Empty);
                }
            }
            else
            {
                activityDataTask.SetResult(string.Empty);
            }

            return activityDataTask.Task;
        }

        /// <summary>
        /// Mirrors LoadActivityData, but it fills ParsedObjects through LoadJson or LoadJsonFile
        /// and reads the DatasetDataFile session key.
        /// </summary>
        private Task<string> LoadDatasetData(IDynamicDataProvider dataProvider, ActivityMetaData activityData, string activityFilename)
        {
            var datasetDataTask = new TaskCompletionSource<string>();

            if (activityData.IsTemplatedActivity)
            {
                if (Persistent.SessionVariables.ContainsKey("DatasetDataFile"))
                {
                    var retriever = _container.Resolve<IDataFileRetriever>();

                    string fileName = Persistent.SessionVariables["DatasetDataFile"].ToString();

                    _logger.Debug("Retrieving dataset data from file: " + fileName);

                    retriever.RetrievePreviewData(fileName).ContinueWith(task =>
                    {
                        try
                        {
                            dataProvider.LoadJson(task.Result);
                            EnsureDatasetDataExists(dataProvider, activityFilename);
                            datasetDataTask.SetResult(task.Result);
                        }
                        catch (Exception e)
                        {
                            datasetDataTask.SetException(e);
                        }
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }
                else
                {
                    // Example: DatasetJsonFile "Set1" loads "DynamicData/Set1.json".
                    dataProvider.LoadJsonFile("DynamicData/" + activityData.DatasetJsonFile + ".json");
                    EnsureDatasetDataExists(dataProvider, activityFilename);
                    datasetDataTask.SetResult(string.Empty);
                }
            }
            else
            {
                // Non-templated activities take their dataset from the activity file name, for
                // example activityFilename "Demo" loads "DynamicData/Demo.json", and they skip the
                // emptiness check.
                dataProvider.LoadJsonFile("DynamicData/" + activityFilename + ".json");
                datasetDataTask.SetResult(string.Empty);
            }

            return datasetDataTask.Task;
        }

        private void EnsureActivityDataExists(IDynamicDataProvider dataProvider, string activityFilename)
        {
            // A null or empty TemplatedActivityParsedObjects counts as a failed load; callers run
            // this only after parsing into the same provider.
            if (dataProvider.TemplatedActivityParsedObjects == null || dataProvider.TemplatedActivityParsedObjects.Count == 0)
                throw new ArgumentException(string.Format("Templated activity: [{0}] is missing the data from its activity json file.", activityFilename));
        }

        private void EnsureDatasetDataExists(IDynamicDataProvider dataProvider, string activityFilename)
        {
            // Same rule for the dataset side: a null or empty ParsedObjects is rejected.
            if (dataProvider.ParsedObjects == null || dataProvider.ParsedObjects.Count == 0)
                throw new ArgumentException(string.Format("Templated activity: [{0}] is missing the data from its dataset json file.", activityFilename));
        }

        /// <summary>
        /// Order matters: ActivityDependencies is bound only in the scope, so it must be bound
        /// before the type is resolved, and the scope may only be disposed afterwards.
        /// </summary>
        private Activity CompletePostDatasetDataSetup(BindScope scope, ActivityMetaData activityData, IDynamicDataProvider dataProvider)
        {
            BindActivityDependencies(scope, dataProvider, activityData);

            // The concrete Activity subclass comes from the metadata through the name map, and
            // resolving by Type lets the container build whichever activity was requested.
            var activityType = _activityNameMap.GetActivityTypeFromMetaData(activityData);

            var createdActivity = (Activity)_container.Resolve(activityType);

            // Dispose the "scope" that was created when creating this Activity.
            // This will remove all the temporary bindings that were made for this activity creation.
            scope.Dispose();

            return createdActivity;
        }

        /// <summary>
        /// Everything except the final binding is resolved from the root container, so these
        /// services are shared across activities; the RecordingManager is the one object created
        /// fresh for each activity.
        /// </summary>
        private void BindActivityDependencies(BindScope scope, IDynamicDataProvider dataProvider, ActivityMetaData activityMetaData)
        {
            // From the real "container"

            var activityMediaSet = _container.Resolve<IMediaSet>();
           
            var clientDebugInfo = _container.Resolve<ClientDebugInfo>();
            var navBar = _container.Resolve<NavBar>();
            var utilBar = _container.Resolve<UtilBar>();
            var audioManager = _container.Resolve<AudioManager>();            

            var recordingManager = new RecordingManager(audioManager, _pauseManager, activityMediaSet, _microphone, _mediaElementLoaderFactory, _activityTimerFactory, _logger, _container.Resolve<IDateTime>());
            // ClientDebugInfo receives this activity's RecordingManager and the shared state
            // manager by direct field assignment.
            clientDebugInfo._recordingManager = recordingManager;

            clientDebugInfo._stateManager = _stateManager;

            // The protected-keys flag is copied from Persistent on each creation, so a changed
            // setting applies to the next activity built.
            _protectedKeysManager.IsEnabled = Persistent.ProtectedKeysEnabled;
            var preferenceScreen = _container.Resolve<IPreferenceScreen>();
            var pauseScreen = _container.Resolve<PauseScreen>();
            var inputManager = _container.Resolve<IInputManager>();
            var rewardManager = _container.Resolve<IRewardManager>();
            var printManager = _container.Resolve<PrintManager>();
            var sequenceDataProvider = _container.Resolve<ISequenceDataProvider>();
            var sessionData = _container.Resolve<ISessionData>();
            var authenticationInfo = _container.Resolve<IAuthenticationInfo>();
            var blinkManager = _container.Resolve<IBlinkManager>();
            var recordingsUploader = _container.Resolve<IRecordingsUploader>();
            var stub = _container.Resolve<IStub>();
            var measurementReporter = _container.Resolve<IMeasurementReporter>();
            var networkMonitor = _container.Resolve<IClientNetworkInfo>();
            var rewardInterceptor = _container.Resolve<IRewardInterceptor>();
            
            // Bind Objects for the Installer

            scope.Bind<ActivityDependencies>().ToInstance(new ActivityDependencies(
                _stateManager,
                audioManager,
                _timeOutManager,
                _pauseManager,
                recordingManager,
                inputManager,
                _protectedKeysManager,
                activityMediaSet,
                navBar,
                utilBar,
                Persistent.SessionVariables,
                Persistent.ActivitySpecific,
                dataProvider,
                _factory,
                _logger,
                _mediaSetFactory,
                _mediaElementLoaderFactory,
                _randomFactory,
                _application,
                preferenceScreen,
                pauseScreen,
                rewardManager,
                printManager,
                sequenceDataProvider,
                sessionData,
                authenticationInfo,
                blinkManager,
                recordingsUploader,
                stub,
                measurementReporter,
                networkMonitor,
                rewardInterceptor,
                _globalMediaSet,
                activityMetaData
            ));
        }
    }
}
