/*
 * Builds a multiple-choice assessment from supplied data: one question item and a list of answer
 * items, laid out either stacked vertically or in configured rectangles, optionally inside a
 * resizable box. The constructor starts two media-set lookups. Each Update call then moves through
 * a lock-guarded sequence of flag stages: wait for the media, create the items, wait for downloads
 * and item layout, lay out, build and wait for the box, then show the container and raise the
 * downloaded event once. Pressing an answer toggles its selection and, unless multiple correct
 * answers are allowed, clears the others. SubmitAnswer compares selections with correct flags and
 * raises either a finished or an incorrect-answer event carrying skill lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Framework.Components.Implementation.CommonData;
using SelvoVel;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.Extensions;
using QuaviTix.Tasks;
using ValneRex.Components;
using ValneRex.Components.CommonData;
using ValneRex.Components.MultipleChoiceComponent;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using UnityEngine;
using Answer = Assets.Source.Framework.Components.Implementation.CommonData.Answer;
using Rect = QuaviTix.Rect;

namespace Assets.Source.Framework.Components.Implementation.MultipleChoiceComponent
{
	public class MultipleChoiceComponent : AssessmentComponent, IMultipleChoiceComponent
	{
		private const int YMargin = 5;
		/// <summary>
		/// Offset of the items container inside the resizable box, and added on each side when
		/// sizing that box.
		/// </summary>
		private const int Padding = 10;
		/// <summary>
		/// Serialises the stage transitions inside Update.
		/// </summary>
		private readonly object _lockObject = new object();
		private readonly IMultipleChoiceComponentData _multipleChoiceComponentData;
		private readonly ILogger _logger;
		private readonly IMultipleChoiceItemFactory _multipleChoiceItemFactory;
		private readonly IResizableBoxFactory _resizableBoxFactory;
		private readonly IMediaSetFactory _mediaSetFactory;
		private readonly IRandomFactory _randomFactory;
		private readonly IQuestionData _questionData;
		private readonly IList<IAnswerData> _answerDatas;
		private readonly List<IAnswer> _answers = new List<IAnswer>();
		private IResizableBox _resizableBox;
		private readonly ISprite _assessmentItemsContainer;

		private IQuestion _question;
	
		/// <summary>
		/// Ensures the downloaded event is raised at most once.
		/// </summary>
		private bool _downloadSignaled;
		private bool _isAssessmentItemsLayoutNeeded;
		private bool _isLayoutCompleted;
		/// <summary>
		/// Stage flags for Update; each is set by the stage before it and cleared when its own work
		/// is done.
		/// </summary>
		private bool _downloadingMediaSets;
		private bool _downloadingComponentMedia;
		private bool _creatingResizableBox;
		private bool _creatingAssessmentItems;

		private readonly bool _shouldShuffle;
		private readonly bool _surroundWithBox;
		private readonly bool _layoutInRectangle;
		private readonly bool _allowMultipleCorrect;
		private bool _scoreAgainstOptionSkills;
		private readonly SelectorButtonType _selectorButtonType;

		/// <summary>
		/// Every lookup started by LoadMediaSets is collected here; _mediaSetWaitEvents holds the
		/// array snapshot that Update and IsDownloaded poll.
		/// </summary>
		private readonly List<TaskWaitEvent<IMediaSet>> _mediaSetTaskWaitEvents = new List<TaskWaitEvent<IMediaSet>>();
		private readonly List<DownloadWaitEvent> _downloadWaitEvents = new List<DownloadWaitEvent>();
		private TaskWaitEvent<IMediaSet>[] _mediaSetWaitEvents;

		public MultipleChoiceComponent(GameObjectBase gameObject, ILogger logger, IMediaSet mediaSet, IAudioManager audioManager,
			IMultipleChoiceItemFactory multipleChoiceItemFactory, IResizableBoxFactory resizableBoxFactory,
			IAudioFactory audioFactory, IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, IAnimationFactory animationFactory,
			ITextFactory textFactory, IMediaSetFactory mediaSetFactory, IButtonFactory buttonFactory, IRandomFactory randomFactory, 
			IMultipleChoiceComponentData multipleChoiceComponentData, IQuestionData questionData, string skillName, 
			IList<IAnswerData> answerDatas, ISprite parent = null)
			: base(gameObject, mediaSet, audioManager, multipleChoiceComponentData, rectangleFactory, buttonFactory, randomFactory, skillName, parent)
		{
			if (gameObject == null)
				throw new ArgumentNullException("gameObject");
			if (logger == null)
				throw new ArgumentNullException("logger");
			if (mediaSet == null)
				throw new ArgumentNullException("mediaSet");
			if (audioFactory == null)
				throw new ArgumentNullException("audioFactory");
			if (rectangleFactory == null)
				throw new ArgumentNullException("rectangleFactory");
			if (graphicFactory == null)
				throw new ArgumentNullException("graphicFactory");
			if (animationFactory == null)
				throw new ArgumentNullException("animationFactory");
			if (textFactory == null)
				throw new ArgumentNullException("textFactory");
			if (mediaSetFactory == null)
				throw new ArgumentNullException("mediaSetFactory");
			if (buttonFactory == null)
				throw new ArgumentNullException("buttonFactory");
			if (questionData == null)
				throw new ArgumentNullException("questionData");
			if (answerDatas == null)
				throw new ArgumentNullException("answerDatas");
			// Both formattings are required because CreateQuestion and CreateAnswers hand them to
			// the item factory.
			if (multipleChoiceComponentData.QuestionTextFormatting == null)
				throw new ArgumentNullException("questionTextFormattingData");
			if (multipleChoiceComponentData.AnswerTextFormatting == null)
				throw new ArgumentNullException("answerTextFormattingData");
			
			_logger = logger;
			// Because MediaSet starts non-null here, UpdateMediaSet merges the looked-up records
			// into this set rather than replacing it.
			MediaSet = mediaSet;
			_multipleChoiceItemFactory = multipleChoiceItemFactory;
			_resizableBoxFactory = resizableBoxFactory;
			_mediaSetFactory = mediaSetFactory;
			_randomFactory = randomFactory;
			_questionData = questionData;
			_answerDatas = answerDatas;

			_multipleChoiceComponentData = multipleChoiceComponentData;

			// Options are copied once; later changes to the options object do not affect the
			// shuffle, box, rectangle or selection behaviour.
			IMultipleChoiceComponentOptionsData options = multipleChoiceComponentData.ComponentOptionsData as IMultipleChoiceComponentOptionsData;
			_shouldShuffle = options.ShuffleAnswers;
			_surroundWithBox = options.SurroundWithBox;
			_layoutInRectangle = options.LayoutInRectangle;
			_selectorButtonType = options.SelectorButtonType;
			_allowMultipleCorrect = options.AllowMultipleCorrect;
			_scoreAgainstOptionSkills = options.ScoreAgainstOptionSkills;

			// The items container is a child of Container; with a box, Padding 10 puts it at
			// (10,10) so the items sit inside the box border.
			_assessmentItemsContainer = rectangleFactory.Create(Container);
			_assessmentItemsContainer.Location = _surroundWithBox ? new Point(Padding, Padding) : Point.Origin;

			// Kept hidden until Update finishes every layout stage.
			Container.Visible = false;
			_isAssessmentItemsLayoutNeeded = true;
		
			// Items are not created here; Update creates them only after these lookups finish.
			DownloadMediaSets();
			DisableCheckMark();
		}

		#region IVisualComponent functions

		public override double Width
		{
			get { return Container.Width; }
		}

		public override double Height
		{
			get { return Container.Height; }
		}

		public IQuestion Question
		{
			get { return _question; }
		}

		public List<IAnswer> Answers
		{
			get { return _answers; }
		}

		public ISprite AssessmentItemsContainer
		{
			get { return _assessmentItemsContainer; }
		}
		#endregion

		public IRectangleSprite TestQuestionContainer
		{
			get { return Question.Container; }
		}

		/// <summary>
		/// Builds a new list on each call.
		/// </summary>
		public IList<IRectangleSprite> TestAnswerContainers
		{
			get { return Answers.Select(answer => answer.Container).ToList(); }
		}

		public IQuestion TestQuestion
		{
			get { return Question; }
		}

		public List<IAnswer> TestAnswers
		{
			get { return Answers; }
		}

		/// <summary>
		/// Simulates pressing the answer at index i in the current, possibly shuffled, order; i
		/// outside Answers throws.
		/// </summary>
		public void PressAnswer(int i)
		{
			AnswerOnPressed(TestAnswers[i], new PressEventArgs());
		}

		private void DownloadMediaSets()
		{
			_downloadingMediaSets = true;

			_mediaSetWaitEvents = LoadMediaSets();
		}

		/// <summary>
		/// The continuation runs synchronously when the lookup completes, merges the result into
		/// MediaSet and passes it on, so a finished wait event means the records are already
		/// merged.
		/// </summary>
		private TaskWaitEvent<IMediaSet> LoadMediaByMediaSetName(string mediaSetName, int dataset = 1)
		{
			Task<IMediaSet> mediaByMediaSetNameTask = _mediaSetFactory.LookupMedia(mediaSetName, dataset, false);

			var mergeTask = mediaByMediaSetNameTask.ContinueWith(t => { UpdateMediaSet(t.Result); return t.Result; }, TaskContinuationOptions.ExecuteSynchronously);
			
			return new TaskWaitEvent<IMediaSet>(mergeTask);
		}

		/// <summary>
		/// Requests two fixed media sets, both with dataset 1.
		/// </summary>
		private TaskWaitEvent<IMediaSet>[] LoadMediaSets()
		{
			_mediaSetTaskWaitEvents.Add(LoadMediaByMediaSetName("Component_MultipleChoice", 1));
			_mediaSetTaskWaitEvents.Add(LoadMediaByMediaSetName("Component_SelectableTable", 1));

			return _mediaSetTaskWaitEvents.ToArray();
		}

		/// <summary>
		/// The first result becomes MediaSet only if none is set yet; otherwise its records are
		/// appended.
		/// </summary>
		private void UpdateMediaSet(IMediaSet mediaSet)
		{
			if (MediaSet == null)
			{
				MediaSet = mediaSet;
			}
			else
			{
				MediaSet.AddMediaRecords(mediaSet.GetMediaRecords());
			}
		}

		/// <summary>
		/// The question is created hidden under the items container; Layout makes it visible.
		/// </summary>
		private void CreateQuestion()
		{
			_question = _multipleChoiceItemFactory.Create(_questionData, _multipleChoiceComponentData.QuestionTextFormatting, 
				_multipleChoiceComponentData.QuestionAdditionalTextFormatting, _assessmentItemsContainer);

			_question.Visible = false;
			if(PlayTargetAudioOnClick)
				_question.PressBegan += PlayTargetAudio;
		}

		private void CreateAnswers()
		{
			// Requires at least one correct and one incorrect answer. An empty list makes both
			// checks true and throws the all-correct error.
			var allCorrect = _answerDatas.All(x => x.IsCorrect);
			var allIncorrect = _answerDatas.All(x => !x.IsCorrect);

			if (allCorrect)
				throw new ArgumentException("All answers are set to be correct");
			if (allIncorrect)
				throw new ArgumentException("All answers are set to be incorrect");

			// Answers keep the data order until Layout shuffles them; each starts hidden and is
			// wired to AnswerOnPressed.
			foreach (IAnswerData answerData in _answerDatas)
			{
				IAnswer answer = _multipleChoiceItemFactory.Create(answerData, 
					_multipleChoiceComponentData.AnswerTextFormatting, 
					_multipleChoiceComponentData.AnswerAdditionalTextFormatting,
					_assessmentItemsContainer, _selectorButtonType);

				answer.Pressed += AnswerOnPressed;
				if(PlayOptionAudioOnClick)
					answer.PressBegan += PlayOptionAudio;
				answer.Visible = false;
				_answers.Add(answer);
			}
		}

		/// <summary>
		/// Toggles the pressed answer. Then it reports the change, passing whether a check mark is
		/// used and, when none is used, whether enough answers are now selected.
		/// </summary>
		protected void AnswerOnPressed(object sender, PressEventArgs pressEventArgs)
		{
			// Only the concrete Answer type is handled; any other sender is ignored.
			Answer pushedAnswer = sender as Answer;

			if (pushedAnswer == null)
				return;

			if (pushedAnswer.IsSelected)
			{
				pushedAnswer.Unhighlight();
				pushedAnswer.Unselect();
			}
			else
			{
				pushedAnswer.Highlight(-1f);
				pushedAnswer.Select();
				LastSelectedAssessmentItem = pushedAnswer;
			}

			// In single-select mode, pressing one answer clears highlight and selection on every
			// other answer.
			if (!_allowMultipleCorrect)
			{
				foreach (IAnswer answer in Answers)
				{
					if (answer != pushedAnswer)
					{
						answer.Unhighlight();
						answer.Unselect();
					}
				}
			}

			OnAnswerSelectionChanged(UseCheckMark, !UseCheckMark && AllOptionsAnswered());
		}

		/// <summary>
		/// Compares how many answers are selected with how many are correct, whether or not the
		/// selections are right. For example, with two correct answers, one selection gives false
		/// and any two give true.
		/// </summary>
		protected override bool AllOptionsAnswered()
		{
			return _answers.Count(a => a.IsSelected) >= _answers.Count(a => a.IsCorrect);
		}

		/// <summary>
		/// Skips force-correct mode when every correct answer is already selected. Otherwise it
		/// enables correct answers and disables and unhighlights the rest. If no option id is set
		/// yet, it records the first correct answer in the current order, and targets the question.
		/// </summary>
		public override void BeginForceCorrectMode(bool useLastSelectedAnswer = false)
		{
			if (_answers.Where(a => a.IsCorrect).All(a => a.IsSelected))
			{
				EndForceCorrectMode();
				// no need to go to force correct mode, it's already selected.
				return;
			}
			foreach (IAnswer answer in _answers)
			{
				if (answer.IsCorrect)
				{
					answer.Enable();
					if (ForceCorrectOptionId == null)
					{
						ForceCorrectOptionId = answer.ID;
					}
				}
				else
				{
					answer.Disable();
					answer.Unhighlight();
				}
			}
			ForceCorrectTargetId = Question.ID;
			base.BeginForceCorrectMode(useLastSelectedAnswer);
		}

		/// <summary>
		/// Each call advances as many stages as are ready; every early return leaves the remaining
		/// stages for a later call.
		/// </summary>
		protected override void Update()
		{
			if (Disposing || IsLayoutCompleted)
				return;

			base.Update();

			lock (_lockObject)
			{
				if (_downloadingMediaSets)
				{
					// Waits until both media lookups have finished.
					if (_mediaSetWaitEvents != null && _mediaSetWaitEvents.Any(mediaWaitEvent => !mediaWaitEvent.IsFinished))
						return;

					_downloadingMediaSets = false;
					_creatingAssessmentItems = true;
				}

				// Runs once, because its flag is cleared straight away.
				if (_creatingAssessmentItems)
				{
					CreateQuestion();
					CreateAnswers();

					_creatingAssessmentItems = false;
					_downloadingComponentMedia = true;
					_isAssessmentItemsLayoutNeeded = true;
				}

				if (_downloadingComponentMedia)
				{
					if (_downloadWaitEvents != null && _downloadWaitEvents.Any(downloadWaitEvent => !downloadWaitEvent.IsDownloaded))
						return;

					_downloadingComponentMedia = false;
				}

				// IsDownloaded also checks the created items, the box and the check mark, so this
				// waits for their sprites.
				if (!IsDownloaded)
					return;

				// Item sizes are read by Layout, so the question and every answer must finish
				// their own layout first.
				if (!IsAssessmentItemsLayoutCompleted)
					return;

				// Layout clears _isAssessmentItemsLayoutNeeded, so this runs once. Without a box,
				// the component counts as laid out here; with a box, completion waits for the box
				// stage.
				if (_isAssessmentItemsLayoutNeeded)
				{
					Layout();
					_isLayoutCompleted = true;

					if (_surroundWithBox)
					{
						_creatingResizableBox = true;
						_isLayoutCompleted = false;
					}
				}

				if (_creatingResizableBox)
				{
					if (_surroundWithBox)
					{
						// The box wraps the items plus padding on both sides; for example, items
						// 200 by 150 give a box 220 by 170.
						_resizableBox = _resizableBoxFactory.Create(Point.Origin,
							_assessmentItemsContainer.Width + 2 * Padding, _assessmentItemsContainer.Height + 2 * Padding, Container);
					}

					_creatingResizableBox = false;
				}

				// Waits for the box's own layout before sizing Container from it.
				if (_resizableBox != null)
				{
					if (!_resizableBox.IsLayoutCompleted)
						return;

					LayoutUsingResizableBox();
					_isLayoutCompleted = true;
				}

				// Layout hid Container, so it becomes visible here only after all stages have
				// passed.
				Container.Visible = true;

				if (!_downloadSignaled && _downloaded != null && IsDownloaded)
				{
					_downloadSignaled = true;
					_downloaded.RaiseEvent(this, new EventArgs());
				}
			}
		}
		
		/// <summary>
		/// Places the question, then the answers, and sizes the items container and Container from
		/// the result. It throws if sprites are not downloaded.
		/// </summary>
		protected override void Layout()
		{
			if (!IsDownloaded)
				throw new InvalidOperationException("Cannot call Layout if the sprites for the MultipleChoiceComponent are not downloaded first");

            // Cleared first so Update does not run Layout again.
            _isAssessmentItemsLayoutNeeded = false;

            double maxWidth = _question.Width;
            double yPos;

            double currentHeight = _question.Height;

            if (_multipleChoiceComponentData.ComponentOptionsData.LayoutInRectangle)
            {
                Rect targetsRect = _multipleChoiceComponentData.ComponentOptionsData.TargetsRect;

                // A default Rect means no target rectangle is configured, so the question goes to
                // the origin.
                if (!targetsRect.Equals(default(Rect)))
                {
                    AssessmentItem.LayoutAssessmentItemsInRect(new List<IAssessmentItem>{_question}, 
                        _multipleChoiceComponentData.ComponentOptionsData.TargetsRect,
                        _multipleChoiceComponentData.ComponentOptionsData.CenterItemsInRectangle, 0, 1, false);
                }
                else
                {
                    _question.Location = Point.Origin;
                }

                _question.Visible = true;
            }
            else
            {
                _question.Location = Point.Origin;
                _question.Visible = true;
            }

            // Answers start 5 units below the question; for example, a question 40 high puts the
            // first answer at y 45.
            yPos = _question.Height + 5;

            // Shuffling happens before positions are assigned, so indices used by SubmitAnswer,
            // GetOptionFromIntId and PressAnswer refer to the shuffled order.
            if (_shouldShuffle)
                _answers.Shuffle(_randomFactory);

			// Rectangle layout needs a non-zero configured Size; the containers then take that
			// Size instead of a measured one.
			if (_layoutInRectangle && _multipleChoiceComponentData.Size != Point.Origin)
			{
				maxWidth = _multipleChoiceComponentData.Size.X;
				currentHeight = _multipleChoiceComponentData.Size.Y;
				yPos = currentHeight + 5;

				List<IAssessmentItem> answerItems = _answers.Select(target => (IAssessmentItem)target).ToList();
				AssessmentItem.LayoutAssessmentItemsInRect(answerItems, _multipleChoiceComponentData.ComponentOptionsData.OptionsRect, 
					_multipleChoiceComponentData.ComponentOptionsData.CenterItemsInRectangle, 0,
					_multipleChoiceComponentData.ComponentOptionsData.MaxItemColumns, false);
				_answers.ForEach(answer => answer.Visible = true);
			}
			else
			{
	            // Stacks answers with 5-unit gaps and tracks the widest item. With a question 40
	            // high and answers 30 and 20 high, the answers go at y 45 and 80, yPos ends at
	            // 105, and the height is 100.
	            foreach (IAnswer answer in _answers)
	            {
	                maxWidth = Math.Max(maxWidth, answer.Width);
	                answer.Location = new Point(0, yPos);
	                yPos += answer.Height + 5;
	                answer.Visible = true;
	            }

	            currentHeight = yPos - 5;
			}

            _assessmentItemsContainer.Width = maxWidth;
            _assessmentItemsContainer.Height = currentHeight;

            Container.Width = maxWidth;
            Container.Height = currentHeight;

            // Container grows by 5 plus the button height. When CheckMarkLocation has a value, the
            // button is not repositioned here.
            if (UseCheckMark)
            {
                // display the check mark button under the text
                Container.Height += 5 + CheckMarkButtonSprite.Height;
				if (!_multipleChoiceComponentData.ComponentOptionsData.CheckMarkLocation.HasValue)
				{
					// Centres the button horizontally. For example, width 200 and button width 40
					// give x=80. In rectangle layout yPos is the configured height plus 5.
					CheckMarkButtonSprite.Location = new Point(Container.Width / 2 - CheckMarkButtonSprite.Width / 2, yPos + Padding);
				}
            }
			// Hidden again; Update shows Container after the remaining stages pass.
			Container.Visible = false;
		}

		/// <summary>
		/// Container takes the box's size, plus check-mark room, and the items container is handed
		/// to the box as its child.
		/// </summary>
		private void LayoutUsingResizableBox()
		{
			Container.Width = _resizableBox.Width;
			Container.Height = _resizableBox.Height;

			if (UseCheckMark)
			{
				// display the check mark button under the text
				Container.Height += 5+CheckMarkButtonSprite.Height;
			}

			_resizableBox.Child = _assessmentItemsContainer;
		}

		public override void Dispose()
		{
			// Set before disposal so any later Update call returns at once.
			Disposing = true;
			Container.Dispose();
			base.Dispose();
		}

		/// <summary>
		/// Starts false, so this stays false until the question exists; every other present part is
		/// then ANDed in.
		/// </summary>
		public override bool IsDownloaded
		{
			get
			{
				bool isDownloaded = false;
				
				if (_question != null)
					isDownloaded = _question.IsDownloaded;

				if (_answers.Count > 0)
					isDownloaded &= _answers.All(x => x.IsDownloaded);	
				
				if (_resizableBox != null)
					isDownloaded &= _resizableBox.IsDownloaded;

				if (_mediaSetWaitEvents != null)
					isDownloaded &= _mediaSetWaitEvents.All(mediaWaitEvent => mediaWaitEvent.IsFinished);

				if (_downloadWaitEvents.Count > 0)
					isDownloaded &= _downloadWaitEvents.All(downloadWaitEvent => downloadWaitEvent.IsFinished);

				if (UseCheckMark)
					isDownloaded &= CheckMarkButtonSprite.IsDownloaded;

				return isDownloaded;
			}
		}

		public override bool IsLayoutCompleted
		{
			// Requires both the base layout and this component's own stages to be complete.
			get { return base.IsLayoutCompleted && _isLayoutCompleted; }
		}

		private bool IsAssessmentItemsLayoutCompleted
		{
			// Dereferences _question, so this is only valid after Update has created the items.
			get { return _question.IsLayoutCompleted && _answers.All(x => x.IsLayoutCompleted); }
		}

		/// <summary>
		/// The result is correct only when every selected answer is correct and every correct
		/// answer is selected. For example, with A and C correct and A and B selected, it is
		/// incorrect, with A as the correct item and B as the incorrect one. Each selection is
		/// recorded with its index in the current order.
		/// </summary>
		protected override void SubmitAnswer(bool fireEvents = true)
		{
			bool isCorrect = true;
			List<SelectedAnswer> selectedAnswers = new List<SelectedAnswer>();
			List<IAssessmentItem> correctItemSkills = new List<IAssessmentItem>();
			List<IAssessmentItem> incorrectItemSkills = new List<IAssessmentItem>();
			for (int i = 0; i < Answers.Count; i++)
			{
				IAnswer answer = Answers[i];
				if (answer.IsSelected)
				{
					selectedAnswers.Add(new SelectedAnswer(answer, i));
					if (!answer.IsCorrect)
					{
						isCorrect = false;
						incorrectItemSkills.Add(answer);
						// With this option, a wrong selection is disabled, grayed and unselected,
						// so only correct choices remain for a retry.
						if (_multipleChoiceComponentData.ComponentOptionsData.GrayAndDisableOptionsOnIncorrect)
						{
							DisableAnswer(null, i);
							GrayAnswer(null, i);
							answer.Unselect();
						}
					}
					else
					{
						correctItemSkills.Add(answer);
					}
				}
				if (answer.IsCorrect && !answer.IsSelected)
				{
					isCorrect = false;
				}
			}

			if (fireEvents)
			{
				_answersSubmitted.RaiseEvent(this, new AnswersSelectedEventArgs(selectedAnswers));

				List<string> correctSkills = new List<string>();
				List<string> incorrectSkills = new List<string>();

				// Option skills score each selected answer by its own skill; otherwise the
				// component's single skill is counted as correct or incorrect as a whole.
				if (ScoreAgainstOptionSkills)
				{
					correctSkills.AddRange(correctItemSkills.Select(a => a.SkillName));
					incorrectSkills.AddRange(incorrectItemSkills.Select(a => a.SkillName));
				}
				else if (isCorrect)
				{
					correctSkills.Add(SkillName);
				}
				else
				{
					incorrectSkills.Add(SkillName);
				}

				if (isCorrect)
				{
					OnComponentFinished(new AssessmentAnswerSubmittedEventArgs { CorrectSkills = correctSkills, CorrectItems = correctItemSkills });
				}
				else
				{
					OnIncorrectAnswer(new AssessmentAnswerSubmittedEventArgs { CorrectSkills = correctSkills, CorrectItems = correctItemSkills, IncorrectSkills = incorrectSkills, IncorrectItems = incorrectItemSkills });
				}
			}
		}

		#region IAssessmentItemComponent implementation

		/// <summary>
		/// The question is null until Update creates it, hence the guards here and below.
		/// </summary>
		public override void ShowQuestion()
		{
			if (_question != null)
				_question.Visible = true;
		}

		public override void HideQuestion()
		{
			if (_question != null)
				_question.Visible = false;
		}

		public override void HighlightQuestion()
		{
			if (_question != null)
				_question.Highlight(0.3f);
		}

		public override void UnhighlightQuestion()
		{
			if (_question != null)
				_question.Unhighlight();
		}

		public override IAudio GetQuestionAudio()
		{
			// Not guarded; throws if called before the question exists.
			return _question.Audio;
		}

		protected override IAssessmentItem GetOptionFromStringId(string stringId)
		{
			// Returns null when no answer has that ID.
			return Answers.ToList().Find(a => a.ID == stringId);
		}

		protected override IAssessmentItem GetOptionFromIntId(int id)
		{
			// The id is an index into the current, possibly shuffled, order; out-of-range ids give
			// null.
			if (id < 0 || id >= _answers.Count)
				return null;

			return _answers[id];
		}

		protected override IAssessmentItem GetTargetFromIntId(int id)
		{
			// There is a single target, so any id maps to the question.
			return _question;
		}

	    protected override IAssessmentItem GetOptionFromSender(object sender)
	    {
	        ISprite answerContainer = sender as ISprite;
			// Finds the answer whose container equals the sender, or null.
			return answerContainer == null ? null : Answers.Find(d => d.Container.Equals(answerContainer));
	    }

    	protected override IAssessmentItem GetTargetFromSender(object sender)
    	{
    		ISprite questionContainer = sender as ISprite;
    		return questionContainer != null && _question.Container == questionContainer ? _question : null;
    	}

        public override List<IAssessmentItem> GetAllAnswers(string targetID = null, bool includeFinished = false)
        {
            // Any non-null targetID limits the list to correct answers, since the question is the
            // only target; finished answers are dropped unless includeFinished is set.
            return (from a in _answers
                    where (targetID == null || a.IsCorrect) && (includeFinished || !a.IsFinished)
                    select a).Cast<IAssessmentItem>().ToList();
        }

        public override List<IAssessmentItem> GetAllTargets(bool includeFinished = false)
        {
            // Returns the question, or an empty list when it is finished and finished items are
            // excluded.
            List<IAssessmentItem> targets = new List<IAssessmentItem>();

            if (includeFinished || !_question.IsFinished)
                targets.Add(_question);

            return targets;

        }

    	protected override IAssessmentItem GetTargetFromStringId(string stringId)
		{
			return _question;
		}

    	public override IAssessmentItem GetTargetFromLastSelected()
        {
            IAnswer answer = LastSelectedAssessmentItem as IAnswer;

            // Returns the question only when the last selected item is a correct answer.
            return answer != null && answer.IsCorrect ? Question : null;
        }
		#endregion IAssessmentItemComponent implementation
	}
}
