/*
 * Runs a letter-sound activity as a state machine. StateManager calls the method tagged with the
 * current state constant, and that method switches on StateManager.Interaction; each case either
 * waits on audio or video, jumps to another interaction, or changes state. Control runs
 * Introduction, then Instruction (four pictures in clouds that the child taps), HearAgain,
 * SayItWithMe (a video), Exploration (six shuffled pictures to choose from), then Correct or
 * Incorrect. From there it loops back to Exploration, goes through OnMoveOnButton to the next
 * letter set in Instruction, or ends in Reward. The states share the Clouds list, PicIndex,
 * LetterSetIndex and the score counters, and derived classes supply asset names, the skill name
 * and the per-interaction hooks.
 */
namespace SelvoVel.DiscoverSimilarSounds
{
    using System.Collections.Generic;

    using SelvoVel.Extensions;
    using QuaviTix;
    using QuaviTix.Effects;
    using ValneRex;
    using ValneRex.Attributes;
    using ValneRex.Enum;
    using ValneRex.Event;
    using ValneRex.Framework;
    using ValneRex.Media;
    using ValneRex.Sprites;

    public abstract class DiscoverAndMeetSimilarSounds : Activity
    {
        /// <summary>
        /// State identifiers: the State attributes register each state method under one of these,
        /// and GoToState uses them to move between states.
        /// </summary>
        protected const int Introduction = 0x01;
        protected const int Instruction = 0x02;
        protected const int HearAgain = 0x03;
        protected const int SayItWithMe = 0x04;
        protected const int Exploration = 0x05;
        protected const int Correct = 0x06;
        protected const int Incorrect = 0x07;
        protected const int Reward = 0x08;

        /// <summary>
        /// Matches the four entries of InstructionGraphicLocs; it also bounds the tap counter and
        /// sets the exploration finish threshold in IsExplorationFinished.
        /// </summary>
        protected const int InstructionPictureCount = 4;
        /// <summary>
        /// Matches the six entries of ExplorationGraphicLocs and the six items built in
        /// Exploration; Clouds and ExplorationItems are indexed in parallel up to this count.
        /// </summary>
        protected const int ExplorationPictureCount = 6;

        protected IGraphic Title;
        protected IGraphic BackgroundInstruction;

        protected IAudio Intro;
        protected IAudio Instruct1;
        protected IAudio Instruct2;
        protected IAudio Instruct7;
        protected IAudio Instruct9;
        protected IAudio Instruct11;

        protected AudioSequence Instruct3;
        protected AudioSequence Instruct4;
        protected AudioSequence Instruct5;
        protected AudioSequence Instruct6;
        protected AudioSequence Instruct8;
        protected AudioSequence Instruct10;

        /// <summary>
        /// Cursor for the reveal loops at interactions 100 to 102 in both Instruction and
        /// Exploration; Instruction leaves it at 4, so Exploration resets it to 0 before reusing
        /// it.
        /// </summary>
        protected int PicIndex;

        protected IAudio LetterSound;
        protected IGraphic LetterGraphic;

        protected List<IGraphic> InstructionGraphics;
        protected List<IAudio> InstructionAudios;
        /// <summary>
        /// Top-left corners of the clouds in a two-by-two grid; each picture is centred on its
        /// cloud by adding half the cloud's size to these points.
        /// </summary>
        protected readonly Point[] InstructionGraphicLocs = new[]
        {
            new Point(355, 144),
            new Point(540, 144),
            new Point(355, 313),
            new Point(540, 313)
        };
        protected readonly Point InstructionLetterGraphicPoint = new Point(458, 0);

        protected List<IAnimation> Clouds;

        protected IVideo Video;

        protected IGraphic BackgroundExploration;

        protected List<ExplorationItem> ExplorationItems;
        protected readonly Point[] ExplorationGraphicLocs = new[]
        {
            new Point(165, 136),
            new Point(343, 136),
            new Point(524, 136),
            new Point(165, 345),
            new Point(343, 345),
            new Point(524, 345)
        };
        protected readonly Point ExplorationLetterGraphicPoint = new Point(352, 0);

        protected IGraphic Check;
        /// <summary>
        /// Counts distinct clouds tapped in Instruction; each cloud is disabled once pressed, so
        /// reaching InstructionPictureCount means all four were heard.
        /// </summary>
        protected int CloudsClicked;

        /// <summary>
        /// Index into Clouds and ExplorationItems of the last cloud pressed in Exploration; the
        /// checkmark handler and State6_Correct read it.
        /// </summary>
        protected int ExplorationItemSelected;

