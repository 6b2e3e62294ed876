/*
 * Finds the media servers for the current session by asking the engine, through IEngineProxy, with
 * a ListMediaServersByTokenRequest. Each outcome (a response, the proxy's error callback, or an
 * exception thrown while sending) goes to HandleResponse, which hands the list to the caller's
 * callback. When that list is empty, one server built from the engine address saved in preferences
 * is put in its place. Callers therefore get the engine's servers, that single fallback, or an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Agatha.Common;
using Agatha.Common.WCF;
using Lanvania.Business.Model;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Static;
using Lanvania.Services.RequestsAndResponses;
using Uniject;

namespace SelvoVel.Media
{
    public class MediaServerLocator 
    {
        private readonly ILogger _logger;
        private readonly IEngineProxy _engineProxy;
        private readonly IPreferences _preferences;
        private readonly IApplication _application;

        public MediaServerLocator(ILogger logger, IEngineProxy engineProxy, IPreferences preferences, IApplication application)
        {
            _logger = logger;
            _engineProxy = engineProxy;
            _preferences = preferences;
            _application = application;
        }

        /// <summary>
        /// Results come back only through callback, never as a return value.
        /// </summary>
        public void GetMediaServers(Action<IList<InstitutionMediaServer>> callback)
        {
            _logger.Debug("Asking engine for list of media servers.");

            try
            {
                // The token stays null when no StartStudentResponse is stored in the session
                // variables, and the request is still sent with that null token.
                byte[] token = null;
                if (Persistent.SessionVariables.ContainsKey("StartStudentResponse"))
                {
                    token = ((StartStudentResponse)Persistent.SessionVariables["StartStudentResponse"]).Token;
                }

                _engineProxy.ProcessRequest(
                    new Request[] { new ListMediaServersByTokenRequest { Token = token } },
                    responses =>
                    {
                        var mediaServerResponse = responses.Get<ListInstitutionMediaServersResponse>();

                        // Full InstitutionMediaServer entries are used when present; when
                        // MediaServers is null, each plain URL in MediaServerUrls is wrapped as an
                        // Information-type server instead.
                        var mediaServers = mediaServerResponse.MediaServers != null
                                               ? mediaServerResponse.MediaServers.ToList()
                                               : mediaServerResponse.MediaServerUrls.Select(x => new InstitutionMediaServer(x, (byte)InstitutionMediaServer.ServerType.Information)).ToList();

                        _logger.DebugFormat("Engine responded with list of {0} media servers.", mediaServers.Count);
                        HandleResponse(callback, mediaServers);
                    },
                    ex =>
                    {
                        // A failed request is handled like an empty answer, so the engine-address
                        // fallback in HandleResponse still gets a chance.
                        _logger.Debug("Engine didn't respond to request for list of media servers.");
                        HandleResponse(callback, new List<InstitutionMediaServer>());
                    },
                    null,
                    null
                );

            }
            catch(Exception ex)
            {
                // Covers exceptions thrown while building or sending the request; the caller still
                // receives a list through the same fallback path.
                _logger.DebugFormat("Exception requesting list of media servers.  Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
                HandleResponse(callback, new List<InstitutionMediaServer>());
            }
        }

        private void HandleResponse(Action<IList<InstitutionMediaServer>> callback, List<InstitutionMediaServer> mediaServers)
        {
            // this is a fallback.
            if (!mediaServers.Any())
            {
                // engine can also be the media server
                var engineServer = GetEngineMediaServer();
                // GetEngineMediaServer returns null when no engine address is saved or when it
                // can't be turned into a URL, and the callback then gets an empty list.
                if (engineServer != null)
                {
                    mediaServers.Insert(0, engineServer);
                }
            }

            _logger.DebugFormat("Current media servers are: {0}",
                                     string.Join("|", mediaServers.Select(u => u.Url).ToArray()));

            callback(mediaServers);
        }

        /// <summary>
        /// This implementation can *only* be used as a fallback option for unsecured configurations -- do *not* attempt to guess auth info.
        /// </summary>
        private InstitutionMediaServer GetEngineMediaServer()
        {
            // The saved address is handled whether it is a bare host, a host with a port, or a
            // full http or https URL.
            var address = _preferences.GetString("EngineAddress_sync");

            if (string.IsNullOrEmpty(address))
            {
                _logger.WarnFormat("Engine address not found in preferences.");
                return null;
            }
            try
            {
                if (address.ToLower().StartsWith("http://") || address.ToLower().StartsWith("https://"))
                {
                    var uri = new Uri(address);
                    address = uri.Host;
                }

                return _application.ForceHttps
                           ? new InstitutionMediaServer(new UriBuilder("https://" + address) { Port = 8443, Path = "media/"}.ToString(), (byte)InstitutionMediaServer.ServerType.Information)
                           : new InstitutionMediaServer(new UriBuilder("http://" + address) { Port = 8080,  Path = "media/" }.ToString(), (byte)InstitutionMediaServer.ServerType.Information);
            }
            catch(Exception ex)
            {
                _logger.WarnFormat("Unable to build the media address from engine address {0}: {1}", address, ex.ToString());
                return null;
            }
        }
    }
}
