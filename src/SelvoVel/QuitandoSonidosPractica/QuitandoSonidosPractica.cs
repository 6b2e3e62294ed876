/*
 * Overrides the syllable activity's hooks so that each question's stars, texts and audios come
 * from the sounds of the current dataset row, picked by _currQuestionNum. _stars, _wordPartTexts
 * and _wordPartAudios are filled in the same sound order, so index i in each refers to the same
 * sound. IsFirst decides which end is taken away, and MoveQuestionStars, _wordPartLow and
 * NewWordPartAudioSequence all use it to agree on the removed sound. The demo always removes the
 * first sound of rosa.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using SelvoVel.QuitandoSilabasPractica;

namespace SelvoVel.QuitandoSonidosPractica
{
    /// <summary>
    /// QuitandoSilabasPractica with sounds in place of syllables: a word is split into its sounds
    /// (three or four, one star each), the first or last sound is taken away, and the child picks
    /// the word that is left from three spoken choices. The states, the answer choices, the scoring
    /// and the ending are QuitandoSilabasPractica's; the word parts, their stars and the demo
    /// (rosa without its r is osa) are the sounds'.
    /// </summary>
    [ProductFeature(Product.Espanol)]
    [ActivityVisibility(ReleaseLevel.Beta, ReleaseVisibility.Both)]
    public class QuitandoSonidosPractica : QuitandoSilabasPractica.QuitandoSilabasPractica
    {
        private const string DemoWord = "rosa";
        private const string DemoShortenedWord = "osa";
        private static readonly string[] DemoSounds = { "r", "o", "s", "a" };

        /// <summary>
        /// Horizontal step between the stars, and between the word's parts under them.
        /// </summary>
        private const int PartSpacing = 152;

        private readonly QuitandoSonidosPracticaDatasetData _data;

        public QuitandoSonidosPractica(ActivityDependencies dependencies, IRandomFactory randomFactory)
            : base(dependencies, randomFactory)
        {
            _data = new QuitandoSonidosPracticaDataProvider(DynamicDataProvider).GetDatasetData(DataSet);
        }

        /// <summary>
        /// The sounds of the current word in order; a word of three sounds has no fourth.
        /// </summary>
        private List<string> CurrentSounds()
        {
            var question = _data.Data[_currQuestionNum];
            // Empty phoneme fields are dropped. A three-sound word therefore gives three entries,
            // and so three stars, texts and audios.
            return new[] { question.FirstPhoneme, question.SecondPhoneme, question.ThirdPhoneme, question.FourthPhoneme }
                .Where(sound => !string.IsNullOrEmpty(sound)).ToList();
        }

        private string SoundAudioName(string sound, string word, string suffix = "")
        {
            // For example, sound "r", word "rosa" and suffix "_low" give
            // "QSP_phoneme_r_rosa_low_esp".
            return "QSP_phoneme_" + sound + "_" + word + suffix + "_esp";
        }

        protected override bool IsFirst()
        {
            // The comparison is exact and case-sensitive. Any other value, including "First",
            // counts as removing the last sound.
            return _data.Data[_currQuestionNum].PhonemeLocation.Equals("first");
        }

        protected override void InitQuestionAudio()
        {
            // These null checks let the first question run before anything is loaded. After that,
            // the previous question's audios are disposed before being replaced.
            if (_initialWordAudio != null)
            {
                _initialWordAudio.Dispose();
                _initialWordAudioHi.Dispose();
            }
            // The second group is keyed on the first distractor audio, which only this method
            // sets.
            if (_firstDistractorAudio != null)
            {
                _shortenedWordAudio.Dispose();
                _firstDistractorAudio.Dispose();
                _secondDistractorAudio.Dispose();
                foreach (var audio in _wordPartAudios)
                {
                    audio.Dispose();
                }
            }

            var question = _data.Data[_currQuestionNum];
            var sounds = CurrentSounds();
            _initialWordAudio = InitializeAudio("QSP_initialword_" + question.InitialWord + "_esp");
            _initialWordAudioHi = InitializeAudio("QSP_initialword_" + question.InitialWord + "_hi_esp");
            _shortenedWordAudio = InitializeAudio("QSP_shortword_" + question.ShortenedWord + "_esp");
            _firstDistractorAudio = InitializeAudio("QSP_distract1_" + question.FirstDistractor + "_esp");
            _secondDistractorAudio = InitializeAudio("QSP_distract2_" + question.SecondDistractor + "_esp");
            _wordPartAudios = sounds.Select(sound => InitializeAudio(SoundAudioName(sound, question.InitialWord))).ToList();
            // The "_low" audio is for the sound being taken away: the first sound when IsFirst,
            // otherwise the last.
            _wordPartLow = InitializeAudio(SoundAudioName(IsFirst() ? sounds.First() : sounds.Last(), question.InitialWord, "_low"));
        }

        protected override void CreateStars()
        {
            var word = _data.Data[_currQuestionNum].InitialWord;
            _stars = CurrentSounds().Select(sound => CreateStar(SoundAudioName(sound, word))).ToList();
        }

        private Star CreateStar(string audioName)
        {
            var star = new Star
            {
                Graphic = InitializeGraphic("QSP_star"),
                Audio = InitializeAudio(audioName)
            };
            star.Graphic.HighlightSprite = InitializeGraphic("QSP_star_hi");
            star.Graphic.GraySprite = InitializeGraphic("QSP_star_dark");
            star.Graphic.GraySprite.Visible = false;
            return star;
        }

        protected override void InitWordPartText()
        {
            _wordPartTexts = new List<IText>();
            foreach (var sound in CurrentSounds())
            {
                var text = InitializeText(sound, 55);
                text.FontFamily = FontFamily.FredokaOne;
                _wordPartTexts.Add(text);
            }
        }

        protected override void PlaceQuestionStars()
        {
            for (var i = 0; i < _stars.Count; i++)
            {
                // Stars sit 152 apart from x 190. Four stars land at 190, 342, 494 and 646.
                _stars[i].Graphic.Location = new Point(190 + PartSpacing * i, 20);
            }
        }

        /// <summary>
        /// The sound taken away rises off the screen, and the stars of the sounds left close up
        /// around the middle, as the syllables' do.
        /// </summary>
        protected override WaitEvent[] MoveQuestionStars()
        {
            var removed = IsFirst() ? _stars.First() : _stars.Last();
            // 344 is the x the remaining stars centre on, and 20 keeps them on the same row they
            // started on.
            return MoveStarsTogether(removed, 20, 344);
        }

        private WaitEvent[] MoveStarsTogether(Star removed, double y, double centre)
        {
            var left = _stars.Where(star => star != removed).ToList();
            // The removed star waits 1000 ms, then rises to y -100 over 300 ms.
            var moves = new List<WaitEvent> { removed.Graphic.MoveTo(new Point(removed.Graphic.X, -100), 300, offsetInMs: 1000) };
            for (var i = 0; i < left.Count; i++)
            {
                // The remaining stars start at 1300 ms, just as the rise ends, and settle 128
                // apart, centred on centre. For example, three left around 344 land at 216, 344
                // and 472; two land at 280 and 408.
                moves.Add(left[i].Graphic.MoveTo(new Point(centre - (left.Count - 1) * 64 + 128 * i, y), 500, offsetInMs: 1300));
            }
            return moves.ToArray();
        }

        protected override AudioSequence NewWordPartAudioSequence()
        {
            // Drops the audio of the removed sound. With four sounds and the last removed, Take(3)
            // keeps the first three.
            var left = IsFirst() ? _wordPartAudios.Skip(1) : _wordPartAudios.Take(_wordPartAudios.Count - 1);
            return new AudioSequence(left.ToArray());
        }

        protected override void InitDemoActivityGraphics()
        {
            _demoArrowGraphic = InitializeGraphic("QSP_arrow");
            _newWordGraphic = InitializeGraphic("QSP_icon_" + DemoShortenedWord);
            _spinningAnimation = InitializeAnimation("QSP_spinning_icon_" + DemoWord + "_" + DemoShortenedWord);
        }

        protected override void InitDemoActivityAudio()
        {
            InitBasicActivityAudio();

            _newWordText = InitializeText(DemoShortenedWord, 70, null);
            _newWordText.FontFamily = FontFamily.FredokaOne;
            _shortenedWordAudio = InitializeAudio("QSP_shortword_" + DemoShortenedWord + "_esp");

            // Sync audio is used only for a Spanish L1 student on dataset 2 or below; everyone
            // else gets L2.
            var audioType = Student.L1 == Language.Spanish && DataSet <= 2 ? AudioType.Sync : AudioType.L2;
            _instruct1 = InitializeAudio("QSP_instruct_1_esp", audioType);
            _instruct2 = InitializeAudio("QSP_instruct_2_esp", audioType);
            _instruct3 = InitializeAudio("QSP_instruct_3_esp", audioType);
            _instruct9 = InitializeAudio("QSP_instruct_9_esp", audioType);
            // The demo always removes DemoSounds[0], so its "_low" audio is for "r".
            _wordPartLow = InitializeAudio(SoundAudioName(DemoSounds[0], DemoWord, "_low"));
        }

        protected override void CreateDemoStars()
        {
            _initialWordAudio = InitializeAudio("QSP_initialword_" + DemoWord + "_esp");
            _initialWordAudioHi = InitializeAudio("QSP_initialword_" + DemoWord + "_hi_esp");
            _stars = DemoSounds.Select(sound => CreateStar(SoundAudioName(sound, DemoWord))).ToList();
            _wordPartAudios = DemoSounds.Select(sound => InitializeAudio(SoundAudioName(sound, DemoWord))).ToList();
        }

        protected override void InitDemoWordPartText()
        {
            _wordPartTexts = new List<IText>();
            foreach (var sound in DemoSounds)
            {
                var text = InitializeText(sound, 65);
                text.FontFamily = FontFamily.FredokaOne;
                _wordPartTexts.Add(text);
            }
        }

        protected override void PositionDemoStars()
        {
            for (var i = 0; i < _stars.Count; i++)
            {
                // Demo stars start 150 apart from x 200 at y 60. After the move, the three left
                // around 340 land at 212, 340 and 468.
                _stars[i].Graphic.Location = new Point(200 + 150 * i, 60);
            }
        }

        protected override WaitEvent[] MoveDemoStars()
        {
            return MoveStarsTogether(_stars.First(), 60, 340);
        }

        protected override AudioSequence DemoNewWordPartAudioSequence()
        {
            // Skip(1) matches the first star removed in MoveDemoStars, leaving the audios for o, s
            // and a.
            return new AudioSequence(_wordPartAudios.Skip(1).ToArray());
        }
    }
}
