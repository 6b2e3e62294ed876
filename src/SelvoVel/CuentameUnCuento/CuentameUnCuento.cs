using System;
using SelvoVel.ListenToAStory;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix.DynamicDataPOCOs;
using BookType = ValneRex.Components.BookType;
using AudioHighlightOption = ValneRex.Components.AudioHighlightOption;

namespace SelvoVel.CuentameUnCuento
{
    [ProductFeature(Product.Espanol)]
    [ActivityVisibility(ReleaseLevel.Production)]
    [ActivitySequenceName("CuéntameUnCuento")]
    public class CuentameUnCuento : ListenToAStory.ListenToAStory
    {
        /// <summary>
        /// Constructor - Standalone mode
        /// </summary>
        /// <param name="dependencies">Dependencies for activity</param>
        /// <param name="bookFactory">Book factory</param>
        /// <param name="dynamicDataProvider">Dynamic data provider</param>
        public CuentameUnCuento(ActivityDependencies dependencies, IBookFactory bookFactory,
            IDynamicDataProvider dynamicDataProvider)
            : base(dependencies, bookFactory, dynamicDataProvider)
        {
            // Set in the constructor so the book type is in place before any dataset or book
            // loading runs.
            BookType = BookType.CuentameUnCuento;
            
            // By default, the add-in will wait for this thing
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("ListenToAStory", true));
        }

        // Overridden Functions

        /// <summary>
        /// Gets the dataset data using the data provider
        /// </summary>
        protected override void GetDatasetDataUsingDataProvider()
        {
            // The dataset number picks the file, so DataSet 3 loads
            // "BookDynamicData/CuentameUnCuento/CuentameUnCuentoDS3.json".
            string datasetFilePath = string.Format("BookDynamicData/CuentameUnCuento/CuentameUnCuentoDS{0}.json", DataSet);
            BookData = _dynamicDataProvider.LoadJsonFile<BookData>(datasetFilePath);
        }

        /// <summary>
        /// Initialize the activity
        /// </summary>
        protected override void Initialize()
        {
            // Always initialize base
            base.Initialize();

            // Runs after base initialization so the dataset number replaces whatever book number
            // the base set.
            _bookNumber = DataSet;
        }

        /// <summary>
        /// Calls the code in the appropriate state to play the intro instruction
        /// </summary>
        public override void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    Initialize();

                    // Interaction 0 resets all counters, so rerunning the intro starts the
                    // two-reading limit over.
                    _isStandAlone = true;
                    _timesBookPlayed = 0;
                    _playSequenceIntroInstructions = false;
                    _showSequenceHelpPage = false;
                    
                    // Comprehension starts as already done once and animation at zero; the
                    // overrides below skip both paths.
                    _comprehensionTimesThrough = 1;
                    _animationTimesThrough = 0;

