/*
 * Turns the activity JSON dictionary from an IDynamicDataProvider into typed template
 * configuration: question, progress and scoring options, activity-level audio bundles, and
 * instruction sets. GetCommonTemplateActivityData calls one getter per top-level key, and each
 * getter calls GetActivityDataJson itself. When its key is absent, a getter returns null, a
 * default value or an empty collection instead of failing. Instruction sets are read recursively:
 * GetInstructionSet calls GetInstructionActions, which maps each action key to a concrete
 * InstructionAction type and descends into dataset-specific and reset-segment wrappers. An
 * optional dataset number passes down through these calls and filters media, audio bundles and
 * dataset-specific actions; only GetDatasetSpecificActions requires it to be set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Framework;

namespace SelvoVel.MovingClickableObjectTemplate
{
    /// <summary>
    /// Holds no parsed state of its own; every public getter reads from the provider again, so
    /// repeated calls parse the JSON again rather than returning a cached result.
    /// </summary>
    public class CommonTemplateActivityDataProvider
    {
        /// <summary>
        /// Source of the raw activity dictionary and of the LoadJson and GetFromJson conversions
        /// used by every method here; it is set once in the constructor and never replaced.
        /// </summary>
        private readonly IDynamicDataProvider _dynamicDataProvider;

        /// <summary>
        /// Optional; it is read only in the default branch of GetInstructionActions, and when it is
        /// null, unknown action keys are skipped without any trace.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Logger is not set here, so a caller that wants warnings about unknown action keys must
        /// assign it after construction.
        /// </summary>
        public CommonTemplateActivityDataProvider(IDynamicDataProvider dynamicDataProvider)
        {
            _dynamicDataProvider = dynamicDataProvider;
        }

        /// <summary>
        /// Reads the "questionOptions" key through DeserializeObject, so a missing key gives
        /// default(QuestionOptions) instead of an exception.
        /// </summary>
        public QuestionOptions GetQuestionOptions()
        {
            Dictionary<string, object> activityDataJson = _dynamicDataProvider.GetActivityDataJson();
            return DeserializeObject<QuestionOptions>("questionOptions", activityDataJson);
        }
        
        /// <summary>
        /// Instruction sets read this way get no dataset number, so every media item and audio
        /// bundle in them passes the dataset filters. Any datasetSpecificActions entry inside them
        /// throws ArgumentException from GetDatasetSpecificActions.
        /// </summary>
        public CommonTemplateActivityData GetCommonTemplateActivityData()
        {
            return new CommonTemplateActivityData
            {
                QuestionOptions = GetQuestionOptions(),
                AudioInstructionBundles = GetActivityAudioInstructionBundles(),
                InstructionSets = GetInstructionSets(),
                ProgressOptions = GetProgressOptions(),
                ScoringOptions = GetScoringOptions()
            };
        }

        /// <summary>
        /// Returns an empty list, never null, when "instructionSets" is absent; otherwise it
        /// returns one InstructionSet per array element, in array order.
        /// </summary>
        public List<InstructionSet> GetInstructionSets()
        {
            List<InstructionSet> instructionSets = new List<InstructionSet>();

            Dictionary<string, object> activityDataJson = _dynamicDataProvider.GetActivityDataJson();
            // An absent key ends the method early, so callers can always iterate the result.
            if (!activityDataJson.ContainsKey("instructionSets"))
            {
                return instructionSets;
            }

            // The stored value is turned into a string and parsed again by LoadJson, so its string
            // form must be parseable as a list of JSON objects.
            List<Dictionary<string, object>> instructionSetsList =
                _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(
                    activityDataJson["instructionSets"].ToString());

            // GetInstructionSet is called without a dataset, which leaves the dataset argument
            // null for every nested call.
            instructionSets.AddRange(
                instructionSetsList.Select(instruction => GetInstructionSet(instruction)));

            return instructionSets;
        }
        
        /// <summary>
        /// Builds one InstructionSet from a single JSON object. Actions and audio bundles come from
        /// the helper methods, and then the optional "graphics", "videos", "texts", "animations"
        /// and "when" keys are applied. The dataset argument, when given, drops media and bundles
        /// whose Datasets list does not contain it.
        /// </summary>
        public InstructionSet GetInstructionSet(Dictionary<string, object> item, int? dataset = null)
        {
            // Actions and bundles are filled first because the timeout split below works on
            // InstructionActions.
            InstructionSet instructionSet = new InstructionSet
            {
                InstructionActions = GetInstructionActions(item, dataset),
                AudioInstructionBundles = GetAudioInstructionBundles(item, dataset)
            };

            // Extract and remove any timeout instruction actions from the instruction set and store them directly in the instruction set
            var timeoutInstructions = instructionSet.InstructionActions.Where(ia => ia.InstructionSetSegment == InstructionSetSegment.Timeout).ToList();
            // The Where above is materialised with ToList before this removal; a deferred query
            // would run after RemoveAll and find no Timeout actions. Only top-level actions are
            // checked, so actions nested inside a ResetSegmentInstructionActions keep their place
            // even if they are marked Timeout.
            instructionSet.InstructionActions.RemoveAll(ia => ia.InstructionSetSegment == InstructionSetSegment.Timeout);
            // After this step, InstructionActions holds only non-Timeout actions, and
            // TimeoutInstructionActions holds the Timeout ones in their original relative order.
            instructionSet.TimeoutInstructionActions = timeoutInstructions;
            // Each media block below follows the same pattern: parse a keyed dictionary, keep the
            // entries that pass ShouldIncludeMediaItem, and copy them by key into the collection
            // InstructionSet already exposes.
            if (item.ContainsKey("graphics"))
            {
                Dictionary<string, GraphicMedia> graphics = _dynamicDataProvider.LoadJson<Dictionary<string, GraphicMedia>>(item["graphics"].ToString());

                // GraphicMedia values are passed where DisplayedMedia is expected, as are TextItem
                // values further down, so both types are usable as DisplayedMedia for this check.
                foreach (var graphic in graphics.Where(graphic => ShouldIncludeMediaItem(graphic.Value, dataset)))
                {
                    // The indexer is used instead of Add, so a key already present in the
                    // collection is overwritten rather than raising an exception.
                    instructionSet.Graphics[graphic.Key] = graphic.Value;
                }
            }

            if (item.ContainsKey("videos"))
            {
                Dictionary<string, DisplayedMedia> videos = _dynamicDataProvider.LoadJson<Dictionary<string, DisplayedMedia>>(item["videos"].ToString());

                foreach (var video in videos.Where(video => ShouldIncludeMediaItem(video.Value, dataset)))
                {
                    instructionSet.Videos[video.Key] = video.Value;
                }
            }

            if (item.ContainsKey("texts"))
            {
                Dictionary<string, TextItem> texts = _dynamicDataProvider.LoadJson<Dictionary<string, TextItem>>(item["texts"].ToString());

                foreach (var text in texts.Where(text => ShouldIncludeMediaItem(text.Value, dataset)))
                {
                    instructionSet.Texts[text.Key] = text.Value;
                }
            }
            
            if (item.ContainsKey("animations"))
            {
                Dictionary<string, DisplayedMedia> animations = _dynamicDataProvider.LoadJson<Dictionary<string, DisplayedMedia>>(item["animations"].ToString());

                foreach (var a in animations.Where(a => ShouldIncludeMediaItem(a.Value, dataset)))
                {
                    instructionSet.Animations[a.Key] = a.Value;
                }
            }

            // Without a "when" key, When keeps whatever value InstructionSet gives it by default.
            if (item.ContainsKey("when"))
            {
                // Enum.Parse is called here without ignoreCase, so the text must match an
                // InstructionType name exactly; unknown text throws ArgumentException. The segment
                // keys parsed elsewhere in this class accept any casing.
                instructionSet.When = ((CommonTemplateActivityData.InstructionType)Enum.Parse(typeof(CommonTemplateActivityData.InstructionType), item["when"].ToString()));
            }
            return instructionSet;
        }

        /// <summary>
        /// An item is kept when it names no datasets, when no dataset was requested, or when its
        /// list contains the requested one. With dataset 2, Datasets [1, 3] is excluded, while
        /// Datasets null or a call with no dataset is kept.
        /// </summary>
        private bool ShouldIncludeMediaItem(DisplayedMedia item, int? dataset = null)
        {
            return item.Datasets == null || !dataset.HasValue || item.Datasets.Contains(dataset.Value);
        }

        /// <summary>
        /// Reads the "instructionActions" array of any JSON object and returns a flat list of typed
        /// actions. Wrapper keys recurse back into this method through GetDatasetSpecificActions
        /// and GetResetSegmentInstructionActions, so nested action lists share the same key table.
        /// </summary>
        public List<InstructionAction> GetInstructionActions(Dictionary<string, object> instructionSetJsonDictionary, int? dataset = null)
        {
            List<InstructionAction> instructionActions = new List<InstructionAction>();
            // A missing key yields an empty list; this also lets dataset cases and reset wrappers
            // without inner actions pass through quietly.
            if (!instructionSetJsonDictionary.ContainsKey("instructionActions"))
            {
                return instructionActions;
            }

            List<Dictionary<string, object>> instructionActionsList =
                _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(
                    instructionSetJsonDictionary["instructionActions"].ToString());

            // Entries are handled in array order, and the resulting list keeps that order, apart
            // from the expansion done by datasetSpecificActions.
            foreach (var instructionActionJsonEntry in instructionActionsList)
            {
                // Every key of an entry is handled, not just the first, so one entry holding both
                // "delay" and "playAudio" produces two actions.
                foreach (KeyValuePair<string, object> rawInstructionAction in instructionActionJsonEntry)
                {
                    switch (rawInstructionAction.Key)
                    {
                        // Adds zero or more actions, namely those of the dataset cases that match,
                        // all stamped with the wrapper's segment. When dataset is null, this
                        // throws.
                        case "datasetSpecificActions":
                            instructionActions.AddRange(
                                GetDatasetSpecificActions(
                                    _dynamicDataProvider.LoadJson<Dictionary<string, object>>(rawInstructionAction.Value.ToString()), dataset));
                            break;

                        // Adds exactly one action, which itself carries the list read from the
                        // wrapper's own "instructionActions" key.
                        case "resetSegmentInstructionActions":
                            instructionActions.Add(
                                GetResetSegmentInstructionActions(
                                    _dynamicDataProvider.LoadJson<Dictionary<string, object>>(rawInstructionAction.Value.ToString()), dataset));
                            break;
                        
                        // Leaf keys pass the raw value to GetFromJson rather than a string to
                        // LoadJson; each case differs only in the concrete type it requests.
                        case "playAudio":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<PlayAudio>(rawInstructionAction.Value));
                            break;

                        case "fadeGraphic":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<FadeGraphic>(rawInstructionAction.Value));
                            break;

                        case "moveGraphic":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<MoveGraphic>(rawInstructionAction.Value));
                            break;
                        
                        case "grayGraphic":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<GrayGraphic>(rawInstructionAction.Value));
                            break;
                        
                        case "highlightGraphic":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<HighlightGraphic>(rawInstructionAction.Value));
                            break;
                        
                        case "resizeGraphic":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<ResizeGraphic>(rawInstructionAction.Value));
                            break;

                        case "setParent":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<SetParent>(rawInstructionAction.Value));
                            break;

                        case "enableButton":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<EnableButton>(rawInstructionAction.Value));
                            break;

                        case "showGraphic":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<ShowGraphic>(rawInstructionAction.Value));
                            break;

                        case "hideGraphic":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<HideGraphic>(rawInstructionAction.Value));
                            break;

                        case "hideText":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<HideText>(rawInstructionAction.Value));
                            break;
                            
                        case "meetsCriteria":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<MeetsCriteria>(rawInstructionAction.Value));
                            break;
                            
                        case "playVideo":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<PlayVideo>(rawInstructionAction.Value));
                            break;

                        case "changeText":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<ChangeText>(rawInstructionAction.Value));
                            break;
                            
                        case "moveText":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<MoveText>(rawInstructionAction.Value));
                            break;

                        case "enableUserInput":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<EnableUserInput>(rawInstructionAction.Value));
                            break;

                        case "disableUserInput":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<DisableUserInput>(rawInstructionAction.Value));
                            break;
                            
                        case "delay":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<Delay>(rawInstructionAction.Value));
                            break;
                            
                        case "setTimeOutAudio":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<SetTimeOutAudio>(rawInstructionAction.Value));
                            break;

                        // The types nested in IAssessmentInstructionData and
                        // ISentenceBuilderInstructionData are added to the same list, so they must
                        // also derive from InstructionAction.
                        case "setComponentLocation":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.SetComponentLocation>(rawInstructionAction.Value));
                            break;
                            
                        case "assessmentComponentSetTimeOutAudio":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.AssessmentComponentSetTimeOutAudio>(rawInstructionAction.Value));
                            break;

                        case "highlightOptionInSentence":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<ISentenceBuilderInstructionData.HighlightOptionInSentence>(rawInstructionAction.Value));
                            break;

                        case "unhighlightOptionInSentence":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<ISentenceBuilderInstructionData.UnhighlightOptionInSentence>(rawInstructionAction.Value));
                            break;

                        case "readSentenceSoFar":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<ISentenceBuilderInstructionData.ReadSentenceSoFar>(rawInstructionAction.Value));
                            break;

                        case "hideComponent":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.HideComponent>(rawInstructionAction.Value));
                            break;

                        case "showComponent":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.ShowComponent>(rawInstructionAction.Value));
                            break;

                        case "enableComponent":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.EnableComponent>(rawInstructionAction.Value));
                            break;

                        case "playOptionAudio":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.PlayOptionAudio>(rawInstructionAction.Value));
                            break;

                        case "highlightOption":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.HighlightOption>(rawInstructionAction.Value));
                            break;

                        case "moveOption":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.MoveOption>(rawInstructionAction.Value));
                            break;

                        case "highlightTarget":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.HighlightTarget>(rawInstructionAction.Value));
                            break;

                        case "unhighlightOption":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.UnhighlightOption>(rawInstructionAction.Value));
                            break;

                        case "unhighlightTarget":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.UnhighlightTarget>(rawInstructionAction.Value));
                            break;

                        case "highlightCheckmark":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.HighlightCheckmark>(rawInstructionAction.Value));
                            break;

                        case "unhighlightCheckmark":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.UnhighlightCheckmark>(rawInstructionAction.Value));
                            break;

                        case "startFlashingCheckmark":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.StartFlashingCheckmark>(rawInstructionAction.Value));
                            break;

                        case "stopFlashingCheckmark":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.StopFlashingCheckmark>(rawInstructionAction.Value));
                            break;

                        case "playQuestionAudio":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.PlayQuestionAudio>(rawInstructionAction.Value));
                            break;

                        case "playTargetAudio":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.PlayTargetAudio>(rawInstructionAction.Value));
                            break;

                        case "playAllAnswerAudio":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.PlayAllAnswerAudio>(rawInstructionAction.Value));
                            break;

                        case "highlightAllTargets":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.HighlightAllTargets>(rawInstructionAction.Value));
                            break;

                        case "unhighlightAllTargets":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.UnhighlightAllTargets>(rawInstructionAction.Value));
                            break;

                        case "highlightAllOptions":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.HighlightAllOptions>(rawInstructionAction.Value));
                            break;

                        case "unhighlightAllOptions":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.UnhighlightAllOptions>(rawInstructionAction.Value));
                            break;

                        case "beginClickToListenMode":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.BeginClickToListenMode>(rawInstructionAction.Value));
                            break;

                        case "startBounceOptions":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.StartBounceOptions>(rawInstructionAction.Value));
                            break;

                        case "endBounceOptions":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.EndBounceOptions>(rawInstructionAction.Value));
                            break;

                        case "disposeOption":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.DisposeOption>(rawInstructionAction.Value));
                            break;

                        case "selectAnswer":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.SelectAnswer>(rawInstructionAction.Value));
                            break;

                        case "disableTarget":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.DisableTarget>(rawInstructionAction.Value));
                            break;

                        case "enableTarget":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.EnableTarget>(rawInstructionAction.Value));
                            break;

                        case "beginForceCorrectMode":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.BeginForceCorrectMode>(rawInstructionAction.Value));
                            break;

                        case "setAdditionalAudioOnOptionClick":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.SetAdditionalAudioOnOptionClick>(rawInstructionAction.Value));
                            break;

                        case "setAdditionalAudioOnTargetClick":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.SetAdditionalAudioOnTargetClick>(rawInstructionAction.Value));
                            break;

                        // The review-block keys map to top-level types in this namespace, not to
                        // the assessment-nested ones.
                        case "showReviewObjects":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<ShowReviewObjects>(rawInstructionAction.Value));
                            break;
                            
                        case "playReviewBlock":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<PlayReviewBlock>(rawInstructionAction.Value));
                            break;
                            
                        case "highlightReviewBlock":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<HighlightReviewBlock>(rawInstructionAction.Value));
                            break;
                            
                        case "unhighlightReviewBlock":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<UnhighlightReviewBlock>(rawInstructionAction.Value));
                            break;
                            
                        case "retryIncorrect":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<RetryIncorrect>(rawInstructionAction.Value));
                            break;
                            
                        case "endComponent":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.EndComponent>(rawInstructionAction.Value));
                            break;
                            
                        case "disableCheckmark":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.DisableCheckmark>(rawInstructionAction.Value));
                            break;

                        case "layoutOptions":
                            instructionActions.Add(_dynamicDataProvider.GetFromJson<IAssessmentInstructionData.LayoutOptions>(rawInstructionAction.Value));
                            break;
                            
                        // An unrecognised key adds nothing and does not stop the loop, so any
                        // remaining keys and entries are still read.
                        default:
                            if (Logger != null)
                                Logger.WarnFormat("Unknown instruction action type: {0}", rawInstructionAction.Key);
                            break;
                    }
                }
            }

            return instructionActions;
        }

        /// <summary>
        /// Goes through the instructions in the dataset actions dictionary, reads them out and makes
        /// sure they're properly marked as occurring in the request instruction set
        /// </summary>
        /// <param name="dictionary">Contains a list of instruction action dictionaries, containing a list of datasets</param>
        /// <param name="dataset">Index of the dataset whose actions should be returned</param>
        private List<InstructionAction> GetDatasetSpecificActions(Dictionary<string, object> dictionary, int? dataset = null)
        {
            //datasets can only be specified as a number
            if (!dataset.HasValue)
            {
                // This guard runs before anything is parsed, so a missing dataset fails even when
                // the wrapper contains no cases.
                throw new ArgumentException("Error loading dataset-specific actions. Expected dataset number from template to CommonTemplateACtivityDataProvider");
            }

            List<InstructionAction> datasetInstructions = new List<InstructionAction>();

            // Controller is used as the segment whenever the wrapper omits
            // "instructionSetSegment"; the parse below ignores case, so "timeout" and "Timeout"
            // give the same value.
            InstructionSetSegment instructionSetSegment = InstructionSetSegment.Controller;
            if (dictionary.ContainsKey("instructionSetSegment"))
            {
                instructionSetSegment = (InstructionSetSegment)Enum.Parse(typeof(InstructionSetSegment),
                    dictionary["instructionSetSegment"].ToString(), true);
            }
                
            // "datasetActionCases" is read with the indexer, so a wrapper without it throws
            // KeyNotFoundException; the same applies to "datasets" in each case.
            List<Dictionary<string, object>> datasetList =
                _dynamicDataProvider.LoadJson<List<Dictionary<string, object>>>(dictionary["datasetActionCases"].ToString());

            foreach (Dictionary<string, object> actions in datasetList)
            {
                List<int> datasetsApplied = _dynamicDataProvider.GetFromJson<List<int>>(actions["datasets"]);
                // Cases are tested independently: with dataset 2, cases listing [1, 2] and [2, 4]
                // both contribute, in array order, and a case listing [3] contributes nothing.
                if (datasetsApplied.Contains(dataset.Value))
                {
                    // Each matching case is itself read as an instruction-set object, so its
                    // actions sit under its own "instructionActions" key and may nest further
                    // wrappers.
                    datasetInstructions.AddRange(GetInstructionActions(actions, dataset));
                }
            }

            // This overwrites the segment of every collected action, including any that nested
            // wrappers assigned. A wrapper whose segment is "Timeout" therefore sends all of its
            // matched actions to TimeoutInstructionActions once GetInstructionSet splits them.
            foreach(InstructionAction action in datasetInstructions)
            {
                action.InstructionSetSegment = instructionSetSegment;
            }

            return datasetInstructions;
        }

        /// <summary>
        /// Builds one wrapper action: its own segment decides where GetInstructionSet files it, and
        /// TargetInstructionSetSegment is stored for whatever consumes the action.
        /// </summary>
        private ResetSegmentInstructionActions GetResetSegmentInstructionActions(Dictionary<string, object> dictionary, int? dataset = null)
        {
            InstructionSetSegment instructionSetSegment = InstructionSetSegment.Controller;

            if (dictionary.ContainsKey("instructionSetSegment"))
            {
                instructionSetSegment = (InstructionSetSegment)Enum.Parse(typeof(InstructionSetSegment),
                    dictionary["instructionSetSegment"].ToString(), true);
            }

            // The target segment is parsed with the same case-insensitive rule as the wrapper's
            // own segment.
            InstructionSetSegment targetInstructionSetSegment = InstructionSetSegment.Controller;
            if (dictionary.ContainsKey("targetInstructionSetSegment"))
            {
                targetInstructionSetSegment = (InstructionSetSegment) Enum.Parse(typeof(InstructionSetSegment),
                    dictionary["targetInstructionSetSegment"].ToString(), true);
            }

            // Inner actions are read with the same dataset as the enclosing set. The
            // cast writes InstructionSetSegment as declared on InstructionAction. Both segments
            // default to Controller when their key is absent.
            ResetSegmentInstructionActions resetSegmentInstructionActions = new ResetSegmentInstructionActions();
            resetSegmentInstructionActions.InstructionActions = GetInstructionActions(dictionary, dataset);
            ((InstructionAction)resetSegmentInstructionActions).InstructionSetSegment = instructionSetSegment;
            // Unlike GetDatasetSpecificActions, this wrapper does not stamp its segment onto the
            // inner actions; they keep the values from their own parsing.
            resetSegmentInstructionActions.TargetInstructionSetSegment = targetInstructionSetSegment;
            return resetSegmentInstructionActions;
        }
        
        /// <summary>
        /// Activity-level bundles are returned unfiltered; the dataset filter applies only to
        /// bundles read from within an instruction set.
        /// </summary>
        public Dictionary<string, AudioInstructionBundle> GetActivityAudioInstructionBundles()
        {
            var instructionSetJsonDictionary = _dynamicDataProvider.GetActivityDataJson();
            if (!instructionSetJsonDictionary.ContainsKey("activityAudioInstructionBundles"))
                return new Dictionary<string, AudioInstructionBundle>();

            // The parsed dictionary is returned directly, so its keys are exactly those in the
            // JSON.
            return _dynamicDataProvider.LoadJson<Dictionary<string, AudioInstructionBundle>>(
                instructionSetJsonDictionary["activityAudioInstructionBundles"].ToString());
        }

        /// <summary>
        /// Returns one of two option subtypes through the ProgressOptions base type, chosen by
        /// which key is present.
        /// </summary>
        public ProgressOptions GetProgressOptions()
        {
            var instructionSetJsonDictionary =
                _dynamicDataProvider.GetActivityDataJson();

            // "progressDotOptions" is checked first, so when both keys exist the bar options are
            // ignored.
            if (instructionSetJsonDictionary.ContainsKey("progressDotOptions"))
            {
                return _dynamicDataProvider.LoadJson<ProgressDotOptions>(
                    instructionSetJsonDictionary["progressDotOptions"].ToString());
            } 
            else if (instructionSetJsonDictionary.ContainsKey("progressBarOptions"))
            {
                return _dynamicDataProvider.LoadJson<ProgressBarOptions>(
                    instructionSetJsonDictionary["progressBarOptions"].ToString());
            }

            // A null result means the activity configures neither dots nor a bar, and callers need
            // to handle that case.
            return null;
        }

        /// <summary>
        /// Unlike GetQuestionOptions, this does not use DeserializeObject, but it has the same
        /// effect: a missing key gives null.
        /// </summary>
        public ScoringOptions GetScoringOptions()
        {
            var instructionSetJsonDictionary = _dynamicDataProvider.GetActivityDataJson();

            if (instructionSetJsonDictionary.ContainsKey("scoringOptions"))
            {
                return _dynamicDataProvider.LoadJson<ScoringOptions>(
                    instructionSetJsonDictionary["scoringOptions"].ToString());
            }

            return null;
        }

        /// <summary>
        /// Get all audio instruction bundles referenced by a given instruction set.
        /// </summary>
        public Dictionary<string, AudioInstructionBundle> GetAudioInstructionBundles(Dictionary<string, object> instructionSetJsonDictionary, int? dataset = null)
        {
            // The result is never null; it is empty when the key is absent or when every bundle is
            // filtered out.
            Dictionary<string, AudioInstructionBundle> audioInstructionBundles = new Dictionary<string, AudioInstructionBundle>();
            if (!instructionSetJsonDictionary.ContainsKey("audioInstructionBundles"))
                return audioInstructionBundles;

            foreach(KeyValuePair<string, AudioInstructionBundle> bundleKey in _dynamicDataProvider.LoadJson<Dictionary<string, AudioInstructionBundle>>(
                instructionSetJsonDictionary["audioInstructionBundles"].ToString()))
            {
                // A bundle is skipped only when it lists datasets, a dataset was requested, and
                // that dataset is missing from its list. With dataset 3, Datasets [1, 2] is
                // skipped, while Datasets null is kept, which mirrors ShouldIncludeMediaItem.
                var bundle = bundleKey.Value;

                // Only add bundles that apply to the given dataset
                if (bundle.Datasets != null && dataset.HasValue && !bundle.Datasets.Contains(dataset.Value))
                {
                    
                } else audioInstructionBundles[bundleKey.Key] = bundle;
            }
            return audioInstructionBundles;
        }

        /// <summary>
        /// Shared lookup for options read straight from a top-level key; absence is not treated as
        /// an error.
        /// </summary>
        private T DeserializeObject<T>(string key, Dictionary<string, object> jsonDictionary)
        {
            if (!jsonDictionary.ContainsKey(key))
            {
                // For a reference type such as QuestionOptions, default(T) is null.
                return default(T);
            }

            // The value's string form is handed to LoadJson, the same round trip the other readers
            // in this class use.
            return _dynamicDataProvider.LoadJson<T>(jsonDictionary[key].ToString());
        }
    }
}
