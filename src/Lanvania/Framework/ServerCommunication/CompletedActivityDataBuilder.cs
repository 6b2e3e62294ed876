/*
 * Assembles the record sent when an activity finishes, from the current session, the sequence's
 * scores and saved data, timing, and earlier activity results. Scores come from three optional
 * sources, appended in a fixed order, and any collection that ends up empty is sent as null rather
 * than as an empty list. The no-op builder below returns a record with every field at its default.
 */
using System.Collections.Generic;
using System.Linq;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.WireEntities.ActivityCompleted;

namespace Lanvania.Framework.ServerCommunication
{
    public class CompletedActivityDataBuilder : ICompletedActivityDataBuilder
    {
        private readonly ISessionData _sessionData;
        private readonly IPreferences _preferences;
        private readonly ISequenceDataProvider _sequenceDataProvider;
        private readonly IPreviousActivityData _previousActivityData;
        private readonly ISessionTimes _sessionTimes;

        public CompletedActivityDataBuilder(ISessionData sessionData, IPreferences preferences,
                                            ISequenceDataProvider sequenceDataProvider,
                                            IPreviousActivityData previousActivityData, 
                                            ISessionTimes sessionTimes)
        {
            _sessionData = sessionData;
            _preferences = preferences;
            _sequenceDataProvider = sequenceDataProvider;
            _previousActivityData = previousActivityData;
            _sessionTimes = sessionTimes;
        }

        public CompletedActivityData Build()
        {
            // Build scores
            var scores = new List<Score>();
            // Percentage scores come first, each with its possible and correct counts cast to int
            // and no mastery flag set.
            if (_sequenceDataProvider.PercentageScores != null)
            {
                foreach (var kvPair in _sequenceDataProvider.PercentageScores)
                {
                    var score = new Score
                    {
                        Skill = kvPair.Key,
                        NumPossible = (int)kvPair.Value.NumPossible,
                        NumCorrect = (int)kvPair.Value.NumCorrect
                    };
                    // Each response is stamped with the AppVersion preference, which is read again
                    // for every response. A response list that is present but empty gives null,
                    // the same as no list.
                    if (kvPair.Value.Responses != null)
                    {
                        var responses = new List<QuestionResponse>();
                        foreach (var questionInfo in kvPair.Value.Responses)
                        {
                            responses.Add(new QuestionResponse
                            {
                                AttemptNumber = questionInfo.AttemptNumber,
                                QuestionNumber = questionInfo.QuestionNumber,
                                ResponseNumber = questionInfo.Response,
                                ProductVersion = _preferences.GetString("AppVersion")
                            });
                        }
                        score.QuestionResponses = responses.Any() ? responses : null;
                    }
                    scores.Add(score);
                }
            }

            // Plain mastery scores follow, carrying only the skill and its mastered flag, with no
            // counts or responses.
            if (_sequenceDataProvider.MasteryScores != null)
            {
                foreach (var kvPair in _sequenceDataProvider.MasteryScores)
                {
                    scores.Add(new Score
                    {
                        Skill = kvPair.Key,
                        Mastered = kvPair.Value
                    });
                }
            }

            // Mastery scores with response data come last, and their responses are built exactly
            // as for percentage scores. A skill present in more than one source produces one entry
            // per source, because nothing merges entries by skill.
            if (_sequenceDataProvider.MasteryScoresWithResponseData != null)
            {
                foreach (var kvPair in _sequenceDataProvider.MasteryScoresWithResponseData)
                {
                    var score = new Score
                    {
                        Skill = kvPair.Key,
                        Mastered = kvPair.Value.Mastered
                    };

                    if (kvPair.Value.Responses != null)
                    {
                        var responses = new List<QuestionResponse>();
                        foreach (var questionInfo in kvPair.Value.Responses)
                        {
                            responses.Add(new QuestionResponse
                            {
                                AttemptNumber = questionInfo.AttemptNumber,
                                QuestionNumber = questionInfo.QuestionNumber,
                                ResponseNumber = questionInfo.Response,
                                ProductVersion = _preferences.GetString("AppVersion")
                            });
                        }
                        score.QuestionResponses = responses.Any() ? responses : null;
                    }
                    scores.Add(score);
                }
            }

            // Build saved data
            var saveDatas = new List<ActivitySavedData>();
            // Saved data is copied key by key into the wire list.
            if (_sequenceDataProvider.SavedData != null)
            {
                foreach (var dataItem in _sequenceDataProvider.SavedData)
                {
                    saveDatas.Add(new ActivitySavedData
                    {
                        Key = dataItem.Key,
                        Value = dataItem.Value
                    });
                }
            }

            // Every field is read from live session, timing and preference state at the moment
            // Build is called, so the record reflects whatever those sources hold then. Scores and
            // saved data are null when nothing was collected.
            return new CompletedActivityData
            {
                Activity = _sessionData.Activity,
                DataSetNum = _sessionData.DataSetNum,
                ElapsedTime = _sessionTimes.ActivityElapsedTime,
                Scores = scores.Any() ? scores : null,
                ActivitySavedDataCollection = saveDatas.Any() ? saveDatas : null,
                TestSectionInstance = _previousActivityData.TestResults,
                StudentLessonChoice = _previousActivityData.StudentLessonChoice,
                SequenceIdentifier = _sessionData.SequenceIdentifier,
                ClientVersion = _preferences.GetString("AppVersion")
            };
        }
    }

    /// <summary>
    /// Returns a new record with every field at its default and ignores session state, for code
    /// that needs an ICompletedActivityDataBuilder but reports nothing.
    /// </summary>
    public class NoopCompletedActivityDataBuilder : ICompletedActivityDataBuilder
    {
        public CompletedActivityData Build()
        {
            return new CompletedActivityData();
        }
    }
}