                    _turnPage = InitializeAudio("LTAS_turn_page", AudioType.Sfx, AudioRequirement.Required);
                    _moveOnSequence = InitializeAudioSequence(InitializeAudio("CUC_move_on"),
                        InitializeAudio("CUC_or"),
                        InitializeAudio("CUC_lets_go"));
                    break;
                case 1:
                    // The intro goes straight to the book state, skipping any intro instructions
                    // or help page.
                    StateManager.GoToState(300);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Play the lets go "audio sequence" when the listen button is pressed
        /// </summary>
        public override void LetsGo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Tips continue is disabled until the prompt finishes; input opens only at
                    // interaction 2.
                    NavBar.EnableButton(NavBarButton.ContinueTips, false);
                    NavBar.LegacyShow(false, false);
                    _letsGo = new AudioSequence(InitializeAudio("CUC_lets_go"));
                    StateManager.WaitFor(Delay(500));
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_letsGo));
                    break;
                case 2:
                    // Opens input for 15000 ms after the prompt, after which the timeout handler
                    // runs.
                    EnableUserInput(15000);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Highlight continue button when audio sequence playing
        /// </summary>
        /// <param name="sender">Object broadcasting event</param>
        /// <param name="e">Audio record that started</param>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            string name = e.AudioRecord.Name;

            // Matches on the record name, so only the first clip of each prompt lights a button:
            // the move-on sequence highlights while "CUC_move_on" plays, not during "CUC_or" or
            // the trailing "CUC_lets_go", which lights the tips button instead.
            if (name == "CUC_lets_go")
            {
                NavBar.Highlight(NavBarButton.ContinueTips);
            }
            else if (name == "CUC_move_on")
            {
                NavBar.Highlight(NavBarButton.ContinueComprehensionActivity);
            }

            // The base handler runs after the highlight so its own handling still sees every
            // record.
            base.AudioManager_AudioStarted(sender, e);
        }

        /// <summary>
        /// Unhighlight continue button when audio sequence stopped
        /// </summary>
        /// <param name="sender">Object broadcasting event</param>
        /// <param name="e">Audio record that stopped</param>
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            string name = e.AudioRecord.Name;
            if (name == "CUC_lets_go")
            {
                NavBar.Unhighlight(NavBarButton.ContinueTips);
            }
            else if (name == "CUC_move_on")
            {
                NavBar.Unhighlight(NavBarButton.ContinueComprehensionActivity);
            }

            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// Play the moveon audio sequence if we are in the ending
        /// </summary>
        protected override void ThisActivityTimeOut()
        {
            if (_finishingBook)
            {
                // Not awaited through the state manager, so a timeout repeats the prompt without
                // changing state.
                AudioManager.PlayInstruction(_moveOnSequence);
            }
        }

        /// <summary>
        /// Starts reading the current page when the listen button is pressed
        /// </summary>
        public override void OnListenButton()
        {
            // Only states 300 to 302 read the page aloud, and only while the book is not
            // finishing; everywhere else the button repeats the last prompt.
            if (_book != null && (StateManager.State == 300 || StateManager.State == 301 || StateManager.State == 302) &&
                !_finishingBook)
            {
                StateManager.WaitFor(_book.ReadCurrentPage(AudioHighlightOption.Yes));
            }
            else
            {
                AudioManager.ReplayLastInstruction();
            }
        }

        // Unique behavior for this activity

        /// <summary>
        /// This activity has no ending audio sequence
        /// </summary>
        protected override void SetUpEndingAudioSequence()
        {
            // Nothing to set up
        }

        /// <summary>
        /// Check if we have animation or comprehension to do, if not, we are done with tips
        /// </summary>
        protected override void CheckIfAnimationOrComprehensionDataSet()
        {
            // There is no animation or comprehension here, so the check always just advances.
            StateManager.GoToNextInteraction();
        }

        /// <summary>
        /// Move on to next state or finish book
        /// </summary>
        protected override void MoveOnForBookState301()
        {
            // Reached after a read-through; one play means the book goes back to state 300 for a
            // second reading, two plays end the activity at state 11. Any other count leaves the
            // state unchanged.
            if (_timesBookPlayed == 1)
            {
                StateManager.GoToState(300);
            }
            else if (_timesBookPlayed == 2)
            {
                StateManager.GoToState(11);
            }
        }

        /// <summary>
        /// When the book is donw, play NEXT OR REREAD prompt
        /// </summary>
        protected override void BookDone()
        {
            _book.Enable();
            // While this flag is set the listen button replays the last instruction instead of
            // reading a page, and the timeout replays the move-on prompt.
            _finishingBook = true;
            // The count rises once per finished reading, so with the check below the book plays at
            // most twice: after the first reading the move-on prompt offers a reread, after the
            // second the activity ends.
            _timesBookPlayed++;
            DisableUserInput(false);

            if (_timesBookPlayed < 2)
            {
                NavBar.EnableButton(NavBarButton.ContinueComprehensionActivity, false);
                NavBar.EnableButton(NavBarButton.ContinueTips, false);
                NavBar.LegacyShow(false, false);
                StateManager.WaitFor(AudioManager.PlayInstruction(_moveOnSequence));
            }
            else
            {
                StateManager.GoToState(11);
            }
        }

        /// <summary>
        /// To be overridden; sets up the printing process
        /// </summary>
        /// <param name="target">The speaker you want to print the subtitles of</param>
        #region Printing phrases (transcript)
        protected override void SetUpPrinting(IAudio target)
        {
        }
        #endregion

        /// <summary>
        /// To be overridden, gets the phrases that will be printed when the coordinate is pressed
        /// </summary>
        #region Getting the phrases (transcript) 
        protected override void GetPhrases()
        {
            //nothing
        }
        #endregion
    }
}
