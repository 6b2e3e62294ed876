/*
 * Builds an ordering question in which the learner drags answer texts into sequence, and the given
 * answers sequence is the right order. Each answer is paired with its position in answers, the
 * drag component is laid out, the container is sized to it, and then the texts are shuffled. Any
 * press on the component marks the question attempted, which is what IsAnswered reports.
 * ForceCorrectAnswers and PrepareForNextAttempt clear that flag for the next try.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.ReadingAce.QuestionManagers
{
	internal sealed class RAQ_Ordering : ReadingAceQuestion
	{
		private readonly IDragToOrder _subComponent = null;
		private int _answerCount = 0;
		/// <summary>
		/// Set by any press on the drag component, whether or not the order changed.
		/// </summary>
		private bool _attempted = false;

		public RAQ_Ordering(IMediaSet mediaSet, IFactory componentFactory, IDragToOrderFactory dragFactory, string question, IEnumerable<string> answers, IAudioManager audioManager = null) : base(mediaSet, componentFactory, audioManager)
		{
			Question = componentFactory.TextFactory.Create(question, ContainerSprite);
			Question.FontFamily = FontFamily.Arial;
			Question.FontSize = 20;
			Question.Location = new Point(0, 0);
			Question.Width = 285;
			_answerCount = 0;
			// The increment inside the lambda numbers the answers 0, 1, 2 … in the given order and
			// leaves _answerCount equal to their count. ToList forces this now, before
			// CorrectAnswers or GetScoring read _answerCount.
			var list = answers.Select(s => new StringOrderPair(s, _answerCount++)).ToList();
			_subComponent = dragFactory.CreateWithMediaset(mediaSet, CORRECT_MARK, INCORRECT_MARK, list, new Point(0, Question.Height + 10), 315, 20, FontFamily.Arial);
			_subComponent.ChangeParentTo(ContainerSprite);
			_subComponent.TextBackgroundColor = Colors.LightGray;
			_subComponent.Enable();
			_subComponent.PressBegan += OnAnswerMoves;
			// The layout runs before the container height is taken from it and before the shuffle.
			_subComponent.Layout();
			ContainerSprite.Height = _subComponent.Location.Y + _subComponent.Height;
			_subComponent.Shuffle();
			Question.SetHighlightColor(TEXT_HIGHLIGHT_COLOR);
		}

		public override List<ISprite> AllAnswers
		{
			// Sorting by CorrectIndex puts at position i the answer that was i-th in answers,
			// wherever it now sits. This list is identical to CorrectMarks.
			get { return _subComponent.TextList().OrderBy(x => x.CorrectIndex).Select(x => (ISprite)x.CorrectMarkGraphic).ToList(); }
		}
		public override List<int> CorrectAnswers
		{
			// The right order is 0 to n−1, matching the numbers assigned in the constructor.
			get { return Enumerable.Range(0, _answerCount).ToList(); }
		}

		public override List<int> ResponseAnswers
		{
			get { return _subComponent.ReportCurrentOrder(); }
		}

		public override List<ISprite> CorrectMarks
		{
			get
			{
				return _subComponent.TextList().OrderBy(x => x.CorrectIndex).Select(x => (ISprite)x.CorrectMarkGraphic).ToList();
			}
		}
		public override List<ISprite> IncorrectMarks
		{
			get
			{
				return _subComponent.TextList().OrderBy(x => x.CorrectIndex).Select(x => (ISprite)x.IncorrectMarkGraphic).ToList();
			}
		}

		public override bool IsAnswered()
		{
			return _attempted;
		}
		/// <summary>
		/// Ordering questions report false for both partial-selection checks.
		/// </summary>
		public override bool HasAllAnswersSelected()
		{
			return false;
		}
		public override bool HasOnlyButNotEnoughCorrect()
		{
			return false;
		}
		public override bool IsResponseCorrect()
		{
			// The same check as GradeAndReport, but with both flags false.
			return _subComponent.CheckAnswers(false, false);
		}

		public override bool GradeAndReport()
		{
			var result = _subComponent.CheckAnswers(true, true);
			Finished = result;
			return result;
		}

		public override short[] GetScoring()
		{

			var numCorrect = 0;
			// The maximum is the number of answer pairs, n(n−1)/2, which is 6 for 4 answers.
			// Example: a reported order of 1,0,2,3 has every pair ascending except (1,0), giving
			// {5, 6}.
			var maxCorrect = (_answerCount * (_answerCount - 1)) / 2;
			for (var i = 0; i < ResponseAnswers.Count; i++)
			{
				for (var j = i + 1; j < ResponseAnswers.Count; j++)
				{
					// Counts pairs where the earlier slot holds the smaller reported value; a fully
					// correct order is expected to score the maximum, so the values from
					// ReportCurrentOrder run in ascending order when right.
					if (ResponseAnswers[i] < ResponseAnswers[j])
					{
						numCorrect++;
					}
				}
			}
			return new[] { (short)numCorrect, (short)maxCorrect };
		}

		public override void ForceCorrectAnswers()
		{
			// Shows order feedback with false passed, and clears the attempt flag so a new press
			// is needed.
			_subComponent.ShowOrderFeedback(false);
			_attempted = false;
		}

		public override void ShowCorrectAnswers()
		{
			// Feedback is hidden without reshuffling, and the texts are then moved into the right
			// order and graded. Finished is set regardless of the learner's order.
			ResetSelections(false);
			_subComponent.MoveAllToCorrectOrder();
			_subComponent.CheckAnswers(true, true);
			Finished = true;
		}

		public override void PrepareForNextAttempt()
		{
			// Hides only incorrect feedback, unlike ResetSelections, which hides all feedback and
			// reshuffles.
			_subComponent.HideIncorrectFeedback();
			_attempted = false;
		}

		public override void ResetSelections()
		{
			ResetSelections(true);
		}

		/// <summary>
		/// shuffle is false only from ShowCorrectAnswers, which reorders the texts itself.
		/// </summary>
		private void ResetSelections(bool shuffle)
		{
			_subComponent.HideFeedback();
			if (shuffle)
			{
				_subComponent.Shuffle();
			}
		}

		public override ReadingAceQuestionType GetQuestionType()
		{
			return ReadingAceQuestionType.Ordering;
		}
		protected override IEnumerable<string> GetHintAudio()
		{
			return HINT_ORDERING;
		}

		public override void Dispose()
		{
			// Unhooks the press handler the constructor attached.
			_subComponent.PressBegan -= OnAnswerMoves;
			base.Dispose();
		}

		public override WaitEvent[] Download()
		{
			var events = base.Download().ToList();
			events.Add(_subComponent.Download());
			return events.ToArray();
		}

		public override void Layout()
		{
			_subComponent.Layout();
			base.Layout();
		}

		private void OnAnswerMoves(object sender, EventArgs e)
		{
			_attempted = true;
		}
	}
}
