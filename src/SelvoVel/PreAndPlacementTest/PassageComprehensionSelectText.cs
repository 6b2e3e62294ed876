/*
 * Shows a passage as selectable text, with the passage taken from the first test option and the
 * other options' texts as its choices. Pressing a choice is mapped back to the matching option and
 * handed to the base single- or multiple-selection handling. On the first question the excerpt
 * stays disabled until the last question audio starts. Later questions place and enable it at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
	class PassageComprehensionSelectText : PassageComprehensionPlayer
	{
		/// <summary>
		/// Vertical gap between the bottom of the question text and the top of the excerpt.
		/// </summary>
		private int _theExcerptOffset = 20;

		private IAudio _clickCorrectAnswers;

		private ISelectableText _theExcerpt;

		private readonly ISelectableTextFactory _paragraphTextFactory;

		public PassageComprehensionSelectText(
			QuestionPlayerDependencies dependencies,
			ISelectableTextFactory paragraphTextFactory,
			IVerticalScrollPaneFactory scrollPaneFactory) : base(dependencies, scrollPaneFactory)
		{
			// For example, two options with Target set turns on multiple selection, so the excerpt
			// will not toggle and the extra instruction audio is loaded.
			var numCorrectTestQuestionTestOptions = Data.TestQuestionTestOptions.Count(option => option.Target);

			if (numCorrectTestQuestionTestOptions > 1)
				AllowsMultipleCorrects = true;

			ShouldRandomize = false;
			SetUpAnswers = false;

			_paragraphTextFactory = paragraphTextFactory;
			UnitTestPassageComp = true;
		}

		public ISelectableText test_theExcerpt
		{
			get { return _theExcerpt; }
		}

		public override WaitEvent[] Initialize()
		{
			var events = new List<WaitEvent>(base.Initialize());

			if (AllowsMultipleCorrects)
				_clickCorrectAnswers = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickcorrectanswers_audio", GetAudioTypeByAudioName("PPT_instruction_clickcorrectanswers_audio"));

			// Option 0 is the passage itself, so SetUpExcerpt adds choices starting from index 1.
			_theExcerpt = _paragraphTextFactory.Create(Data.TestQuestionTestOptions.ToList()[0].Text);
			QuestionDisposables.Add(_theExcerpt);

			if (AllowsMultipleCorrects)
				events.Add(_clickCorrectAnswers.Download());

			return events.ToArray();
		}

		public override void SetUp()
		{
			base.SetUp();
			SetUpExcerpt();

			// With no answered questions, OnClickAnswerStarted places and enables the excerpt when
			// the last question audio starts.
			if(TestResults.AnsweredQuestionIds.Count == 0)
				QuestionAudioSequence.Audios.Last().Started += OnClickAnswerStarted;
			else
			{
				_theExcerpt.Location = new Point(QuestionText.Location.X, QuestionText.Location.Y + QuestionText.Height + _theExcerptOffset);
				_theExcerpt.Enable();
			}
		}

		public override void Dispose()
		{
			// This removes the handler from the same last audio that SetUp subscribed to.
			QuestionAudioSequence.Audios.Last().Started -= OnClickAnswerStarted;
			_theExcerpt.ChoicePressed -= OnChoicePressed;
			base.Dispose();
		}

		private void SetUpExcerpt()
		{
			for(var i = 1; i < Data.TestQuestionTestOptions.Count; i++)
			{
				var TQTO = Data.TestQuestionTestOptions.ToList()[i];
				_theExcerpt.AddChoice(TQTO.Text);
			}
			_theExcerpt.ChoicePressed += OnChoicePressed;
			// Toggle is on only when a single answer is allowed.
			_theExcerpt.Toggle = !AllowsMultipleCorrects;
			_theExcerpt.TextObject.FontFamily = FontFamily.KGTerritory;
			_theExcerpt.HighlightColor = new Color(119, 97, 168);
			_theExcerpt.Width = 300;
			_theExcerpt.TextObject.FontSize = 20;
			_theExcerpt.ZIndex = ContentZIndex;

			// The excerpt stays disabled until it is positioned and enabled.
			_theExcerpt.Disable();
		}

		private void OnChoicePressed(object sender, ChoicePressEventArgs e)
		{
			var theSelectedChoice = e.ChoicePressed;
			// Positions in Data.TestQuestionTestOptions are used as indexes into Options. With
			// options [passage, "cat", "dog"], pressing "dog" gives index 2, so Options[2] is
			// forwarded. Each option with that same text is forwarded.
			var selectedIndexes = Data.TestQuestionTestOptions
				.Where(option => option.Text == theSelectedChoice)
				.Select(option => Array.IndexOf(Data.TestQuestionTestOptions.ToArray(), option));

			foreach (var selectedIndex in selectedIndexes)
			{
				if (AllowsMultipleCorrects)
					MultipleSelectionAnswerPressed(Options[selectedIndex], new PressEventArgs());
				else
					SingleSelectionAnswerPressed(Options[selectedIndex], new PressEventArgs());
			}

			// A choice that is no longer selected has its option unhighlighted. With duplicate
			// texts, the last match's index wins. With no match, the index stays 0.
			if(!_theExcerpt.GetSelectedChoices().ToList().Contains(theSelectedChoice))
			{
				var index = 0;
				foreach(var option in Data.TestQuestionTestOptions.Where(option => option.Text == theSelectedChoice))
					index = Array.IndexOf(Data.TestQuestionTestOptions.ToArray(), option);
				IHighlightable theOption = (IHighlightable) Options[index];

				theOption.Unhighlight();
			}

			// When no option is highlighted, the last instruction reverts to the question audio
			// and the check button is disabled.
			if (!Options.Where(opt => opt as IHighlightable != null && (opt as IHighlightable).IsHighlighted).ToArray().Any())
			{
				AudioManager.SetLastInstruction(QuestionAudioSequence.Audios.Last());
				DisableCheckButton();
			}
			else
				AudioManager.SetLastInstruction(ClickHereAudio);
		}

		private void OnClickAnswerStarted(object sender, AudioEventArgs audioEventArgs)
		{
			_theExcerpt.Location = new Point(QuestionText.Location.X, QuestionText.Location.Y + QuestionText.Height + _theExcerptOffset);
			_theExcerpt.Enable();
		}
	}
}
