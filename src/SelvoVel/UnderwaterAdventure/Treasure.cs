using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.UnderwaterAdventure
{
    public class Treasure
    {
        //RULE: You have to get a certain amount of matches to win
        public const int CorrectToWin = 30;

        //RULE: How high the gold rises everytime you get an answer correct
        private const int CorrectMovement = -18;

        //RULE: The absolute value of the multiplier you receive when you get an incorrect answer
        private const int IncorrectMultiplier = 1;

        public IGraphic Gold;
        public int _posCorrect;
        private int _initY;
        
        public Treasure(IGraphic gold)
        {
            Gold = gold;
            _posCorrect = 0;
        }

        public void Initialize(int initY, int initX = 0)
        {
            _initY = initY;
            Gold.Location = new Point(initX, _initY);
        }

        /// <summary>
        /// The +5 nudge makes the gold move in the opposite direction before it accelerates up to
        /// its target. Each correct answer raises the target by 18 units, since Y decreases upward.
        /// </summary>
        public void Correct()
        {
            _posCorrect++;
            Gold.Y += 5;

            //CorrectMovement is the constant that determines how high each Gold can go
            Gold.AccelerateTo(new Point(Gold.X, _initY + _posCorrect*CorrectMovement), 200);
        }

        public void Incorrect()
        {
            // The count never goes below zero, so mistakes cannot sink the gold under its starting
            // height.
            _posCorrect--;
            if (_posCorrect < 0)
                _posCorrect = 0;
            Gold.Y -= 5;

            //CorrectMovement is the constant that determines how high each Gold can go
            Gold.AccelerateTo(new Point(Gold.X, _initY + _posCorrect*CorrectMovement), 200);
        }

        //Returns true if the Gold is maxed out
        public bool IsFull()
        {
            return _posCorrect == CorrectToWin;
        }

        /// <summary>
        /// Moves back to the start over 500 rather than the 200 used for a single answer.
        /// </summary>
        public void Reset()
        {
            _posCorrect = 0;
            //CorrectMovement is the constant that determines how high each Gold can go
            Gold.AccelerateTo(new Point(Gold.X, _initY + _posCorrect * CorrectMovement), 500);
        }
    }
}
