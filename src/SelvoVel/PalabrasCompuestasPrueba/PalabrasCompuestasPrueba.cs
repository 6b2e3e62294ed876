/*
 * Runs the test version of the compound-word activity on top of the introduction activity's state
 * machine. The constructor loads media from the introduction's media set and reads the dataset
 * with PalabrasCompuestasPruebaDataProvider. It then picks a three- or four-plank screen layout
 * from the word count. The two overriding states handle selected interaction numbers themselves
 * and hand every other number back to the base Intro_State or KarateKidAnim1_State. The layout
 * fields set in the constructor are read by these states, so they exist before any state runs.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Sprites;
using ValneRex.Enum;

namespace SelvoVel.PalabrasCompuestasPrueba
{
    /// <summary>
    /// Test variant that keeps the introduction activity's behaviour and overrides only the intro
    /// state and the first animation state.
    /// </summary>
    [ActivityVisibility(releaseLevel: ReleaseLevel.Published, releaseVisibility: ReleaseVisibility.NonPublic)]
    [ProductFeature(Product.All)]
    public class PalabrasCompuestasPrueba : PalabrasCompuestasIntroduccion.PalabrasCompuestasIntroduccion
    {
        /// <summary>
        /// Set only by SetUpLocations when the word count is not three. It selects the punch_4x
        /// animation and the four-plank move sequence.
        /// </summary>
        private bool _fourWordDataset;
        public PalabrasCompuestasPrueba(ActivityDependencies dependencies)
            : base(dependencies)
        {
            //Add the PalabrasCompuestasIntroduccion MediaSet. This is what actually loads the media
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("PalabrasCompuestasIntroduccion"));
            // Loaded before SetUpLocations, which reads DatasetData.WordData.Count to choose the
            // layout.
            DatasetData = new PalabrasCompuestasPruebaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);

            SetUpLocations();

            Scores = new System.Collections.Generic.Dictionary<string, short[]>();
        }

        //This sets up the locations for the Pruebas version of the activity. Note the Y coordinate is off by 50, children will drag to about 50px higher
        private void SetUpLocations()
        {
            TrayGraphicName = "tray_3x";
            OffScreenLocation = new QuaviTix.Point(850, 432 - 50);
            PruebaActivity = true;

            // Exactly three words selects the three-slot layout; any other count, including zero
            // or five, takes the four-slot branch. Empty slots stack upward from index 0, with
            // OffScreenLocation level with slot 0. In the three-slot layout their Y values are
            // 382, 208 and 34, spaced 174 apart. In the four-slot layout they are 382, 266, 150
            // and 34, spaced 116 apart.
            if (DatasetData.WordData.Count == 3)
            {
                EmptySlotLocations = new[] { new QuaviTix.Point(449, 432 - 50), new QuaviTix.Point(449, 258 - 50), new QuaviTix.Point(449, 84 - 50) };
                LeftBrokenPlankLocations = new[] { new QuaviTix.Point(84, 241), new QuaviTix.Point(10, 129), new QuaviTix.Point(15, 412) };
                RightBrokenPlankLocations = new[] { new QuaviTix.Point(205, 14), new QuaviTix.Point(270, 356), new QuaviTix.Point(312, 148) };
                IconPlankLocations = new[] { new QuaviTix.Point(56, 121), new QuaviTix.Point(222, 88), new QuaviTix.Point(193, 213) };
            }
            else
            {
                TrayGraphicName = "tray_4x";
                _fourWordDataset = true;
                EmptySlotLocations = new[] { new QuaviTix.Point(449, 432 - 50), new QuaviTix.Point(449, 316 - 50), new QuaviTix.Point(449, 200 - 50), new QuaviTix.Point(449, 84 - 50) };
                LeftBrokenPlankLocations = new[] { new QuaviTix.Point(70, 1), new QuaviTix.Point(11, 116), new QuaviTix.Point(42, 224), new QuaviTix.Point(86, 436) };
                RightBrokenPlankLocations = new[] { new QuaviTix.Point(314, 48), new QuaviTix.Point(254, 158), new QuaviTix.Point(144, 328), new QuaviTix.Point(302, 351) };
                IconPlankLocations = new[] { new QuaviTix.Point(52, 124), new QuaviTix.Point(186, 210), new QuaviTix.Point(218, 84), new QuaviTix.Point(221, 352) };
            }
        }

        /// <summary>
        /// Initializes the activity.
        /// </summary>
        [State(2)]
        public void PruebaIntro_State()
        {
            // Interactions 0, 3, 4 and 5 are handled here; every other interaction number goes to
            // the base Intro_State.
            switch (StateManager.Interaction)
            {
                case 0: //Create the animation and position the plank sprites
                    // The animation follows the layout flag, which the constructor has already set
                    // through SetUpLocations.
                    KarateKid = InitializeAnimation(_fourWordDataset ? "punch_4x" : "punch_3x");
                    for (var i = 0; i < LargePlanks.Count; i++)
                    {
                        SetUpInitialPlank(i);
                    }

                    Instruct1 = InitializeAudio("instruct1");

                    break;
                case 3:
                    foreach (var plank in LargePlanks)
                    {
                        StateManager.WaitFor(plank.FadeIn(500f));
                    }

                    break;
                case 4:
                    StateManager.WaitFor(Delay(800));
                    // CurrentWord is set to the word count, one past the last index, so it is 3
                    // for a three-word dataset.
                    CurrentWord = DatasetData.WordData.Count;
                    break;
                case 5:
                    // Jumps to interaction 6, which is not handled here, so the base Intro_State
                    // takes over from that point.
                    StateManager.GoToInteraction(6);
                    break;
                default:
                    Intro_State();
                    break;
            }
        }

        [State(3)]
        public void PruebaKarateKidAnim1_State()
        {
            // Interactions 0 and 2 to 10 are handled here; 1 and anything above 10 fall through to
            // the base KarateKidAnim1_State.
            switch (StateManager.Interaction)
            {
                case 0:

                    OpenSlotIndex = 0;
                    InitializeBrokenPlanks();
                    Instruct2 = InitializeAudio("instruct2", AudioType.Communicator);
                    Instruct3 = InitializeAudio("instruct2b");

                    break;
                case 2:
                    KarateKid.Play();
                    StateManager.WaitFor(Delay(1800));
                    break;

                case 3:
                    // Each of interactions 3 to 6 sends the highest-index plank still on screen to
                    // OffScreenLocation and moves every remaining plank down one slot. Traced for
                    // three planks: step 3 sends plank 2 off and puts planks 1 and 0 in slots 0
                    // and 1. Step 4 sends plank 1 off and puts plank 0 in slot 0. Step 5 sends
                    // plank 0 off. Four planks need one more step, which is why interaction 6 acts
                    // only in the four-word layout.
                    if (_fourWordDataset)
                    {
                        LargePlanks[3].MoveTo(OffScreenLocation, 100, EaseType.Conserative, 0);
                        LargePlanks[2].MoveTo(EmptySlotLocations[0], 100, EaseType.Conserative, 0);
                        LargePlanks[1].MoveTo(EmptySlotLocations[1], 100, EaseType.Conserative, 0);
                        LargePlanks[0].MoveTo(EmptySlotLocations[2], 100, EaseType.Conserative, 0);
                    }
                    else
                    {
                        LargePlanks[2].MoveTo(OffScreenLocation, 100, EaseType.Conserative, 0);
                        LargePlanks[1].MoveTo(EmptySlotLocations[0], 100, EaseType.Conserative, 0);
                        LargePlanks[0].MoveTo(EmptySlotLocations[1], 100, EaseType.Conserative, 0);
                    }

                    StateManager.WaitFor(Delay(650));
                    break;
                case 4:
                    if (_fourWordDataset)
                    {
                        LargePlanks[2].MoveTo(OffScreenLocation, 100, EaseType.Conserative, 0);
                        LargePlanks[1].MoveTo(EmptySlotLocations[0], 100, EaseType.Conserative, 0);
                        LargePlanks[0].MoveTo(EmptySlotLocations[1], 100, EaseType.Conserative, 0);
                    }
                    else
                    {
                        LargePlanks[1].MoveTo(OffScreenLocation, 100, EaseType.Conserative, 0);
                        LargePlanks[0].MoveTo(EmptySlotLocations[0], 100, EaseType.Conserative, 0);
                    }
                    StateManager.WaitFor(Delay(650));
                    break;
                case 5:
                    if (_fourWordDataset)
                    {
                        LargePlanks[1].MoveTo(OffScreenLocation, 100, EaseType.Conserative, 0);
                        LargePlanks[0].MoveTo(EmptySlotLocations[0], 100, EaseType.Conserative, 0);
                        StateManager.WaitFor(Delay(650));
                    }
                    else
                    {
                        // The last three-plank move registers no wait, and interaction 6 does
                        // nothing for three planks, so control reaches the 2000 delay of
                        // interaction 7 right away.
                        LargePlanks[0].MoveTo(OffScreenLocation, 100, EaseType.Conserative, 0);
                    }
                    break;
                case 6:
                    if (_fourWordDataset)
                    {
                        LargePlanks[0].MoveTo(OffScreenLocation, 100, EaseType.Conserative, 0);
                        StateManager.WaitFor(Delay(650));
                    }
                    break;

                case 7:
                    StateManager.WaitFor(Delay(2000));
                    break;

                //Remove the animation; add the broken planks to the scene
                case 8:
                    KarateKid.Dispose();
                    // Hides every large plank. PruebaActivity is always set true by
                    // SetUpLocations, so the icon at each plank's index is removed too, which
                    // needs Icons to hold at least as many entries as LargePlanks.
                    for (var i = 0; i < LargePlanks.Count; i++)
                    {
                        LargePlanks[i].Opacity = 0;
                        if (PruebaActivity)
                        {
                            LargePlanks[i].RemoveChild(Icons[i]);
                        }
                    }
                    SetUpBrokenPlanks();
                    StateManager.WaitFor(Delay(500));

                    break;

                //Play the first audio giving instructions about how to break the planks
                case 9:
                    StateManager.WaitFor(AudioManager.PlayInstruction(Instruct2));
                    break;

                //Play the second instruct audio, and enable user input
                case 10:
                    AudioManager.PlayInstruction(Instruct3);
                    // Instruct3 is started without WaitFor, so user input opens while it is still
                    // playing.
                    EnableUserInput(15000);

                    break;
                default:
                    KarateKidAnim1_State();
                    break;
            }
        }
    }
}
