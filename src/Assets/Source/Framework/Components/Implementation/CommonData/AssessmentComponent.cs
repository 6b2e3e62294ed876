using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using SelvoVel;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation.CommonData
{
    /// <summary>
    /// Base of the assessment components (multiple choice, drag and drop, sentence builder). It holds
    /// the container and the optional check mark, reads the common options, addresses answers and
    /// targets by string id or by index, and runs the drag and drop of options onto targets. A
    /// subclass builds its items and decides what is correct; submitting raises CorrectSubmitted,
    /// IncorrectSubmitted or ComponentFinished, and force-correct mode guides the student to the one
    /// pair the subclass names in ForceCorrectOptionId and ForceCorrectTargetId.
    /// </summary>
    public abstract class AssessmentComponent : ComponentBase, IAssessmentComponent
    {
        #region Fields

        protected bool Disposing;

        protected EventHandler<EventArgs> _downloaded;
        protected EventHandler<PressEventArgs> _answerSelected;
        protected EventHandler<AnswersSelectedEventArgs> _answersSubmitted;
        protected EventHandler<AssessmentAnswerSubmittedEventArgs> _componentFinished;
        protected EventHandler<AssessmentAnswerSubmittedEventArgs> _correctSubmitted;
        protected EventHandler<AssessmentAnswerSubmittedEventArgs> _incorrectSubmitted;
        protected EventHandler<EventArgs> _clickToListenModeEnded;
        protected EventHandler<EventArgs> _completeAnswerSelected;
        protected EventHandler<EventArgs> _beginForceCorrect;
        protected EventHandler<AssessmentAnswerSubmittedEventArgs> _endForceCorrect;

        private readonly IAssessmentComponentOptionsData _optionsData;
        private List<IAssessmentItem> _clickToListenItems = new List<IAssessmentItem>();
        private bool _clickToListenTargets;

        #endregion

        #region Constructor

        protected AssessmentComponent(
            GameObjectBase gameObject,
            IMediaSet mediaSet,
            IAudioManager audioManager,
            IAssessmentComponentData componentData,
            IRectangleFactory rectangleFactory,
            IButtonFactory buttonFactory,
            IRandomFactory randomFactory,
            string skillName,
            ISprite parent = null)
            : base(gameObject)
        {
            if (componentData == null)
            {
                throw new ArgumentNullException("componentData");
            }

            MediaSet = mediaSet;
            AudioManager = audioManager;
            RandomFactory = randomFactory;
            SkillName = skillName;
            _optionsData = componentData.ComponentOptionsData;

            AdditionalAudioOnTargetClick = new List<string>();
            AdditionalAudioOnOptionClick = new List<string>();

            Container = rectangleFactory.Create(parent);
            Container.Location = componentData.Location;
            if (componentData.Size != Point.Origin)
            {
                Container.Width = componentData.Size.X;
                Container.Height = componentData.Size.Y;
            }

            if (UseCheckMark)
            {
                CheckMarkButtonSprite = buttonFactory.Create(mediaSet, "checkmark", "checkmark_hi", "checkmark_pressed", Container);
                CheckMarkButtonSprite.Download();
                if (_optionsData.CheckMarkLocation.HasValue)
                {
                    CheckMarkButtonSprite.Location = _optionsData.CheckMarkLocation.Value;
                }
                CheckMarkButtonSprite.Pressed += CheckMarkOnPressed;
            }
        }

        #endregion

        #region Events

        public event EventHandler<EventArgs> Downloaded
        {
            add { _downloaded += value; }
            remove { _downloaded -= value; }
        }

        public event EventHandler<PressEventArgs> AnswerSelected
        {
            add { _answerSelected += value; }
            remove { _answerSelected -= value; }
        }

        public event EventHandler<AnswersSelectedEventArgs> AnswersSubmitted
        {
            add { _answersSubmitted += value; }
            remove { _answersSubmitted -= value; }
        }

        public event EventHandler<AssessmentAnswerSubmittedEventArgs> ComponentFinished
        {
            add { _componentFinished += value; }
            remove { _componentFinished -= value; }
        }

        public event EventHandler<AssessmentAnswerSubmittedEventArgs> CorrectSubmitted
        {
            add { _correctSubmitted += value; }
            remove { _correctSubmitted -= value; }
        }

        public event EventHandler<AssessmentAnswerSubmittedEventArgs> IncorrectSubmitted
        {
            add { _incorrectSubmitted += value; }
            remove { _incorrectSubmitted -= value; }
        }

        public event EventHandler<EventArgs> ClickToListenModeEnded
        {
            add { _clickToListenModeEnded += value; }
            remove { _clickToListenModeEnded -= value; }
        }

        public event EventHandler<EventArgs> CompleteAnswerSelected
        {
            add { _completeAnswerSelected += value; }
            remove { _completeAnswerSelected -= value; }
        }

        public event EventHandler<EventArgs> BeginForceCorrect
        {
            add { _beginForceCorrect += value; }
            remove { _beginForceCorrect -= value; }
        }

        public event EventHandler<AssessmentAnswerSubmittedEventArgs> EndForceCorrect
        {
            add { _endForceCorrect += value; }
            remove { _endForceCorrect -= value; }
        }

        #endregion

        #region Properties

        protected IMediaSet MediaSet { get; set; }

        protected IAudioManager AudioManager { get; private set; }

        protected IRandomFactory RandomFactory { get; private set; }

        protected string SkillName { get; private set; }

        /// <summary>
        /// Holds every sprite of the component; its size is the component's size.
        /// </summary>
        protected IRectangleSprite Container { get; private set; }

        /// <summary>
        /// Null unless the options ask for a check mark.
        /// </summary>
        protected IButtonSprite CheckMarkButtonSprite { get; private set; }

        /// <summary>
        /// The item the student last picked or dragged.
        /// </summary>
        protected IAssessmentItem LastSelectedAssessmentItem { get; set; }

        /// <summary>
        /// Whether a target takes several options; a taken target then stays enabled.
        /// </summary>
        protected bool MultipleOptionsPerTarget { get; set; }

        protected bool InForceCorrectMode { get; private set; }

        protected bool UseCheckMark { get { return _optionsData.UseCheckMark; } }

        protected bool EndAssessmentOnIncorrect { get { return _optionsData.EndAssessmentOnIncorrect; } }

        protected bool PlayTargetAudioOnClick { get { return _optionsData.PlayTargetAudioOnClick; } }

        protected bool PlayOptionAudioOnClick { get { return _optionsData.PlayOptionAudioOnClick; } }

        protected bool ShuffleAnswers { get { return _optionsData.ShuffleAnswers; } }

        protected bool EachOptionAsQuestion { get { return _optionsData.EachOptionAsQuestion; } }

        protected bool ScoreAgainstOptionSkills { get { return _optionsData.ScoreAgainstOptionSkills; } }

        protected bool LayoutInRectangle { get { return _optionsData.LayoutInRectangle; } }

        protected bool CenterItemsInRectangle { get { return _optionsData.CenterItemsInRectangle; } }

        protected int MaxItemColumns { get { return _optionsData.MaxItemColumns; } }

        protected Rect OptionsRect { get { return _optionsData.OptionsRect; } }

        protected Rect TargetsRect { get { return _optionsData.TargetsRect; } }

        public bool Visible
        {
            get { return Container.Visible; }
            set { Container.Visible = value; }
        }

        public virtual double Width
        {
            get { return Container.Width; }
        }

        public virtual double Height
        {
            get { return Container.Height; }
        }

        public Point Location
        {
            get { return Container.Location; }
            set { Container.Location = value; }
        }

        public Point ScreenLocation
        {
            get { return Container.ScreenLocation; }
        }

        public ISprite Parent
        {
            get { return Container.ParentSprite; }
        }

        public List<string> AdditionalAudioOnTargetClick { get; set; }

        public List<string> AdditionalAudioOnOptionClick { get; set; }

        public string ForceCorrectTargetId { get; set; }

        public string ForceCorrectOptionId { get; set; }

        /// <summary>
        /// How many submissions were wrong; with each option a question of its own, since the last
        /// option answered right (the next one starts afresh: its first wrong answer gets the help).
        /// </summary>
        public int IncorrectAttempts { get; private set; }

        public IButtonSprite CheckMark
        {
            get { return CheckMarkButtonSprite; }
        }

        public abstract bool IsDownloaded { get; }

        /// <summary>
        /// The check mark must be in; a subclass adds its own layout.
        /// </summary>
        public virtual bool IsLayoutCompleted
        {
            get { return CheckMarkButtonSprite == null || CheckMarkButtonSprite.IsDownloaded; }
        }

        #endregion

        #region What a subclass decides

        protected abstract void Layout();

        /// <summary>
        /// Scores what is selected; with fireEvents false wrong picks are still reset, but nothing
        /// is reported.
        /// </summary>
        protected abstract void SubmitAnswer(bool fireEvents = true);

        protected abstract bool AllOptionsAnswered();

        protected abstract IAssessmentItem GetOptionFromSender(object sender);

        protected abstract IAssessmentItem GetOptionFromStringId(string stringId);

        protected abstract IAssessmentItem GetTargetFromStringId(string stringId);

        public abstract IAssessmentItem GetTargetFromLastSelected();

        public abstract List<IAssessmentItem> GetAllAnswers(string targetID = null, bool includeFinished = false);

        public abstract List<IAssessmentItem> GetAllTargets(bool includeFinished = false);

        protected virtual IAssessmentItem GetTargetFromSender(object sender)
        {
            return null;
        }

        /// <summary>
        /// The index counts all options in their current order, finished ones included.
        /// </summary>
        protected virtual IAssessmentItem GetOptionFromIntId(int id)
        {
            var options = GetAllAnswers(null, true);
            return id >= 0 && id < options.Count ? options[id] : null;
        }

        protected virtual IAssessmentItem GetTargetFromIntId(int id)
        {
            var targets = GetAllTargets(true);
            return id >= 0 && id < targets.Count ? targets[id] : null;
        }

        protected virtual bool IsOptionCorrect(IDragAndDropOption option)
        {
            return false;
        }

        protected virtual IDragAndDropTarget GetSelectedTarget(IDragAndDropOption option)
        {
            return null;
        }

        /// <summary>
        /// The enabled target the dropped option lies on, or null.
        /// </summary>
        protected virtual IDragAndDropTarget GetCollidingTarget(IDragAndDropOption option)
        {
            return null;
        }

        protected virtual void SelectTarget(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            LastSelectedAssessmentItem = dropItem;
        }

        protected virtual void DeSelectTarget(IDragAndDropOption dropItem)
        {
            dropItem.SelectedTargetID = null;
        }

        protected virtual void DisableTarget(IDragAndDropTarget target, bool gray)
        {
            target.Disable();
            if (gray)
            {
                target.Gray();
            }
        }

        /// <summary>
        /// Puts a dropped option onto its target. Returns false when the placing is done at once
        /// and the selection should be reported now; true when the subclass reports or scores it
        /// itself (on arrival, or straight away without a check mark).
        /// </summary>
        protected virtual bool MoveItemToTarget(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            dropItem.InputSprite.Location = target.Location;
            return false;
        }

        /// <summary>
        /// Sends an option that was dropped beside every target back to where it started.
        /// </summary>
        protected virtual void DeSelectItem(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            dropItem.InputSprite.MoveTo(dropItem.StartLocation, 500);
        }

        /// <summary>
        /// Whether the option that ends force-correct mode is put on its target by the component.
        /// </summary>
        protected virtual bool ShouldAutoPlaceOptionsOnTargets()
        {
            return false;
        }

        /// <summary>
        /// Counts a wrong option and takes it off its target.
        /// </summary>
        protected virtual void DisableIncorrectAnswer(IDragAndDropOption option)
        {
            option.IncorrectAttempts++;
            DeSelectTarget(option);
        }

        #endregion

        #region Reporting

        /// <summary>
        /// Reports a changed selection: AnswerSelected, then CompleteAnswerSelected once every
        /// option is answered; enables the check mark and submits when asked.
        /// </summary>
        protected void OnAnswerSelectionChanged(bool enableCheckMark, bool submitAnswer)
        {
            _answerSelected.RaiseEvent(this, new PressEventArgs());

            if (AllOptionsAnswered())
            {
                _completeAnswerSelected.RaiseEvent(this, EventArgs.Empty);
            }

            if (enableCheckMark)
            {
                EnableCheckMark();
            }

            if (submitAnswer)
            {
                SubmitAnswer();
            }
        }

        /// <summary>
        /// A right submission that does not finish the component; in force-correct mode it ends
        /// that mode instead.
        /// </summary>
        protected void OnCorrectAnswer(AssessmentAnswerSubmittedEventArgs args)
        {
            args.IncorrectAttempts = IncorrectAttempts;
            if (InForceCorrectMode)
            {
                EndForceCorrectMode(LastSelectedAssessmentItem);
                return;
            }

            _correctSubmitted.RaiseEvent(this, args);
            if (EachOptionAsQuestion)
            {
                IncorrectAttempts = 0;
            }
        }

        /// <summary>
        /// Everything is answered right; in force-correct mode this ends that mode instead.
        /// </summary>
        protected void OnComponentFinished(AssessmentAnswerSubmittedEventArgs args)
        {
            args.IncorrectAttempts = IncorrectAttempts;
            args.FinishComponent = true;
            DisableCheckMark();
            if (InForceCorrectMode)
            {
                EndForceCorrectMode(LastSelectedAssessmentItem, true);
                return;
            }

            _componentFinished.RaiseEvent(this, args);
        }

        /// <summary>
        /// A wrong submission; with EndAssessmentOnIncorrect it also finishes the component.
        /// </summary>
        protected void OnIncorrectAnswer(AssessmentAnswerSubmittedEventArgs args)
        {
            IncorrectAttempts++;
            args.IncorrectAttempts = IncorrectAttempts;
            _incorrectSubmitted.RaiseEvent(this, args);

            if (EndAssessmentOnIncorrect)
            {
                args.FinishComponent = true;
                DisableCheckMark();
                _componentFinished.RaiseEvent(this, args);
            }
        }

        /// <summary>
        /// Scores one placed option at once (no check mark): a right one is finished, a wrong one
        /// is taken back.
        /// </summary>
        protected void SubmitOneOption(IDragAndDropOption option)
        {
            var skills = new List<string> { ScoreAgainstOptionSkills ? option.SkillName : SkillName };
            var items = new List<IAssessmentItem> { option };

            if (IsOptionCorrect(option))
            {
                option.IsFinished = true;
                option.Disable();
                var args = new AssessmentAnswerSubmittedEventArgs { CorrectSkills = skills, CorrectItems = items };
                if (AllOptionsAnswered() && GetAllAnswers().OfType<IDragAndDropOption>().All(a => a.TargetID == null))
                {
                    OnComponentFinished(args);
                }
                else
                {
                    OnCorrectAnswer(args);
                }
            }
            else
            {
                DisableIncorrectAnswer(option);
                OnIncorrectAnswer(new AssessmentAnswerSubmittedEventArgs { IncorrectSkills = skills, IncorrectItems = items, CorrectSkills = new List<string>() });
            }
        }

        #endregion

        #region Drag and drop

        /// <summary>
        /// A dragged option was let go: onto the target under it, or back to its start.
        /// In force-correct mode only the named target takes it.
        /// </summary>
        protected void ItemDropped(object sender, PressEventArgs e)
        {
            var option = GetOptionFromSender(sender) as IDragAndDropOption;
            if (option == null)
            {
                return;
            }

            var target = GetCollidingTarget(option);
            if (target != null && InForceCorrectMode && target.ID != ForceCorrectTargetId)
            {
                target = null;
            }

            if (target == null)
            {
                var previousTarget = GetSelectedTarget(option);
                DeSelectTarget(option);
                DeSelectItem(option, previousTarget);
                return;
            }

            SelectTarget(option, target);
            if (!MultipleOptionsPerTarget)
            {
                DisableTarget(target, false);
            }

            if (!MoveItemToTarget(option, target))
            {
                OnAnswerSelectionChanged(UseCheckMark, false);
            }

            if (InForceCorrectMode && option.ID == ForceCorrectOptionId && target.ID == ForceCorrectTargetId)
            {
                EndForceCorrectMode(option);
            }
        }

        /// <summary>
        /// An option being dragged stops bouncing and counts as the last selected item.
        /// </summary>
        protected void InputSpriteOnPressMoved(object sender, PressEventArgs e)
        {
            var option = GetOptionFromSender(sender) as IDragAndDropOption;
            if (option == null)
            {
                return;
            }

            LastSelectedAssessmentItem = option;
            if (option.MoveTimer != null)
            {
                option.StopMovement();
            }
        }

        /// <summary>
        /// An option arrived on its target: without a check mark it is scored, with one the
        /// selection is reported.
        /// </summary>
        protected void InputSpriteOnMoveToTarget(object sender, EventArgs e)
        {
            var option = GetOptionFromSender(sender) as IDragAndDropOption;
            var sprite = sender as ISprite;
            if (sprite != null)
            {
                sprite.MoveCompleted -= InputSpriteOnMoveToTarget;
            }

            if (option == null)
            {
                return;
            }

            if (UseCheckMark)
            {
                OnAnswerSelectionChanged(true, false);
            }
            else
            {
                SubmitOneOption(option);
            }
        }

        #endregion

        #region Audio

        protected void PlayTargetAudio(object sender, PressEventArgs e)
        {
            var item = sender as IAssessmentItem ?? GetTargetFromSender(sender);
            if (item != null)
            {
                PlayItemAudio(item, false);
            }
        }

        protected void PlayOptionAudio(object sender, PressEventArgs e)
        {
            var item = sender as IAssessmentItem ?? GetOptionFromSender(sender);
            if (item != null)
            {
                PlayItemAudio(item, true);
            }
        }

        /// <summary>
        /// Plays the item's audio followed by its additional audio named in
        /// AdditionalAudioOnOptionClick or AdditionalAudioOnTargetClick.
        /// </summary>
        public void PlayItemAudio(IAssessmentItem item, bool isOption)
        {
            var sequence = new AudioSequence(item.Audio);
            var additional = isOption ? AdditionalAudioOnOptionClick : AdditionalAudioOnTargetClick;
            if (item.AdditionalAudio != null && additional != null)
            {
                foreach (var name in additional)
                {
                    IAudio audio;
                    if (item.AdditionalAudio.TryGetValue(name, out audio) && audio != null)
                    {
                        sequence.Audios.Add(audio);
                    }
                }
            }

            if (sequence.Audios.Count > 0)
            {
                AudioManager.Play(sequence);
            }
        }

        #endregion

        #region Check mark

        private void CheckMarkOnPressed(object sender, PressEventArgs e)
        {
            DisableCheckMark();
            SubmitAnswer();
        }

        public void EnableCheckMark()
        {
            if (CheckMarkButtonSprite != null)
            {
                CheckMarkButtonSprite.Ungray();
                CheckMarkButtonSprite.Enable();
            }
        }

        public void DisableCheckMark()
        {
            if (CheckMarkButtonSprite != null)
            {
                CheckMarkButtonSprite.Disable();
                CheckMarkButtonSprite.Gray();
            }
        }

        public void HighlightCheckmark()
        {
            if (CheckMarkButtonSprite != null)
            {
                CheckMarkButtonSprite.Highlight();
            }
        }

        public void UnhighlightCheckmark()
        {
            if (CheckMarkButtonSprite != null)
            {
                CheckMarkButtonSprite.Unhighlight();
            }
        }

        public void StartFlashingCheckMark()
        {
            if (CheckMarkButtonSprite != null)
            {
                CheckMarkButtonSprite.StartFlashing();
            }
        }

        public void StopFlashingCheckMark()
        {
            if (CheckMarkButtonSprite != null)
            {
                CheckMarkButtonSprite.StopFlashing();
            }
        }

        #endregion

        #region Answers, targets and the question

        /// <summary>
        /// An option by string id, else by index; with useLastSelectedAnswer the item last picked,
        /// when there is one.
        /// </summary>
        public IAssessmentItem GetAnswer(string stringId, int id, bool useLastSelectedAnswer)
        {
            if (useLastSelectedAnswer && LastSelectedAssessmentItem != null)
            {
                return LastSelectedAssessmentItem;
            }

            return stringId != null ? GetOptionFromStringId(stringId) : GetOptionFromIntId(id);
        }

        public IAssessmentItem GetTarget(string targetId, int id = -1)
        {
            return targetId != null ? GetTargetFromStringId(targetId) : GetTargetFromIntId(id);
        }

        public void ShowAnswer(string stringId, int id)
        {
            WithAnswer(stringId, id, a => a.Visible = true);
        }

        public void HideAnswer(string stringId, int id)
        {
            WithAnswer(stringId, id, a => a.Visible = false);
        }

        public void EnableAnswer(string stringId, int id = -1)
        {
            WithAnswer(stringId, id, a => a.Enable());
        }

        public void DisableAnswer(string stringId, int id = -1)
        {
            WithAnswer(stringId, id, a => a.Disable());
        }

        public void HighlightAnswer(string stringId, int id, float glow = -1)
        {
            WithAnswer(stringId, id, a => a.Highlight(glow));
        }

        public void UnhighlightAnswer(string stringId, int id)
        {
            WithAnswer(stringId, id, a => a.Unhighlight());
        }

        public void StartFlashingAnswer(string stringId, int id)
        {
            WithAnswer(stringId, id, a => a.StartFlashing());
        }

        public void StopFlashingAnswer(string stringId, int id)
        {
            WithAnswer(stringId, id, a => a.StopFlashing());
        }

        public void GrayAnswer(string stringId, int id = -1)
        {
            WithAnswer(stringId, id, a => a.Gray());
        }

        public void UngrayAnswer(string stringId, int id)
        {
            WithAnswer(stringId, id, a => a.Ungray());
        }

        public IAudio GetAnswerAudio(string stringId, int id)
        {
            var answer = GetAnswer(stringId, id, false);
            return answer == null ? null : answer.Audio;
        }

        public void DisableTarget(string targetId, bool gray)
        {
            var target = GetTargetFromStringId(targetId);
            var dragTarget = target as IDragAndDropTarget;
            if (dragTarget != null)
            {
                DisableTarget(dragTarget, gray);
            }
            else if (target != null)
            {
                target.Disable();
                if (gray)
                {
                    target.Gray();
                }
            }
        }

        public void EnableTarget(string targetId, bool ungray)
        {
            var target = GetTargetFromStringId(targetId);
            if (target != null)
            {
                target.Enable();
                if (ungray)
                {
                    target.Ungray();
                }
            }
        }

        public void HighlightTarget(string targetId)
        {
            var target = GetTargetFromStringId(targetId);
            if (target != null)
            {
                target.Highlight();
            }
        }

        public void UnhighlightTarget(string targetId)
        {
            var target = GetTargetFromStringId(targetId);
            if (target != null)
            {
                target.Unhighlight();
            }
        }

        /// <summary>
        /// Selects an option in code, as a press would.
        /// </summary>
        public virtual WaitEvent SelectAnswer(string targetID, string answerID)
        {
            var option = GetOptionFromStringId(answerID);
            var answer = option as IAnswer;
            if (answer != null && !answer.IsSelected)
            {
                answer.Highlight();
                answer.Select();
            }

            if (option != null)
            {
                LastSelectedAssessmentItem = option;
            }

            OnAnswerSelectionChanged(UseCheckMark, !UseCheckMark && AllOptionsAnswered());
            return null;
        }

        public virtual void ShowQuestion()
        {
        }

        public virtual void HideQuestion()
        {
        }

        public virtual void HighlightQuestion()
        {
        }

        public virtual void UnhighlightQuestion()
        {
        }

        public virtual IAudio GetQuestionAudio()
        {
            return null;
        }

        public virtual void StartBounceOptions()
        {
        }

        public virtual void EndBounceOptions()
        {
        }

        /// <summary>
        /// Moves every option back to its start over the given time.
        /// </summary>
        public WaitEvent LayoutOptions(int milliseconds)
        {
            var moves = new List<WaitEvent>();
            foreach (var option in GetAllAnswers())
            {
                var dragOption = option as IDragAndDropOption;
                if (dragOption != null)
                {
                    moves.Add(dragOption.InputSprite.MoveTo(dragOption.StartLocation, milliseconds));
                }
                else
                {
                    option.Location = option.StartLocation;
                }
            }

            return new ConsolidatedWaitEvent(moves);
        }

        /// <summary>
        /// Lets the student answer again: every unfinished option and target is enabled.
        /// </summary>
        public void Enable()
        {
            foreach (var item in GetAllAnswers().Concat(GetAllTargets()))
            {
                item.Enable();
            }
        }

        /// <summary>
        /// Stops all input: every item and the check mark are disabled.
        /// </summary>
        public void EndComponent()
        {
            foreach (var item in GetAllAnswers(null, true).Concat(GetAllTargets(true)))
            {
                item.Disable();
            }
            DisableCheckMark();
        }

        private void WithAnswer(string stringId, int id, Action<IAssessmentItem> action)
        {
            var answer = GetAnswer(stringId, id, false);
            if (answer != null)
            {
                action(answer);
            }
        }

        #endregion

        #region Modes

        /// <summary>
        /// The subclass has named the pair and enabled only it; this reports the mode.
        /// </summary>
        public virtual void BeginForceCorrectMode(bool useLastSelectedAnswer = false)
        {
            InForceCorrectMode = true;
            _beginForceCorrect.RaiseEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Leaves force-correct mode, puts the item on its target when the subclass asks for that,
        /// enables the rest again and reports EndForceCorrect.
        /// </summary>
        public void EndForceCorrectMode(IAssessmentItem item = null)
        {
            EndForceCorrectMode(item, false);
        }

        /// <summary>
        /// As above; finishComponent tells the listeners that the answer which ends the mode
        /// finishes the component too (the last ball of Sort Court put in its basket).
        /// </summary>
        private void EndForceCorrectMode(IAssessmentItem item, bool finishComponent)
        {
            var option = item as IDragAndDropOption;
            if (option != null && option.TargetID != null && option.SelectedTargetID != option.TargetID && ShouldAutoPlaceOptionsOnTargets())
            {
                var target = GetTargetFromStringId(option.TargetID) as IDragAndDropTarget;
                if (target != null)
                {
                    SelectTarget(option, target);
                    MoveItemToTarget(option, target);
                }
            }

            InForceCorrectMode = false;
            ForceCorrectTargetId = null;
            ForceCorrectOptionId = null;
            Enable();

            var items = item == null ? new List<IAssessmentItem>() : new List<IAssessmentItem> { item };
            _endForceCorrect.RaiseEvent(this, new AssessmentAnswerSubmittedEventArgs
            {
                CorrectItems = items,
                CorrectSkills = new List<string>(),
                IncorrectAttempts = IncorrectAttempts,
                FinishComponent = finishComponent
            });
            if (EachOptionAsQuestion)
            {
                IncorrectAttempts = 0;
            }
        }

        /// <summary>
        /// Until EndClickToListenMode, a press on a target (or, with targets false, an option)
        /// plays its audio.
        /// </summary>
        public void BeginClickToListenMode(bool targets = false)
        {
            EndClickToListenItems();
            _clickToListenTargets = targets;
            _clickToListenItems = targets ? GetAllTargets() : GetAllAnswers();
            foreach (var item in _clickToListenItems)
            {
                item.PressBegan += ClickToListenItemPressed;
            }
        }

        public void EndClickToListenMode(bool targets = false)
        {
            EndClickToListenItems();
            _clickToListenModeEnded.RaiseEvent(this, EventArgs.Empty);
        }

        private void ClickToListenItemPressed(object sender, PressEventArgs e)
        {
            var item = sender as IAssessmentItem;
            if (item != null)
            {
                PlayItemAudio(item, !_clickToListenTargets);
            }
        }

        private void EndClickToListenItems()
        {
            foreach (var item in _clickToListenItems)
            {
                item.PressBegan -= ClickToListenItemPressed;
            }
            _clickToListenItems.Clear();
        }

        #endregion

        #region Downloading and layout

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public LayoutWaitEvent LayoutFinished()
        {
            return new LayoutWaitEvent(this);
        }

        public override void Dispose()
        {
            Disposing = true;
            EndClickToListenItems();

            if (CheckMarkButtonSprite != null)
            {
                CheckMarkButtonSprite.Pressed -= CheckMarkOnPressed;
                CheckMarkButtonSprite.Dispose();
            }

            if (!Container.IsDisposed)
            {
                Container.Dispose();
            }

            base.Dispose();
        }

        #endregion
    }
}
