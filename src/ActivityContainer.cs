using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Framework;
using Lanvania.Automation.Interface;
using Lanvania.Framework;
using Lanvania.Framework.ServerCommunication;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using SelvoVel;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using UnityEngine;
using Zenject;
using ILogger = ValneRex.Framework.ILogger;

/// <summary>
/// The main scene's activity loader. On Start it loads the application, takes the activity and
/// dataset from the launch URL (and reads the program's settings), loads the global media and then
/// the first activity. Each activity runs under a MenuOrchestrator, a logged-in student's under a
/// SequencedOrchestrator; the session goes on after the login with the activity the server gives. A new activity replaces the running one at the next frame, so a
/// request made from inside the running activity's callbacks does not dispose it while they run.
/// </summary>
public class ActivityContainer : MonoBehaviour, IActivityLoader
{
    [Inject] private DiContainer _container;
    [Inject] private IApplication _application;
    [Inject] private IUrlActivityLoader _urlActivityLoader;
    [Inject] private GlobalMediaContainer _globalMediaContainer;
    [Inject] private IPreferences _preferences;
    [Inject] private ILogger _logger;
    [Inject] private IAutomationDetector _automationDetector;
    [Inject] private ISettingsProcessor _settingsProcessor;
    [Inject] private IAuthenticationInfo _authenticationInfo;
    [Inject] private IServerCommunication _serverCommunication;
    [Inject] private ILayoutManager _layoutManager;

    private ActivityFactory _activityFactory;
    private IActivity _activity;
    private ActivityOrchestrator _orchestrator;
    private Action _loadNextActivity;
    private HashSet<ISprite> _spritesBeforeActivity = new HashSet<ISprite>();

    private void Start()
    {
        _logger.Info("ActivityContainer: Loading the application");
        _application.Load();

        // Without a launch URL the first activity is Persistent's default.
        Task settingsRead = Task.FromResult(true);
        if (!string.IsNullOrEmpty(_application.AbsoluteUrl))
        {
            _logger.Info("ActivityContainer: Launch URL " + _application.AbsoluteUrl);
            _urlActivityLoader.LoadActivityParameters(_application.AbsoluteUrl);
            // The activity of the URL comes without Initial, which reads the program's settings
            // (the media servers among them), so they are read here.
            settingsRead = _settingsProcessor.GetAndProcessSettingsBundle();
        }

        settingsRead.ContinueWith(settings =>
        {
            _logger.Info("ActivityContainer: Loading the global media");
            _globalMediaContainer.DownloadGlobalMediaAndPrepareStubs().ContinueWith(task =>
            {
                // ActivityFactory takes the global media set when it is made, so it is resolved only now.
                _activityFactory = _container.Resolve<ActivityFactory>();
                GetNextActivity(Persistent.NextActivity, Persistent.DataSet, false, Persistent.ActivitySpecific);
            });
        });
    }

    private void Update()
    {
        if (_loadNextActivity != null)
        {
            var loadNextActivity = _loadNextActivity;
            _loadNextActivity = null;
            loadNextActivity();
        }
    }

    public void GetNextActivity(string activity, int dataSet, bool sequencedActivity = true, Dictionary<string, string> activitySpecific = null, Guid? reviewableActivityNode = null, int? timesThrough = null)
    {
        _logger.InfoFormat("ActivityContainer: Next activity {0}, data set {1}", activity, dataSet);
        _loadNextActivity = () => LoadActivity(activity, dataSet, activitySpecific, timesThrough);
    }

    /// <summary>
    /// A logged-in student's session goes on with the activity the server gives (a failed answer
    /// goes back to the login). In menu mode there is no curriculum sequence: the next activity is
    /// the product's menu, or the automation client menu in an automation run.
    /// </summary>
    public void GetNextActivity()
    {
        if (_authenticationInfo.IsStudentLoggedIn)
        {
            _serverCommunication.RequestActivityFromEngine().ContinueWith(task =>
            {
                var next = task.Result as ActivityRequestResult;
                if (next == null || !next.Success)
                {
                    _logger.Error("ActivityContainer: The server gave no next activity, going back to the login screen");
                    GetNextActivity("Initial", 0);
                    return;
                }

                GetNextActivity(next.NextActivity, next.NextDataset, true, next.ActivitySpecificData, null, next.TimesThrough);
            }, TaskContinuationOptions.ExecuteSynchronously);
            return;
        }

        if (_automationDetector.IsAutomation)
        {
            Persistent.LoadAutomationClientMenu();
            GetNextActivity(Persistent.NextActivity, Persistent.DataSet);
            return;
        }

        Product product;
        if (!_preferences.GetString("ProductFeature").ToEnum(out product))
        {
            product = Product.English;
        }

        Persistent.LoadMenuNext(product == Product.Spanish ? "Spanish" : "");
        GetNextActivity(Persistent.NextActivity, Persistent.DataSet);
    }

    /// <summary>
    /// Ends the running activity and its orchestrator before the new activity is created, so the
    /// shared state manager is free for it. Persistent holds what is loaded, for the activity and
    /// for a replay.
    /// </summary>
    private void LoadActivity(string activityName, int dataSet, Dictionary<string, string> activitySpecific, int? timesThrough)
    {
        if (_orchestrator != null)
        {
            // Destroying its game object disposes the orchestrator.
            _orchestrator.GameObject.Destroy();
            _orchestrator = null;
        }

        if (_activity != null)
        {
            _logger.Info("ActivityContainer: Ending activity " + _activity.ActivityName);
            _activity.Dispose();
            // As the next level's load did, the sprites made while the activity ran go with it;
            // the bars and screens there before it (and what is added to them) stay.
            foreach (var sprite in _layoutManager.Sprites.Where(s => s.ParentSprite == null && !_spritesBeforeActivity.Contains(s)).ToList())
            {
                sprite.Dispose();
            }
            _activity = null;
        }

        Persistent.NextActivity = activityName;
        Persistent.DataSet = dataSet;
        Persistent.ActivitySpecific = activitySpecific;
        Persistent.TimesThrough = timesThrough ?? 0;

        _logger.InfoFormat("ActivityContainer: Starting activity {0}, data set {1}", activityName, dataSet);
        // The activity is made once its data has loaded: at once from the bundled files, later
        // from preview files that are fetched.
        _activityFactory.Create(activityName, dataSet).ContinueWith(createActivityTask =>
        {
            _activity = createActivityTask.Result;
            _spritesBeforeActivity = new HashSet<ISprite>(_layoutManager.Sprites);

            // The orchestrator gets the activity from a container of its own and the rest from the scene's.
            // A logged-in student's activity is reported to the server, which chooses the next one (by
            // units with the UseUnitBasedSequence preference); otherwise the program is in menu mode.
            var orchestratorContainer = new DiContainer { FallbackProvider = new DiContainerProvider(_container) };
            orchestratorContainer.Bind<IActivity>().ToInstance(_activity);
            if (!_authenticationInfo.IsStudentLoggedIn)
            {
                _orchestrator = orchestratorContainer.Resolve<MenuOrchestrator>();
            }
            else if (_preferences.GetBoolean("UseUnitBasedSequence"))
            {
                _orchestrator = orchestratorContainer.Resolve<UnitSequenceOrchestrator>();
            }
            else
            {
                _orchestrator = orchestratorContainer.Resolve<SequencedOrchestrator>();
            }
        }, TaskContinuationOptions.ExecuteSynchronously);
    }
}
