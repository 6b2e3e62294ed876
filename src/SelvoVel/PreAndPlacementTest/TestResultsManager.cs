/*
 * Records a student's answers for one test section into a TestSectionInstance that can be
 * serialized to JSON. It either starts empty or resumes from earlier serialized results and a
 * saved correct count. Each question goes through StartQuestion, AddOption for each option shown,
 * PickOption or PickMultiOptions, and then EndQuestion, which appends it to the results.
 * Timestamps are shifted onto the server clock using the offset between local and server time
 * measured at construction.
 */
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.WireEntities;
using ValneRex.WireEntities.ActivityCompleted;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelvoVel.PreAndPlacementTest
{
    public class TestResultsManager
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;
        private IDateTime _dateTime;

        public readonly TestSectionInstance ResultsData = null;

        /// <summary>
        /// Local time minus server time at construction. For example, local 12:00:05 against server
        /// 12:00:00 gives 5 seconds, so GetAdjustedTime later reports local 12:01:05 as 12:01:00.
        /// </summary>
        private TimeSpan _serverTimeDelta;

        private TestQuestionInstance _currentQuestion = null;
        private bool _currentQuestionAllowsMultipleCorrects = false;

        public int NumberCorrect { get; private set; }

        public bool HasStartedQuestion { get { return _currentQuestion != null; } }

        public int NumberQuestions { get { return ResultsData.TestQuestionInstances.Count(); } }

        /// <summary>
        /// Fraction of recorded questions answered correctly; for example, 3 correct out of 4 gives
        /// 0.75, and zero questions gives 0 instead of dividing by zero.
        /// </summary>
        public double Score { get { return NumberQuestions == 0 ? 0 : (double)NumberCorrect / NumberQuestions; } }

        public List<string> AnsweredQuestionIds
        {
            get { return ResultsData.TestQuestionInstances.Select(question => question.TestQuestionId).ToList(); }
        }

        public TestResultsManager(string testSectionInstanceId, DateTime serverDateTime, IDateTime dateTime, IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
            SetTimes(serverDateTime, dateTime);
            ResultsData = new TestSectionInstance
            {
                TestSectionInstanceId = testSectionInstanceId,
                TestQuestionInstances = new List<TestQuestionInstance>()
            };
        }

        public TestResultsManager(string testSectionInstance, string numberCorrect, DateTime serverDateTime, IDateTime dateTime, IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
            SetTimes(serverDateTime, dateTime);
            // int.Parse throws if the saved count is not a whole number.
            NumberCorrect = int.Parse(numberCorrect);
            ResultsData = _dynamicDataProvider.GetFromJson<TestSectionInstance>(testSectionInstance);
            // Parsed JSON that lacks either the id or the question list is rejected.
            if (ResultsData.TestSectionInstanceId == null || ResultsData.TestQuestionInstances == null)
            {
                throw new ArgumentException("Json was valid, but was not a Json representation of TestResults");
            }
        }

        private void SetTimes(DateTime serverDateTime, IDateTime dateTime)
        {
            _dateTime = dateTime;
            _serverTimeDelta = _dateTime.Now - serverDateTime;
        }

        public string GetSerializedResults()
        {
            return _dynamicDataProvider.GetJson(ResultsData);
        }

        public void StartQuestion(string testQuestionId, bool allowsMultipleCorrects = false)
        {
            _currentQuestionAllowsMultipleCorrects = allowsMultipleCorrects;
            _currentQuestion = new TestQuestionInstance
            {
                TestQuestionId = testQuestionId,
                TimeStarted = GetAdjustedTime(),
                TestOptionInstances = new List<TestOptionInstance>()
            };
        }

        public void EndQuestion()
        {
            if (!HasStartedQuestion) throw new InvalidOperationException("You must call StartQuestion before calling EndQuestion.");
            _currentQuestionAllowsMultipleCorrects = false;
            _currentQuestion.TimeCompleted = GetAdjustedTime();
            ResultsData.TestQuestionInstances.Add(_currentQuestion);
            _currentQuestion = null;
        }

        public void AddOption(string testOptionId)
        {
            // Options start unselected with no clicks. AddOption must run for an option before it
            // can be picked, since picks look options up by id with First, which throws when
            // nothing matches.
            _currentQuestion.TestOptionInstances.Add(new TestOptionInstance
            {
                ClickCount = 0,
                IsSelected = false,
                ResponseLatency = 0,
                TestOptionId = testOptionId
            });
        }
        
        public void PickOption(string testOptionId, bool correct)
        {
            // In single-answer mode, once any option is selected, later picks are ignored
            // entirely, so a second click neither changes the choice nor adds to NumberCorrect.
            if (!_currentQuestionAllowsMultipleCorrects && _currentQuestion.TestOptionInstances.Count(opt => opt.IsSelected) >= 1)
                return;
            if (correct) NumberCorrect++;
            var option = _currentQuestion.TestOptionInstances.First(opt => opt.TestOptionId == testOptionId);
            option.ClickCount++;
            option.IsSelected = true;
            // Latency is the milliseconds from the question's start to this pick, both measured on
            // the adjusted clock.
            option.ResponseLatency = (int)(GetAdjustedTime() - _currentQuestion.TimeStarted).TotalMilliseconds;
        }

        public void PickMultiOptions(ISprite[] pickedOptions, int targetCorrect)
        {
            int correct = 0;
            // Nothing is recorded unless exactly targetCorrect options are picked. The question
            // then adds one to NumberCorrect only if every picked option is correct; for example,
            // a target of 2 with one correct and one wrong pick records both selections but scores
            // nothing.
            if(pickedOptions.Count() == targetCorrect)
            {
                foreach (var option in pickedOptions)
                {
                    // Each sprite must carry a bool Correct and a string OptionId in Vars that
                    // matches an option added earlier.
                    if((bool)option.Vars["Correct"])
                    {
                        correct++;
                    }
                    var recordedOption =_currentQuestion.TestOptionInstances.First(opt => opt.TestOptionId == (string)option.Vars["OptionId"]);
                    recordedOption.ClickCount++;
                    recordedOption.IsSelected = true;
                    recordedOption.ResponseLatency = (int)(GetAdjustedTime() - _currentQuestion.TimeStarted).TotalMilliseconds;
                }

                if(correct == targetCorrect)
                {
                    NumberCorrect++;
                }
            }
        }

        public DateTime GetAdjustedTime()
        {
            return _dateTime.Now - _serverTimeDelta;
        }
    }
}
