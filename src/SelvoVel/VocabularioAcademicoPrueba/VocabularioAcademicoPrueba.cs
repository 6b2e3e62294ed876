/*
 * Runs a three-choice vocabulary drag-and-drop round. For each entry in the dataset, the learner
 * drags one of three picture boxes onto a target area and presses a check button. The target
 * word's picture is always in box 0, and the boxes are shuffled among three screen slots. Each
 * state method is stepped through by StateManager.Interaction, and the press handlers move control
 * between DRAG_WORD, CORRECT, INCORRECT and FORCE_CORRECT until the last entry is answered, after
 * which OUTRO saves results. Fields such as _currIndex, _selectedIcon, _firstTry and _randLocs are
 * shared by states and handlers and are reset per word, while missed words are saved as
 * dataset,index pairs that a later review dataset reads back to build its word list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using QuaviTix.Serialization;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.VocabularioAcademicoPrueba
{
    /// <summary>
    /// Each [State] method is one phase of the activity, and each switch case in it is one step of
    /// StateManager.Interaction; any step past the last handled case calls RepeatInteraction.
    /// </summary>
    [ProductFeature(Product.Espanol)]
    [ActivityVisibility(ReleaseLevel.ALL, ReleaseVisibility.ALL)]
    public class VocabularioAcademicoPrueba : Activity
    {
        /// <summary>
        /// State ids passed to StateManager.GoToState and matched by the [State] attributes below,
        /// so each must stay unique.
        /// </summary>
        protected const int INTRO = 1;
        protected const int DRAG_WORD = 2;
        protected const int CORRECT = 3;
        protected const int INCORRECT = 4;
        protected const int FORCE_CORRECT = 5;
        protected const int OUTRO = 6;

        /// <summary>
        /// Draw order: the reward video sits lowest, so fading out the background and beaker in
        /// Correct reveals it. A box being dragged is raised to Z_DRAGGING, above every other
        /// element.
        /// </summary>
        private const int Z_VIDEO = 1;
        private const int Z_BG = 2;
        private const int Z_BEAKER = 3;
        private const int Z_UI = 4;
        private const int Z_ICON = 5;
        private const int Z_DRAGGING = 10;
        
        /// <summary>
        /// Key under which the missed-word list is read in the constructor and written in Outro.
        /// </summary>
        private const string KEY_REVIEW_WORDS = "REVIEW_WORDS";
        
        private IGraphic _titleScreen, _background, _beaker, _selectedIcon, _dropArea;
        /// <summary>
        /// _wordBoxes are the draggable frames kept for the whole activity. _wordIcons hold the
        /// per-word pictures, which are created in DragWord with the boxes as parents and disposed
        /// in Correct. Index 0 always carries the target word.
        /// </summary>
        private IGraphic[] _wordIcons, _wordBoxes;
        private IGraphic _checkBtn_temp;
        private IText _wordText;
        private IVideo _rewardVid;
        private DownloadWaitEvent _vidWait;
        private IAudio _instruct1, _instruct2, _instruct3, _instruct4, _instruct5, _instruct6, _instruct7,
            _instruct8, _instruct10, _wordAudio, _defAudio, _sentAudio, _rewardSfx;
        private AudioSequence _dragInstruction;
        /// <summary>
        /// True until the first wrong check for the current word; it decides whether a wrong answer
        /// goes to INCORRECT or FORCE_CORRECT.
        /// </summary>
        private bool _firstTry;
        /// <summary>
        /// Makes instruct5 play only on the first successful drop of each word.
        /// </summary>
        private bool _dropInstructPlayed;
        /// <summary>
        /// Maps a box index to a slot in ICON_LOCS. For example, {2,0,1} puts box 0, the correct
        /// one, in the bottom slot (95, 337).
        /// </summary>
        private List<int> _randLocs;

        /// <summary>
        /// Position in _data.Data of the word being asked; incremented at the end of Correct.
        /// </summary>
        private int _currIndex;
        private string _currentWord;
        
        /// <summary>
        /// Three vertically stacked slots that the boxes are shuffled among.
        /// </summary>
        private readonly Point[] ICON_LOCS = { new Point(95, 19), new Point(95, 177), new Point(95, 337) };
        /// <summary>
        /// One random index selects both the reward video name and the matching sound effect name.
        /// </summary>
        private readonly string[] REWARD_NAMES = { "bubbles", "explosion", "furball", "rainbows", "swirls" };
        
        private VocabularioAcademicoPruebaDataProvider _dataProvider;
        private VocabularioAcademicoPruebaDatasetData _data;
        /// <summary>
        /// Mastery result per SkillName. A false set by Incorrect is never turned back to true,
        /// because Correct only writes keys that are absent.
        /// </summary>
        private Dictionary<string, bool> _scores;
        /// <summary>
        /// Semicolon-separated dataset,index pairs of missed words, such as "3,1;5,0;". Loaded from
        /// saved activity data and extended in Incorrect.
        /// </summary>
        private string _reviewWords;
        
        public VocabularioAcademicoPrueba(ActivityDependencies dependencies) : base(dependencies)
        {
            _dataProvider = new VocabularioAcademicoPruebaDataProvider(DynamicDataProvider);
            _scores = new Dictionary<string, bool>();
            // With nothing saved the string is empty, so a review dataset finds no entries and
            // falls back to padding from its own words.
            _reviewWords = GetActivitySpecific(KEY_REVIEW_WORDS, "");
        }

        [State(INTRO)]
        public void Intro()
        {
            // Step 0 loads data and creates assets, step 1 lays out and wires the scene, step 2
            // plays the opening audio, step 3 swaps the title screen for the game scene, and step
            // 4 starts the first word.
            switch (StateManager.Interaction)
            {
                case 0:
                    _currIndex = 0;
                    
                    // Get dataset data and initialize all graphical and audio assets
                    _data = _dataProvider.GetDatasetData(DataSet);
                    // A review dataset swaps in the previously missed words before anything else
                    // reads _data.Data.
                    if (_data.IsReviewDataset)
                    {
                        InitializeReviewDataset();
                    }
                    
                    _titleScreen = InitializeGraphic("splashScreen");
                    _background = InitializeGraphic("bg");
                    _beaker = InitializeGraphic("beaker");
                    _dropArea = InitializeGraphic("targetbox");
                    _dropArea.HighlightSprite = InitializeGraphic("targetbox_hi");
                    // Three boxes are created once and reused for every word; only their child
                    // pictures change.
                    _wordBoxes = new[]
                    {
                        InitializeGraphic("iconbox"),
                        InitializeGraphic("iconbox"),
                        InitializeGraphic("iconbox")
                    };
                    foreach (var graphic in _wordBoxes)
                    {
                        graphic.HighlightSprite = InitializeGraphic("iconbox_hi");
                    }
                    _wordText = InitializeText("", 36);
                    
                    // instruct1 is marked as a required asset, unlike the other instructions.
                    _instruct1 = InitializeAudio("instruct1", AudioType.SCE_VO, AudioRequirement.REQUIRED);
                    _instruct2 = InitializeAudio("instruct2", AudioType.VO);
                    _instruct3 = InitializeAudio("instruct3", AudioType.VO);
                    _instruct4 = InitializeAudio("instruct4", AudioType.VO);
                    _instruct5 = InitializeAudio("instruct5", AudioType.VO);
                    
                    _checkBtn_temp = InitializeGraphic("checkButton_temp");
                    _checkBtn_temp.HighlightSprite = InitializeGraphic("checkButton_temp_hi");

                    break;
                case 1:
                    _titleScreen.Location = Point.Origin;
                    _titleScreen.Visible = true;
                    _titleScreen.ZIndex = Z_BG;
                    
                    _background.Location = Point.Origin;
                    _background.Visible = false;
                    _background.ZIndex = Z_BG;
                    
                    _beaker.Location = Point.Origin;
                    _beaker.Visible = false;
                    _beaker.ZIndex = Z_BEAKER;
                    
                    _dropArea.Location = new Point(452, 84);
                    _dropArea.Visible = false;
                    _dropArea.ZIndex = Z_UI;
                    _dropArea.HighlightSprite.RegPoint = new Point(22, 23);

                    // No other state returns to INTRO, so these press handlers are attached once;
                    // attaching them again would run each press handler twice.
                    foreach (var graphic in _wordBoxes)
                    {
                        graphic.Visible = true;
                        graphic.ZIndex = Z_ICON;
                        graphic.HighlightSprite.RegPoint = new Point(13, 19);
                        
                        graphic.Visible = true;
                        graphic.ZIndex = Z_ICON;
                        graphic.Enable();
                        // Dragging is enabled on the box itself, so the box and its picture child
                        // move together.
                        graphic.Dragging.IsEnabled = true;
                        graphic.PressBegan += IconOnPressBegan;
                        graphic.PressEnded += IconOnPressEnded;
                    }

                    _wordText.SetColor(211, 251, 164);
                    _wordText.SetHighlightColor(Colors.Orange);
                    _wordText.Width = 305;
                    _wordText.TextAlignment = TextAlignment.Center;
                    _wordText.Location = new Point(363, 0);
                    _wordText.ZIndex = Z_UI;
                    _wordText.Enable();
                    // Tapping the word text replays the word's audio.
                    _wordText.Pressed += WordTextOnPressed;
                    
                    // Centers the button on x = 400 and aligns its bottom edge with y = 600. A
                    // 200x60 button lands at (300, 540).
                    _checkBtn_temp.Location = new Point(400 - _checkBtn_temp.Width / 2, 600 - _checkBtn_temp.Height);
                    _checkBtn_temp.Visible = false;
                    _checkBtn_temp.ZIndex = Z_UI;
                    _checkBtn_temp.Pressed += CheckBtnTempOnPressed;
                    
                    // The button starts disabled and grayed until a box is dropped on the target.
                    DisableCheckBtn();
                    
                    break;
                case 2:
                    WaitForAudio(_instruct1);
                    break;
                case 3:
                    // The title screen is disposed rather than hidden, since it is not shown
                    // again.
                    _titleScreen.SafeDispose();
                    
                    _background.Visible = true;
                    _beaker.Visible = true;
                    _dropArea.Visible = true;
                    _dropArea.Enable();
                    
                    _checkBtn_temp.Visible = true;
                    
                    break;
                case 4:
                    StateManager.GoToState(DRAG_WORD);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DRAG_WORD)]
        public void DragWord()
        {
            switch (StateManager.Interaction)
            {
                // Index 0 always gets the target word's picture, so IsCorrectIcon can judge by box
                // index alone. Randomness comes only from box positions, never from array order.
                case 0:
                    // Initialize assets for current word
                    _currentWord = _data.Data[_currIndex].TargetWord;
                    
                    _wordAudio = InitializeAudio(GetWordAudioName(_currentWord), AudioType.SCE_VO);
                    
                    _wordIcons = new[]
                    {
                        InitializeGraphic(GetWordIconName(_currentWord), _wordBoxes[0]),
                        InitializeGraphic(GetWordIconName(_data.Data[_currIndex].Distractor1), _wordBoxes[1]),
                        InitializeGraphic(GetWordIconName(_data.Data[_currIndex].Distractor2), _wordBoxes[2])
                    };
                    
                    _wordText.SetText(_currentWord);
                    
                    // Picks one reward per word and starts the video download now, so Correct only
                    // waits on _vidWait instead of loading from scratch.
                    var rewardIndex = RandomFactory.Next(REWARD_NAMES.Length);
                    _rewardVid = Factory.VideoFactory.Create(AudioManager, MediaSet, GetVideoName(rewardIndex));
                    _vidWait = _rewardVid.Download();
                    _rewardSfx = InitializeAudio(GetSFXName(rewardIndex), AudioType.SFX);
                    
                    break;
                case 1:
                    // Assign random locations to word boxes
                    _randLocs = new List<int> { 0, 1, 2 };
                    // Only the slot mapping is shuffled; box indexes keep their meaning.
                    _randLocs.Shuffle(RandomFactory);
                    
                    for (var i = 0; i < _wordBoxes.Length; i++)
                    {
                        var box = _wordBoxes[i];
                        
                        // Each picture is sized and offset inside its parent box, so the box
                        // location alone sets where the pair appears.
                        _wordIcons[i].Resize(118, 119, true, true);
                        _wordIcons[i].Location = new Point(11, 5);
                        box.Location = ICON_LOCS[_randLocs[i]];
                    }
                    
                    // Build instruction
                    _dragInstruction = new AudioSequence(new[]
                    {
                        _instruct2,
                        _wordAudio,
                        _instruct3
                    });

                    // Clears the previous word's selection and feedback flags before input is
                    // enabled in the next step.
                    _selectedIcon = null;
                    
                    _firstTry = true;
                    _dropInstructPlayed = false;
                    break;
                case 2:
                    EnableUserInput(15000, false);
                    
                    // Plays a copy with instruct4 appended, so the stored _dragInstruction keeps
                    // only intro, word and drop prompt. That shorter sequence is the one set as
                    // last instruction and replayed after a wrong answer.
                    var sequence = new AudioSequence(_dragInstruction.Audios.ToArray());
                    sequence.Audios.Add(_instruct4);
                    AudioManager.Play(sequence, false);

                    AudioManager.SetLastInstruction(_dragInstruction);
                    
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        [State(CORRECT)]
        public void Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays disabled for the whole reward sequence. The skill is marked true
                    // only if it has no score yet, so an earlier miss on the same skill keeps it
                    // false.
                    DisableUserInput(true);
                    
                    // Score current word
                    if (!_scores
                        .ContainsKey(_data.Data[_currIndex].SkillName))
                        _scores[_data.Data[_currIndex].SkillName] = true;
                    
                    // Wait for reward video to be ready
                    StateManager.WaitFor(_vidWait);
                    break;
                case 1:
                    // Stops any instruction still playing before the video is shown behind the
                    // scene.
                    AudioManager.InterruptAllAudio();
                    
                    _rewardVid.Location = Point.Origin;
                    _rewardVid.Visible = true;
                    // At Z_VIDEO the video stays hidden behind the background and beaker until
                    // step 2 fades them out.
                    _rewardVid.ZIndex = Z_VIDEO;
                    
                    _dropArea.Visible = false;
                    
                    break;
                case 2:
                    // Fade out background
                    StateManager.WaitFor(_background.FadeOut(500));
                    // Both fades are awaited, so the selected box only starts moving after the
                    // scene is cleared.
                    StateManager.WaitFor(_beaker.FadeOut(500));
                    break;
                case 3:
                    // Move box to center
                    _selectedIcon.MoveTo(new Point(504, 270), 500, EaseType.EASE_OUT_QUAD);
                    
                    // Resize selected icon
                    _selectedIcon.ResizeTo(25, 25, 500, EaseType.EASE_OUT_QUAD);
                    // The first graphic child is the word picture attached in DragWord. It is
                    // moved along with the shrinking box so it stays inside it.
                    _selectedIcon.Children.First(c => c is IGraphic)
                        .MoveTo(new Point(2, 1.5), 500, EaseType.EASE_OUT_QUAD);
                    
                    // Fade out icon
                    StateManager.WaitFor(_selectedIcon.FadeOut(500));
                    
                    // Play reward video
                    StateManager.WaitFor(_rewardVid.Play());
                    // The matching sound effect starts alongside the video; only the video and the
                    // box fade are waited on.
                    AudioManager.PlaySfx(_rewardSfx, 0.5f, false, false);
                    
                    break;
                case 4:
                    // Fade in background
                    StateManager.WaitFor(_background.FadeIn(500));
                    StateManager.WaitFor(_beaker.FadeIn(500));
                    break;
                case 5:
                    // Per-word assets are released here. The persistent boxes are restored to full
                    // size, full opacity, normal color, their slot and the enabled state,
                    // including any grayed by MarkIncorrect.
                    _rewardVid.SafeDispose();
                    _rewardSfx.SafeDispose();
                    
                    foreach (var icon in _wordIcons)
                    {
                        icon.SafeDispose();
                    }
                    
                    foreach (var box in _wordBoxes)
                    {
                        box.Opacity = 1;
                        box.Resize(1);
                        // ReturnIcon still uses this word's _randLocs; DragWord step 1 repositions
                        // every box from a fresh shuffle.
                        ReturnIcon(box);
                        box.Ungray();
                        box.Enable();
                    }

                    _dropArea.Visible = true;
                    break;
                // With 4 words, _currIndex 3 becomes 4, which is not below Count, so OUTRO
                // follows; otherwise DRAG_WORD asks the next word.
                case 6:
                    // Continue with the next word, or finish after the last one
                    StateManager.GoToState(++_currIndex < _data.Data.Count ? DRAG_WORD : OUTRO);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        [State(INCORRECT)]
        public void Incorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Any running instruction is cut off in its own step, before input is disabled
                    // and the miss is recorded.
                    AudioManager.InterruptAllAudio();
                    break;
                case 1:
                    // Clearing _firstTry makes the next wrong check go to FORCE_CORRECT. INCORRECT
                    // is therefore reached at most once per word, and each missed word is appended
                    // once per run.
                    _firstTry = false;
                    DisableUserInput(true);
                    
                    // Mark current word as incorrect
                    _scores[_data.Data[_currIndex].SkillName] = false;
                    // Records the miss as dataset,index: dataset 3 at index 1 adds "3,1;". Entries
                    // added while playing a review dataset are discarded in Outro.
                    _reviewWords += $"{DataSet},{_currIndex};";
                    
                    // Created on first use and reused for later words.
                    _instruct6 = _instruct6 ?? InitializeAudio("instruct6", AudioType.SCE_VO);
                    
                    // The wrong box stays disabled after MarkIncorrect, so it cannot be dropped
                    // again for this word.
                    MarkIncorrect();
                    break;
                case 2:
                    // The sentence audio is loaded while instruct6 plays and is played in the next
                    // step.
                    _sentAudio = InitializeAudio(GetSentenceAudioName(_currentWord), AudioType.SCE_VO);
                    
                    WaitForAudio(_instruct6);
                    break;
                case 3:
                    WaitForAudio(_sentAudio);
                    break;
                case 4:
                    EnableUserInput(15000, false);
                    // Replays the intro, word and drop-prompt sequence without instruct4.
                    AudioManager.PlayInstruction(_dragInstruction, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        [State(FORCE_CORRECT)]
        public void ForceCorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AudioManager.InterruptAllAudio();
                    break;
                case 1:
                    // Reached on the second wrong check. Both wrong boxes end up grayed and
                    // disabled, so only box 0 can still be dragged.
                    DisableUserInput(true);
                    
                    _defAudio = InitializeAudio(GetDefinitionAudioName(_currentWord), AudioType.SCE_VO);
                    _instruct7 = _instruct7 ?? InitializeAudio("instruct7", AudioType.SCE_VO);
                    _instruct8 = _instruct8 ?? InitializeAudio("instruct8", AudioType.SCE_VO);
                    
                    MarkIncorrect();
                    break;
                case 2:
                    // Through the audio event handlers, instruct8 highlights box 0 and instruct7
                    // highlights the drop area.
                    WaitForAudio(_defAudio, _instruct8, _instruct7);
                    
                    // instruct7, which points at the drop area, replaces the full drag prompt as
                    // the instruction to replay.
                    AudioManager.SetLastInstruction(_instruct7);
                    break;
                case 3:
                    // No state change is made here; dropping box 0 and pressing check then leads
                    // to CORRECT.
                    EnableUserInput(15000, false);
                    
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        
        [State(OUTRO)]
        public void Outro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reports one result per skill collected during the run.
                    SetMasteryScoresData(_scores);
                    
                    // Finishing a review dataset clears the saved list, including misses added
                    // during it. Any other dataset saves the carried-over list plus this run's
                    // misses.
                    if (_data.IsReviewDataset) _reviewWords = "";
                    SetSavedData(new Dictionary<string, string> { { KEY_REVIEW_WORDS, _reviewWords } });
                    
                    _instruct10 = InitializeAudio("instruct10", AudioType.SCE_VO);
                   
                    break;
                case 1:
                    // Disable navbar back button
                    NavBar.EnableButton(NavBarButton.BackToMenu, false);
                    break;
                case 2:
                    // While instruct10 plays, the audio handler highlights the back-to-menu
                    // button.
                    EnableUserInput(15000, false);
                    
                    AudioManager.PlayInstruction(_instruct10, false);
                    
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Maps instruction audio names to the element they refer to and highlights it while
        /// playing; AudioManager_AudioStopped removes the same highlights. Names starting with
        /// "word", compared in lower case, are the pronunciations built by GetWordAudioName.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;
            
            if (name == "instruct2")
            {
                // Only enabled boxes are highlighted, so boxes disabled after a drop or a miss are
                // skipped.
                foreach (var box in _wordBoxes.Where(box => box.IsEnabled))
                {
                    box.Highlight();
                }
            }
            else if (name == "instruct3" || name == "instruct7")
            {
                _dropArea.Highlight();
            }
            else if (name == "instruct4" || name.ToLower().StartsWith("word"))
            {
                _wordText.Highlight();
            }
            else if (name == "instruct5")
            {
                _checkBtn_temp.Highlight();
            }
            else if (name == "instruct8")
            {
                // Box 0 always holds the target word, so this highlight points at the correct
                // answer.
                _wordBoxes[0].Highlight();
            }
            else if (name == "instruct10")
            {
                NavBar.Highlight(NavBarButton.BackToMenu);
            }
            
            base.AudioManager_AudioStarted(sender, e);
        }
        
        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            var name = e.Audio.AudioName;
            
            if (name == "instruct2")
            {
                // All boxes are unhighlighted, which also covers any that became disabled after
                // being highlighted.
                foreach (var box in _wordBoxes)
                {
                    box.Unhighlight();
                }
            }
            else if (name == "instruct3" || name == "instruct7")
            {
                _dropArea.Unhighlight();
            }
            else if (name == "instruct4" || name.ToLower().StartsWith("word"))
            {
                _wordText.Unhighlight();
            }
            else if (name == "instruct5")
            {
                _checkBtn_temp.Unhighlight();
            }
            else if (name == "instruct8")
            {
                _wordBoxes[0].Unhighlight();
            }
            else if (name == "instruct10")
            {
                NavBar.Unhighlight(NavBarButton.BackToMenu);
            }
            
            base.AudioManager_AudioStopped(sender, e);
        }

        /// <summary>
        /// A box released over the target becomes the selection and is snapped into place and
        /// disabled. A box released elsewhere goes back to its slot.
        /// </summary>
        private void IconOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            if (!(sender is IGraphic icon))
            {
                LoggingManager.Warning("Dragged icon not an instance of IGraphic.");
                return;
            }
            
            // Revert z-index
            icon.ZIndex = Z_ICON;
            
            // Did we drop it in the drop area?
            if (icon.IsCollidingWith(_dropArea))
            {
                // Enable check button
                EnableCheckBtn();
                
                // Play first drop instruction if not already played
                if (!_dropInstructPlayed)
                {
                    // Played only on the first drop of each word.
                    AudioManager.PlayInstruction(_instruct5, false);
                    _dropInstructPlayed = true;
                }
                
                // Correct offset
                icon.Location = _dropArea.Location + new Point(-9, -3);
                
                // Prevent dragging on this icon
                icon.Disable();
                
                // Return and enable previous icon if there was one
                if (_selectedIcon != null)
                {
                    // Dropping a new box on the target sends the previous one back and makes it
                    // draggable again, so at most one box sits in the target.
                    _selectedIcon.Enable();
                    ReturnIcon(_selectedIcon);
                }
                
                // Set new selected icon
                _selectedIcon = icon;
            }
            else
            {
                // Return icon back to the box it was dragged from
                ReturnIcon(icon);
            }
        }

        /// <summary>
        /// Raises the pressed box above everything while it is dragged; IconOnPressEnded lowers it
        /// back to Z_ICON.
        /// </summary>
        private void IconOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            if (!(sender is IGraphic icon))
            {
                LoggingManager.Warning("Dragged icon not an instance of IGraphic.");
                return;
            }
            
            // Bring icon to the front
            icon.ZIndex = Z_DRAGGING;
        }

        private void WordTextOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_wordAudio, false);
        }

        /// <summary>
        /// The button is disabled at once and enabled again only by a later drop. A wrong check
        /// goes to INCORRECT the first time and to FORCE_CORRECT after that.
        /// </summary>
        private void CheckBtnTempOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            DisableCheckBtn();
            
            if (IsCorrectIcon(_selectedIcon)) StateManager.GoToState(CORRECT);
            else if (_firstTry) StateManager.GoToState(INCORRECT);
            else StateManager.GoToState(FORCE_CORRECT);
        }

        /// <summary>
        /// Rebuilds _data.Data from _reviewWords. Each "dataset,index" entry, such as "3,1", loads
        /// dataset 3 and takes its entry at index 1. Entries with fewer than two parts, non-numeric
        /// parts, or a dataset for which GetDatasetData throws InvalidOperationException are logged
        /// and skipped.
        /// </summary>
        private void InitializeReviewDataset()
        {
            var reviewWordData = _reviewWords.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            var reviewList = new List<VocabularioAcademicoPruebaData>();
            var success = true;
            foreach (var item in reviewWordData)
            {
                var words = item.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2)
                {
                    success = false;
                    LoggingManager.WarnFormat(
                        "Invalid review word data encountered; word dataset or index may be missing: {0}", item);
                    continue;
                    
                }
                if (!int.TryParse(words[0].Trim(), out var targetDataSet))
                {
                    success = false;
                    LoggingManager.WarnFormat("Error encountered while parsing review word dataset: {0}", words[0]);
                    continue;
                }
                if (!int.TryParse(words[1].Trim(), out var targetData))
                {
                    success = false;
                    LoggingManager.WarnFormat("Error encountered while parsing review word index: {0}", words[1]);
                    continue;
                }
                VocabularioAcademicoPruebaDatasetData reviewData;
                try
                {
                    reviewData = _dataProvider.GetDatasetData(targetDataSet);
                }
                catch (InvalidOperationException e)
                {
                    success = false;
                    LoggingManager.WarnFormat(
                        "Exception encountered while retrieving review word, likely caused by invalid dataset number: {0}", 
                        targetDataSet);
                    LoggingManager.Exception(e);
                    continue;
                }

                reviewList.Add(reviewData.Data[targetData]);
            }

            // One summary warning is logged once any entry has been skipped.
            if (!success)
            {
                LoggingManager.Warning("One or more attempts to retrieve review words from previous datasets failed. " +
                                       "The activity will continue with default words.");
            }
			// Pads the list to four words from this dataset's own words, skipping target words
			// already present. With one review word, up to three default words are added in list
			// order; with four or more, nothing is added.
			if (reviewList.Count < 4)
			{
				reviewList = reviewList.Concat(_data.Data.Where(d => reviewList.All(w => w.TargetWord != d.TargetWord)).Take(4 - reviewList.Count)).ToList();
			}
            _data.Data = reviewList;
        }
        
        #region Asset Naming Functions
        /// <summary>
        /// Asset names replace spaces with underscores, so "cell wall" gives "word_cell_wall". The
        /// audio event handlers rely on the "word" prefix.
        /// </summary>
        private string GetWordAudioName(string word)
        {
            return $"word_{word.Replace(' ', '_')}";
        }
        
        private string GetDefinitionAudioName(string def)
        {
            return $"def_{def.Replace(' ', '_')}";
        }
        
        private string GetSentenceAudioName(string def)
        {
            return $"sent_{def.Replace(' ', '_')}";
        }
        
        private string GetWordIconName(string word)
        {
            return $"icon_{word.Replace(' ', '_')}";
        }
        
        /// <summary>
        /// num must index REWARD_NAMES; DragWord passes the same value to both reward name
        /// builders.
        /// </summary>
        private string GetVideoName(int num)
        {
            return $"reward_vid_{REWARD_NAMES[num]}";
        }
        
        private string GetSFXName(int num)
        {
            return $"sfx_{REWARD_NAMES[num]}";
        }
        #endregion
        
        /// <summary>
        /// Finds the box's index and moves it to its slot through _randLocs. A graphic that is not
        /// in _wordBoxes is logged and left where it is.
        /// </summary>
        private void ReturnIcon(IGraphic icon)
        {
            var index = Array.IndexOf(_wordBoxes, icon);

            if (index < 0)
            {
                LoggingManager.WarnFormat("Icon not found: {0}", icon);
                return;
            }
            
            icon.Location = ICON_LOCS[_randLocs[index]];
        }
        
        /// <summary>
        /// Only box 0 is correct. A graphic not in _wordBoxes, including null, gives -1 and is
        /// logged and judged wrong.
        /// </summary>
        private bool IsCorrectIcon(IGraphic icon)
        {
            var index = Array.IndexOf(_wordBoxes, icon);

            if (index < 0)
            {
                LoggingManager.WarnFormat("Icon not found: {0}", icon);
            }
            
            return index == 0;
        }
        
        /// <summary>
        /// Needs a current selection. Grays the selected box and its grayable children, halves its
        /// opacity, sends it back to its slot and clears the selection. The box stays disabled from
        /// its drop until Correct re-enables all boxes.
        /// </summary>
        private void MarkIncorrect()
        {
            // Gray out icon
            _selectedIcon.Gray();
            foreach (var grayable in _selectedIcon.Children.OfType<IGrayable>()) grayable.Gray();
            _selectedIcon.Opacity = 0.5;
            
            ReturnIcon(_selectedIcon);
            _selectedIcon = null;
        }
        
        /// <summary>
        /// The check button's enabled flag and gray look change together, and only through these
        /// two helpers.
        /// </summary>
        private void EnableCheckBtn()
        {
            _checkBtn_temp.Enable();
            _checkBtn_temp.Ungray();
        }

        private void DisableCheckBtn()
        {
            _checkBtn_temp.Disable();
            _checkBtn_temp.Gray();
        }
    }
}
