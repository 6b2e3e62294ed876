/*
 * Builds the fixed content for one comic exercise: a pair of dialogue lines, two wrong-answer
 * lines, three prop names and the positions used with them. GetDataSet only passes the requested
 * number to the CreateAComicData constructor, which fills every property from one switch case.
 * Each call makes a new object with new lists, so nothing is shared or cached between callers. A
 * number with no matching case gives an object whose properties are all left null.
 */
using System.Collections.Generic;
using QuaviTix;

namespace SelvoVel.CreateAComic
{
    public static class CreateAComicStaticData
    {
        /// <summary>
        /// Accepts any int and never throws on an unknown value. GetDataSet(4) returns an object
        /// whose properties are all null, so callers should check before using them.
        /// </summary>
        public static CreateAComicData GetDataSet(int dataSet)
        {
            return new CreateAComicData(dataSet);
        }
    }

    /// <summary>
    /// The public setters let callers change the values after construction, but the constructor's
    /// switch is the only place in this file that fills them.
    /// </summary>
    public class CreateAComicData
    {
        public Point FirstPoint { get; set; }
        /// <summary>
        /// The first argument differs per case and the second is always 62. Longer FirstText lines
        /// get smaller first arguments: 33 for the 29-character line in case 36, against 110 for
        /// the 12-character line in case 9.
        /// </summary>
        public Point LeftTextPoint { get; set; }
        public string FirstText { get; set; }
        /// <summary>
        /// The second argument is 170 in every case except 48, which uses 210. The first argument
        /// is 520 in most cases and lower in cases 24, 27, 30 and 42.
        /// </summary>
        public Point SecondPoint { get; set; }
        public string SecondText { get; set; }
        /// <summary>
        /// Each case sets exactly two entries, and neither ever equals that case's SecondText.
        /// Several are copied from other cases' lines: case 21 reuses case 12's SecondText, and
        /// case 18 reuses case 9's FirstText.
        /// </summary>
        public List<string> DistractorText { get; set; }
        /// <summary>
        /// Each case sets exactly three names. Some cases repeat the same set, such as 6 and 24,
        /// and 15 and 21.
        /// </summary>
        public List<string> PropsList { get; set; }

        public CreateAComicData(int dataset)
        {
            // Only the sixteen multiples of 3 from 3 to 48 match a case. With no default branch,
            // any other value (0, negative, 4, 51) skips every assignment.
            switch (dataset)
            {
                case 3:
                {
                    FirstPoint = new Point(280, 170);
                    LeftTextPoint = new Point(80, 62);
                    FirstText = "It's nice to meet you.";
                    SecondPoint = new Point(520, 170);
                    SecondText = "It's nice to meet you, too.";
                    // A new list is built on each construction, so editing one object's lists
                    // leaves later GetDataSet results unchanged.
                    DistractorText = new List<string> { "That was awesome." , "Sorry."};
                    PropsList = new List<string> {"hat2", "lizard", "eagle"};

                    break;
                }
                
                case 6:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(48, 62);
                    FirstText = "What are you going to do?";
                    SecondPoint = new Point(520, 170);
                    SecondText = "I'm going to work.";
                    DistractorText = new List<string> { "What's your name?", "These are my friends."};
                    PropsList = new List<string> {"broom", "duster", "dust_pan"};

                    break;
                }
                
                case 9:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(110, 62);
                    FirstText = "How are you?";
                    SecondPoint = new Point(520, 170);
                    SecondText = "I'm fine, thank you.";
                    DistractorText = new List<string> { "I'm catching the ball.", "Not much."};
                    PropsList = new List<string> {"space_helmet", "spaceship", "little_alien"};

                    break;
                }
                
                case 12:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(95, 62);
                    FirstText = "What's he doing?";
                    SecondPoint = new Point(520, 170);
                    SecondText = "He's sleeping.";
                    DistractorText = new List<string> { "Thank you very much.", "How about you?"};
                    PropsList = new List<string> {"duster", "clock", "flower_vase"};

                    break;
                }
                
                case 15:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(95, 62);
                    FirstText = "How old are you?";
                    SecondPoint = new Point(520, 170);
                    SecondText = "I am thirteen years old.";
                    DistractorText = new List<string> { "I'm from China.", "You're welcome."};
                    PropsList = new List<string> {"car", "umbrellas", "newspaper"};

