/*
 * Fetches single sign-on settings from an engine server and caches them for later queries.
 * Intialize either clears the cache when the cloud detector reports cloud use, or points the
 * engine proxy at the address stored under "EngineAddress_sync" and sends one
 * SingleSignOnDetailsRequest. The proxy callbacks fill the dispatcher page, realm and enabled
 * flag, then complete a TaskCompletionSource whose task the caller awaits. GetRedirectUrl and
 * IsSingleSignOnEnabled read those cached fields, so they reflect the last successful load or the
 * cleared state.
 */
using System;
using Agatha.Common;
using SelvoVel;
using QuaviTix.Tasks;
using Lanvania.Framework;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;
using Lanvania.Services.RequestsAndResponses;
using Uniject;
using JetBrains.Annotations;

namespace Assets.Source
{
    [UsedImplicitly]
    public class SingleSignOnDetails : ISingleSignOnDetails
    {
        /// <summary>
        /// Completion source of the current load, replaced by each LoadEngineSsoSettings call;
        /// Intialize inspects it to refuse a second load while one is pending.
        /// </summary>
        private TaskCompletionSource<SingleSignOnDetailsResult> _tcs;
        private readonly IEngineProxy _engineProxy;
        private readonly IApplication _application;
        private readonly ILogger _logger;
        private readonly IPreferences _preferences;
        private readonly ICloudDetector _cloudDetector;
        private string _dispatcherPage;
        private string _realm;
        private bool _isSsoEnabled;

        public SingleSignOnDetails(IEngineProxy engineProxy, IApplication application, ILogger logger, IPreferences preferences, ICloudDetector cloudDetector)
        {
            _engineProxy = engineProxy;
            _application = application;
            _logger = logger;
            _preferences = preferences;
            _cloudDetector = cloudDetector;
        }

        public string GetRedirectUrl()
        {
            // Plain concatenation with no encoding: dispatcher "/sso/dispatch" and realm "corp"
            // give "/sso/dispatch?realm=corp"; before any load both fields are null and C#
            // concatenation yields just "?realm=".
            return _dispatcherPage + "?realm=" + _realm;
        }

        public bool IsSingleSignOnEnabled()
        {
            return _isSsoEnabled;
        }

        public Task<SingleSignOnDetailsResult> Intialize()
        {
            // A completed earlier task is simply replaced; only one still pending makes this
            // throw.
            if (_tcs != null && !_tcs.Task.IsCompleted)
                throw new InvalidOperationException("Previous SSO Settings task is not complete");

            // In cloud mode the cached values are cleared and null is returned instead of a task,
            // so callers must handle a null result.
            if (_cloudDetector.UseCloud)
            {
                _dispatcherPage = null;
                _realm = null;
                _isSsoEnabled = false;
                return null;
            }
            else
            {
                return LoadEngineSsoSettings(_preferences.GetString("EngineAddress_sync"));
            }
        }

        private Task<SingleSignOnDetailsResult> LoadEngineSsoSettings(string engineAddress)
        {
            _tcs = new TaskCompletionSource<SingleSignOnDetailsResult>();

            try
            {
                // The server name is set before the reachability check, so the proxy is retargeted
                // even when no request is sent.
                _engineProxy.ServerName = engineAddress;

                if (_application.InternetReachability == NetworkReachability.NotReachable)
                {
                    // Thrown so the catch below completes the task with a null result instead of
                    // leaving it pending.
                    throw new NoNetworkConnection();
                }

                _logger.InfoFormat("Requesting information about single sign on  details.");

                _engineProxy.ProcessRequest(new Request[] {new SingleSignOnDetailsRequest()}, responses =>
                {
                    var response = responses.Get<SingleSignOnDetailsResponse>();
                    // Cached fields change only when a response of the expected type is present.
                    if (response != null)
                    {
                        _isSsoEnabled = response.SsoEnabled;
                        _dispatcherPage = response.DispatcherPageUrl;
                        _realm = response.Realm;

                        _tcs.SetResult(new SingleSignOnDetailsResult
                            {
                                DispatcherPage = response.DispatcherPageUrl,
                                Realm = response.Realm,                                  
                                SettingsLoaded = true,
                                SsoEnabled = response.SsoEnabled
                            });
                    }
                    else
                    {
                        // With no matching response the cached values keep whatever the previous
                        // load set.
                        _tcs.SetResult(new SingleSignOnDetailsResult {SettingsLoaded = false});
                    }
                }, ex =>
                {
                    _logger.Info("Issue getting SSO details from the engine. Assuming that SSO is not setup and will disable Service provided Logins until next login. This message applies only when SSO is enabled.");
                    // A failed request also completes with SettingsLoaded false, so awaiting
                    // callers are never left waiting.
                    _tcs.SetResult(new SingleSignOnDetailsResult {SettingsLoaded = false});
                });
            }
            catch (Exception x)
            {
                // Synchronous failures complete the task with null rather than faulting it.
                _tcs.SetResult(null);
                _logger.Debug("ProcessRequest exception: "+x.Message + ", stack: "+x.StackTrace);
            }

            return _tcs.Task;
        }
    }
}
