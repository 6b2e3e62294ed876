/*
 * Builds letter sets for a letter-picking activity, with the correct letter first and distractors
 * after it. One overload draws four random distractors from a fixed 26-letter ordering. The other
 * reads target and distractor letters and their audio from a dataset and repeats each set as many
 * times as it is assessed. It queues those copies in shared static state. NextAssessment walks
 * that queue, and GetAudios returns the audio of whichever set it handed out last, so the dataset
 * overload must run before either.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Factory;

namespace SelvoVel.BuildAMonster
{
    public class BuildAMonsterData
    {
        /// <summary>
        /// Indexed by dataSet minus one, so dataSet 1 selects "A" and dataSet 3 selects "D"; the
        /// lowercase list mirrors this order for dataSet 27 to 52.
        /// </summary>
        private static readonly List<string> _upperCaseLetterOrder = new List<string>
        {
           "A",
            "M",
            "D",
            "S",
            "T",
            "P",
            "B",
            "O",
            "N",
            "H",
            "C",
            "F",
            "V",
            "I",
            "U",
            "R",
            "G",
            "K",
            "E",
            "L",
            "J",
            "Y",
            "W",
            "Z",
            "Q",
            "X"
        };

        private static readonly List<string> _lowerCaseLetterOrder = new List<string>
        {
            "a",
            "m",
            "d",
            "s",
            "t",
            "p",
            "b",
            "o",
            "n",
            "h",
            "c",
            "f",
            "v",
            "i",
            "u",
            "r",
            "g",
            "k",
            "e",
            "l",
            "j",
            "y",
            "w",
            "z",
            "q",
            "x"
        };

        /// <summary>
        /// Holds "capital" for uppercase sets and an empty string for lowercase ones.
        /// </summary>
        public string LetterPrefix;

        public List<string> Letters;

        public string CorrectLetter;

        /// <summary>
        /// Position in _dataSets of the next set NextAssessment returns; the dataset overload
        /// resets it to 0.
        /// </summary>
        private static int _assessmentNum = 0;

        /// <summary>
        /// Keyed by set instance, which compares by reference, so repeated copies of one set share
        /// a single audio list.
        /// </summary>
        private static Dictionary<BuildAMonsterData,List<string>> _audios;

        private static BuildAMonsterData _data;

        private static List<BuildAMonsterData> _dataSets; 

        private static bool _isFirstAssessment = false;


        public List<string> BodyPartOrder = new List<string>()
        {
            "leg",
            "body",
            "arm",
            "head",
            
        };

        public List<string> Instruct9Parts = new List<string>()
        {
            "Legs",
            "Body",
            "Arms",
            "Head",
        };

        /// <summary>
        /// dataSet must be 1 to 52, since other values index outside the 26-entry lists; up to 26
        /// gives uppercase, above that lowercase, e.g. 30 gives row 4 and correct letter "s".
        /// </summary>
        public static BuildAMonsterData SetUpLetters(int dataSet, IRandomFactory randomFactory)
        {
            BuildAMonsterData data = new BuildAMonsterData();

            data.Letters = new List<string> {"", "", "", "", ""};

            int row;

            List<string> orderOfLetters ;

            row = dataSet;

            // 26 is the number of rows in the array
            if (dataSet > 26)
            {
                // get rid of the extra amount
                row = dataSet - 26;
                data.LetterPrefix = "";
                orderOfLetters = _lowerCaseLetterOrder.ToList();
                data.CorrectLetter = _lowerCaseLetterOrder[row - 1];
            }
            else
            {
                data.LetterPrefix = "capital";
                orderOfLetters = _upperCaseLetterOrder.ToList();
                data.CorrectLetter = _upperCaseLetterOrder[row - 1];
            }

            // Removing the correct letter first keeps it out of the distractors, leaving 25
            // candidates.
            orderOfLetters.RemoveAt(row - 1);
            data.Letters[0] = data.CorrectLetter;

            for (int i = 1; i <= 4; i++)
            {
                // The bound shrinks 25, 24, 23, 22 in step with each removal, so every distractor
                // is distinct and drawn only from letters still in the list.
                int random = randomFactory.Next(26 - i);
                data.Letters[i] = orderOfLetters[random];
                orderOfLetters.RemoveAt(random);
            }

           return data;
        }


        public static BuildAMonsterData SetUpLetters(SuperLaboratorioDeLetrasDatasetData superData)
        {
            // Resetting all static state makes a new dataset replace any earlier queue and audio
            // map.
            _isFirstAssessment = true;
            _dataSets = new List<BuildAMonsterData>();
            _assessmentNum = 0;
            _audios = new Dictionary<BuildAMonsterData, List<string>>();
            foreach (var assessment in superData.Assessment)
            {
                var assessmentData = new BuildAMonsterData
                {
                    Letters = new List<string>
                    {
                        assessment.Target[0].Letter, 

                    }
                };

                // Audio entries are added in the same order as Letters, so index n of both lists
                // describes the same letter.
                var audios = new List<string> {assessment.Target[0].Audio};

                foreach (var letter in assessment.Distractors)
                {
                    assessmentData.Letters.Add(letter.Letter);
                    audios.Add(letter.Audio);
                }



                assessmentData.CorrectLetter = assessmentData.Letters[0];
                for (int x = 0; x < assessment.NumTimesAssessed; x++)
                {
                    // The first assessment's copies go in back to back at the front; later
                    // assessments are spread out by InsertData.
                    if (_isFirstAssessment)
                        _dataSets.Insert(x,assessmentData);
                    else
                        InsertData(assessmentData);

                }
                // Cleared after the first assessment even when that assessment was assessed zero
                // times.
                _isFirstAssessment = false;
                _audios.Add(assessmentData, audios);
            }
          
            _data = NextAssessment();
            return _data;
        }

        /// <summary>
        /// Inserts at the first of the first eight positions where neither neighbour is the same
        /// instance, so copies of one set are not adjacent; e.g. with [A, A], two B copies land at
        /// index 0 then index 2, giving [B, A, B, A], and a copy with no qualifying position is
        /// dropped.
        /// </summary>
        private static void InsertData(BuildAMonsterData monsterData)
        {
            for (int x = 0; x < 8 && x <= _dataSets.Count; x++)
            {
                if (x == 0)
                {
                    if (_dataSets.Count == 0 || _dataSets[x] != monsterData)
                    {
                        _dataSets.Insert(x, monsterData);
                        break;
                    }
                }
                else if (_dataSets[x - 1] != monsterData && (x == _dataSets.Count || _dataSets[x] != monsterData))
                {
                    _dataSets.Insert(x, monsterData);
                    break;
                }
                else
                {
                    //hit a wall throw the data away.
                }
            }
        }

        public static BuildAMonsterData NextAssessment()
        {
            // Once the queue is exhausted the list indexer throws.
            _data = _dataSets[_assessmentNum];
            _assessmentNum++;
            return _data;
        }

        /// <summary>
        /// Ignores the instance it is called on and reads the static current set, so it reflects
        /// the most recent NextAssessment result.
        /// </summary>
        public List<string> GetAudios()
        {
            return _audios[_data];
        }
    }
}
