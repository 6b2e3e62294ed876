/*
 * Runs a drag-and-drop assessment where options are dragged onto targets and graded against each
 * option's TargetID. The constructor builds the target and option items through the item factory,
 * places them at their data start locations unless a layout rectangle is configured, and
 * subscribes press handlers. Update waits until every item and used asset reports ready, then
 * calls Layout once, which shuffles, arranges and, in movement mode, sets each option bouncing.
 * Drops flow through the overridden collision, selection and move hooks, and SubmitAnswer grades
 * the placed options and raises a correct, incorrect or finished event. Both item lists and the
 * layout, download and movement flags are shared by all of these steps, and Layout must finish
 * before StartBounceOptions can use the movement bounds it sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Framework.Components.Implementation.CommonData;
using SelvoVel;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Components.DragAndDropComponent;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Factory.DragAndDropComponent;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Point = QuaviTix.Point;
using Rect = QuaviTix.Rect;
using AudioType = ValneRex.Enum.AudioType;

namespace Assets.Source.Framework.Components.Implementation.DragAndDropComponent
{
    /// <summary>
    /// Other overrides search the two item lists by ID, by sprite or by order. After Layout, list
    /// order is the shuffled layout order, so it also decides which target wins ties.
    /// </summary>
    public class DragAndDropComponent : AssessmentComponent, IDragAndDropComponent
    {
        /// <summary>
        /// Targets are built in the constructor and reordered only by the shuffle in Layout.
        /// Lookups use Find, so if two targets share an ID the first in the list is returned.
        /// </summary>
        protected readonly List<IDragAndDropTarget> _dragTargets;
        /// <summary>
        /// Options are built in the constructor, one per option data entry, in data order until
        /// Layout shuffles them.
        /// </summary>
        protected readonly List<IDragAndDropOption> _dropOptions;

        /// <summary>
        /// These flags are read from the component options data or derived in the constructor and
        /// never change afterwards.
        /// </summary>
        private readonly bool _shuffleTargets;
        private readonly bool _highlightTargetOnHover;
        private readonly bool _layoutOptionsInRectangle;
        private readonly bool _layoutTargetsInRectangle;
        private readonly bool _grayAndDisableOptionsOnIncorrect;
        private readonly bool _snapOptionOnTarget;
        private readonly bool _moveOptionToStartOnIncorrect;
        private readonly bool _enableOptionMovement;
        private readonly bool _scoreAgainstOptionSkills;
        private readonly bool _specifyOptionLocationsOnTarget;
        private readonly bool _useDistanceTargetSelection;
        private readonly bool _stackOptionsOnTarget;

        /// <summary>
        /// Set only at the end of Layout. IsLayoutCompleted also requires the base layout to be
        /// complete.
        /// </summary>
        private bool _isLayoutCompleted;
        /// <summary>
        /// Makes Update raise the downloaded event at most once.
        /// </summary>
        private bool _downloadSignaled;
        /// <summary>
        /// True from StartBounceOptions until EndBounceOptions. It decides whether options start
        /// fresh or resume, and whether DeSelectItem resumes bouncing instead of sending the option
        /// home.
        /// </summary>
        private bool _movementStarted;
        /// <summary>
        /// Assigned only when option movement is enabled. IsDownloaded and OptionOnBounced read it
        /// only in that mode.
        /// </summary>
        private IAudio _bounceSfx;

        /// <summary>
        /// Column limit passed to the rectangle layout of targets.
        /// </summary>
        private readonly int _targetColumns;

        public DragAndDropComponent(
            GameObjectBase gameObject,
            IMediaSet mediaSet,
            IAudioManager audioManager,
            IAudioFactory audioFactory,
            IRandomFactory randomFactory,
            IRectangleFactory rectangleFactory,
            IButtonFactory buttonFactory,
            IDragAndDropItemFactory dragAndDropItemFactory,
            IActivityTimerFactory activityTimerFactory,
            List<IDragAndDropTargetData> targets,
            List<IDragAndDropOptionData> options,
            string skillName,
            IDragAndDropComponentData dragAndDropComponentData)
            : base(
                gameObject,
                mediaSet,
                audioManager,
                dragAndDropComponentData,
                rectangleFactory,
                buttonFactory,
                randomFactory,
                skillName)
        {
            // The options data must implement IDragAndDropComponentOptionsData, because every read
            // below dereferences the result of this cast.
            var componentData = dragAndDropComponentData.ComponentOptionsData as IDragAndDropComponentOptionsData;

            _shuffleTargets = componentData.ShuffleTargets;
            _grayAndDisableOptionsOnIncorrect = componentData.GrayAndDisableOptionsOnIncorrect;
            _snapOptionOnTarget = componentData.SnapOptionOnTarget;
            // This may still be switched on further down if the data assigns several options to
            // one target.
            MultipleOptionsPerTarget = componentData.MultipleOptionsPerTarget;
            _highlightTargetOnHover = componentData.HighlightTargetOnHover;
            _moveOptionToStartOnIncorrect = componentData.MoveOptionToStartOnIncorrect;
            _enableOptionMovement = componentData.EnableOptionMovement;
            _targetColumns = componentData.MaxTargetColumns;
            _scoreAgainstOptionSkills = componentData.ScoreAgainstOptionSkills;
            _useDistanceTargetSelection = componentData.UseDistanceTargetSelection;
            _specifyOptionLocationsOnTarget = componentData.SpecifyOptionLocationOnTarget;
            _stackOptionsOnTarget = componentData.StackOptionsOnTarget;

            _dragTargets = new List<IDragAndDropTarget>();
            // Rectangle layout needs both the base LayoutInRectangle flag and a TargetsRect
            // different from a default Rect. Otherwise each target keeps the StartLocation from
            // its data.
            _layoutTargetsInRectangle = LayoutInRectangle && !TargetsRect.Equals(new Rect());

            foreach (IDragAndDropTargetData t in targets)
            {
                IDragAndDropTarget target = dragAndDropItemFactory.CreateTarget(
                    t, dragAndDropComponentData.TargetOptions, dragAndDropComponentData.TargetTextFormattingData,
                    activityTimerFactory, dragAndDropComponentData.AdditionalTextFormattingData, Container);

                // In rectangle mode the location is left for Layout to assign.
                if (!_layoutTargetsInRectangle)
                    target.Location = t.StartLocation;

                if (PlayTargetAudioOnClick)
                    target.PressBegan += PlayTargetAudio;

                _dragTargets.Add(target);
            }

            _dropOptions = new List<IDragAndDropOption>();
            _layoutOptionsInRectangle = LayoutInRectangle && !OptionsRect.Equals(new Rect());

            foreach (IDragAndDropOptionData option in options)
            {
                IDragAndDropOption item = dragAndDropItemFactory.CreateOption(
                    option,
                    dragAndDropComponentData.OptionOptions,
                    dragAndDropComponentData.TextFormattingData,
                    activityTimerFactory,
                    dragAndDropComponentData.AdditionalTextFormattingData,
                    Container);

                if (!_layoutOptionsInRectangle)
                    item.Location = option.StartLocation;

                // Drops and drags are detected on the option's input sprite. GetOptionFromSender
                // maps that sprite back to the option.
                item.InputSprite.PressEnded += ItemDropped;
                item.InputSprite.PressMoved += InputSpriteOnPressMoved;

                // This runs once per option, so with several options _bounceSfx ends up holding
                // the audio created in the last iteration.
                if (_enableOptionMovement)
                {
                    _bounceSfx = audioFactory.Create(mediaSet, "sfx_bounce", AudioType.Sfx, AudioRequirement.Required);
                    _bounceSfx.Download();
                }

                _dropOptions.Add(item);

                if (PlayOptionAudioOnClick)
                    item.PressBegan += PlayOptionAudio;

                // With fixed slots on targets, pressing an option frees its slot on the target it
                // sits on before it is dragged again.
                if (_specifyOptionLocationsOnTarget)
                    item.PressBegan += RemoveOptionFromTargetOnPressBegan;
            }

            // Builds one list per target of the options whose TargetID matches it. For example, if
            // targets A and B exist and options x and y both name A, A's list has two entries and
            // MultipleOptionsPerTarget is forced on. Options with a null TargetID match no target.
            if (!MultipleOptionsPerTarget)
            {
                var optionsPerTarget = 
                    from target in targets
                    select (from option in _dropOptions where option.TargetID == target.ID select option).ToList();
                
                foreach (var t in optionsPerTarget)
                {
                    if (t.Count <= 1)
                        continue;

                    MultipleOptionsPerTarget = true;
                    break;
                }
            }

            DisableCheckMark();
        }

        private void RemoveOptionFromTargetOnPressBegan(object sender, PressEventArgs e)
        {
            IDragAndDropOption option = sender as IDragAndDropOption;
            RemoveOptionFromTarget(option);
        }

        /// <summary>
        /// A null option is ignored. The option's slot is freed on the target it currently sits on,
        /// but its SelectedTargetID is left unchanged.
        /// </summary>
        private void RemoveOptionFromTarget(IDragAndDropOption option)
        {
            if (option == null)
                return;
            IDragAndDropTarget target = GetTarget(option.SelectedTargetID) as IDragAndDropTarget;
            if (target != null)
            {
                target.RemoveDroppedOption(option);
            }
        }
        
        /// <summary>
        /// With one option per target, nothing happens until every option with a TargetID is
        /// placed. With several options per target, partial submissions are graded. Only placed,
        /// unfinished options are checked, and wrong ones are reset even when no events are fired.
        /// For example, with multiple options per target and two of three options placed correctly,
        /// OnCorrectAnswer fires. Placing the third option correctly then fires
        /// OnComponentFinished, and any wrong placement fires OnIncorrectAnswer with both the
        /// correct and the incorrect lists.
        /// </summary>
        protected override void SubmitAnswer(bool fireEvents = true)
        {
            if (!AllOptionsAnswered() && !MultipleOptionsPerTarget)
                return;

            bool allCorrect = true;
            
            var incorrectOptions = new List<IAssessmentItem>();
            var correctOptions = new List<IAssessmentItem>();
            
            foreach (IDragAndDropOption o in GetSelectedAnswers())
            {
                if (o.SelectedTargetID != o.TargetID)
                {
                    DisableIncorrectAnswer(o);
                    allCorrect = false;
                    incorrectOptions.Add(o);
                }
                else
                {
                    correctOptions.Add(o);
                }
            
            }

            // Incorrect options have already been reset at this point, so calling with fireEvents
            // false still changes state.
            if (!fireEvents)
                return;

           
            if (allCorrect)
            {
                var eventData = new AssessmentAnswerSubmittedEventArgs()
                {
                    CorrectSkills = _scoreAgainstOptionSkills ? correctOptions.Select(a => a.SkillName).ToList() : new List<string>() { SkillName },
                    CorrectItems = correctOptions
                };

                if (!AllOptionsAnswered())
                {
                    OnCorrectAnswer(eventData);
                }
                else
                {
                    OnComponentFinished(eventData);
                }
            }
            else
            {
                // When not scoring by option skills, the incorrect path reports the component
                // skill as incorrect and leaves the correct skills list empty.
                OnIncorrectAnswer(new AssessmentAnswerSubmittedEventArgs()
                {
                    IncorrectSkills = _scoreAgainstOptionSkills ? incorrectOptions.Select(a => a.SkillName).ToList() : new List<string>() { SkillName },
                    IncorrectItems = incorrectOptions, 
                    CorrectSkills = _scoreAgainstOptionSkills ? correctOptions.Select(a => a.SkillName).ToList() : new List<string>(),
                    CorrectItems = correctOptions
                });
            }
        }

        /// <summary>
        /// Returns options that have a target selected and are not yet finished, in current list
        /// order.
        /// </summary>
        private List<IDragAndDropOption> GetSelectedAnswers()
        {
            return _dropOptions.Where(o => o.SelectedTargetID != null && !o.IsFinished).ToList();
        }

        /// <summary>
        /// Example: with four options where one has a null TargetID, three placements are required.
        /// Because any selected option is counted, placing the null-target option plus two others
        /// also reaches three.
        /// </summary>
        protected override bool AllOptionsAnswered()
        {
            //NOTE - want to include options with a null target id, in which case there shouldn't be a valid SelectedTargetID
            return _dropOptions.Count(o => o.SelectedTargetID != null || o.IsFinished) >= _dropOptions.Count(o => o.TargetID != null);
        }

        /// <summary>
        /// Options without a TargetID are never correct, wherever they are placed.
        /// </summary>
        protected override bool IsOptionCorrect(IDragAndDropOption option)
        {
            if (option.TargetID == null)
                return false;

            IDragAndDropTarget target = GetSelectedTarget(option);
            return target != null && target.ID.Equals(option.TargetID);
        }

        /// <summary>
        /// Returns null when the sender is not a sprite or when no option owns that input sprite.
        /// </summary>
        protected override IAssessmentItem GetOptionFromSender(object sender)
        {
            ISprite s = sender as ISprite;
            return s == null ? null : _dropOptions.Find(d => d.InputSprite.Equals(s));
        }

        protected override IAssessmentItem GetTargetFromSender(object sender)
        {
            ISprite s = sender as ISprite;
            return s == null ? null : _dragTargets.Find(d => d.InputSprite.Equals(s));
        }

        /// <summary>
        /// Returns null if the option has no selection or its selected ID matches no target.
        /// </summary>
        protected override IDragAndDropTarget GetSelectedTarget(IDragAndDropOption option)
        {
            return _dragTargets.Find(t => t.ID == option.SelectedTargetID);
        }

        /// <summary>
        /// By default this returns the first enabled target, in list order, whose input sprite
        /// overlaps the option. In distance mode it picks the enabled target whose center is
        /// nearest the option's center, accepting only targets closer than half their width.
        /// Example: with the option center at (100,100), target A centered at (130,100) with width
        /// 80 qualifies at distance 30, but target B centered at (110,100) with width 40 wins at
        /// distance 10.
        /// </summary>
        protected override IDragAndDropTarget GetCollidingTarget(IDragAndDropOption option)
        {
            if (option == null)
                return null;

            if (!_useDistanceTargetSelection)
            {
                return _dragTargets.FirstOrDefault(t => t.InputSprite.IsEnabled && option.InputSprite.IsCollidingWith(t.InputSprite));
            }
            else
            {
                Point optionCenter = new Point(option.Container.X + (option.Width / 2), option.Container.Y + (option.Height / 2));
                double cachedDistance = -1;
                IDragAndDropTarget cachedTarget = null;
                foreach (var target in _dragTargets.Where(t => t.IsEnabled))
                {
                    Point targetCenter = new Point(target.Container.X + (target.Width / 2), target.Container.Y + (target.Height / 2));
                    double distance = optionCenter.DistanceFrom(targetCenter);
                    // A cachedDistance of -1 means no candidate yet. A target at equal distance
                    // does not replace the earlier one, so ties go to list order.
                    if (cachedDistance >= 0 && cachedDistance <= distance)
                        continue;

                    // The acceptance radius is half the target's width, whatever its height.
                    if (distance >= target.Width / 2)
                        continue;

                    cachedDistance = distance;
                    cachedTarget = target;
                }

                return cachedTarget;
            }
        }

        /// <summary>
        /// After the base call, a null target records nothing. Moving to a different target first
        /// re-enables and unhighlights the old target so it can accept drops again. The highlight
        /// is kept during force-correct mode.
        /// </summary>
        protected override void SelectTarget(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            base.SelectTarget(dropItem, target);

            if (target == null)
                return;

            // De-select the previous target current item was dropped upon
            if (dropItem.SelectedTargetID != null && dropItem.SelectedTargetID != target.ID)
            {
                IDragAndDropTarget oldTarget = _dragTargets.Find(t => t.ID.Equals(dropItem.SelectedTargetID));
                if (oldTarget != null)
                {
                    oldTarget.TargetSprite.Enable();
                    if (_highlightTargetOnHover && !InForceCorrectMode)
                        oldTarget.Unhighlight();
                }
            }

            dropItem.SelectedTargetID = target.ID;
            if (_highlightTargetOnHover)
                target.Highlight(0.3f);
        }

        /// <summary>
        /// Clears the option's selection and re-enables the input sprite of the target it was on.
        /// </summary>
        protected override void DeSelectTarget(IDragAndDropOption dropItem)
        {

            // De-select the previous target current item was dropped upon
            if (dropItem.SelectedTargetID != null)
            {
                IDragAndDropTarget oldTarget = _dragTargets.Find(t => t.ID.Equals(dropItem.SelectedTargetID));
                if (oldTarget != null)
                {
                    oldTarget.InputSprite.Enable();
                    if (_highlightTargetOnHover && !InForceCorrectMode)
                        oldTarget.Unhighlight();
                }
            }

            dropItem.SelectedTargetID = null;
        }

        /// <summary>
        /// With several options per target, targets stay enabled so they can take further drops.
        /// </summary>
        protected override void DisableTarget(IDragAndDropTarget target, bool gray)
        {
            if (MultipleOptionsPerTarget)
                return;

            base.DisableTarget(target, gray);
        }

        /// <summary>
        /// Places an option on a target by ID. Both IDs must exist, because the results are cast
        /// and used directly. The returned WaitEvent completes when the option reaches its computed
        /// slot.
        /// </summary>
        public override WaitEvent SelectAnswer(string targetID, string answerID)
        {
            var selectedOption = (IDragAndDropOption)GetOptionFromStringId(answerID);
            var selectedTarget = (IDragAndDropTarget)GetTargetFromStringId(targetID);
            SelectTarget(selectedOption, selectedTarget);
            DisableTarget(selectedTarget, false);
            DisableAnswer(answerID);
            OnAnswerSelectionChanged(false, false);
            selectedTarget.Unhighlight();
            return selectedOption.InputSprite.MoveTo(GetNextOptionLocation(selectedOption, selectedTarget));
        }

        /// <summary>
        /// Chooses one option and target pair for the player to complete. With EachOptionAsQuestion
        /// it uses the last selected option and ends force mode at once if that option is already
        /// correct. Otherwise it scans targets in list order for the first option whose correct
        /// target is that target but which is not placed there. If no pair is found, force mode
        /// ends. Otherwise the IDs are stored, every other item is disabled, and only then is the
        /// base mode started.
        /// </summary>
        public override void BeginForceCorrectMode(bool useLastSelectedAnswer = false)
        {
            IDragAndDropOption option = null;
            IDragAndDropTarget target = null;

            if (EachOptionAsQuestion && LastSelectedAssessmentItem != null)
            {
                option = (IDragAndDropOption) LastSelectedAssessmentItem;

                if (option.SelectedTargetID == option.TargetID)
                {
                    EndForceCorrectMode(option);
                    return;
                }

                target = (IDragAndDropTarget) GetTargetFromStringId(option.TargetID);
            }
            
            else
            {
                foreach (IDragAndDropTarget t in _dragTargets)
                {
                    option = _dropOptions.Find(o => o.TargetID == t.ID && o.SelectedTargetID != t.ID);
                    if (option != null)
                    {
                        target = t;
                        break;
                    }
                }
            }

            if (option == null || target == null)
            {
                EndForceCorrectMode(option);
                return;
            }

            ForceCorrectTargetId = target.ID;
            ForceCorrectOptionId = option.ID;

            // Disable everything but correct target
            foreach (IDragAndDropTarget t in _dragTargets.Where(t => t != target))
            {
                t.Disable();
                t.Unhighlight();
            }

            foreach (IDragAndDropOption o in _dropOptions.Where(o => o != option))
            {
                o.Disable();
                o.Unhighlight();
            }

            target.Enable();
            option.Enable();

            base.BeginForceCorrectMode(useLastSelectedAnswer);
        }

        /// <summary>
        /// The target is looked up before the option is moved, so the target it was dropped on can
        /// be re-enabled for another drop. The move back to StartLocation takes 500 ms.
        /// </summary>
        protected override void DisableIncorrectAnswer(IDragAndDropOption option)
        {
            IDragAndDropTarget target = GetSelectedTarget(option);

            if (_moveOptionToStartOnIncorrect)
            {
                RemoveOptionFromTarget(option);
                option.InputSprite.MoveTo(option.StartLocation, 500);
            }


            if (target != null)
            {
                target.Unhighlight();
                target.Enable();
            }

            // Only options without a correct target are grayed and disabled. Wrong placements of
            // options that have a TargetID stay usable for another try.
            if (option.TargetID == null && _grayAndDisableOptionsOnIncorrect)
            {
                DisableAnswer(option.ID);
                GrayAnswer(option.ID);
            }

            base.DisableIncorrectAnswer(option);
        }

        #region Overrides of BaseComponent

        /// <summary>
        /// Does nothing until every item and used asset is ready, and nothing once layout is
        /// complete. Layout runs on the first ready frame, and the downloaded event is raised right
        /// after, at most once.
        /// </summary>
        protected override void Update()
        {
            if (Disposing || IsLayoutCompleted)
                return;

            if (!IsDownloaded)
                return;

            base.Update();

            // Call layout method if not already called
            if (!IsLayoutCompleted)
                Layout();

            if (!_downloadSignaled && _downloaded != null && IsDownloaded)
            {
                _downloadSignaled = true;
                _downloaded.RaiseEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Combines readiness with AND. Empty item lists count as ready, and the check mark sprite
        /// and bounce sound are checked only when they are in use. Items count as ready when their
        /// own layout is completed.
        /// </summary>
        public override bool IsDownloaded
        {
            get
            {
                bool result = true;
                if (_dragTargets.Count > 0)
                    result &= _dragTargets.All(x => x.IsLayoutCompleted);
                if (_dropOptions.Count > 0)
                    result &= _dropOptions.All(x => x.IsLayoutCompleted);
                if (UseCheckMark)
                    result &= CheckMarkButtonSprite.IsDownloaded;
                if (_enableOptionMovement)
                    result &= _bounceSfx.IsDownloaded;

                return result;
            }
        }

        public override bool IsLayoutCompleted
        {
            get { return base.IsLayoutCompleted && _isLayoutCompleted; }
        }

        /// <summary>
        /// Throws unless IsDownloaded holds. Shuffling happens before arranging, so the rectangle
        /// layout follows the shuffled order. Options are not arranged in the rectangle in movement
        /// mode, because the bounce setup below positions them. Every option's final Location
        /// becomes its StartLocation, which the incorrect-answer and deselect paths return to.
        /// </summary>
        protected override void Layout()
        {
            if (!IsDownloaded)
                throw new InvalidOperationException("Cannot call Layout if the sprites for the DragAndDropComponent are not downloaded first");

            // Shuffle and arrange targets
            if (_shuffleTargets)
                _dragTargets.Shuffle(RandomFactory);

            if (_layoutTargetsInRectangle)
                AssessmentItem.LayoutAssessmentItemsInRect(GetAllTargets(), TargetsRect, CenterItemsInRectangle, columns: _targetColumns);

            // Shuffle and arrange options
            if (ShuffleAnswers)
                _dropOptions.Shuffle(RandomFactory);

            if (_layoutOptionsInRectangle && !_enableOptionMovement)
                AssessmentItem.LayoutAssessmentItemsInRect(GetAllAnswers(), OptionsRect, CenterItemsInRectangle, columns: MaxItemColumns);

            for (int i = 0; i < _dropOptions.Count; ++i)
            {
                IDragAndDropOption option = _dropOptions[i];

                if (_enableOptionMovement)
                {
                    // Adding randomness for bounce: 
                    // Between 60% and 100% height of the option area above the bottom of the option rect
                    double bounceFactor = 0.6 + (RandomFactory.NextDouble() * 0.4);

                    // Example: a bounceFactor of 0.6 gives 750 + 300 = 1050 ms, and 1.0 gives 1250
                    // ms.
                    option.MovingMillis = (int)(750 + bounceFactor * 500);

                    Rect movementBounds = GetMovementBounds(option, bounceFactor, OptionsRect);

                    // Bounce off left and right sides, starting at a random horizontal inset
                    bool direction = i % 2 == 0;

                    //bounce between 70% and 170% the option width
                    double xInset = option.Width * (0.7 + RandomFactory.NextDouble());

                    option.AddMovementBounds(movementBounds, (int)xInset, direction);
                    // The option starts one option width outside the chosen side, at the top of
                    // its bounds. Example: with Left 0, Right 500 and width 100, it starts at x
                    // 600 when direction is true and at x -100 when false.
                    option.Location = new Point((direction ? movementBounds.Right : movementBounds.Left) + (direction ? option.Width : -option.Width), movementBounds.Top);
                    option.Bounced += OptionOnBounced;

                }

                option.StartLocation = option.Location;
            }

            _isLayoutCompleted = true;
        }

        private void OptionOnBounced(object sender, EventArgs eventArgs)
        {
            // Plays the single shared bounce sound at half volume on every bounce.
            AudioManager.PlaySfx(_bounceSfx, volume: 0.5f);
        }

        public override void Dispose()
        {
            // Set first so Update returns early while the items are being torn down.
            Disposing = true;

            // Unsubscribe from all of the events
            foreach (IDragAndDropOption option in _dropOptions)
            {
                option.InputSprite.PressEnded -= ItemDropped;
                option.InputSprite.PressMoved -= InputSpriteOnPressMoved;
                if (PlayOptionAudioOnClick && option.Audio != null)
                    option.InputSprite.PressBegan -= PlayOptionAudio;
            }
            foreach (IDragAndDropTarget target in _dragTargets)
            {
                if (PlayTargetAudioOnClick && target.Audio != null)
                    target.InputSprite.PressBegan -= PlayTargetAudio;
            }

            // Call base class dispose
            base.Dispose();
        }

        /// <summary>
        /// Size is reported from the container rather than from the items.
        /// </summary>
        public override double Width
        {
            get { return Container.Width; }
        }

        public override double Height
        {
            get { return Container.Height; }
        }

        /// <summary>
        /// Touches only unfinished options. On the first start, each option without a move timer
        /// starts with either MovingMillis or zero elapsed, chosen at random so the options are out
        /// of step. On later calls, or for options that already have a timer, movement resumes. It
        /// relies on the movement bounds that Layout sets.
        /// </summary>
        public override void StartBounceOptions()
        {
            foreach (IDragAndDropOption option in GetAllAnswers().Cast<IDragAndDropOption>())
            {
                if (!_movementStarted && option.MoveTimer == null)
                {
                    bool randomDirection = RandomFactory.NextDouble() >= 0.5;

                    int moveElapsedMillis = randomDirection ? option.MovingMillis : 0;
                    option.StartMovement(moveElapsedMillis);
                }
                else
                {
                    option.ResumeMovement();
                }
            }

            _movementStarted = true;
        }

        /// <summary>
        /// Stops every option, finished ones included, and adjusts its location using the bottom of
        /// the options rectangle. Clearing the flag makes the next StartBounceOptions restart
        /// movement rather than resume it.
        /// </summary>
        public override void EndBounceOptions()
        {
            foreach (IDragAndDropOption option in _dropOptions)
            {
                option.StopMovement();
                option.AdjustLocation((int)OptionsRect.Bottom);
            }

            _movementStarted = false;
        }

        /// <summary>
        /// Same as EndBounceOptions but leaves _movementStarted true, so StartBounceOptions and
        /// DeSelectItem resume movement instead of restarting it.
        /// </summary>
        public void PauseOptionMovement()
        {
            foreach (IDragAndDropOption option in _dropOptions)
            {
                option.StopMovement();
                option.AdjustLocation((int)OptionsRect.Bottom);
            }
        }

        /// <summary>
        /// The height is the larger of 1.2 times the option height and bounceFactor times the
        /// truncated distance from bounds.Bottom down by two option heights. The rectangle is
        /// anchored to the bottom of bounds and narrowed by one option width. Example: for bounds
        /// with Y 0 and height 600, an option height of 100 and a factor of 0.8, the height is
        /// max(120, 320) = 320 and the top is 280.
        /// </summary>
        private Rect GetMovementBounds(IDragAndDropOption option, double bounceFactor, Rect bounds)
        {
            double heightToUse = Math.Max(option.Height * 1.2, bounceFactor * (int)(bounds.Bottom - option.Height - option.Height));

            return new Rect(
                bounds.X,
                bounds.Y + (bounds.Height - heightToUse),
                bounds.Width - option.Width,
                heightToUse);
        }

        /// <summary>
        /// Snapping places the option instantly. Without a check mark, it also submits the option
        /// at once; with one, this returns false. Otherwise the option animates to its slot, and
        /// the completion handler is attached unless in force-correct mode.
        /// </summary>
        protected override bool MoveItemToTarget(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            Point location = GetNextOptionLocation(dropItem, target);

            bool manuallyEnabled = true;

            if (_snapOptionOnTarget)
            {
                if (!UseCheckMark)
                    SubmitOneOption(dropItem);
                else
                    manuallyEnabled = false;

                dropItem.InputSprite.Location = location;
            }
            else
            {
                dropItem.InputSprite.MoveTo(location);

                if (!InForceCorrectMode)
                    dropItem.InputSprite.MoveCompleted += InputSpriteOnMoveToTarget;
            }

            return manuallyEnabled;
        }

        /// <summary>
        /// With fixed slots, AddDroppedOption reserves a slot on the target and returns its offset
        /// from the target's location, and stacking may adjust the result. Because reserving is a
        /// side effect, each call registers the option again. Otherwise the option is centered on
        /// the target sprite. Example: for a target at (200,100) with a 120x80 sprite at (0,0) and
        /// a 60x40 option, the result is (230,120).
        /// </summary>
        private Point GetNextOptionLocation(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            Point location = Point.Origin;

            if (_specifyOptionLocationsOnTarget)
            {
                Point nextOptionLocation = target.AddDroppedOption(dropItem);
                location = target.Location + nextOptionLocation;

                if (_stackOptionsOnTarget)
                    location = target.StackOptionsOnTarget(location, dropItem);

            }
            else
            {
                location = new Point(target.Location.X + target.Sprite.X + (target.Sprite.Width - dropItem.Width) / 2,
                    target.Location.Y + target.Sprite.Y + (target.Sprite.Height - dropItem.Height) / 2);
            }

            return location;
        }

        protected override bool ShouldAutoPlaceOptionsOnTargets()
        {
            return _specifyOptionLocationsOnTarget || base.ShouldAutoPlaceOptionsOnTargets();
        }

        /// <summary>
        /// A bouncing option resumes its movement instead of flying back. In every other case it
        /// returns to its StartLocation over 500 ms.
        /// </summary>
        protected override void DeSelectItem(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            if (InForceCorrectMode == false && dropItem.MoveTimer != null && _movementStarted)
            {
                dropItem.ResumeMovement();
            }
            else
            {
                MoveItemToStartLocation(dropItem, 500);
            }
        }

        private WaitEvent MoveItemToStartLocation(IDragAndDropOption dropOption, int milliseconds)
        {
            return dropOption.InputSprite.MoveTo(dropOption.StartLocation, milliseconds);
        }

        public override void ShowQuestion()
        {
        }

        public override void HideQuestion()
        {
        }

        /// <summary>
        /// A null ID yields null, and duplicate IDs resolve to the first match in list order.
        /// </summary>
        protected override IAssessmentItem GetOptionFromStringId(String stringId)
        {
            return stringId == null ? null : _dropOptions.Find(d => d.ID == stringId);
        }

        protected override IAssessmentItem GetTargetFromStringId(String stringId)
        {
            return stringId == null ? null : _dragTargets.Find(d => d.ID == stringId);
        }

        /// <summary>
        /// Returns the correct target for the last selected option, not the target it was dropped
        /// on.
        /// </summary>
        public override IAssessmentItem GetTargetFromLastSelected()
        {
            IDragAndDropOption d = LastSelectedAssessmentItem as IDragAndDropOption;
            return d == null ? null : GetTargetFromStringId(d.TargetID);
        }

        /// <summary>
        /// A null targetID means options for every target are included. Finished options are left
        /// out unless includeFinished is set.
        /// </summary>
        public override List<IAssessmentItem> GetAllAnswers(String targetID = null, bool includeFinished = false)
        {
            return _dropOptions.Where(o => (targetID == null || o.TargetID == targetID) && (includeFinished || !o.IsFinished)).Cast<IAssessmentItem>().ToList();
        }

        public override List<IAssessmentItem> GetAllTargets(bool includeFinished = false)
        {
            return _dragTargets.Where(t => includeFinished || !t.IsFinished).Cast<IAssessmentItem>().ToList();
        }


        /// <summary>
        /// Exposes the live list, so changes made through it affect the component.
        /// </summary>
        public List<IDragAndDropTarget> TestTargets
        {
            get { return _dragTargets; }
        }

        public List<IDragAndDropOption> TestOptions
        {
            get { return _dropOptions; }
        }

        public bool MovementStarted
        {
            get { return _movementStarted; }
        }

        #endregion
    }
}
