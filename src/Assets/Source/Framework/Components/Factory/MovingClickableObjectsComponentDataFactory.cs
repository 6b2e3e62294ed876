/*
 * Turns a JSON configuration string into data for the moving clickable objects component. The
 * dynamic data provider first splits the JSON into a top-level dictionary. Nested values are then
 * parsed again into POCOs and copied into the framework's own types: the object seed, an optional
 * distribution behaviour, and the actions run when a correct or incorrect object is clicked.
 * Numeric and flag settings are converted last, with class defaults for the optional ones.
 */
using System;
using System.Collections.Generic;
using Assets.Source.Framework.Components.Implementation.MovingClickableObjectsComponent;
using ValneRex.Components.MovingClickableObjectsComponent;
using ValneRex.Framework;

namespace Assets.Source.Framework.Components.Factory
{
    public class MovingClickableObjectsComponentDataFactory : IMovingClickableObjectsComponentDataFactory
    {
        private readonly IDynamicDataProvider _dynamicDataProvider;

        public MovingClickableObjectsComponentDataFactory(IDynamicDataProvider dynamicDataProvider)
        {
            if (dynamicDataProvider == null)
            {
                throw new ArgumentNullException("dynamicDataProvider");
            }

            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// The keys movingClickableObject, correctObjectClickedActions,
        /// incorrectObjectClickedActions, velocity and timeBetweenObjects are read without a
        /// ContainsKey check, so the JSON is expected to contain all five; every other key is
        /// optional.
        /// </summary>
        public IMovingClickableObjectsComponentData Create(string json)
        {
            var keyValueResult = this._dynamicDataProvider.ToDictionary(json);

            var movingClickableObjectPocoResult = this._dynamicDataProvider.GetFromJson<MovingClickableObjectPOCO>(keyValueResult["movingClickableObject"]);
            var movingClickableObjectSeed = new MovingClickableObjectSeed(movingClickableObjectPocoResult);

            // Stays null when distributionType is absent or when it holds none of the three
            // recognised keys.
            IDistributionBehavior distributionBehavior = null;
            if (keyValueResult.ContainsKey("distributionType"))
            {
                var keyValuePair = this._dynamicDataProvider.ToDictionary(keyValueResult["distributionType"]);
                
                // The keys are tried in the order vertical, horizontal, static, so if more than
                // one is present only the first match is used.
                if (keyValuePair.ContainsKey("verticalMovementDistribution"))
                {
                    var verticalMovementDistributionPOCOResult = this._dynamicDataProvider
                        .GetFromJson<VerticalMovementDistributionPOCO>(keyValuePair["verticalMovementDistribution"]);

                    var verticalMovementDistribution = new VerticalMovementDistribution()
                    {
                        StartPosition = verticalMovementDistributionPOCOResult.StartPosition,
                        EndYPosition = verticalMovementDistributionPOCOResult.EndYPosition,
                        XOffset = verticalMovementDistributionPOCOResult.XOffset,
                    };

                    distributionBehavior = new VerticalMovementDistributionBehavior()
                    {
                        MovementDistribution = verticalMovementDistribution
                    };
                }
                else if (keyValuePair.ContainsKey("horizontalMovementDistribution"))
                {
                    var horizontalMovementDistributionPOCOResult = this._dynamicDataProvider
                        .GetFromJson<HorizontalMovementDistributionPOCO>(keyValuePair["horizontalMovementDistribution"]);

                    var horizontalMovementDistribution = new HorizontalMovementDistribution()
                    {
                        StartPosition = horizontalMovementDistributionPOCOResult.StartPosition,
                        EndXPosition = horizontalMovementDistributionPOCOResult.EndXPosition,
                        YOffset = horizontalMovementDistributionPOCOResult.YOffset,
                    };

                    distributionBehavior = new HorizontalMovementDistributionBehavior()
                    {
                        MovementDistribution = horizontalMovementDistribution
                    };
                }
                else if (keyValuePair.ContainsKey("staticDistribution"))
                {
                    // The static case reads nothing from its entry; only the key's presence
                    // matters.
                    var staticDistribution = new StaticDistribution();

                    distributionBehavior = new StaticDistributionBehavior()
                    {
                        MovementDistribution = staticDistribution
                    };
                }
            }

            // Each POCO is copied field by field into a SequentialAction, keeping the order of the
            // JSON array.
            var correctActionList = new List<ISequentialAction>();
            var correctListResult = this._dynamicDataProvider.GetFromJson<List<SequentialActionPOCO>>(keyValueResult["correctObjectClickedActions"]);
            foreach (var item in correctListResult)
            {
                correctActionList.Add(
                    new SequentialAction()
                    {
                        ActionName = item.ActionName,
                        ActionParameter = item.ActionParameter,
                        GoToNextAction = item.GoToNextAction,
                    });
            }

            // An empty JSON array gives an empty action list here, the same as for the correct
            // actions.
            var incorrectActionList = new List<ISequentialAction>();
            var incorrectListResult = this._dynamicDataProvider.GetFromJson<List<SequentialActionPOCO>>(keyValueResult["incorrectObjectClickedActions"]);
            foreach (var item in incorrectListResult)
            {
                incorrectActionList.Add(
                    new SequentialAction()
                    {
                        ActionName = item.ActionName,
                        ActionParameter = item.ActionParameter,
                        GoToNextAction = item.GoToNextAction,
                    });
            }


            // velocity goes through ToString and float.Parse, which follows the current culture,
            // so "2.5" parses as 2.5 only where the decimal separator is a point. Missing optional
            // keys fall back to the class defaults for the timer interval, objects on screen and
            // objects between corrects. maxActiveTime becomes null, allTargetsAreCorrect false
            // through the short-circuit &&, and attachedSpriteFrequency Never. The two object
            // counts use Convert.ToUInt32, which throws OverflowException on a negative value.
            // attachedSpriteFrequency is matched case-insensitively, so "never" gives Never, while
            // a name outside the enum makes Enum.Parse throw ArgumentException.
            return new MovingClickableObjectsComponentData()
            {
                SeedObject = movingClickableObjectSeed,
                DistributionBehavior = distributionBehavior,
                CorrectObjectClickedActions = correctActionList,
                IncorrectObjectClickedActions = incorrectActionList,
                Velocity = float.Parse(keyValueResult["velocity"].ToString()),
                TimeBetweenObjects = Convert.ToInt32(keyValueResult["timeBetweenObjects"]),
                TimerIntervalInMs = keyValueResult.ContainsKey("timerIntervalInMs") ? Convert.ToInt32(keyValueResult["timerIntervalInMs"]) : MovingClickableObjectsComponentData.DefaultTimerIntervalInMs,

                MaxActiveTime = keyValueResult.ContainsKey("maxActiveTime") ? Convert.ToInt32(keyValueResult["maxActiveTime"]) : (int?)null,
                MaxObjectsOnScreen = keyValueResult.ContainsKey("maxObjectsOnScreen") ? Convert.ToUInt32(keyValueResult["maxObjectsOnScreen"]) : MovingClickableObjectsComponentData.DefaultMaxObjectsOnScreen,
                MaxObjectsBetweenCorrects = keyValueResult.ContainsKey("maxObjectsBetweenCorrects") ? Convert.ToUInt32(keyValueResult["maxObjectsBetweenCorrects"]) : MovingClickableObjectsComponentData.DefaultMaxObjectsBetweenCorrects,

                AllTargetsAreCorrect = keyValueResult.ContainsKey("allTargetsAreCorrect") && Convert.ToBoolean(keyValueResult["allTargetsAreCorrect"]),
	            AttachedSpriteFrequency = keyValueResult.ContainsKey("attachedSpriteFrequency") ? (AttachedSpriteFrequency)(Enum.Parse(typeof(AttachedSpriteFrequency), keyValueResult["attachedSpriteFrequency"].ToString(), true)) : AttachedSpriteFrequency.Never,
            };
        }
    }
}