        /// <summary>
        /// Correct picks for the current letter set, reset at the start of each Exploration;
        /// NumCorrect and NumPossible are never reset and so total the score across all letter
        /// sets.
        /// </summary>
        protected short CurrentCorrect;
        protected short NumCorrect;
        protected short NumPossible;

        protected IAudio CorrectSound;
        protected IAudio IncorrectSound;

        protected IVideo RewardVideo;

        /// <summary>
        /// One tint instance is shared as the highlight effect of every cloud and picture in both
        /// grids.
        /// </summary>
        protected readonly TintEffect TintEffect = new TintEffect { TintColor = new Color(0xFF, 0xCC, 0xCC) };

        /// <summary>
        /// Starts at 1 and is appended to asset names such as "letterSound1" and "video1";
        /// State6_Correct raises it once a set is finished.
        /// </summary>
        protected int LetterSetIndex = 1;
	
	protected DiscoverAndMeetSimilarSounds(ActivityDependencies dependencies)
		: base(dependencies)
	{
	}

        /// <summary>
        /// Key under which State8_Reward stores the score pair.
        /// </summary>
        protected abstract string SkillName { get; }

        /// <summary>
        /// Hooks that derived classes fill in for specific interactions: after loading in
        /// Instruction (0), after Instruct3 (202), after the taps are wired (204), and every step
        /// before cleanup in HearAgain.
        /// </summary>
        protected abstract void State2_Int0();
        protected abstract void State2_Int202();
        protected abstract void State2_Int204();
        protected abstract void State3_Int0();
        protected abstract void State3_Int1();
        protected abstract void State3_Int2();

