/*
 * Hands out question numbers from 0 to numberOfQuestions − 1, either in order or in a shuffled
 * order, and decides whether a session should go on. The constructor turns QuestionOptions into
 * three limits: how many passes are made through the whole set, how many times in a row one
 * question is served, and how many correct answers end the session. NextQuestionExists only reads
 * the counters that NextQuestionNumber advances. NextQuestionNumber never refuses a request, so
 * only NextQuestionExists decides when the session ends. When a pass is used up, the counters
 * reset, and a shuffled order is reshuffled for the next pass.
 */
using System;
using System.Collections.Generic;
using ValneRex.Framework;
using System.Linq;
using QuaviTix;

using ValneRex.Sprites;

namespace SelvoVel.Framework
{
    public class QuestionManager : IQuestionManager
    {        
        readonly int _maxCorrectAnswers;
        readonly int _numberOfQuestions;
        readonly int _maxQuestionSetIterations;
        readonly int _maxCurrentQuestionCount;
        readonly bool? _randomizeQuestions;
        readonly bool _useCurrentQuestionCount;
        readonly bool _useMaxCorrectAnswers;
        /// <summary>
        /// Sentinel meaning no question has been chosen yet in this pass; sequential mode adds 1 to
        /// it, so the first question is 0.
        /// </summary>
        readonly int _initalQuestionNumber = -1;

        /// <summary>
        /// Starts at 1, so it counts the current pass, not only the finished ones.
        /// </summary>
        int questionSetIterationsCount;
        /// <summary>
        /// How many times in a row the current question has been served.
        /// </summary>
        int currentQuestionAskedCount;
        int currentQuestionSet_QuestionsAsked;
        int currentQuestionIndex;
        int currentQuestion;
        List<int> questionsList;
        Random random;

        public List<int> QuestionArrayForTest { get { return questionsList; } }

        public int EstimateOfExpectedQuestions
        {
            get
            {
                // Example: 5 questions, 2 passes and a switch count of 3 give 5 × 2 × 3 = 30; a
                // correct-answer limit of 10 then lowers the estimate to 10.
                var unboundedQuestions = (_numberOfQuestions * _maxQuestionSetIterations * (_useCurrentQuestionCount ? _maxCurrentQuestionCount : 1));
                if (_useMaxCorrectAnswers && _maxCorrectAnswers < unboundedQuestions)
                {
                    return _maxCorrectAnswers;
                }

                return unboundedQuestions;
            }
        }

        public QuestionManager(int numberOfQuestions, QuestionOptions questionOptions)
        {                                            
            _numberOfQuestions = numberOfQuestions;
            _randomizeQuestions = questionOptions.RandomizeQuestions;
            questionSetIterationsCount = 1;
            currentQuestionAskedCount = 0;

            // A missing, zero or negative value still allows one pass.
            if (questionOptions.MaxQuestionIterations != null && questionOptions.MaxQuestionIterations > 0)
            {
                _maxQuestionSetIterations = questionOptions.MaxQuestionIterations.Value;
            }
            else
            {
                _maxQuestionSetIterations = 1;
            }

            // When this is zero or below, repetition stays off, and every call moves on to a new
            // question.
            if (questionOptions.NumCorrectSwitch > 0)
            {
                _useCurrentQuestionCount = true;
                _maxCurrentQuestionCount = questionOptions.NumCorrectSwitch;
            }

            if (questionOptions.MaxCorrectLimit != null && questionOptions.MaxCorrectLimit > 0)
            {
                _useMaxCorrectAnswers = true;
                _maxCorrectAnswers = questionOptions.MaxCorrectLimit.Value;
            }

            // A null setting counts as false. The random source and the list exist only on this
            // path, and shuffling and list lookups happen only when the setting is true.
            if (_randomizeQuestions == true)
            {
                random = new Random();
                currentQuestionIndex = 0;

                questionsList = new List<int>(numberOfQuestions);

                for (var i = 0; i < numberOfQuestions; i++)
                {
                    questionsList.Add(i);
                }

                this.ShuffleList(questionsList);
            }

            currentQuestion = _initalQuestionNumber;
        }

        public bool NextQuestionExists(int correctAnswerCount)
        {
            // This check comes first, so reaching the correct-answer limit ends the session even
            // when questions remain.
            if (_useMaxCorrectAnswers && correctAnswerCount >= _maxCorrectAnswers)
            {
                return false;
            }

            if (_useCurrentQuestionCount && currentQuestionAskedCount < _maxCurrentQuestionCount)
            {
                return true;
            }

            if (currentQuestionSet_QuestionsAsked < _numberOfQuestions)
            {
                return true;
            }

            if (questionSetIterationsCount < _maxQuestionSetIterations)
            {
                return true;
            }

            return false;
        }

        public Int32 NextQuestionNumber(Int32 correctAnswerCount)
        {
            // Example with 3 questions and a switch count of 2: successive calls return 0, 0, 1,
            // 1, 2, 2. The first call in each pair picks a new question, and the second call comes
            // through here.
            if (_useCurrentQuestionCount && currentQuestionAskedCount < _maxCurrentQuestionCount)
            {
                currentQuestionAskedCount++;

                if (currentQuestion == _initalQuestionNumber)
                {
                    currentQuestion = NextNumberInSequence();
                    currentQuestionSet_QuestionsAsked++;
                }

                return currentQuestion;
            }
            else
            {
                // This call is the first serving of the question it picks, so the count restarts
                // at 1 rather than 0.
                currentQuestionAskedCount = 1;

                // The pass is used up. The current question goes back to the sentinel, so
                // sequential mode restarts at 0, and a shuffled order is rebuilt before the next
                // pick.
                if (currentQuestionSet_QuestionsAsked >= _numberOfQuestions)
                {
                    currentQuestion = _initalQuestionNumber;
                    currentQuestionSet_QuestionsAsked = 0;
                    questionSetIterationsCount++;

                    if (_randomizeQuestions == true)
                    {                        
                        currentQuestionIndex = 0;                        

                        this.ShuffleList(questionsList);
                    }
                }

                currentQuestion = NextNumberInSequence();
                currentQuestionSet_QuestionsAsked++;

                return currentQuestion;
            }

        }

        private Int32 NextNumberInSequence()
        {                          
            if (_randomizeQuestions == true)
            {
                // Past the end of the shuffled list, the last question is returned again instead
                // of reading out of range.
                if (currentQuestionIndex >= questionsList.Count)
                {                        
                    return currentQuestion;
                }

                return questionsList[currentQuestionIndex++];
            }
            else
            {
                // Starting from the sentinel −1, this gives 0, 1, 2 and so on.
                return currentQuestion + 1;
            }

        }

        /// <summary>
        /// Private method to Shuffle List.
        /// </summary>
        private void ShuffleList<T>(List<T> list)
        {
            int n = list.Count;

            while (n > 1)
            {
                // Fisher–Yates pass from the back: a random index in 0..n−1 is swapped into slot
                // n−1, which then stays fixed while the range shrinks.
                int k = random.Next(n);
                n--;

                T temp = list[n];
                list[n] = list[k];
                list[k] = temp;
            }
        }
    }

}
