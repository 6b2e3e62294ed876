/*
 * Supplies the Spanish product settings. These are a table of translated loading and connection
 * messages, Spanish as the second language, and the connecting loading screen. Pause screen
 * element names are built by prefixing "Esp_" to shared names, except the expand, hide and latency
 * monitor buttons, which keep the base names. The global media set merges two lookups by adding
 * the records of "MediaSetGlobal" into "MediaSetGlobalEspanol" and returning the latter.
 */
using ValneRex.Framework;
using System.Collections.Generic;
using ValneRex.Primitives;
using ValneRex.Media;
using QuaviTix.Tasks;

namespace SelvoVel
{
	class SpanishConfiguration : ProductConfiguration
	{
        /// <summary>
        /// Static, so all instances share one table; the ClientVersion entry keeps its {0}
        /// placeholder for a version number to be filled in.
        /// </summary>
        private static readonly Dictionary<LanguageString, string> _translations = new Dictionary<LanguageString, string> {
            {LanguageString.Loading, "Cargando..."},
            {LanguageString.Connecting, "Conectando..."},
            {LanguageString.ClientVersion, "versión {0}"},
            {LanguageString.ConnectingToCloudServer, "Conectando a su servidor de Northwind"},
            {LanguageString.LoadingInformation, "Cargando información..."},
            {LanguageString.DownloadingAudio, "Descargando audio..."},
            {LanguageString.DownloadingImages, "Descargando imágenes..."},
            {LanguageString.DownloadingVideo, "Descargando video..."},
            {LanguageString.DownloadingMedia, "Descargando multimedia..."},
        };

        protected override Dictionary<LanguageString, string> Translations
        {
            get { return _translations;  }
        }

        /// <summary>
        /// For example, "Esp_" + "PauseScreen_exit" gives "Esp_PauseScreen_exit".
        /// </summary>
        private const string SpanishPrefix = "Esp_";

		public override string EndOfSessionMaterialPath {
			get {
				return "Materials/EspEndOfSessionScreenMaterial";
			}
		}

        public override Common.Language L2
        {
            get	{ return Common.Language.Spanish; }
        }

        /// <summary>
        /// Blue Goldberg is never called in spanish land so we can safely return Connecting Screen.
        /// </summary>
        public override LoadingScreenType LoadingScreenType
        {
            get { return LoadingScreenType.Connecting; }
        }

        public override string PauseScreenTroubleshootName
        {
            get { return SpanishPrefix + "PauseScreen_troubleshoot"; }
        }

		public override string PauseScreenSendButtonName {
			get { return SpanishPrefix + "PauseScreen_send"; }
		}

		public override string PauseScreenRetryButtonName {
			get { return SpanishPrefix + "PauseScreen_retry"; }
		}

        public override string PauseScreenExitButtonName
        {
            get { return SpanishPrefix + "PauseScreen_exit"; }
        }

        public override string PauseScreenContinueButtonName
        {
            get { return SpanishPrefix + "PauseScreen_continue"; }
        }

        public override string PauseScreenExitTextName
        {
            get { return SpanishPrefix + "PauseScreen_Exit_Text"; }
        }

        public override string PauseScreenAreYouSureTextName
        {
            get { return SpanishPrefix + "PauseScreen_Are_You_Sure"; }
        }

        public override string PauseScreenYesButtonName
        {
            get { return SpanishPrefix + "PauseScreen_Yes_Button"; }
        }

        public override string PauseScreenNoButtonName
        {
            get { return SpanishPrefix + "PauseScreen_No_Button"; }
        }

        public override string PauseScreenExpandButtonName
        {
            // These three buttons take the base names unprefixed, so they are the same as in the
            // non-prefixed configuration.
            get { return BaseExpandButtonName; }
        }

        public override string PauseScreenHideButtonName
        {
            get { return BaseHideButtonName; }
        }

        public override string PauseScreenLatencyMonitorButtonName
        {
            get { return BaseLatencyMonitorButtonName; }
        }

        /// <summary>
        /// Overriden to inlcude the spanish global media set.
        /// </summary>
        /// <param name="mediaSetFactory"></param>
        /// <returns></returns>
        public override Task<IMediaSet> GetGlobalMediaSetForProduct(MediaSetFactory mediaSetFactory)
        {
            IMediaSet mediaSetGlobal = null;
            IMediaSet mediaSetEspanol = null;
            // The returned task completes only through tcs, which is set once both lookups have
            // finished.
            var tcs = new TaskCompletionSource<IMediaSet>();
            var queue = new TaskQueue();

            // Each lookup's continuation stores its result in a captured local, and both locals
            // are read only in the queue's continuation.
            queue.Add(mediaSetFactory.LookupMedia("MediaSetGlobal").ContinueWith(task => mediaSetGlobal = task.Result));
            queue.Add(mediaSetFactory.LookupMedia("MediaSetGlobalEspanol").ContinueWith(task => mediaSetEspanol = task.Result));

            // If the queue faults, NotOnFaulted skips this block and tcs is never set, so the
            // returned task never completes.
            queue.ContinueWith(task =>
            {
                // Global records are added into the Spanish set, so that set is modified in place
                // and is the one returned.
                mediaSetEspanol.AddMediaRecords(mediaSetGlobal.GetMediaRecords());
                tcs.SetResult(mediaSetEspanol);

            },TaskContinuationOptions.NotOnFaulted);

            // Called only after both lookups are queued and the continuation is attached.
            queue.DoneCollectingTasks();

            return tcs.Task;
        }
    }
}
