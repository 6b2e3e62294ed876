using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.Grabasilabas
{
    //this script represents each word used in the assessment sentences
    public class AssessmentWord : IDisposable
    {
        //this represents the target letter/blank in the word
        private readonly int _firstBlank;

        //this represents the hyphen/alt blank in the word
        private readonly int _secondBlank;

        //this is a copy of the initial word to be used when the target letter is dragged and dropped onto the blank(s)
        private readonly IText[] _wordCopy;

        private bool _locationIsSet;

        public IText TargetWord { get; set; }

        //each letter is treated as a separate ISprite
        public IText[] IndividualLetters { get; set; }

        //the space to offset underscore/blank characters that are not actually visible in the ISprite
        public int OffsetAmount = 50;

        public Point Location { set { SetLocation(value); } }

        public double Width => CalculateWidth();

        public AssessmentWord(Grabasilabas activity, string blank, string correctWord)
        {
            // The blank is found as the first "__" pair, so both blanks are adjacent; if "__" is
            // absent this is -1 and _secondBlank becomes 0, so the blank string must contain the
            // pair.
            _firstBlank = blank.IndexOf("__", StringComparison.Ordinal);
            _secondBlank = _firstBlank + 1;
            // Both arrays are sized from blank, so correctWord must be at least as long as blank
            // or the copy loop indexes past its end.
            IndividualLetters = new IText[blank.Length];
            _wordCopy = new IText[blank.Length];

            //initializing the ISprites for each letter and creating the "copy" of each ISprite
            //the "copy" is what the random/extra letters are dragged and dropped onto, the original ISprite stays in the same location the whole time
            for(var i = 0; i < blank.Length; i++)
            {
                IndividualLetters[i] = activity.InitializeText(blank[i] + "");
                IndividualLetters[i].FontSize = 72;

                // The copy holds the correct word's letters and is only used for positions, so
                // returning letters line up with the finished word rather than the underscores.
                _wordCopy[i] = activity.InitializeText(correctWord[i] + "");
                _wordCopy[i].FontSize = 72;
            }
        }


        //this function checks if the letters placed in each blank are correct or not; it returns "both", "first", "second" or "none"
        public string CheckIfWordIsCorrect(string targetLetter, string correctSecondLetter)
        {
            string result;

            // Both checks compare by plain string equality, so a blank still showing "_" never
            // matches and counts as wrong.
            if(targetLetter == IndividualLetters[_firstBlank].GetText() && correctSecondLetter == IndividualLetters[_secondBlank].GetText())
            {
                result = "both";
            }
            else if(targetLetter == IndividualLetters[_firstBlank].GetText())
            {
                result = "first";
            }
            else if(correctSecondLetter == IndividualLetters[_secondBlank].GetText())
            {
                result = "second";
            }
            else
            {
                result = "none";
            }

            return result;
        }


        public Point GetFirstBlankLocation()
        {
            return _wordCopy[_firstBlank].Location;
        }


        public Point GetSecondBlankLocation()
        {
            return _wordCopy[_secondBlank].Location;
        }


        public void SetCopyLocation(Point value)
        {
            //the location refers to the center of the word
            //and we calculate where the game should start displaying the word (ex. left edge)
            var startingPoint = value.X + Width / 2;

            //calculate the total width for all of the individual letters used in the sentence set
            var individualLetterWidth = 0.0;
            // The copy's summed width uses each letter's own Width, unlike CalculateWidth, which
            // substitutes OffsetAmount for underscores and zero widths.
            foreach(var letter in _wordCopy)
            {
                //we need to include the underscore characters during width calculations since some of the words end with underscore
                individualLetterWidth += letter.Width;
            }

            var curPos = 0.0;
            foreach(var letter in _wordCopy)
            {
                //we need to keep track of total width so that we can space all of the characters out when displaying
                letter.Location = new Point(startingPoint - individualLetterWidth / 2 + curPos, value.Y);
                curPos += letter.Width;
                // Copies stay hidden; only their locations are read later as targets for the
                // returning letters and the blank positions.
                letter.Visible = false;
            }
        }


        private void SetLocation(Point value)
        {
            //this function is separate from the create copy function, 
            //where we only set the location of the "copy" of the letters
            if(!_locationIsSet)
            {
                SetCopyLocation(value);
                _locationIsSet = true;
            }

            //we loop through the individual letters to make sure they're spaced out correctly
            //if we don't do this, the letters could end up being right on top of each other
            var k = 0.0;
            for(var i = 0; i < IndividualLetters.Length; i++)
            {
                IndividualLetters[i].Location = new Point(value.X + k, value.Y);
                //if the character is an underscore, we need to use the offset because the width is calculated but the underscore isn't actually visible 
                if(IndividualLetters[i].GetText() == "_")
                {
                    // An underscore advances by OffsetAmount, e.g. "ca__" gives x offsets 0, w(c),
                    // w(c)+w(a), w(c)+w(a)+50.
                    k += OffsetAmount;
                }
                else
                {
                    k += IndividualLetters[i].Width;
                }
            }
        }


        private double CalculateWidth()
        {
            var result = 0.0;
            //we calculate the total width of the "word" by adding up the widths of each individual letter/character
            for(var i = 0; i < IndividualLetters.Length - 1; i++)
            {
                //underscores use the offset amount instead of their own width
                if(IndividualLetters[i].GetText() == "_")
                {
                    result += OffsetAmount;
                }
                else
                {
                    //some letters have different widths, if the width is less than or equal zero, we use the offset amount
                    if(IndividualLetters[i].Width > 0)
                    {
                        result += IndividualLetters[i].Width;
                    }
                    else
                    {
                        result += OffsetAmount;
                    }

                }
            }

            //we include the width of the last letter outside the for loop since we want to make sure it's spaced correctly
            result += IndividualLetters[IndividualLetters.Length - 1].NaturalWidth;

            return result;
        }

        //the underscores are defined as disabled by default, we want to enable them after the sentence has been displayed
        public void EnableFirstBlank()
        {
            IndividualLetters[_firstBlank].Enable();
        }


        public void EnableSecondBlank()
        {
            IndividualLetters[_secondBlank].Enable();
        }

        //setting the blank with the letter that was dragged and dropped
        public void SetFirstBlankWithLetter(IText letter)
        {
            IndividualLetters[_firstBlank].SetText(letter.GetText());
        }


        public void SetSecondBlankWithLetter(IText letter, string correctSecondLetter)
        {
            //Hyphen alt can be "u", but the correct letter is "ú", this if statement is to allow kids to place either letter and have it correctly count as correct
            var letterStr = letter.GetText();
            // Only lowercase "u" is mapped, so the stored text then equals correctSecondLetter and
            // CheckIfWordIsCorrect returns "second" or "both".
            if (letterStr == "u" && correctSecondLetter == "ú")
            {
                letterStr = "ú";
            }
            
            IndividualLetters[_secondBlank].SetText(letterStr);
        }


        public double GetSecondBlankLetterWidth()
        {
            return IndividualLetters[_secondBlank].Width;
        }


        public bool IsCollidingWithFirstBlank(IText letter)
        {
            return IndividualLetters[_firstBlank].IsCollidingWith(letter);
        }


        public bool IsCollidingWithSecondBlank(IText letter)
        {
            return IndividualLetters[_secondBlank].IsCollidingWith(letter);
        }


        //we need to check that both blanks have letters before we execute the logic to validate answer, so we use this function in the game activity
        public bool BothBlanksHaveLetters()
        {
            // A blank counts as filled once its text is anything other than "_".
            return IndividualLetters[_firstBlank].GetText() != "_" && IndividualLetters[_secondBlank].GetText() != "_";
        }


        public WaitEvent[] FadeOutLetters(string result)
        {
            WaitEvent[] temp;
            if(result == "first")
            {
                //first blank is correct, so we only fade out the second blank (alt)
                temp = new WaitEvent[1];
                // The returned array holds one event per fading blank so the caller can wait for
                // exactly those fades.
                temp[0] = IndividualLetters[_secondBlank].FadeOut(500f);
            }
            else if(result == "second")
            {
                //second blank (alt) is correct, so we only fade out the first blank (target letter)
                temp = new WaitEvent[1];
                temp[0] = IndividualLetters[_firstBlank].FadeOut(500f);
            }
            else
            {
                //otherwise we fade out both blanks
                temp = new WaitEvent[2];
                temp[0] = IndividualLetters[_firstBlank].FadeOut(500f);
                temp[1] = IndividualLetters[_secondBlank].FadeOut(500f);
            }

            return temp;

        }


        public WaitEvent[] MoveLetters(string op, string result = "none")
        {
            WaitEvent[] temp;
            var waitEventArrayPos = 0;
            var firstBlank = _firstBlank;
            var secondBlank = _secondBlank;
            
            //this function does two things, it will either move the letters left or right (depending on the blanks and block position)
            //or it will return them to their original position; the op="out" correlates to out logic (left / right), op="in" returns them to their original locations
            
            //we need a different sized wait event array and we need to prevent the wrong letter from being moved if one of the blanks is correct
            if(result == "first")
            {
                // One blank stays in place, so the array holds every letter except the one moving
                // blank position excluded below; e.g. length 5 gives 4 events.
                temp = new WaitEvent[IndividualLetters.Length - 1];
                // Setting the local index to -1 lets the correct first-blank letter be moved with
                // the rest instead of being skipped.
                firstBlank = -1;
            }
            else if(result == "second")
            {
                temp = new WaitEvent[IndividualLetters.Length - 1];
                secondBlank = -1;
            }
            else
            {
                // Both blanks are skipped here, so exactly length minus 2 letters fill the array.
                temp = new WaitEvent[IndividualLetters.Length - 2];
            }

            //we decide which letters need to moved where; kids drag and drop target letter(s)
            for(var i = 0; i < IndividualLetters.Length; i++)
            {
                // The comparisons use the fields, not the locals, so a correct blank at
                // _firstBlank moves left and one at _secondBlank moves right with its side.
                if(i != firstBlank && i != secondBlank && i <= _firstBlank)
                {
                    //the characters before the first blank need to move left
                    temp[waitEventArrayPos] = MoveLettersHelper(op, i, waitEventArrayPos, temp.Length, -50);
                    waitEventArrayPos++;
                }
                else if(i != firstBlank && i != secondBlank && i >= _secondBlank)
                {
                    //the characters after the second blank need to move right
                    temp[waitEventArrayPos] = MoveLettersHelper(op, i, waitEventArrayPos, temp.Length, 50);
                    waitEventArrayPos++;
                }
            }

            return temp;
        }


        private WaitEvent MoveLettersHelper(string op, int i, int w, int waitEventSize, int moveDirection)
        {
            // Only slot w is ever filled; the array serves to return that one event.
            var tempWaitEvent = new WaitEvent[waitEventSize];
            //if "out", we move the ISprite from original position to left / right
            if(op == "out")
            {
                tempWaitEvent[w] = IndividualLetters[i].MoveTo(new Point(IndividualLetters[i].X + moveDirection, IndividualLetters[i].Y), 250);
            }
            //if "in", we move the ISprite from left / right to return to the initial position that the class started with (original location)
            else if(op == "in")
            {
                // Only X is restored from the copy; Y keeps the letter's current value.
                tempWaitEvent[w] = IndividualLetters[i].MoveTo(new Point(_wordCopy[i].X, IndividualLetters[i].Y), 250);
            }

            return tempWaitEvent[w];
        }


        /// <summary>
        /// Both the visible letters and the hidden copies own text sprites, so both arrays are
        /// released.
        /// </summary>
        public void Dispose()
        {
            foreach(var letter in IndividualLetters)
            {
                letter.Dispose();
            }

            foreach(var letter in _wordCopy)
            {
                letter.Dispose();
            }
        }
    }
}
