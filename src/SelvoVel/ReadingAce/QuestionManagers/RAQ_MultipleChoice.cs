/*
 * Turns the multiple-correct question into a single-answer one. The base constructor gets a
 * one-item list of right answers. The selection handler leaves at most one answer chosen, and the
 * answer boxes use dot marks in place of the base box marks. Pressing the answer that is already
 * chosen clears it, so the question can return to having nothing selected.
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

namespace SelvoVel.ReadingAce.QuestionManagers
{
	internal class RAQ_MultipleChoice : RAQ_MultipleCorrect
	{
		protected const string DOT_MARK = "mark_dot";
		protected const string DOT_SELECTED_MARK = "mark_dot_selected";

		/// <summary>
		/// correctAnswer is wrapped in a one-element array, and the base marks an answer right when
		/// its text equals it, so several equal entries in answers would all count as right.
		/// </summary>
		public RAQ_MultipleChoice(IMediaSet mediaSet, IFactory componentFactory, IMultipleCorrectFactory m, string question, IEnumerable<string> answers, string correctAnswer, IAudioManager audioManager = null)
			: base(mediaSet, componentFactory, m, question, answers, new[] { correctAnswer }, audioManager)
		{ }

		public override ReadingAceQuestionType GetQuestionType()
		{
			return ReadingAceQuestionType.MultipleChoice;
		}

		protected override IEnumerable<string> GetHintAudio()
		{
			return HINT_MULTIPLE_CHOICE;
		}

		protected override void OnAnswerSelected(object sender, AnswerSelectedEventArgs answerSelectedEventArgs)
		{
			var index = answerSelectedEventArgs.Index;
			if (index == -1)
			{
				throw new ArgumentException("OnAnswerSelected called from illegal object: " + sender);
			}
			// The state is read before everything is cleared. If the pressed answer was chosen it
			// stays cleared, and otherwise it becomes the only chosen one. Example: with 2 chosen,
			// pressing 0 clears 2 and picks 0, and then pressing 0 again leaves nothing picked.
			var on = _subComponent.IsAnswerSelected(index);
			_subComponent.DeselectAllAnswers();
			_subComponent.UnhighlightAnswers();
			if (!on)
			{
				_subComponent.SelectAnswer(index);
				_subComponent.HighlightAnswer(index);
			}
		}
		/// <summary>
		/// Runs during base construction, before this class's constructor body, so it returns only
		/// constants.
		/// </summary>
		protected override string GetBoxMark()
		{
			return DOT_MARK;
		}
		protected override string GetBoxSelectedMark()
		{
			return DOT_SELECTED_MARK;
		}

	}
}