                    break;
                }
                
                case 18:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(48, 62);
                    FirstText = "What colors do you have?";
                    SecondPoint = new Point(520, 170);
                    SecondText = "I have blue and yellow.";
                    DistractorText = new List<string> { "How are you?", "I'm exercising."};
                    PropsList = new List<string> {"drawing_pad", "drawing", "easel"};

                    break;
                }
                
                case 21:
                {
                    FirstPoint = new Point(360, 170);
                    LeftTextPoint = new Point(83, 62);
                    FirstText = "Where is the library?";
                    SecondPoint = new Point(520, 170);
                    SecondText = "Turn right.";
                    DistractorText = new List<string> { "He's sleeping.", "I don't like it."};
                    // This holds the same three names as case 15, but in its own list instance, so
                    // changing one does not affect the other.
                    PropsList = new List<string> {"car", "umbrellas", "newspaper"};

                    break;
                }
                
                case 24:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(75, 62);
                    FirstText = "Where's your picture?";
                    // The first argument here, 440, is lower than the usual 520. Case 27 uses the
                    // same value.
                    SecondPoint = new Point(440, 170);
                    SecondText = "Here it is.";
                    DistractorText = new List<string> { "Have a nice day.", "I'm from China."};
                    PropsList = new List<string> {"broom", "duster", "dust_pan"};

                    break;
                }
                
                case 27:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(58, 62);
                    FirstText = "What's your favorite fruit?";
                    SecondPoint = new Point(440, 170);
                    SecondText = "Apples are my favorite fruit.";
                    DistractorText = new List<string> { "Please show me where it is.", "What color do you like?"};
                    PropsList = new List<string> {"apple_basket", "orangebanana_basket", "butterflies"};

                    break;
                }
                
                case 30:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(78, 62);
                    FirstText = "What's the problem?";
                    // The first argument here is 500, a third distinct value after 520 and 440.
                    SecondPoint = new Point(500, 170);
                    SecondText = "I don't like it.";
                    DistractorText = new List<string> { "How many do you want?", "Twenty-one."};
                    PropsList = new List<string> {"hat1", "hat2", "hat3"};

                    break;
                }
                
                case 33:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(100, 62);
                    FirstText = "What time is it?";
                    SecondPoint = new Point(520, 170);
                    SecondText = "It's 11:00.";
                    DistractorText = new List<string> { "Who are they?", "It's a lemon."};
                    PropsList = new List<string> {"11_clock", "pizza", "ice_cream"};

                    break;
                }

// This case sets the smallest LeftTextPoint first argument, 33, for the longest FirstText in the
// set.
case 36:
    {
        FirstPoint = new Point(325, 170);
        LeftTextPoint = new Point(33, 62);
        FirstText = "What would you like to drink?";
        SecondPoint = new Point(520, 170);
        SecondText = "I'll have water.";
        DistractorText = new List<string> { "One hundred and one.", "This is where I live." };
        PropsList = new List<string> { "flower_vase", "pizza", "cup" };

        break;
    }

case 39:
    {
        FirstPoint = new Point(325, 170);
        LeftTextPoint = new Point(88, 62);
        FirstText = "What day is today?";
        SecondPoint = new Point(520, 170);
        SecondText = "Today is Friday.";
        // One distractor mentions a time, like case 33's answer, and the other a weekday, like
        // this case's answer. Both still differ from SecondText.
        DistractorText = new List<string> { "It's 12:00.", "Yesterday was Thursday." };
        PropsList = new List<string> { "butterflies", "car", "eagle" };

        break;
    }

// This case pairs FirstPoint's first argument of 280, which only case 3 also uses, with a
// SecondPoint first argument of 480.
case 42:
    {
        FirstPoint = new Point(280, 170);
        LeftTextPoint = new Point(100, 62);
        FirstText = "Where are you?";
        SecondPoint = new Point(480, 170);
        SecondText = "I'm in Canada.";
        DistractorText = new List<string> { "This is a calendar.", "I'd like a large pizza." };
        PropsList = new List<string> { "little_snowman", "ski_poles", "pillow" };

        break;
    }

// FirstPoint's first argument of 360 matches only case 21. The distractor "Where are you?" is case
// 42's FirstText.
case 45:
    {
        FirstPoint = new Point(360, 170);
        LeftTextPoint = new Point(56, 62);
        FirstText = "How much does this cost?";
        SecondPoint = new Point(520, 170);
        SecondText = "Thirty dollars.";
        DistractorText = new List<string> { "Yes.", "Where are you?" };
        PropsList = new List<string> { "candy_jar", "scarf", "winter_hat" };

        break;
    }


                // This is the last case. Any higher number, such as 51, falls through the switch
                // and leaves every property null.
                case 48:
                {
                    FirstPoint = new Point(325, 170);
                    LeftTextPoint = new Point(88, 62);
                    FirstText = "What's the matter?";
                    // This is the only case whose SecondPoint second argument is not 170.
                    SecondPoint = new Point(520, 210);
                    SecondText = "My arm hurts.";
                    DistractorText = new List<string> { "Surprise." , "This is a week." };
                    PropsList = new List<string> {"ball", "sidewalk_chalk", "lizard"};

                    break;
                }
            }
        }
        
    }
}
