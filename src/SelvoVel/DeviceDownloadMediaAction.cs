/*
 * Decides whether device media must be downloaded, and records the media version once caching
 * succeeds. Start compares the media version saved under a product-specific preference key with
 * the saved "AppVersion". A match only counts as up to date when the imls directory also exists. A
 * download runs when media is not up to date or a new language is present, with user input
 * disabled and sleep prevented. After a successful cache, CacheMediaAndGetStatus saves the app
 * version under the same key and restores input and sleep.
 */
using System;
using System.Collections.Generic;
using Lanvania.Business.Model;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Static;
using SelvoVel.Media;

namespace SelvoVel
{
	public class DeviceDownloadMediaAction : DownloadMediaAction
	{
		private readonly IDirectory _directory;
		private readonly MediaPathResolver _mediaPathResolver;
		private readonly ILogger _logger;
		private readonly IPreferences _preferences;		
		private bool _isUpToDate;
		private string _appVersion;
		private readonly string _mediaVersionKey;
		
		public DeviceDownloadMediaAction(
			IDownloadMediaView downloadMediaView,
			IMediaLocator mediaLocator,
			IFile file,
			IDirectory directory, 
			MediaPathResolver mediaPathResolver,
			DownloadQueue downloadQueue,
			ILogger logger,
			IPreferences preferences,
			IDeviceUtilities deviceUtilities,
			ICacheListProvider cacheListProvider, 
			IMediaUnarchiver mediaUnarchiver,
			DownloadHash downloadHash, IProductFeatureInfo productFeatureInfo) : 
				base(downloadMediaView, mediaLocator, file, mediaPathResolver, downloadQueue, logger, deviceUtilities, cacheListProvider, directory, mediaUnarchiver, downloadHash)
		{
			_directory = directory;
			_mediaPathResolver = mediaPathResolver;
			_logger = logger;
			_preferences = preferences;
			// The Lanvania product uses "MediaVersion" and every other product uses
			// "MediaVersionSpanish", so each product keeps its own media version.
			_mediaVersionKey = productFeatureInfo.ProductFeature == ValneRex.Enum.Product.Lanvania ? "MediaVersion" : "MediaVersionSpanish";
		}
		
		public override Common.Tasks.Task Start()
		{
			_appVersion = _preferences.GetString("AppVersion");
			
			_logger.DebugFormat("App Version is {0}", _appVersion);
			_logger.Debug("Checking for previous version in preferences 'MediaVersion'");
			
			var versionFromPreferences = _preferences.GetString(_mediaVersionKey);
			
			// A saved version is ignored when the imls directory is missing, so deleted media is
			// downloaded again even if a version was recorded.
			if (!string.IsNullOrEmpty(versionFromPreferences)
			    && ProcessedSomeImls)
			{
				// A stored "*" marks media as up to date without comparing it to the app version.
				if (versionFromPreferences == "*")
				{
					_logger.Info("Skipping media check due to * in version file.");
					_isUpToDate = true;
				}
				else
				{
	                // Both sides are trimmed, so " 2.1" and "2.1" count as a match.
	                if (versionFromPreferences.Trim() == _appVersion.Trim())
	                {
	                    _logger.InfoFormat("Media is up to date (version {0})", versionFromPreferences);
	                    _isUpToDate = true;
	                }
	                else
	                {
	                    	_logger.InfoFormat("Media version '{0}' does not match app version '{1}'.", 
	                                       versionFromPreferences, 
	                                       _appVersion);
	                }
				}
			}
			else
			{
				_logger.Info("No previous media version found");
			}

			// For example, a saved "2.1", an app version "2.1", an existing imls directory and no
			// new language return a completed true task and skip the download.
			if (IsUpToDateAndMediaHasBeenProcessed == false || NewLanguage)
			{
				//Disable user input during the media download
				UserInput.Disable();

				//Do not allow the device to go to sleep during a media download operation
				DeviceUtilities.PreventSleep();

				return base.Start();
			}
			else
			{
				return Common.Tasks.Task.FromResult(true);
			}

		}

		/// <summary>
		/// Directory existence is checked again on every read, not cached from Start.
		/// </summary>
		public bool IsUpToDateAndMediaHasBeenProcessed
		{
			get
			{
				return _isUpToDate && ProcessedSomeImls;
			}
		}
		
		private bool ProcessedSomeImls
		{
			get 
			{
				return _directory.Exists(_mediaPathResolver.GetImlsPath());
			}
		}
		
		/// <summary>
		/// Sleep is re-enabled only for non-archive errors; archive errors leave sleep prevention
		/// in place before the base handling runs.
		/// </summary>
		protected override void OnDownloadError(object sender, DownloadErrorEventArgs e)
		{
			if (!e.IsArchive)
			{
				DeviceUtilities.EnableSleep();
			}

			base.OnDownloadError(sender, e);
		}

		public override bool CacheMediaAndGetStatus(HashSet<QuaviTix.Language> cachableLanguages, HashSet<QuaviTix.Language> newLanguages)
		{
			// The shortcut applies only when newLanguages is null, so any non-null set, even an
			// empty one, goes through the base caching.
			if(IsUpToDateAndMediaHasBeenProcessed && newLanguages == null)
			{
				return true;
			}

			var result = base.CacheMediaAndGetStatus(cachableLanguages, newLanguages);

			if (result)
			{
				if (string.IsNullOrEmpty(_appVersion))
				{
					_logger.InfoFormat("Not writing out new media version because appVersion is empty");
				}
				else if (SomeFilesFailed)
				{
					_logger.InfoFormat("Not writing out new media version because of download failures");
				}
				else
				{
					// Saving the version here lets the next Start treat the media as up to date
					// and skip the download.
					_logger.InfoFormat("Saving media version '{0}' to preference 'MediaVersion'", _appVersion);    
					_preferences.SetString(_mediaVersionKey, _appVersion);
				}

				//Re-enable user input
				UserInput.Enable();

				//Allow the device to go to sleep after media download is complete
				DeviceUtilities.EnableSleep();

				return true;
			}

			// On failure, user input and sleep stay as they were.
			return false;
		}
	}
}
