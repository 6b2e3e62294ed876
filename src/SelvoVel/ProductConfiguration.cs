/*
 * Abstract per-language product settings. Subclasses supply a translation table, the second
 * language, the loading-screen type, an end-of-session material path, pause-screen element names
 * and a global media set. The public Base… constants give shared default pause-screen names that
 * subclasses may return.
 */
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Media;

namespace SelvoVel
{
    /// <summary>
    /// Contains the translations and localization information for a language
    /// </summary>
    internal abstract class ProductConfiguration
    {
        /// <summary>
        /// Public constants holding shared pause-screen element names; the abstract PauseScreen
        /// properties below are where each subclass chooses the name it actually uses.
        /// </summary>
        public const string BaseExitTextName = "PauseScreen_Exit_Text";
        public const string BaseAreYouSureTextName = "PauseScreen_Are_You_Sure";
        public const string BaseYesButtonName = "PauseScreen_Yes_Button";
        public const string BaseNoButtonName = "PauseScreen_No_Button";
        public const string BaseExpandButtonName = "PauseScreen_Expand_Pause";
        public const string BaseHideButtonName = "PauseScreen_Hide_Pause";
        public const string BaseContinueButtonName = "PauseScreen_continue";
        public const string BaseExitButtonName = "PauseScreen_exit";
        public const string BaseRetryButtonName = "PauseScreen_retry";
        public const string BaseSendButtonName = "PauseScreen_send";
        public const string BaseTroubleshootButtonName = "PauseScreen_troubleshoot";
        public const string BaseLatencyMonitorButtonName = "PauseScreen_LatencyMonitor";

        /// <summary>
        /// Supplied by each subclass and read on every Translate call.
        /// </summary>
        protected abstract Dictionary<LanguageString, string> Translations 
        { 
            get; 
        }

        public abstract QuaviTix.Language L2 { get; }
        public abstract LoadingScreenType LoadingScreenType { get; }
        public abstract string EndOfSessionMaterialPath { get; }
        public abstract string PauseScreenTroubleshootName { get; }
        public abstract string PauseScreenSendButtonName { get; }
        public abstract string PauseScreenLatencyMonitorButtonName { get; }
        public abstract string PauseScreenRetryButtonName { get; }
        public abstract string PauseScreenExitButtonName { get; }
        public abstract string PauseScreenContinueButtonName { get; }
        public abstract string PauseScreenExitTextName { get; }
        public abstract string PauseScreenAreYouSureTextName { get; }
        public abstract string PauseScreenYesButtonName { get; }
        public abstract string PauseScreenNoButtonName { get; }
        public abstract string PauseScreenExpandButtonName { get; }
        public abstract string PauseScreenHideButtonName { get; }

        /// <summary>
        /// Builds this product's global media set asynchronously from the given factory.
        /// </summary>
        public abstract Task<IMediaSet> GetGlobalMediaSetForProduct(MediaSetFactory mediaSetFactory);

        /// <summary>
        /// Looks up the key in the subclass table. A hit is used as a composite format string, so
        /// "Score {0}" with argument 5 gives "Score 5", and string.Format throws when a placeholder
        /// has no matching argument. A miss falls back to key.ToString().
        /// </summary>
        public virtual string Translate(LanguageString key, params object[] formatArgs)
        {
            string value;

            return Translations.TryGetValue(key, out value)
                ? string.Format(value, formatArgs)
                : key.ToString();
        }
    }
}
