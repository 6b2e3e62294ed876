/*
 * Runs a listen-and-find drag-and-drop activity as a state machine: each [State] method switches
 * on StateManager.Interaction, one case per step, and GoToState moves from one state to another.
 * The constructor reads the data for the chosen DataSet, the intro builds media from it, and the
 * drag-and-drop object created in Intro then drives play through its item-picked-up and
 * answer-selected events. Question i expects item i to be dropped on hot spot i, so the parallel
 * sprite and audio lists are indexed by currentQuestionIndex or by the item and hot spot indexes
 * the events report. Two wrong item picks highlight the correct item, and two wrong drop spots
 * highlight the correct location. After the last question the activity ends on the Let's Go
 * prompt.
 */
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Enum;
using ValneRex.Attributes;
using ValneRex.Components;
using QuaviTix;
using ValneRex.Factory;
using System;
using System.Collections.Generic;
using ValneRex.Media;
using ValneRex.Event;
using QuaviTix.DynamicDataPOCOs;

namespace SelvoVel.ListenAndFind
{
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Admin)]
    public class ListenAndFind : Activity
    {
        /// <summary>
        /// State ids used with [State] and GoToState. PlayQuestionAudioInteraction is not a state
        /// but the PlayQuestion step that plays the question audio, used to re-enter there without
        /// replaying the conversation.
        /// </summary>
        protected const int IntroState = 100;
        protected const int PlayQuestionState = 200;
            protected const int PlayQuestionAudioInteraction = 2;
        protected const int CorrectAnswerState = 300;
        protected const int IncorrectAnswerState = 400;
        protected const int IncorrectItemPickedUpState = 500;
        protected const int ActivityCompleteState = 600;
        protected const int HilightCorrectItemState = 700;
        protected const int HilightCorrectLocationState = 800;

        /// <summary>
        /// Used in Intro step 4 to build the drag-and-drop controller, once the sprites and drop
        /// lists it needs have been loaded.
        /// </summary>
        private IDragAndDropFactory factory;

        private IAudio splashScreenAudio;
        private IAudio introAudio;
        private IAudio letsgoAudio;
        private IAudio removedConversationPart;

        private ISprite splashScreen;
        private ISprite itemContainer;
        private ISprite background;

        /// <summary>
        /// Index of the current question; it also names the only item and hot spot that count as
        /// correct.
        /// </summary>
        private int currentQuestionIndex;
        /// <summary>
        /// Set by the event handlers and read by the incorrect states to choose which feedback
        /// audio to play.
        /// </summary>
        private int incorrectItemPickedUpIndex;
        private int incorrectHotSpotIndex;
        /// <summary>
        /// Counts only answers that have a TargetGraphic; CorrectAnswer ends the activity when the
        /// index reaches it.
        /// </summary>
        private int numberOfQuestions;
        /// <summary>
        /// Reset only after a correct answer, so once two misses are reached, every further miss on
        /// that question also goes to the highlight state.
        /// </summary>
        private int numberOfIncorrectItemsPickedUp;
        private int numberOfIncorrectLocationsSelected;

        private IDragAndDrop _dragAndDrop;
        private ListenAndFindData _listenAndFindData;

        /// <summary>
        /// Filled per answer in LoadQuestionMedia. The item lists only get entries for answers with
        /// a graphic, while DropRadii, IncorrectLocationAudio and Conversation get one entry for
        /// every answer.
        /// </summary>
        private List<ISprite> ItemSprites;
        private List<ISprite> PlacedItemSprites;
        private List<ISprite> HilightedSprite;
        private List<ISprite> HilightedLocationSprite;
        private List<IAudio> DistractorAudio;
        private List<IAudio> DistractorAudio2;
        private List<IAudio> IncorrectItemAudio;
        private List<IAudio> HilightItemAudio;
        private List<IAudio> IncorrectLocationAudio;
        private List<IAudio> CorrectLocationAudio;
        private List<AudioSequence> QuestionAudio;
        private List<AudioSequence> Conversation;
        private List<double> DropScales;
        private List<double> DropRadii;

        /// <summary>
        /// Decides whether PlayQuestion plays the conversation and the short question clip, or the
        /// full question as an instruction. It is set when the conversation has played or when any
        /// item is picked up.
        /// </summary>
        private bool conversationPlayed;

        #region Testing Properties

        /// <summary>
        /// Read-only views of internal state for tests.
        /// </summary>
        protected IDragAndDrop test_dragAndDrop
        {
            get {return _dragAndDrop; }
        }

        protected List<ISprite> test_ItemSprites
        {
            get { return ItemSprites; }
        }

        protected List<Point> test_DropLocations
        {
           get { return _listenAndFindData.HotSpots; }
        }

        protected int test_CurrentQuestionIndex
        {
            get { return currentQuestionIndex; }
        }

        #endregion

        public ListenAndFind(ActivityDependencies dependencies, IDragAndDropFactory dragAndDropFactory) : base(dependencies)
        {
            factory = dragAndDropFactory;
            // Loaded here so the data is ready before LoadQuestionMedia reads it during Intro.
            _listenAndFindData = new ListenAndFindDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        #region Intro

        [State(IntroState)]
        public void Intro()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    currentQuestionIndex = 0;
                    LoadSplashScreen();
                    break;
                case 1:
                    StateManager.WaitFor(Delay(3000, true)); // for graphic
                    break;
                case 2:
                    // The splash audio starts, and LoadMedia builds the remaining media behind the
                    // splash screen while it plays.
                    StateManager.WaitFor(AudioManager.Play(splashScreenAudio)); // for graphic
                    LoadMedia();
                    break;
                case 3:
                    StateManager.WaitFor(Delay(IncorrectItemPickedUpState, true)); // In here so the desotry does not happen in the audio callback
                    splashScreen.Dispose();
                    break;
                case 4:
                    EnableUserInput(15000);
                    // Created only after LoadMedia, because it needs ItemSprites, DropRadii and
                    // DropScales.
                    _dragAndDrop = factory.Create(_listenAndFindData.HotSpots, DropRadii, DropScales, ItemSprites, itemContainer, 1);
                    _dragAndDrop.OnItemPickedUpHandler += OnItemPickedUp;
                    break;
                case 5: //Dim And Lock Items
                    // Each highlighted sprite is moved under its item's parent, centered and
                    // placed on the item, then shown while the item and its placed version are
                    // hidden, so the items look dimmed during the intro.
                    for (int i = 0; i < ItemSprites.Count; i++) // Lock Order Of Sprites
                    {
                        HilightedSprite[i].ChangeParentTo(ItemSprites[i].ParentSprite);
                        HilightedSprite[i].CenterRegPoint();
                        HilightedSprite[i].Location = ItemSprites[i].Location;
                        HilightedSprite[i].Enable();
                        ItemSprites[i].Visible = false;
                        PlacedItemSprites[i].Visible = false;
                    }
                    StateManager.WaitFor(Delay(1000, true)); //cool down delay
                    break;
                case 6:
                    StateManager.WaitFor(AudioManager.Play(introAudio)); // Play the introduciton
                    break;
                case 7: //Undim And Unlock items
                    // Brings the normal items back and hides the highlighted versions again.
                    for (int i = 0; i < ItemSprites.Count; i++)
                    {
                        ItemSprites[i].Visible = true;
                        HilightedSprite[i].Visible = false;
                    }
                    break;
                case 8: //Go To State
                    // Cleared so the first question plays its conversation.
                    conversationPlayed = false;
                    StateManager.GoToState(PlayQuestionState, 0);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Play Question

        [State(PlayQuestionState)]
        public void PlayQuestion()
        {
            switch (StateManager.Interaction)
            {
                case 0: //Play Conversation
                    // On the first visit to a question, the conversation plays without its last
                    // clip, which is held in removedConversationPart for step 1. For example,
                    // clips [C1, C2, C3] play C1 and C2 here and C3 in step 1.
                    if (!conversationPlayed && Conversation[currentQuestionIndex] != null)
                    {
                        int lastIndex = Conversation[currentQuestionIndex].Audios.Count - 1;
                        removedConversationPart = Conversation[currentQuestionIndex].Audios[lastIndex];
                        Conversation[currentQuestionIndex].Audios.Remove(removedConversationPart);
                        StateManager.WaitFor(AudioManager.Play(Conversation[currentQuestionIndex])); //First part of Conversation
                    }
                    break;
                case 1: //Enable Input During Conversation
                    // Removing the handler before adding it keeps repeated runs of this step from
                    // stacking subscriptions.
                    _dragAndDrop.EnableClickingOnAllItems();
                    _dragAndDrop.OnItemPickedUpHandler -= OnItemPickedUp;
                    _dragAndDrop.OnItemPickedUpHandler += OnItemPickedUp;

                    if (removedConversationPart != null)
                    {
                        StateManager.WaitFor(AudioManager.Play(removedConversationPart)); //Append the final part of audion until taken
                        // The held clip plays with input enabled and is then put back at the end,
                        // so the sequence is whole again in its original order.
                        Conversation[currentQuestionIndex].Audios.Add(removedConversationPart);
                        removedConversationPart = null;
                    }
                    break;
                case 2: //Play Question Only
                    if (!conversationPlayed && Conversation[currentQuestionIndex] != null)
                    {
                        // After the conversation, only the second question clip plays, if there is
                        // one. The full sequence is stored as the last instruction, and
                        // conversationPlayed is set so later visits take the else branch and play
                        // the whole question.
                        if (QuestionAudio[currentQuestionIndex].Audios.Count > 1)
                            StateManager.WaitFor(AudioManager.Play(QuestionAudio[currentQuestionIndex].Audios[1])); // Question Audio
                        AudioManager.SetLastInstruction(QuestionAudio[currentQuestionIndex]);
                        conversationPlayed = true;
                    }
                    else
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(QuestionAudio[currentQuestionIndex])); // Question Audio
                    }
                    break;
                case 3: //Enable Input
                    // HilightCorrectLocation enters here directly to re-enable input without
                    // replaying any audio.
                    _dragAndDrop.EnableClickingOnAllItems();
                    _dragAndDrop.OnItemPickedUpHandler -= OnItemPickedUp;
                    _dragAndDrop.OnItemPickedUpHandler += OnItemPickedUp;
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Correct Answer
        [State(CorrectAnswerState)]
        public void CorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0: //Correct
                    // Input is frozen and both handlers are removed, so no event fires while the
                    // correct feedback runs.
                    _dragAndDrop.DisableClickingOnAllItems();
                    _dragAndDrop.DisableDraggingOnAllItems();
                    _dragAndDrop.OnAnswerSelectedHandler -= OnAnswerSelected;
                    _dragAndDrop.OnItemPickedUpHandler -= OnItemPickedUp;

                    // Swaps the dragged item for its "Placed" sprite under the same parent and at
                    // the same location, then locks it so it can't be moved again.
                    int activeSpriteIndex = _dragAndDrop.GetActiveSpriteIndex();
                    ItemSprites[activeSpriteIndex].Visible = false;
                    PlacedItemSprites[activeSpriteIndex].ChangeParentTo(ItemSprites[activeSpriteIndex].ParentSprite);
                    PlacedItemSprites[activeSpriteIndex].CenterRegPoint();
                    PlacedItemSprites[activeSpriteIndex].Location = ItemSprites[activeSpriteIndex].Location;
                    PlacedItemSprites[activeSpriteIndex].Visible = true;
                    _dragAndDrop.LockActiveItemsLocation();
                    break;
                case 1: //Correct Reset Mistakes
                    numberOfIncorrectItemsPickedUp = 0;
                    numberOfIncorrectLocationsSelected = 0;
                    break;
                case 2: //Correct Location
                    StateManager.WaitFor(AudioManager.Play(CorrectLocationAudio[currentQuestionIndex]));
                    break;
                case 3: //Go To State
                    // For example, with 3 questions, answering index 2 raises the index to 3 and
                    // completes the activity. Otherwise conversationPlayed is cleared so the next
                    // question's conversation plays.
                    currentQuestionIndex++;
                    if (currentQuestionIndex >= numberOfQuestions)
                        StateManager.GoToState(ActivityCompleteState);
                    else
                    {
                        conversationPlayed = false;
                        StateManager.GoToState(PlayQuestionState);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region Incorrect Answer

        [State(IncorrectAnswerState)]
        public void IncorrectAnswer()
        {
            switch (StateManager.Interaction)
            {
                case 0: //Incorrect Plcaement
                    _dragAndDrop.DisableClickingOnAllItems();
                    _dragAndDrop.DisableDraggingOnAllItems();
                    _dragAndDrop.OnAnswerSelectedHandler -= OnAnswerSelected;
                    _dragAndDrop.OnItemPickedUpHandler -= OnItemPickedUp;

                    // OnAnswerSelected sets incorrectItemPickedUpIndex to the dropped item;
                    // IncorrectItemAudio is indexed by item.
                    if (IncorrectItemAudio[incorrectItemPickedUpIndex] != null) //Play incorrect audio
                        StateManager.WaitFor(AudioManager.Play(IncorrectItemAudio[incorrectItemPickedUpIndex]));
                    break;
                case 1:
                    // IncorrectLocationAudio holds one entry, possibly null, per answer, so it is
                    // indexed by the hot spot the item was dropped on.
                    if (IncorrectLocationAudio[incorrectHotSpotIndex] != null)
                        StateManager.WaitFor(AudioManager.Play(IncorrectLocationAudio[incorrectHotSpotIndex]));
                    break;
                case 2:
                    // The counter rises on each wrong drop. At 2 this leaves for
                    // HilightCorrectLocation before steps 3 and 4, and that state resets the item
                    // itself.
                    if (++numberOfIncorrectLocationsSelected >= 2)
                        StateManager.GoToState(HilightCorrectLocationState);
                    break;
                case 3:
                    _dragAndDrop.ResetActiveItemLocation();
                    break;
                case 4: // Move Back To State
                    // conversationPlayed is already true from the pick-up, so PlayQuestion skips
                    // the conversation and replays the full question.
                    StateManager.GoToState(PlayQuestionState);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Hilight Correct Item

        [State(HilightCorrectItemState)]
        public void HilightCorrectItem()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Shows the highlighted version of the correct item while its HilightItemAudio
                    // entry plays. That list is indexed by question but filled in the order of
                    // distractors that have a highlight clip.
                    HilightedSprite[currentQuestionIndex].Visible = true;
                    ItemSprites[currentQuestionIndex].Visible = false;
                    StateManager.WaitFor(AudioManager.Play(HilightItemAudio[currentQuestionIndex]));
                    break;
                case 1:
                    HilightedSprite[currentQuestionIndex].Visible = false;
                    ItemSprites[currentQuestionIndex].Visible = true;
                    break;
                case 2:
                    _dragAndDrop.ResetActiveItemLocation();
                    break;
                case 3: // Move Back To State
                    // Step 0 of PlayQuestion plays nothing here, because conversationPlayed was
                    // set by the pick-up.
                    StateManager.GoToState(PlayQuestionState);
                    break;
            }

        }

        #endregion

        #region Incorrect Item Picked Up

        [State(IncorrectItemPickedUpState)]
        public void IncorrectItemPickedUp()
        {
            switch (StateManager.Interaction)
            {
                case 0: //Disable Other Settings
                    // The wrong item is reset at once and the pick-up handler removed, so nothing
                    // more is picked up while the feedback plays.
                    _dragAndDrop.DisableClickingOnAllItems();
                    _dragAndDrop.DisableDraggingOnAllItems();
                    _dragAndDrop.ResetActiveItemLocation();
                    _dragAndDrop.OnItemPickedUpHandler -= OnItemPickedUp;
                    break;
                case 1: //Play Audio
                    // DistractorAudio is null when no distractor had audio, and it holds null
                    // padding entries, so both checks are needed.
                    if (DistractorAudio != null && DistractorAudio[incorrectItemPickedUpIndex] != null) //Play incorrect audio
                        StateManager.WaitFor(AudioManager.Play(DistractorAudio[incorrectItemPickedUpIndex]));
                    break;
                case 2:
                    // DistractorAudio2 is read by question index and guarded by a count check
                    // instead of an entry null check.
                    if (DistractorAudio2 != null && DistractorAudio2.Count > currentQuestionIndex)
                        StateManager.WaitFor(AudioManager.Play(DistractorAudio2[currentQuestionIndex]));
                    break;
                case 3: //Go To State
                    // The first miss goes on to step 4; the second and later misses, until a
                    // correct answer resets the count, go to HilightCorrectItem.
                    if (++numberOfIncorrectItemsPickedUp >= 2)
                        StateManager.GoToState(HilightCorrectItemState);
                    break;
                case 4:
                    // Re-enters at the question audio step, skipping the conversation and
                    // held-clip steps.
                    StateManager.GoToState(PlayQuestionState, PlayQuestionAudioInteraction);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays list[index] and waits for it only when the index is in range and the entry is
        /// non-null; for example, index 2 with a count of 2 does nothing.
        /// </summary>
        private void TryToWaitForAudio(List<IAudio> list, int index)
        {
            if (list.Count > index && list[index] != null)
            {
                StateManager.WaitFor(AudioManager.Play(list[index]));
            }
        }

        #endregion

        #region Hilight Correct Location

        [State(HilightCorrectLocationState)]
        public void HilightCorrectLocation()
        {
            switch (StateManager.Interaction)
            {
                case 0: // Set Hilighted Sprite
                    // The hot spot position minus itemContainer.Location is used as the
                    // highlight's location under the item's parent; for example, a drop point at
                    // (400, 300) with the container at (30, 6) gives (370, 294).
                    Point location = _dragAndDrop.DroppableLocations[currentQuestionIndex] - itemContainer.Location;
                    // HilightedLocationSprite only has entries for answers with a target graphic,
                    // so both the range and a null entry are checked.
                    if (HilightedLocationSprite.Count > currentQuestionIndex && HilightedLocationSprite[currentQuestionIndex] != null)
                    {
                        HilightedLocationSprite[currentQuestionIndex].ChangeParentTo(ItemSprites[currentQuestionIndex].ParentSprite);
                        HilightedLocationSprite[currentQuestionIndex].CenterRegPoint();
                        HilightedLocationSprite[currentQuestionIndex].Location = location;
                        HilightedLocationSprite[currentQuestionIndex].Visible = true;
                    }
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(QuestionAudio[currentQuestionIndex])); // Question Audio
                    break;
                case 3:
                    // Hides the highlight and resets the item, then rejoins PlayQuestion at step
                    // 3, which re-enables input and subscribes the pick-up handler again.
                    if (HilightedLocationSprite.Count > currentQuestionIndex && HilightedLocationSprite[currentQuestionIndex] != null)
                    {
                        HilightedLocationSprite[currentQuestionIndex].Visible = false;
                    }
                    _dragAndDrop.ResetActiveItemLocation();
                    _dragAndDrop.OnItemPickedUpHandler -= OnItemPickedUp;
                    StateManager.GoToState(PlayQuestionState, 3);
                    break;
            }
        }

        #endregion

        #region Activity Complete

        [State(ActivityCompleteState)]
        public void ActivityComplete()
        {
            switch (StateManager.Interaction)
            {
                case 0:                
                    // Items are frozen so nothing can be dragged after the last answer.
                    _dragAndDrop.DisableClickingOnAllItems();
                    _dragAndDrop.DisableDraggingOnAllItems();
                    EnableUserInput(15000);
                    break;
                case 1: // Let's Go
                    // Let's Go is enabled and flashed so the child is pointed toward leaving.
                    NavBar.EnableButton(NavBarButton.LetsGo, false);       
                    NavBar.LegacyShow(false);

                    
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                   StateManager.WaitFor(AudioManager.PlayInstruction(letsgoAudio));
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        #region Event Listener / Handler

        private void OnAnswerSelected(object sender, AnswerSelectedArgs args)
        {
            // Any location highlight that is showing is hidden as soon as an item is dropped.
            if (HilightedLocationSprite.Count > currentQuestionIndex && HilightedLocationSprite[currentQuestionIndex] != null)
            {
                HilightedLocationSprite[currentQuestionIndex].Visible = false;
            }
            // A drop is correct when the item index equals the hot spot index. Item 1 on hot spot
            // 1 is correct; item 1 on hot spot 2 records both indexes for the feedback audio.
            if (args.ItemIndex == args.DropLocationIndex)
                StateManager.GoToState(CorrectAnswerState);
            else
            {
                incorrectHotSpotIndex = args.DropLocationIndex;
                incorrectItemPickedUpIndex = args.ItemIndex;

                StateManager.GoToState(IncorrectAnswerState);
            }
        }

        private void OnReplayBtnPressed(object sender, EventArgs args)
        {
            StateManager.GoToState(PlayQuestionState);
        }

        private void OnItemPickedUp(object sender, ItemPickedUpArgs args)
        {
            // Once anything is picked up, returning to PlayQuestion won't restart the
            // conversation.
            conversationPlayed = true;
            // A wrong item leads to the distractor feedback. The correct item enables dragging,
            // and the drop handler is subscribed once.
            if (currentQuestionIndex != args.ItemIndex)
            {
                incorrectItemPickedUpIndex = args.ItemIndex;
                   StateManager.GoToState(IncorrectItemPickedUpState);
            }
            else
            {
                _dragAndDrop.EnableDraggingOnAllItems();
                _dragAndDrop.OnAnswerSelectedHandler -= OnAnswerSelected;
                _dragAndDrop.OnAnswerSelectedHandler += OnAnswerSelected;
            }
        }

        #endregion

        #region Initialize Stuff

        private void LoadSplashScreen()
        {
            splashScreen = InitializeGraphic("SplashScreen");
            // A ZIndex of 100 keeps the splash above the media LoadMedia creates while the splash
            // is showing.
            splashScreen.ZIndex = 100;
            splashScreen.Location = Point.Origin;

            splashScreenAudio = InitializeAudio("Splash", AudioType.Instruction, AudioRequirement.Required);
            // The Let's Go audio is loaded here with the other splash audio, although
            // ActivityComplete is the only place that plays it.
            letsgoAudio = InitializeAudio("LetsGo", AudioType.Instruction, AudioRequirement.Required);
            introAudio = InitializeAudio("Intro", AudioType.Instruction, AudioRequirement.Required);
        }

        private void LoadMedia()
        {
            // Question media is loaded first, then the background and the fixed-size item
            // container at (30, 6).
            LoadQuestionMedia();
            // Background
            background = InitializeGraphic("Background");
            background.Location = Point.Origin;

        itemContainer = InitializeGraphic("ItemContainer");
        itemContainer.Width = 740;
        itemContainer.Location = new Point(30, 6);
            itemContainer.Height = 120;
        }

        private void LoadQuestionMedia()
        {
            // Items
            ItemSprites = new List<ISprite>();
            PlacedItemSprites = new List<ISprite>();
            HilightedSprite = new List<ISprite>();
            HilightedLocationSprite = new List<ISprite>();
            DistractorAudio = new List<IAudio>();
            DistractorAudio2 = new List<IAudio>();
            HilightItemAudio = new List<IAudio>();
            IncorrectItemAudio = new List<IAudio>();
            IncorrectLocationAudio = new List<IAudio>();
            CorrectLocationAudio = new List<IAudio>();
            QuestionAudio = new List<AudioSequence>();
            DropScales = new List<double>();
            DropRadii = new List<double>();
            Conversation = new List<AudioSequence>();
            // Conversation clips are numbered across all answers: if the first answer has a
            // ConversationCount of 2 and the second 3, they load Conversation_1 and _2, then _3 to
            // _5.
            int conversationCounter = 1;
            foreach (var question in _listenAndFindData.Answers)
            {
                // Only answers with a target graphic become questions with sprites. Every answer
                // still adds a radius, a location audio and a conversation, so those lists are per
                // answer.
                if (question.TargetGraphic != null)
                {
                    ItemSprites.Add(InitializeGraphic(question.TargetGraphic));
                    PlacedItemSprites.Add(InitializeGraphic(question.TargetGraphic + "Placed"));
                    HilightedSprite.Add(InitializeGraphic(question.TargetGraphic + "Highlighted"));
                    HilightedLocationSprite.Add(InitializeGraphic(question.HilightedHotSpotGraphic));
                    IncorrectItemAudio.Add(InitializeAudio(question.IncorrectItemAudio, AudioType.Instruction, AudioRequirement.Required));
                    // "Correct_sfx" is used when an answer has no CorrectAudio of its own.
                    if (question.CorrectAudio != null)
                        CorrectLocationAudio.Add(InitializeAudio(question.CorrectAudio, AudioType.Instruction, AudioRequirement.Required));
                    else
                        CorrectLocationAudio.Add(InitializeAudio("Correct_sfx", AudioType.Instruction, AudioRequirement.Required));
                    AudioSequence audioSequence = new AudioSequence();
                    // Holds up to two clips; the first PlayQuestion visit plays only index 1.
                    if (question.QuestionAudio != null)
                        audioSequence.Audios.Add(InitializeAudio(question.QuestionAudio, AudioType.Conversation, AudioRequirement.Required));
                    if (question.QuestionAudio2 != null)
                        audioSequence.Audios.Add(InitializeAudio(question.QuestionAudio2, AudioType.Conversation, AudioRequirement.Required));
                    QuestionAudio.Add(audioSequence);

                    DropScales.Add(question.DropPercent);
                    numberOfQuestions++;
                }
                DropRadii.Add(question.Radius);
                if (question.IncorrectLocationAudio != null)
                    IncorrectLocationAudio.Add(InitializeAudio(question.IncorrectLocationAudio, AudioType.Instruction, AudioRequirement.Required));
                else
                    IncorrectLocationAudio.Add(null);

                AudioSequence conversationSequence = new AudioSequence();
                for (int i = 0; i < question.ConversationCount; i++)
                {
                    conversationSequence.Audios.Add(InitializeAudio("Conversation_" + conversationCounter.ToString(), AudioType.Conversation, AudioRequirement.Required));

                    conversationCounter++;
                }
                Conversation.Add(conversationSequence);
            }
            for (int i = 0; i < _listenAndFindData.Distractors.Count; i++)
            {
                if (_listenAndFindData.Distractors[i].DistractorAudio != null)
                {
                    // Padding places the audio at ItemIndex: ItemIndex 3 on an empty list adds
                    // three nulls, then the audio at index 3. If the count already reaches
                    // ItemIndex, the audio is simply appended.
                    while (DistractorAudio.Count < _listenAndFindData.Distractors[i].ItemIndex)
                    {
                        DistractorAudio.Add(null);
                    }
                    DistractorAudio.Add(InitializeAudio(_listenAndFindData.Distractors[i].DistractorAudio, AudioType.Instruction, AudioRequirement.Required));
                }
                if (_listenAndFindData.Distractors[i].DistractorAudio2 != null)
                {
                    while (DistractorAudio2.Count < _listenAndFindData.Distractors[i].ItemIndex)
                    {
                        DistractorAudio2.Add(null);
                    }
                    DistractorAudio2.Add(InitializeAudio(_listenAndFindData.Distractors[i].DistractorAudio2, AudioType.Instruction, AudioRequirement.Required));
                }
               // HilightItemAudio is not padded, so its order follows the distractors that have
               // this clip.
               if (_listenAndFindData.Distractors[i].HilightDistractorAudio != null)
                    HilightItemAudio.Add(InitializeAudio(_listenAndFindData.Distractors[i].HilightDistractorAudio, AudioType.Instruction, AudioRequirement.Required));
            }

            // Empty lists become null, which IncorrectItemPickedUp and UnloadMedia check for.
            if (DistractorAudio.Count == 0)
                DistractorAudio = null;

               if (DistractorAudio2.Count == 0)
                DistractorAudio2 = null;
        }

        /// <summary>
        /// Disposes the loaded audio and sprites. Null checks are made on lists that can hold null
        /// padding or placeholder entries.
        /// </summary>
        public void UnloadMedia()
        {
            IAudio removeAudio;
            if (DistractorAudio != null)
            {
                foreach (IAudio audio in DistractorAudio)
                {
                    removeAudio = audio;
                    if (removeAudio != null)
                        removeAudio.Dispose();
                }
            }
            foreach (IAudio audio in IncorrectItemAudio)
            {
                removeAudio = audio;
                removeAudio.Dispose();
            }
            foreach (IAudio audio in IncorrectLocationAudio)
            {
                removeAudio = audio;
                if (removeAudio != null)
                    removeAudio.Dispose();
            }
            foreach (IAudio audio in CorrectLocationAudio)
            {
                removeAudio = audio;
                removeAudio.Dispose();
            }
            foreach (IAudio audio in QuestionAudio)
            {
                removeAudio = audio;
                removeAudio.Dispose();
            }
            foreach (ISprite sprite in ItemSprites)
            {
                sprite.Dispose();
            }
            background.Dispose();
            itemContainer.Dispose();

            splashScreenAudio.Dispose();
        }
        #endregion
    }
}
