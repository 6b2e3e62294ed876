using System.Linq;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Primitives;

namespace SelvoVel.PalabrasFrecuentesPractica
{
    /// <summary>
    /// Blaster in Spanish: the child picks a ship, hears the sight words of the dataset, then
    /// shoots the asteroid that carries the word spoken. The game, its levels and its word review
    /// are Blaster's, with its art; the narration and the words' audio are Spanish. The states keep
    /// Blaster's numbers, each running Blaster's and loading the Spanish audio where Blaster loads
    /// its own.
    /// </summary>
    [ProductFeature(Product.Espanol)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Both)]
    public class PalabrasFrecuentesPractica : Blaster.Blaster
    {
        public PalabrasFrecuentesPractica(ActivityDependencies dependencies, IDateTime dateTime)
            : base(dependencies, dateTime)
        {
            // The ships, asteroids, backgrounds and sound effects are Blaster's.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("Blaster"));
        }

        [State(GameSetupStateIndex)]
        public void SpanishGameSetupState()
        {
            var interaction = StateManager.Interaction;
            GameSetupState();
            if (interaction == 0)
            {
                _click = InitializeAudio("PFP_click_esp", AudioType.Narration);
            }
        }

        [State(GameIntroStateIndex)]
        public void SpanishGameIntroState()
        {
            var interaction = StateManager.Interaction;
            GameIntro();
            if (interaction == 0)
            {
                // Each word is spoken by the Spanish narrator, under the word's own name.
                foreach (var word in _targetAudios.Keys.ToList())
                {
                    _targetAudios[word] = InitializeAudio("PFP_target_" + word + "_esp", AudioType.Narration);
                }
            }
        }

        /// <summary>
        /// Blaster's review of the words, its narration and the words' audio the Spanish ones.
        /// </summary>
        [State(SightWordReviewStateIndex)]
        public void SpanishReviewSightWords()
        {
            ReviewSightWords();
        }

        [State(WrapUpStateIndex)]
        public void SpanishWrapUpState()
        {
            var interaction = StateManager.Interaction;
            WrapUpState();
            if (interaction == 0)
            {
                _letsgo = InitializeAudio("PFP_letsgo_esp", AudioType.Narration);
                _letsgo.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.LetsGo);
                _letsgo.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.LetsGo);
            }
        }

        protected override void InitializeIntroNarrationAudios()
        {
            _instruct1 = InitializeAudio("PFP_1_esp", AudioType.Narration);
            _instruct3 = InitializeAudio("PFP_3_esp", AudioType.Narration);
            _instruct5 = InitializeAudio("PFP_5_esp", AudioType.Narration);
            _instruct6 = InitializeAudio("PFP_6_esp", AudioType.Narration);
            _instruct8 = InitializeAudio("PFP_8_esp", AudioType.Narration);
        }

        protected override void InitializeWrapUpStateAudios()
        {
            _instruct10 = InitializeAudio("PFP_10_esp", AudioType.Narration);
            _instruct11 = InitializeAudio("PFP_11_esp", AudioType.Narration);
            _instruct13 = InitializeAudio("PFP_13_esp", AudioType.Narration);
            _instruct14 = InitializeAudio("PFP_14_esp", AudioType.Narration);
        }

        protected override void InitializePrintingAudios()
        {
            _instruct15 = InitializeAudio("PFP_15_esp", AudioType.Narration);
            _instruct15.Started += (sender, args) => NavBar.StartFlashing(NavBarButton.Actions);
            _instruct15.Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.Actions);
        }
    }
}
