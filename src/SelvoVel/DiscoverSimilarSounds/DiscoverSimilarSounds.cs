/*
 * Supplies a same-sound phonics activity with its skill name, instruction graphics and audio keyed
 * to the current letter set, and the audio for its second and third states. The Int0 hooks build
 * Instruct4, Instruct5 and Instruct6, which the later hooks play, so playback relies on the
 * matching Int0 hook having run. LetterSetExists reports whether the current letter set has real
 * audio in the student's first language.
 */
using System.Linq;
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.DiscoverSimilarSounds
{
    [ProductFeature(Product.All)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.DevelopmentLab)]
    public class DiscoverSimilarSounds : DiscoverAndMeetSimilarSounds
    {
        protected override string SkillName
        {
            get { return "Phonemic_Same Sound"; }
        }

        protected override string[] InstructionGraphicNames
        {
            get
            {
                // Gives one l1 picture and three numbered l2 pictures for the set. For example,
                // LetterSetIndex 3 yields "l1picture3", "l2picture3.1", "l2picture3.2" and
                // "l2picture3.3".
                return new[]
                {
                    string.Format(@"l1picture{0}", LetterSetIndex),
                    string.Format(@"l2picture{0}.1", LetterSetIndex),
                    string.Format(@"l2picture{0}.2", LetterSetIndex),
                    string.Format(@"l2picture{0}.3", LetterSetIndex),
                };
            }
        }

        protected override string[] InstructionAudioNames
        {
            get
            {
                // Mirrors the graphic names entry by entry, so index i here is the audio for
                // graphic i.
                return new[]
                {
                    string.Format(@"l1audio{0}", LetterSetIndex),
                    string.Format(@"l2audio{0}.1", LetterSetIndex),
                    string.Format(@"l2audio{0}.2", LetterSetIndex),
                    string.Format(@"l2audio{0}.3", LetterSetIndex),
                };
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dependencies">Services injected into the activity</param>
        public DiscoverSimilarSounds(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        protected override void State2_Int0()
        {
            // The current LetterSound is placed between the two fixed clips, so the letter's sound
            // is heard in the middle of the sentence.
            Instruct4 = InitializeAudioSequence(new []{
                InitializeAudio("Instruct4a"),
                LetterSound,
                InitializeAudio("Instruct4b"),
            });

            Instruct5 = InitializeAudioSequence("Instruct5");
        }

        protected override void State2_Int202()
        {
            // Play Instruct4
            StateManager.WaitFor(AudioManager.Play(Instruct4));
        }

        protected override void State2_Int204()
        {
            // Play Instruct5
            AudioManager.PlayInstruction(Instruct5);

            // Student has 15 seconds to give response and if not prompt is called
            EnableUserInput(15000, false);
        }

        protected override void State3_Int0()
        {
            // Same pattern as Instruct4, with the letter sound between the Instruct6a and
            // Instruct6b clips.
            Instruct6 = InitializeAudioSequence(new[]
            {
                InitializeAudio("Instruct6a"),
                LetterSound,
                InitializeAudio("Instruct6b"),
            });
        }

        protected override void State3_Int1()
        {
            // Play Instruct6
            StateManager.WaitFor(AudioManager.Play(Instruct6));
        }

        protected override void State3_Int2()
        {
        }

        protected override bool LetterSetExists()
        {
            // Only the l1 audio clip is checked: a stubbed lookup in the student's L1 counts as
            // the whole letter set being absent.
            return !MediaSet.LookupAudio(string.Format("l1audio{0}", LetterSetIndex), Student.L1).IsStubbed;
        }
    }
}
