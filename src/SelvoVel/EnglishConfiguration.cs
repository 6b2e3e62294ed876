/*
 * Supplies the English variant of a product configuration. It hands the base class a fixed table
 * of English interface strings through Translations, reports English as its language, and picks a
 * loading screen type and an end-of-session material path. Every pause-screen element name shown
 * here is passed through unchanged from the matching base default. The global media set is fetched
 * asynchronously through whichever factory the caller passes in, so this class keeps no state of
 * its own beyond the shared static string table.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Tasks;
using ValneRex.Framework;
using ValneRex.Media;

namespace SelvoVel
{
    internal class EnglishConfiguration : ProductConfiguration
    {
        public EnglishConfiguration() : base()
        {

        }

        /// <summary>
        /// Static and shared by all instances. "{0}" in the version text is a format slot for the
        /// version.
        /// </summary>
        private static readonly Dictionary<LanguageString, string> _translations = new Dictionary<LanguageString, string>
        {
            { LanguageString.Loading, "Loading..." },
            { LanguageString.Connecting, "Connecting..." },
            { LanguageString.Version, "version {0}" },
            { LanguageString.PrivacyPolicy, "Privacy Policy" },
            {LanguageString.Delayed_connecting, "Connecting to your Northwind Server..."},
            {LanguageString.Download_data, "Loading data..."},
            { LanguageString.Download_audio, "Downloading audio..." },
            {LanguageString.Download_images, "Downloading images..."},
            {LanguageString.Download_video, "Downloading video..."},
            {LanguageString.Download_media, "Downloading media..."},
        };

        /// <summary>
        /// The getter returns the shared static dictionary itself rather than a copy. Any change
        /// made through this reference is therefore seen by every instance of this configuration.
        /// </summary>
        protected override Dictionary<LanguageString, string> Translations
        {
            get { return _translations; }
        }

        /// <summary>
        /// The value is a constant, so every instance reports English regardless of any other
        /// state.
        /// </summary>
        public override Common.Language L2
        {
            get { return Common.Language.ENGLISH; }
        }

        public override LoadingScreenType LoadingScreenType
        {
            // Like the language, this choice is fixed and is the same for every instance.
            get { return LoadingScreenType.NoBikes_Snail; }
        }

        public override string EndOfSessionMaterialPath
        {
            // The path is a fixed relative string. This getter does not check that a material
            // actually exists at that path.
            get { return "Materials/EndOfSessionScreenMaterial"; }
        }

        /// <summary>
        /// All pause screen element names pass through the base class defaults unchanged.
        /// </summary>
        public override string PauseScreenTroubleshootName
        {
            get { return BaseTroubleshootButtonName; }
        }

        public override string PauseScreenSendButtonName
        {
            get { return BaseSendButtonName; }
        }

        public override string PauseScreenRetryButtonName
        {
            get { return BaseRetryButtonName; }
        }

        public override string PauseScreenExitButtonName
        {
            get { return BaseExitButtonName; }
        }

        public override string PauseScreenContinueButtonName
        {
            get { return BaseContinueButtonName; }
        }

        public override string PauseScreenExitTextName
        {
            get { return BaseExitTextName; }
        }

        public override string PauseScreenAreYouSureTextName
        {
            get { return BaseAreYouSureTextName; }
        }

        public override string PauseScreenYesButtonName
        {
            get { return BaseYesButtonName; }
        }

        public override string PauseScreenNoButtonName
        {
            get { return BaseNoButtonName; }
        }

        public override string PauseScreenExpandButtonName
        {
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
        /// A new lookup starts on every call, because the returned Task is not cached here. Callers
        /// that need the set more than once should keep the Task themselves.
        /// </summary>
        public override Task<IMediaSet> GetGlobalMediaSetForProduct(MediaSetFactory mediaSetFactory)
        {
            // The global media set is looked up by the name "MediaSetGlobal" under
            // HostProduct.EL1. The caller gets a Task, so the set is available only once that task
            // completes.
            return mediaSetFactory.LookupMedia("MediaSetGlobal", HostProduct.EL1);
        }
    }
}
