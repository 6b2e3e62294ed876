/*
 * Builds a question whose answers can be chosen in any number, and maps the base question's
 * grading, scoring and feedback calls onto a multiple-correct component that lists the answers.
 * The constructor creates the question text, the component and one hidden tinted rectangle per
 * answer. Layout then places each row and moves the matching rectangle behind it. Selection runs
 * through OnAnswerSelected, reached either from the component's own event or from a press on an
 * answer's text. Grading, forced-correct display and retry preparation all work by index into the
 * component's answer list, which shares its order with the rectangles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Manager;

namespace SelvoVel.ReadingAce.QuestionManagers
{
	internal class RAQ_MultipleCorrect : ReadingAceQuestion
	{
		/// <summary>
		/// Key of the single blank question entry handed to the component.
		/// </summary>
		private const string DICT_STRING = "Default";
		protected readonly IMultipleCorrect _subComponent = null;
		/// <summary>
		/// One rectangle per answer, filled in the component's answer order, so index i shadows
		/// answer i.
		/// </summary>
		private readonly List<IRectangleSprite> _fakeHighlights = null;

		/// <summary>
		/// The question text sits at the top; the answers, each a box and its text, are listed
		/// below it by the multiple-correct component in a random order, the ones in
		/// correctAnswers being right. Each answer has a tinted box behind it, shown by
		/// FakeHighlightBox.
		/// </summary>
		public RAQ_MultipleCorrect(IMediaSet mediaSet, IFactory componentFactory, IMultipleCorrectFactory multipleCorrectFactory, string question, IEnumerable<string> answers, IEnumerable<string> correctAnswers, IAudioManager audioManager = null)
			: base(mediaSet, componentFactory, audioManager)
		{
			// Set up question.
			Question = componentFactory.TextFactory.Create(question, ContainerSprite);
			Question.FontFamily = FontFamily.OpenSans;
			Question.FontSize = 20;
			Question.Location = new Point(0, 0);
			Question.Width = 285;

			// Set up answers; the component's own question area stays blank.
			var correct = correctAnswers.ToList();
			// GetBoxMark and GetBoxSelectedMark are virtual and run here, during base
			// construction, so overrides must return values that need no derived instance state.
			var data = new MultCorrectData(
				new Dictionary<string, Question> { { DICT_STRING, new Question(string.Empty) } },
				answers.Select(answer => new Answer(correct.Contains(answer), answer)).ToList())
			{
				MediaSet = mediaSet,
				Width = 315,
				QuestionAreaWidth = 315,
				AnswerAreaWidth = 315,
				TextFontSize = 20,
				Orientation = ValneRex.Enum.Orientation.Vertical,
				QuestionBoxName = BLANK_SPRITE,
				QuestionBoxHighlightName = BLANK_SPRITE,
				QuestionBoxDimName = BLANK_SPRITE,
				AnswerBoxName = GetBoxMark(),
				AnswerBoxDimName = GetBoxMark(),
				AnswerBoxHighlightName = GetBoxSelectedMark(),
				CorrectBoxName = CORRECT_MARK,
				IncorrectBoxName = INCORRECT_MARK,
				Randomize = true
			};
			_subComponent = multipleCorrectFactory.CreateWithMediaset(data);
			_subComponent.ChangeParentTo(ContainerSprite);
			_subComponent.AnswerSelected += OnAnswerSelected;
			// Presses on an answer's text go to the same handler as the component's selection
			// event, so clicking the box or the text has the same effect.
			foreach (var text in _subComponent.AnswerTexts)
			{
				text.Pressed += OnAnswerTextSelected;
			}

			_fakeHighlights = new List<IRectangleSprite>();
			// Each rectangle spans the full 315 width and starts hidden; Layout sets its position
			// and height.
			foreach (var answer in _subComponent.Answers())
			{
				var highlight = componentFactory.RectangleFactory.Create(new Rect(0, 0, 315, 30), ContainerSprite);
				highlight.SetColor(FILL_HIGHLIGHT_COLOR);
				highlight.ZIndex = -1;
				highlight.Visible = false;
				_fakeHighlights.Add(highlight);
			}
			Question.SetHighlightColor(TEXT_HIGHLIGHT_COLOR);
		}

		/// <summary>
		/// Lists the answers below the question, one a row, each tinted box behind its row.
		/// </summary>
		public override void Layout()
		{
			// The component starts 10 below the question text, so the question's height must
			// already be known.
			_subComponent.Location = new Point(0, Question.Height + 10);
			_subComponent.LayoutQuestionAndAnswers();
			// y is the top of the current row inside the component. Each row is as tall as its
			// taller part, plus a gap of 10. Example: a box 30 high and text 48 high give
			// rowHeight 48, and the next row starts at 58.
			var y = 0.0;
			for (var i = 0; i < _subComponent.Answers().Count; i++)
			{
				var box = _subComponent.Answers()[i];
				var text = _subComponent.GetAnswerText(i);
				box.Location = new Point(0, y);
				text.Location = new Point(box.Width + 10, 0);
				// The text fills what remains of the 315 width after the box and a gap of 10; a
				// box 30 wide leaves 275.
				text.Width = 315 - box.Width - 10;
				var rowHeight = System.Math.Max(box.Height, text.Height);
				// Rectangles are children of ContainerSprite, so the component's Y offset is added
				// to the row's y.
				_fakeHighlights[i].Location = new Point(0, _subComponent.Location.Y + y);
				_fakeHighlights[i].Height = rowHeight;
				y += rowHeight + 10;
			}
			// The container ends just after the last row's trailing gap of 10.
			ContainerSprite.Height = _subComponent.Location.Y + y;
			base.Layout();
		}

		public override List<ISprite> AllAnswers
		{
			// Each of these properties copies the component's result into a new List, so callers
			// can change it without altering the component.
			get { return new List<ISprite>(_subComponent.Answers()); }
		}
		public override List<int> CorrectAnswers
		{
			get { return new List<int>(_subComponent.CorrectAnswers()); }
		}

		public override List<int> ResponseAnswers
		{
			get { return new List<int>(_subComponent.SelectedAnswers()); }
		}

		public override List<ISprite> CorrectMarks
		{
			get
			{
				return new List<ISprite>(_subComponent.CorrectSprites);
			}
		}
		public override List<ISprite> IncorrectMarks
		{
			get
			{
				return new List<ISprite>(_subComponent.IncorrectSprites);
			}
		}

		public override bool IsAnswered()
		{
			return _subComponent.SelectedAnswers().Any();
		}
		public override bool IsResponseCorrect()
		{
			// Right only when every correct answer is chosen and no wrong one is.
			return _subComponent.AllCorrect && _subComponent.NoneIncorrect;
		}

		public override bool GradeAndReport()
		{
			// The verdict is read before the chosen answers are graded. Finished is set only for a
			// right response, so a wrong one leaves the question open.
			bool correct = IsResponseCorrect();
			_subComponent.GradeSelectedAnswers(true);
			Finished = correct;
			return correct;
		}

		public override short[] GetScoring()
		{

			// The score counts answers whose chosen state agrees with their rightness, and the
			// maximum is the total. Example: 5 answers, right {0,2}, chosen {0,3}: 5 − 1 (3 chosen
			// wrongly) − 1 (2 missed) = 3, returned as {3, 5}.
			var numCorrect = AllAnswers.Count;
			numCorrect -= ResponseAnswers.Count(x => !CorrectAnswers.Contains(x));
			numCorrect -= CorrectAnswers.Count(x => !ResponseAnswers.Contains(x));
			return new[] { (short)numCorrect, (short)AllAnswers.Count };
		}

		public override void ForceCorrectAnswers()
		{
			// Clears each answer's grade, opacity and highlights, then splits the answers three
			// ways. Chosen and right: graded right and locked. Right but missed: tinted, text
			// highlighted and left enabled. Every other answer: deselected and locked. Example:
			// right {0,2}, chosen {0,1} gives 0 locked as right, 2 tinted, and 1 deselected.
			for (var i = 0; i < AllAnswers.Count(); i++)
			{
				_subComponent.ClearAnswerGrade(i);
				_subComponent.Answers()[i].Opacity = 1;
				_subComponent.AnswerTexts.ElementAt(i).UnHighlightAllText();
				FakeUnhighlightBox(i);
				if (ResponseAnswers.Contains(i) && CorrectAnswers.Contains(i))
				{
					_subComponent.GradeAnswer(i, true, true);
					_subComponent.DisableAnswer(i);
				}
				else if (CorrectAnswers.Contains(i))
				{
					FakeHighlightBox(i);
					_subComponent.AnswerTexts.ElementAt(i).HighlightAllText();
					_subComponent.EnableAnswer(i);
				}
				else
				{
					_subComponent.DeselectAnswer(i);
					_subComponent.DisableAnswer(i);
				}
			}
		}

		public override void ShowCorrectAnswers()
		{
			// After a full reset, exactly the right answers are selected and graded. Finished is
			// set whatever the learner chose.
			ResetSelections();
			foreach (var index in _subComponent.CorrectAnswers())
			{
				_subComponent.SelectAnswer(index);
			}
			_subComponent.GradeSelectedAnswers(true);
			Finished = true;
		}

		public override void PrepareForNextAttempt()
		{
			// Gathers the indexes whose right or wrong mark is visible. An index with both marks
			// showing appears twice, which only repeats the same steps.
			var marks = new List<int>();
			marks.AddRange(CorrectMarks.Select((x, i) => i).Where(x => CorrectMarks[x].Visible));
			marks.AddRange(IncorrectMarks.Select((x, i) => i).Where(x => IncorrectMarks[x].Visible));

			foreach (var mark in marks)
			{
				_subComponent.DisableAnswer(mark);
				_subComponent.AnswerTexts.ElementAt(mark).UnHighlightAllText();
				FakeUnhighlightBox(mark);
				// Every gathered answer is locked and untinted. Wrong ones also lose their grade
				// and fade to opacity 0.25, while right ones keep theirs.
				if (!CorrectAnswers.Contains(mark))
				{
					_subComponent.ClearAnswerGrade(mark);
					_subComponent.Answers()[mark].Opacity = .25;
				}
			}
		}

		/// <summary>
		/// Returns every answer to unchosen, ungraded, enabled, full opacity and untinted.
		/// </summary>
		public override void ResetSelections()
		{
			_subComponent.ClearAllAnswerGrades();
			_subComponent.DeselectAllAnswers();
			_subComponent.UnhighlightAnswers();
			_subComponent.EnableAnswers();
			_subComponent.Answers().ToList().ForEach(x => x.Opacity = 1);
			_subComponent.AnswerTexts.ToList().ForEach(x => x.UnHighlightAllText());
			FakeUnhighlightBoxes();
		}

		public override ReadingAceQuestionType GetQuestionType()
		{
			return ReadingAceQuestionType.MultipleCorrect;
		}
		protected override IEnumerable<string> GetHintAudio()
		{
			return HINT_MULTIPLE_CORRECT;
		}

		public override void Dispose()
		{
			// Unhooks the same handlers the constructor attached.
			_subComponent.AnswerSelected -= OnAnswerSelected;
			foreach (var tex in _subComponent.AnswerTexts)
			{
				tex.Pressed -= OnAnswerTextSelected;
			}
			base.Dispose();
		}

		public override WaitEvent[] Download()
		{
			var events = base.Download().ToList();
			events.Add(_subComponent.Download());
			return events.ToArray();
		}

		private void OnAnswerTextSelected(object sender, PressEventArgs e)
		{
			// The pressed text is located by reference among AnswerTexts, and an index of -1 makes
			// OnAnswerSelected throw.
			int index = _subComponent.AnswerTexts.ToList().IndexOf(x => x == (sender as IText), 0);
			OnAnswerSelected(sender, new AnswerSelectedEventArgs(null, index));
		}
		protected virtual void OnAnswerSelected(object sender, AnswerSelectedEventArgs answerSelectedEventArgs)
		{
			int index = answerSelectedEventArgs.Index;
			if (index == -1)
			{
				throw new ArgumentException("OnAnswerSelected called from illegal object: " + sender);
			}
			// Toggles first, then makes the highlight follow the new state, so each press flips
			// one answer and leaves the others alone.
			_subComponent.ToggleAnswer(index);
			if (_subComponent.IsAnswerSelected(index))
			{
				_subComponent.HighlightAnswer(index);
			}
			else
			{
				_subComponent.UnhighlightAnswer(index);
			}
		}

		protected virtual string GetBoxMark()
		{
			return BOX_MARK;
		}
		protected virtual string GetBoxSelectedMark()
		{
			return BOX_SELECTED_MARK;
		}

		public void FakeHighlightBoxes()
		{
			// Applies the single-box call to every answer index.
			AllAnswers.Select((x, i) => i).ToList().ForEach(FakeHighlightBox);
		}
		public void FakeHighlightBox(int index)
		{
			// Out-of-range indexes are ignored rather than throwing.
			if (index < 0 || index >= _fakeHighlights.Count) { return; }
			_fakeHighlights[index].Visible = true;
		}
		public void FakeUnhighlightBoxes()
		{
			AllAnswers.Select((x, i) => i).ToList().ForEach(FakeUnhighlightBox);
		}
		/// <summary>
		/// The default of -1 falls outside the range check, so calling this with no argument does
		/// nothing.
		/// </summary>
		public void FakeUnhighlightBox(int index = -1)
		{
			if (index < 0 || index >= _fakeHighlights.Count) { return; }
			_fakeHighlights[index].Visible = false;
		}
	}
}
