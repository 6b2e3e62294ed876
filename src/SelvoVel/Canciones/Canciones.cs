/*
 * Runs a song activity: it plays a full-screen song video, then shows a set of clickable pictures,
 * and each press plays that picture's sung lyric and dims the picture. The constructor reads the
 * option names, the screen positions and the "or" flag for the current DataSet through
 * CancionesDataProvider. PlaySong_State loads and plays the video, and it loads all option media
 * and lays out the pictures before it enables input. Each press goes through OptionOnPressed into
 * Review_State, which replays the lyric and dims the picture. A counter of presses decides when
 * the "click more", "or" and Let's Go prompts are played or only queued.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.Canciones
{
    [ActivityVisibility (ReleaseLevel.Sample, ReleaseVisibility.PublicShared)]
    [ProductFeature (Product.Espanol)]

    public class Canciones : Activity
    {
        #region Fields

        /// <summary>
        /// State numbers used by GoToState and the [State] attributes; PlaySong_State's attribute
        /// uses the literal 1, which equals PlaySong.
        /// </summary>
        protected const int PlaySong = 1;
        protected const int Review = 2;

        private IGraphic _background;
        private IAudio _instructClickGraphics;
        private readonly CancionesDatasetData _datasetData;
        private IVideo _songAnimation;
        /// <summary>
        /// Incremented once per entry into Review, so it counts presses, not distinct pictures.
        /// </summary>
        private int _numClickablesClicked;
        private int _clickedOptionIndex;
        private IAudio _instructRepeat;
        private IAudio _instructClickMore;
        private IAudio _instructOr;
        private IAudio _instructClickLetsGo;
        /// <summary>
        /// _options, _dimmedOptions, _hiOptions and _optionAudios are parallel lists filled in the
        /// same loop, so index i in each refers to the same option.
        /// </summary>
        private List<IGraphic> _options;
        private List<IGraphic> _dimmedOptions;
        private List<IGraphic> _hiOptions;
        private AudioSequence _repeatSequence;
        private List<IAudio> _optionAudios;
        private readonly bool _hasOrInstruction;
        private readonly Point[] _optionPoints;

        #endregion

        /// <summary>
        /// Returns the live option list, not a copy.
        /// </summary>
        protected List<IGraphic> test_options
        {
            get { return _options; }
        }

        #region Constructor

        /// <summary>
        /// The three values are read once here for the DataSet in effect at construction and do not
        /// change afterwards.
        /// </summary>
        public Canciones (ActivityDependencies dependencies) : base(dependencies)
        {
            var dataProvider = new CancionesDataProvider(DynamicDataProvider);

            _hasOrInstruction = dataProvider.HasOrInstruction(DataSet);
            _datasetData = dataProvider.GetDatasetData(DataSet);
            _optionPoints = dataProvider.OptionPoints(DataSet);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each case is one interaction step run in order; the default case repeats the last
        /// interaction so the state idles until a press changes state.
        /// </summary>
        [State (1)]
        public void PlaySong_State ()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _songAnimation = InitializeVideo ("songVideo");
                    break;
                case 1:
                    // Stretches the video to a full 800 by 600 screen anchored at the top-left.
                    _songAnimation.Width = 800;
                    _songAnimation.Height = 600;
                    _songAnimation.Location = Point.Origin;
                    break;
                case 2: 
                    // Prompt audio is loaded before the video's wait is registered, and the option
                    // media is loaded in the same step, so both are ready when case 3 runs.
                    State2DownloadMediaFirstTime();
                    StateManager.WaitFor (_songAnimation.Play());
                    DownloadClickables();
                    break;
                case 3:
                    _songAnimation.Visible = false;
                    // The video is hidden and disposed before the pictures are laid out, so it
                    // cannot cover them.
                    _songAnimation.Dispose();
                    InitializeClickables();
                    StateManager.WaitFor (AudioManager.PlayInstruction (_instructClickGraphics, false));
                break;
                case 4:
                    EnableUserInput (15000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State (Review)]
        public void Review_State ()
        {
            // Runs after every press, because OptionOnPressed records _clickedOptionIndex and then
            // calls GoToState(Review).
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input is off while the lyric replays and is only turned back on in case 5.
                    DisableUserInput (true);
                    _numClickablesClicked++;

                    // Builds lyric, "repeat", lyric; option 7 of dataset 8 is the only exception
                    // and plays its audio once, which matches DownloadClickables loading that one
                    // as Speech.
                    if (DataSet != 8 || _clickedOptionIndex != 7)
                        _repeatSequence = new AudioSequence (_optionAudios[_clickedOptionIndex], _instructRepeat,
                            _optionAudios[_clickedOptionIndex]);
                    else
                        _repeatSequence = new AudioSequence (_optionAudios[_clickedOptionIndex]);
                        
                    break;
                case 1:
                    StateManager.WaitFor (AudioManager.Play (_repeatSequence, false));
                    break;
                case 2:
                    // The normal picture was already hidden on press, so after this step only the
                    // dimmed copy shows at that spot.
                    _hiOptions [_clickedOptionIndex].Visible = false;
                    _dimmedOptions [_clickedOptionIndex].Visible = true;
                break;
                case 3:
                    // The "click more" prompt is spoken only after the first press.
                    if (_numClickablesClicked == 1)
                        StateManager.WaitFor (AudioManager.PlayInstruction (_instructClickMore, false));
                    break;
                case 4:
                    AudioSequence clicksLeftSeq = new AudioSequence();
                    // From the fifth press on, while unpressed pictures could remain (option count
                    // greater than presses), "click more" is queued, followed by "or" when the
                    // dataset has that instruction.
                    if (_numClickablesClicked >= 5 && _options.Count > _numClickablesClicked)
                    {
                        if (_hasOrInstruction)
                            clicksLeftSeq = new AudioSequence (_instructClickMore, _instructOr);
                        else
                            clicksLeftSeq = new AudioSequence (_instructClickMore);
                    }
   
                    if (IsLetsGoCriteriaMet())
                    {   
                        // Once the Let's Go rule holds, the button is shown and made to flash for
                        // as long as the "letsgo" audio plays.
                        NavBar.EnableButton (NavBarButton.LetsGo, false);
                        NavBar.LegacyShow (false, false);
                        _instructClickLetsGo.Started += (param0, param1) => NavBar.StartFlashing (NavBarButton.LetsGo);
                        _instructClickLetsGo.Stopped += (param0, param1) => NavBar.StopFlashing (NavBarButton.LetsGo);
                        clicksLeftSeq.Audios.Add (_instructClickLetsGo);
                    }
                    
                    if (clicksLeftSeq.Audios.Count > 0) {
                        // Worked example with 8 options: the fifth press plays "more, or, letsgo"
                        // at once; the sixth and seventh only store it for replay; the eighth
                        // equals the option count and plays "letsgo" alone.
                        if (IsLetsGoCriteriaMet() && (_numClickablesClicked <= 5 || _numClickablesClicked == _options.Count)) {
                            StateManager.WaitFor (AudioManager.PlayInstruction (clicksLeftSeq, false));
                        } else {
                            // The sequence is stored as the last instruction without being played,
                            // so it is heard only when the instruction is replayed.
                            AudioManager.SetLastInstruction (clicksLeftSeq);
                        }
                    }
                    break;
                case 5:
                    EnableUserInput (15000, false);
                break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Finds the pressed picture by reference; swapping in the highlighted copy gives immediate
        /// feedback before Review starts.
        /// </summary>
        private void OptionOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            for (var i = 0; i < _options.Count; i++)
            {
                if (sender == _options[i])
                {
                    _options [i].Visible = false;
                    _hiOptions [i].Visible = true;
                    _clickedOptionIndex = i;
                }
            }

            // Sets "click more" as the last instruction until Review case 4 may replace it.
            AudioManager.SetLastInstruction(_instructClickMore);
            StateManager.GoToState (Review);
        }

        private void DownloadClickables()
        {
            // The lists are rebuilt on each call, so earlier contents are dropped.
            _options = new List<IGraphic>();
            _optionAudios = new List<IAudio>();
            _dimmedOptions = new List<IGraphic>();
            _hiOptions = new List<IGraphic>();

            _instructClickGraphics = InitializeAudio ("instruct", AudioType.Speech, AudioRequirement.Mandatory);
            _background = InitializeGraphic ("background");

            for (var i = 0; i < _datasetData.Options.Count; i++)
            {
                var option = InitializeGraphic(_datasetData.Options [i].OptionText);
                IGraphic dimmedOption, hiOption;
                //an ugly exception...because the grayable/highlightable methods work on alpha of original image, and I needed to create an artificial dataset interactive (11) which supplies both the dim and the highlighted options
                if (DataSet == 11)
                {
                    // For dataset 11 the base image is loaded twice more and turned into dimmed
                    // and highlighted copies at runtime.
                    dimmedOption = InitializeGraphic(_datasetData.Options[i].OptionText);
                    dimmedOption.Gray();
                    _dimmedOptions.Add(dimmedOption);

                    hiOption = InitializeGraphic(_datasetData.Options[i].OptionText);
                    hiOption.Highlight();
                    _hiOptions.Add(hiOption);
                }
                else
                {
                    // Other datasets expect separate assets named with the option text plus "_dim"
                    // and "_hi".
                    dimmedOption = InitializeGraphic(_datasetData.Options[i].OptionText + "_dim");
                    _dimmedOptions.Add(dimmedOption);

                    hiOption = InitializeGraphic(_datasetData.Options[i].OptionText + "_hi");
                    _hiOptions.Add(hiOption);
                }
 
                _options.Add (option);

                // Lyrics load as SongLyrics; option 7 of dataset 8 loads as Speech instead.
                if (DataSet!=8 || i != 7)
                    _optionAudios.Add(InitializeAudio(_datasetData.Options[i].OptionAudio, AudioType.SongLyrics, AudioRequirement.Mandatory)); //hack: SongLyrics
                else
                    _optionAudios.Add (InitializeAudio (_datasetData.Options [i].OptionAudio, AudioType.Speech, AudioRequirement.Mandatory));
            }
        }

        private void InitializeClickables()
        {
            _background.Location = Point.Origin;

            // Dataset 11 pictures are forced to 110 by 110 so the three copies match in size.
            if (DataSet == 11)
            {
                for (var i = 0; i < _options.Count; i++)
                {
                    _options [i].Resize (110, 110);
                    _dimmedOptions [i].Resize (110, 110);
                    _hiOptions [i].Resize (110, 110);
                }
            }
            for (var i = 0; i < _options.Count; i++)
            {
                _options [i].PressBegan += OptionOnPressed;
                // Option i takes _optionPoints[i], so the point array must have at least as many
                // entries as there are options.
                _options [i].Location = _optionPoints [i];
                _options [i].Enable();
                // The registration point is centred before each copy receives its location, so the
                // highlighted and dimmed copies sit exactly over the normal picture.
                _options[i].CenterRegPoint(true);
                _hiOptions[i].CenterRegPoint(true);
                _hiOptions [i].Location = _options [i].Location;
                _dimmedOptions [i].CenterRegPoint (true);
                _dimmedOptions [i].Location = _options [i].Location;
                _hiOptions [i].Visible = false;
                _dimmedOptions [i].Visible = false;
            }
        }

        private void State2DownloadMediaFirstTime()
        {
            // Dataset 11 loads the "repeat" and "more" prompts as SongLyrics; all other datasets
            // load them as Speech.
            if (DataSet == 11)
            {
                _instructRepeat = InitializeAudio ("repeat", AudioType.SongLyrics, AudioRequirement.Mandatory);
                _instructClickMore = InitializeAudio ("more", AudioType.SongLyrics, AudioRequirement.Mandatory);
            }
            else
            {
                _instructRepeat = InitializeAudio ("repeat", AudioType.Speech, AudioRequirement.Mandatory);
                _instructClickMore = InitializeAudio ("more", AudioType.Speech, AudioRequirement.Mandatory);
            }

            // "or" is loaded only when it will be used, so it stays unset when the flag is false.
            if (_hasOrInstruction)
                _instructOr = InitializeAudio ("or", AudioType.Speech, AudioRequirement.Mandatory);

            _instructClickLetsGo = InitializeAudio ("letsgo", AudioType.Speech, AudioRequirement.Mandatory);
        }

        private bool IsLetsGoCriteriaMet()
        {
            // True at five presses, or earlier when there are fewer than five options and every
            // picture has been pressed once; for example, 3 options meet it on the third press.
            return _numClickablesClicked >= 5 || _numClickablesClicked >= _options.Count;
        }

        #endregion
    }
}
