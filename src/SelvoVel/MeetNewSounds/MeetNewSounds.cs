using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using SelvoVel.DiscoverSimilarSounds;

namespace SelvoVel.MeetNewSounds
{
    /// <summary>
    /// Students meet a sound of English that their first language does not have (Runtime's
    /// ActivityID.MeetNewSounds). It is the sibling of DiscoverSimilarSounds on the same base: the
    /// letter sound, four English pictures that carry it, the sound heard again, the video to say
    /// it along, then three correct pictures to find among six, one letter set after another. Where
    /// DiscoverSimilarSounds starts from a word of the student's first language (l1picture), here
    /// all four instruction pictures are English words (l2picture{set}.1 to .4).
    /// </summary>
    [ProductFeature(Product.All)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.DevelopmentLab)]
    public class MeetNewSounds : DiscoverAndMeetSimilarSounds
    {
        /// <summary>
        /// The state ids of the base under the names the test uses.
        /// </summary>
        protected static class ActivityState
        {
            public const int Intro = Introduction;
            public const int Instruction = DiscoverAndMeetSimilarSounds.Instruction;
            public const int HearAgain = DiscoverAndMeetSimilarSounds.HearAgain;
            public const int SayItWithMe = DiscoverAndMeetSimilarSounds.SayItWithMe;
            public const int Exploration = DiscoverAndMeetSimilarSounds.Exploration;
            public const int Correct = DiscoverAndMeetSimilarSounds.Correct;
            public const int Incorrect = DiscoverAndMeetSimilarSounds.Incorrect;
            public const int RewardScreen = Reward;
        }

        protected override string SkillName
        {
            get { return "Phonemic_New Sound"; }
        }

        protected override string[] InstructionGraphicNames
        {
            get
            {
                return new[]
                {
                    string.Format(@"l2picture{0}.1", LetterSetIndex),
                    string.Format(@"l2picture{0}.2", LetterSetIndex),
                    string.Format(@"l2picture{0}.3", LetterSetIndex),
                    string.Format(@"l2picture{0}.4", LetterSetIndex),
                };
            }
        }

        protected override string[] InstructionAudioNames
        {
            get
            {
                return new[]
                {
                    string.Format(@"l2audio{0}.1", LetterSetIndex),
                    string.Format(@"l2audio{0}.2", LetterSetIndex),
                    string.Format(@"l2audio{0}.3", LetterSetIndex),
                    string.Format(@"l2audio{0}.4", LetterSetIndex),
                };
            }
        }

        public MeetNewSounds(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        /// <summary>
        /// Instruct4 tells that the sound is new ("...", the sound, "..."); Instruct5 asks to
        /// click each picture.
        /// </summary>
        protected override void State2_Int0()
        {
            Instruct4 = InitializeAudioSequence(new[]
            {
                InitializeAudio("Instruct4a"),
                LetterSound,
                InitializeAudio("Instruct4b"),
            });

            Instruct5 = InitializeAudioSequence("Instruct5");
        }

        protected override void State2_Int202()
        {
            StateManager.WaitFor(AudioManager.Play(Instruct4));
        }

        /// <summary>
        /// Not waited on: the pictures can be clicked while Instruct5 plays; fifteen seconds to
        /// answer before the prompt.
        /// </summary>
        protected override void State2_Int204()
        {
            AudioManager.PlayInstruction(Instruct5);
            EnableUserInput(15000, false);

            for (int i = 0; i < InstructionPictureCount; i++)
            {
                PressAsCloud(InstructionGraphics[i], Clouds[i]);
            }
        }

        /// <summary>
        /// The base's exploration; once it has wired its clouds (interaction 200), each picture is
        /// pressed as its cloud too.
        /// </summary>
        [State(ActivityState.Exploration)]
        public new void State5_Exploration()
        {
            int interaction = StateManager.Interaction;
            base.State5_Exploration();
            if (interaction == 200)
            {
                for (int i = 0; i < ExplorationPictureCount; i++)
                {
                    PressAsCloud(ExplorationItems[i].IGraphic, Clouds[i]);
                }
            }
        }

        /// <summary>
        /// A picture sits on the middle of its cloud and is what the student clicks: its press
        /// begins, ends and counts as the cloud's, while the cloud still takes presses (a cloud
        /// disabled once chosen takes none from its picture either).
        /// </summary>
        private static void PressAsCloud(IGraphic picture, IAnimation cloud)
        {
            picture.PressBegan += (s, e) => cloud.FirePressBegan(cloud, e);
            picture.PressEnded += (s, e) => cloud.FirePressEnded(cloud, e);
            picture.Pressed += (s, e) =>
            {
                if (cloud.IsEnabled)
                {
                    cloud.FirePressed(cloud, e);
                }
            };
            picture.Enable();
        }

        protected override void State3_Int0()
        {
            Instruct6 = InitializeAudioSequence(new[]
            {
                InitializeAudio("Instruct6a"),
                LetterSound,
                InitializeAudio("Instruct6b"),
            });
        }

        protected override void State3_Int1()
        {
            StateManager.WaitFor(AudioManager.Play(Instruct6));
        }

        /// <summary>
        /// The new sound once more on its own, as it is not heard in the first language.
        /// </summary>
        protected override void State3_Int2()
        {
            StateManager.WaitFor(AudioManager.Play(LetterSound));
        }

        /// <summary>
        /// A set is there when its English letter sound is (a stubbed clip means it is not).
        /// </summary>
        protected override bool LetterSetExists()
        {
            return !MediaSet.LookupAudio("letterSound" + LetterSetIndex, Student.L2).IsStubbed;
        }
    }
}
