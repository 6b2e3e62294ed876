/*
 * Pairs audio clips with highlightable items by index, so that playing a clip highlights or
 * flashes its item. Highlightables and Audios can each be set only once, and setting them
 * registers them as downloadables. On the begin interaction, audio i is mapped to highlightable i,
 * up to the length of the shorter array. Each paired audio's Started and Stopped events are
 * subscribed to either flash handlers or highlight handlers, depending on FlashHighlights[i]. On
 * the done interaction, the module finishes toward OnHighlightablesSetUp, and Dispose unsubscribes
 * all four handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.UI;

namespace SelvoVel.FluentReader {
    internal class SetUpAudioHighlights : BaseMultiStateActivityModule {
        /// <summary>
        /// The map is keyed by audio. If the same audio appears twice, it maps to its last
        /// highlightable and gets its handlers subscribed twice.
        /// </summary>
        private readonly Dictionary<IAudio, IHighlightable> _highlightMap = new Dictionary<IAudio, IHighlightable>();
        private IHighlightable[] _highlightables;
        private IAudio[] _audios;
        private bool[] _flashHighlights;

        public IHighlightable[] Highlightables {
            get { return _highlightables; }
            set {
                // Once the field is non-null, any second assignment throws, even with the same
                // array. Assigning null leaves the property settable.
                if (_highlightables != null)
                    throw new InvalidOperationException("Cannot change Highlightables after it has been set the first time.");
                _highlightables = value;

                if (_highlightables == null)
                    return;

                // Only highlightables that also implement IDownloadable are registered.
                foreach (var downloadable in _highlightables.OfType<IDownloadable>())
                    AddDownloadable(downloadable);
            }
        }

        public IAudio[] Audios {
            get { return _audios; }
            set {
                if (_audios != null)
                    throw new InvalidOperationException("Cannot change Audios after it has been set the first time.");
                _audios = value;

                if (_audios == null)
                    return;

                foreach (var a in _audios) {
                    // Unlike highlightables, every audio is registered without filtering.
                    AddDownloadable(a);
                }
            }
        }

        /// <summary>
        /// These are optional per-index flags. They can be replaced at any time, but they are read
        /// only on the begin interaction.
        /// </summary>
        public bool[] FlashHighlights {
            get { return _flashHighlights; }
            set { _flashHighlights = value; }
        }

        public IActivityModule OnHighlightablesSetUp {
            // The target module is stored under a fixed connection key, and the done interaction
            // passes it to FinishModule.
            get { return Connections["OnHighlightablesSetUp"]; }
            set { Connections["OnHighlightablesSetUp"] = value; }
        }

        public SetUpAudioHighlights(IStateManager stateManager, IAudioManager audioManager, ITimeOutManager timeoutManager, INavBar navbar)
            : base(stateManager, audioManager, timeoutManager, navbar) {
        }

        protected override void InternalRun() {
            switch (_stateManager.Interaction) {
                case STATE_BEGIN:
                    // Null arrays become empty ones, so the loop simply runs zero times. Writing
                    // the fields directly bypasses the setters' once-only check and downloadable
                    // registration.
                    _highlightables = _highlightables ?? new IHighlightable[0];
                    _audios = _audios ?? new IAudio[0];
                    _flashHighlights = _flashHighlights ?? new bool[0];

                    // For example, with 3 highlightables, 2 audios and flags [true], audio 0
                    // flashes item 0, audio 1 highlights item 1, and item 2 is never paired.
                    for (var i = 0; i < Highlightables.Length && i < Audios.Length; i++) {
                        var audio = Audios[i];
                        _highlightMap[audio] = Highlightables[i];
                        // A missing flag counts as false, so that audio uses plain highlighting.
                        var shouldFlash = (i < FlashHighlights.Length) && FlashHighlights[i];

                        if (shouldFlash) {
                            audio.Started += OnFlashStarted;
                            audio.Stopped += OnFlashStopped;
                        }
                        else {
                            audio.Started += OnHighlightStarted;
                            audio.Stopped += OnHighlightStopped;
                        }
                    }
                    break;
                case STATE_DONE:
                    FinishModule(OnHighlightablesSetUp);
                    break;

                default:
                    _stateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Each handler finds its item through the event's Audio. An audio absent from the map
        /// would raise KeyNotFoundException.
        /// </summary>
        private void OnFlashStopped(object sender, AudioEventArgs audioEventArgs) {
            var audio = audioEventArgs.Audio;
            _highlightMap[audio].StopFlashing();
        }

        private void OnFlashStarted(object sender, AudioEventArgs audioEventArgs) {
            var audio = audioEventArgs.Audio;
            _highlightMap[audio].StartFlashing();
        }

        private void OnHighlightStopped(object sender, AudioEventArgs audioEventArgs) {
            var audio = audioEventArgs.Audio;
            _highlightMap[audio].Unhighlight();
        }

        private void OnHighlightStarted(object sender, AudioEventArgs audioEventArgs) {
            var audio = audioEventArgs.Audio;
            _highlightMap[audio].Highlight();
        }

        public override void Dispose() {
            base.Dispose();
            // The module does not record which handler pair each audio received, so both pairs are
            // removed. Null entries are skipped.
            foreach (var audio in (Audios ?? new IAudio[0]).Where(a => a != null)) {
                audio.Started -= OnHighlightStarted;
                audio.Started -= OnFlashStarted;
                audio.Stopped -= OnHighlightStopped;
                audio.Stopped -= OnFlashStopped;
            }
        }
    }
}