        [State(Introduction)]
        public void State1_Introduction()
        {
            // In each state method, an interaction number with no case falls to the default
            // branch, which calls StateManager.RepeatInteraction.
            switch (StateManager.Interaction)
            {
                case 0:
                    // Loads everything the introduction needs; backgroundExploration is loaded
                    // here but only placed on screen in SayItWithMe.
                    Intro = InitializeAudio("intro", AudioType.Tutorial, AudioRequirement.Required);

                    BackgroundInstruction = InitializeGraphic("backgroundInstruction");
                    Title = InitializeGraphic("title");
                    BackgroundExploration = InitializeGraphic("backgroundExploration");

                    Instruct1 = InitializeAudio("Instruct1", AudioType.General, AudioRequirement.Required);
                    break;

                case 1:
                    BackgroundInstruction.Location = new Point(0, 0);
                    Title.Location = new Point(-70, 0);

                    StateManager.WaitFor(AudioManager.Play(Intro));
                    break;

                case 2:
                    // The title only stays up while the intro audio plays; it is disposed before
                    // Instruct1.
                    Title.Dispose();

                    BackgroundInstruction.Location = new Point(0, 0);

                    StateManager.WaitFor(AudioManager.Play(Instruct1));
                    break;

                case 3:
                    StateManager.GoToState(Instruction);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Instruction)]
        public void State2_Instruction()
        {
            // Interactions 100 to 102 form a loop that reveals one cloud and picture per pass; 200
            // onward plays prompts and wires the taps.
            switch (StateManager.Interaction)
            {
                case 0:
                    Clouds = new List<IAnimation>();
                    for (int i = 0; i < InstructionPictureCount; i++)
                    {
                        // The four cloud animations are created here and reused later; HearAgain
                        // disposes them and clears the list, and Exploration adds new ones to the
                        // same list object.
                        IAnimation cloud = InitializeAnimation("clouds", null, true);
                        Clouds.Add(cloud);
                    }

                    InstructionGraphics = new List<IGraphic>();
                    foreach (string name in InstructionGraphicNames)
                    {
                        InstructionGraphics.Add(InitializeGraphic(name));
                    }
                    InstructionAudios = new List<IAudio>();
                    foreach (string name in InstructionAudioNames)
                    {
                        InstructionAudios.Add(InitializeAudio(name, AudioType.Activity, AudioRequirement.Required));
                    }
                    LetterSound = InitializeAudio("letterSound" + LetterSetIndex, AudioType.Activity, AudioRequirement.Required);

                    LetterGraphic = InitializeGraphic("letterGraphic" + LetterSetIndex);

                    Instruct2 = InitializeAudio("Instruct2", AudioType.General, AudioRequirement.Required);

                    // Plays Instruct3a, then the current letter sound, then Instruct3b as one
                    // prompt.
                    Instruct3 = InitializeAudioSequence(
                        InitializeAudio("Instruct3a", AudioType.General, AudioRequirement.Recommended),
                        LetterSound,
                        InitializeAudio("Instruct3b", AudioType.General, AudioRequirement.Recommended));

                    State2_Int0();
                    break;

                case 1:
                    PicIndex = 0;
                    
                    // The letter graphic is placed before its sound plays, so it is visible while
                    // the letter is heard.
                    LetterGraphic.Location = InstructionLetterGraphicPoint;
                    StateManager.WaitFor(AudioManager.Play(LetterSound));
                    break;

                case 2:
                    StateManager.GoToInteraction(100);
                    break;

                case 100:
                    Clouds[PicIndex].Location = InstructionGraphicLocs[PicIndex];
                    StateManager.WaitFor(Clouds[PicIndex].Play());
                    break;

                case 101:
                    InstructionGraphics[PicIndex].CenterRegPoint();
                    // With a cloud 160 by 140, picture 0 gets (355 + 80, 144 + 70) = (435, 214);
                    // the centred reg point puts the picture's middle there.
                    InstructionGraphics[PicIndex].Location = InstructionGraphicLocs[PicIndex] + new Point(Clouds[PicIndex].Width / 2, Clouds[PicIndex].Height / 2);

                    StateManager.WaitFor(AudioManager.Play(InstructionAudios[PicIndex]));
                    break;

                case 102:
                    PicIndex++;

                    // After the fourth picture, PicIndex goes from 3 to 4, 4 < 4 fails, and
                    // control moves on to the prompts at 200; otherwise it loops to reveal the
                    // next cloud.
                    StateManager.GoToInteraction(PicIndex < InstructionPictureCount ? 100 : 200);
                    break;

                case 200:
                    StateManager.WaitFor(AudioManager.Play(Instruct2));
                    break;

                case 201:
                    StateManager.WaitFor(AudioManager.Play(Instruct3));
                    break;

                case 202:
                    State2_Int202();
                    break;

                case 203:
                    // Highlight the pictures and graphics onclick
                    CloudsClicked = 0;
                    for (int i = 0; i < InstructionPictureCount; i++)
                    {
                        // The handlers below read the cloud's index from its Vars through the
                        // sender, not from the loop variable.
                        Clouds[i].Vars["index"] = i;

                        Clouds[i].HighlightEffect = TintEffect;
                        InstructionGraphics[i].HighlightEffect = TintEffect;

                        IAnimation bg = Clouds[i];
                        bg.PressBegan += (s, e) =>
                        {
                            IAnimation cloud = (IAnimation)s;
                            int index = (int)cloud.Vars["index"];

                            cloud.Highlight();
                            InstructionGraphics[index].Highlight();
                        };
                        bg.PressEnded += (s, e) =>
                        {
                            IAnimation cloud = (IAnimation)s;
                            int index = (int)cloud.Vars["index"];

                            cloud.Unhighlight();
                            InstructionGraphics[index].Unhighlight();
                        };
                        bg.Pressed += (s, e) =>
                        {
                            IAnimation cloud = (IAnimation)s;
                            int index = (int)cloud.Vars["index"];

                            CloudsClicked++;

                            // Disabling the tapped cloud stops a second tap on it from being
                            // counted again.
                            cloud.Disable(true);
                            InstructionGraphics[index].Gray();

                            // On the fourth distinct tap, input is switched off and the state
                            // change is tied to the end of that picture's audio. The handler is
                            // attached before Play, so the Stopped event cannot be missed.
                            if (CloudsClicked == InstructionPictureCount)
                            {
                                DisableUserInput();
                                InstructionAudios[index].Stopped += ExampleAudioOnStopped;
                            }

                            AudioManager.Play(InstructionAudios[index]);
                        };

                        Clouds[i].Enable();
                    }
                    break;

                case 204:
                    State2_Int204();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected void ExampleAudioOnStopped(object sender, AudioEventArgs audioEventArgs)
        {
            // The handler removes itself first, so a later stop of the same audio cannot trigger
            // another jump to HearAgain.
            audioEventArgs.Audio.Stopped -= ExampleAudioOnStopped;
            StateManager.GoToState(HearAgain);
        }

        protected abstract string[] InstructionGraphicNames { get; }
        protected abstract string[] InstructionAudioNames { get; }

        [State(HearAgain)]
        public void State3_HearAgain()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    State3_Int0();
                    break;

                case 1:
                    State3_Int1();
                    break;

                case 2:
                    State3_Int2();
                    break;

                case 3:
                    // Instruction sprites are torn down only after the derived class's hooks have
                    // run in interactions 0 to 2.
                    foreach (IAnimation cloud in Clouds)
                        cloud.Dispose();
                    Clouds.Clear();

                    foreach (IGraphic ig in InstructionGraphics)
                        ig.Dispose();

                    // Shifts the letter 140 pixels left; from the instruction position (458, 0) it
                    // ends at (318, 0).
                    LetterGraphic.Location = new Point(LetterGraphic.Location.X - 140, LetterGraphic.Location.Y);

                    StateManager.GoToState(SayItWithMe);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SayItWithMe)]
        public void State4_SayItWithMe()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    BackgroundExploration.Location = new Point(0, 0);

                    Video = InitializeVideo("video" + LetterSetIndex);

                    Instruct7 = InitializeAudio("Instruct7", AudioType.General, AudioRequirement.Required);
                    break;

                case 1:
                    // Scales the video by 1.2, then sets its reg point to its centre so that the
                    // Location below places the middle of the video at (400, 300).
                    Video.Resize(1.2);
                    Video.RegPoint = new Point(Video.Width / 2, Video.Height / 2);
                    Video.Location = new Point(400, 300);
                    StateManager.WaitFor(Video.Play());
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.Play(Instruct7));
                    break;

                case 3:
                    // The video is stopped before it is played a second time, after Instruct7.
                    Video.Stop();
                    StateManager.WaitFor(Video.Play());
                    break;

                case 4:
                    Video.Dispose();

                    StateManager.GoToState(Exploration);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Exploration)]
        public void State5_Exploration()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Both prompts wrap the current letter sound between two recorded halves:
                    // Instruct8 opens the choosing round and Instruct10 is replayed after a wrong
                    // pick.
                    Instruct8 = InitializeAudioSequence(
                        InitializeAudio("Instruct8a", AudioType.General, AudioRequirement.Recommended),
                        LetterSound,
                        InitializeAudio("Instruct8b", AudioType.General, AudioRequirement.Recommended));

                    Instruct9 = InitializeAudio("Instruct9", AudioType.General, AudioRequirement.Required);

                    Instruct10 = InitializeAudioSequence(
                        InitializeAudio("Instruct10a", AudioType.General, AudioRequirement.Recommended),
                        LetterSound,
                        InitializeAudio("Instruct10b", AudioType.General, AudioRequirement.Recommended));

                    CorrectSound = InitializeAudio("correctSound", AudioType.Effect, AudioRequirement.Required);

                    IncorrectSound = InitializeAudio("incorrectSound", AudioType.Effect, AudioRequirement.Required);


                    // Add clouds
                    for (int i = 0; i < ExplorationPictureCount; i++)
                    {
                        // Clouds was emptied in HearAgain, so these six take indices 0 to 5 and
                        // line up with ExplorationItems.
                        Clouds.Add(InitializeAnimation("clouds", null, true));
                    }

                    // Add exploration items
                    ExplorationItems = new List<ExplorationItem>
                    {
                        InitializeExplorationItem(LetterSetIndex, 1, true),
                        InitializeExplorationItem(LetterSetIndex, 2, true),
                        InitializeExplorationItem(LetterSetIndex, 3, true),

                        InitializeExplorationItem(LetterSetIndex, 1, false),
                        InitializeExplorationItem(LetterSetIndex, 2, false),
                        InitializeExplorationItem(LetterSetIndex, 3, false)
                    };

                    Check = InitializeGraphic("check", null, true);
                    // The check_hi sprite serves as the checkmark's highlighted look when it is
                    // pressed.
                    Check.HighlightSprite = InitializeGraphic("check_hi", Check);
                    ExplorationItems.Shuffle(RandomFactory);

                    PicIndex = 0;
                    // Resets the per-set correct count so IsExplorationFinished measures only this
                    // letter set.
                    CurrentCorrect = 0;
                    LetterGraphic.Location = ExplorationLetterGraphicPoint;
                    break;

                case 1:
                    Check.Resize(0.6);
                    // A top-centre reg point lets the Pressed handler hang the checkmark centred
                    // under whichever cloud was chosen.
                    Check.RegPoint = new Point(Check.Width / 2, 0);
                    StateManager.GoToInteraction(100);
                    break;

                case 100:
                    Clouds[PicIndex].Location = ExplorationGraphicLocs[PicIndex];
                    StateManager.WaitFor(Clouds[PicIndex].Play());
                    break;

                case 101:
                    ExplorationItems[PicIndex].IGraphic.CenterRegPoint();
                    ExplorationItems[PicIndex].IGraphic.Location = ExplorationGraphicLocs[PicIndex] + new Point(Clouds[PicIndex].Width / 2, Clouds[PicIndex].Height / 2);
                    StateManager.WaitFor(AudioManager.Play(ExplorationItems[PicIndex].IAudio));
                    break;

                case 102:
                    PicIndex++;
                    // Same reveal loop as in Instruction, over six slots: after the sixth item,
                    // PicIndex reaches 6 and control goes to 200.
                    StateManager.GoToInteraction(PicIndex < ExplorationPictureCount ? 100 : 200);
                    break;

                case 200: // Highlight pictures and graphics onclick and move the checkmark to the pressed item
                    for (int i = 0; i < ExplorationPictureCount; i++)
                    {
                        Clouds[i].Vars["index"] = i;

                        Clouds[i].HighlightEffect = TintEffect;
                        ExplorationItems[i].IGraphic.HighlightEffect = TintEffect;

                        IAnimation cloud = Clouds[i];
                        cloud.PressBegan += (s, e) =>
                        {
                            IAnimation animation = (IAnimation)s;
                            int index = (int)animation.Vars["index"];

                            animation.Highlight();
                            ExplorationItems[index].IGraphic.Highlight();
                        };
                        cloud.PressEnded += (s, e) =>
                        {
                            IAnimation animation = (IAnimation)s;
                            int index = (int)animation.Vars["index"];

                            animation.Unhighlight();
                            ExplorationItems[index].IGraphic.Unhighlight();
                        };
                        cloud.Pressed += (s, e) =>
                        {
                            IAnimation animation = (IAnimation)s;
                            int index = (int)animation.Vars["index"];

                            // Puts the checkmark at the cloud's horizontal middle and 35 pixels
                            // above its bottom edge, measured from the cloud's location. It also
                            // records the choice and plays the item's audio, so the child hears it
                            // before confirming.
                            Check.Location = animation.Location + new Point(animation.Width / 2, animation.Height - 35);

                            ExplorationItemSelected = index;

                            AudioManager.Play(ExplorationItems[index].IAudio);
                        };

                        Clouds[i].Enable();
                    }

                    // Add checkmark handling
                    Check.PressBegan += (s, e) =>
                    {
                        Check.Highlight();
                    };

                    Check.PressEnded += (s, e) =>
                    {
                        Check.Unhighlight();
                    };

                    Check.Pressed += (s, e) =>
                    {
                        // Confirming a choice locks input, hides the checkmark and disables and
                        // grays that cloud so it cannot be picked again. It then branches on the
                        // item's IsCorrect flag.
                        DisableUserInput();

                        Check.Location = SpriteConstants.OffscreenLocation;
                        Clouds[ExplorationItemSelected].Disable(true);

                        ExplorationItem item = ExplorationItems[ExplorationItemSelected];
                        item.IGraphic.Gray();
                        StateManager.GoToState(item.IsCorrect ? Correct : Incorrect);
                    };

                    Check.Enable();

                    // The user is given input right after the instruction starts playing.
                    AudioManager.PlayInstruction(Instruct8);

                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        protected abstract bool LetterSetExists();

        private ExplorationItem InitializeExplorationItem(int letterSetIndex, int picIndex, bool isCorrect)
        {
            return new ExplorationItem
            {
                IGraphic = InitializeGraphic(string.Format("{0}correctPict{1}.{2}", isCorrect ? "" : "in", letterSetIndex, picIndex)),
                IAudio = InitializeAudio(string.Format("{0}correctAudio{1}.{2}", isCorrect ? "" : "in", letterSetIndex, picIndex), AudioType.Activity, AudioRequirement.Required),
                IsCorrect = isCorrect
            };
        }

        [State(Correct)]
        public void State6_Correct()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A correct pick counts toward both the set total and the running score;
                    // State7_Incorrect raises only NumPossible.
                    CurrentCorrect++;
                    NumCorrect++;
                    NumPossible++;

                    StateManager.WaitFor(AudioManager.Play(CorrectSound));
                    break;

                case 1:
                    // Replays the chosen item's audio after the correct sound.
                    StateManager.WaitFor(AudioManager.Play(
                        ExplorationItems[ExplorationItemSelected].IAudio));
                    break;

                case 2:
                    // If the set is not finished, nothing happens here and interaction 3 hands
                    // input back for another pick. If it is finished, LetterSetIndex is raised
                    // first so that LetterSetExists checks the next set.
                    if (IsExplorationFinished())
                    {
                        LetterSetIndex++;

                        if (!LetterSetExists())
                        {
                            StateManager.GoToState(Reward);
                        }
                        else
                        {
                            // Disable the clouds.
                            foreach (IAnimation cloud in Clouds)
                                cloud.Disable();
                            // Shows the nav bar with the move-on button and highlights it while
                            // Instruct9 plays; pressing it runs OnMoveOnButton.
                            NavBar.EnableButton(NavBarButton.MoveOn, false);
                            NavBar.LegacyShow();

                            // Highlight the move-on button while the instructions play.
                            Instruct9.Started += (s, e) => NavBar.Highlight(NavBarButton.MoveOn);
                            Instruct9.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.MoveOn);
                            AudioManager.PlayInstruction(Instruct9);
                        }
                    }
                    break;

                case 3:
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private bool IsExplorationFinished()
        {
            // InstructionPictureCount - 1 is 3, the number of correct items built in Exploration,
            // so the set ends only after all three are found.
            return CurrentCorrect >= InstructionPictureCount - 1;
        }

        [State(Incorrect)]
        public void State7_Incorrect()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A wrong pick costs a point of the possible total only. The chosen cloud
                    // stays disabled and grayed, and the child then picks again from the rest.
                    NumPossible++;
                    StateManager.WaitFor(AudioManager.Play(IncorrectSound));
                    break;

                case 1:
                    AudioManager.PlayInstruction(Instruct10);
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(Reward)]
        public void State8_Reward()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Save scores
                    SetPercentageScoresData(new Dictionary<string, short[]>
                    {
                        { SkillName, new[] { NumCorrect, NumPossible } }
                    });

                    // Do a quick reward
                    RewardVideo = InitializeVideo("reward");

                    Instruct11 = InitializeAudio("Instruct11", AudioType.General, AudioRequirement.Required);

                    break;

                case 1:
                    RewardVideo.Location = new Point(0, 0);
                    StateManager.WaitFor(RewardVideo.Play());
                    break;

                case 2:
                    // Same nav bar pattern as after a finished set, but for the button that moves
                    // on to another activity.
                    NavBar.EnableButton(NavBarButton.MoveOnActivity, false);
                    NavBar.LegacyShow();
                    Instruct11.Started += (s, e) => NavBar.Highlight(NavBarButton.MoveOnActivity);
                    Instruct11.Stopped += (s, e) => NavBar.Unhighlight(NavBarButton.MoveOnActivity);
                    AudioManager.PlayInstruction(Instruct11);
                    
                    EnableUserInput(15000);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        public override void OnMoveOnButton()
        {
            // Tears down this set's exploration sprites, then re-enters Instruction, whose
            // interaction 0 rebuilds Clouds and loads the letter assets for the LetterSetIndex
            // already raised in State6_Correct.
            DisableUserInput();
            NavBar.DisableButton(NavBarButton.MoveOn);

            foreach (IAnimation cloud in Clouds)
                cloud.Dispose();
            Clouds.Clear();

            foreach (ExplorationItem explorationItem in ExplorationItems)
                explorationItem.IGraphic.Dispose();
            ExplorationItems.Clear();

            LetterGraphic.Dispose();
            Check.Dispose();

            // Moving the exploration background offscreen leaves the instruction background
            // showing for the next set.
            BackgroundExploration.Location = SpriteConstants.OffscreenLocation;

            StateManager.GoToState(Instruction);
        }

        /// <summary>
        /// These properties return the live fields, not copies, so changes made through them affect
        /// the running activity.
        /// </summary>
        protected List<ExplorationItem> test_ExplorationItems
        {
            get { return ExplorationItems; }
        }

        protected List<IGraphic> test_InstructionGraphics
        {
            get { return InstructionGraphics; }
        }

        protected List<IAnimation> test_Clouds 
        {
            get { return Clouds; }
        }

        protected IGraphic test_Check 
        {
            get { return Check; }
        }

        /// <summary>
        /// Because this is a struct, indexing ExplorationItems yields a copy; the code only reads
        /// its properties, and the graphic and audio references still point at the shared objects.
        /// </summary>
        protected struct ExplorationItem
        {
            public IGraphic IGraphic { get; set; }

            public IAudio IAudio { get; set; }

            public bool IsCorrect { get; set; }
        }
    }
}
