/*
 * Shows a fill-in-the-blank sentence question. The question text is split into an optional prompt
 * and a sentence, and the first underscore in the sentence marks the blank, where an underline
 * sized to the longest option is drawn. Initialize creates the text sprites, SetUp lays them out
 * and wires option presses and the instruction audio, and Play either starts that audio or enables
 * input at once. Pressing an option copies its text onto the underline and centers it there,
 * replacing any earlier choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ValneRex.Event;
using ValneRex.Media;
using ValneRex.Sprites;
using QuaviTix;
using SelvoVel.Framework;
using ValneRex.Manager;
using ValneRex.WireEntities;
using AudioSequence = ValneRex.Media.AudioSequence;

namespace SelvoVel.PreAndPlacementTest
{
  class SentenceCompletionPlayer : TestQuestionPlayer
	{
		private Interface.Media.AudioSequence _instructionAudio;
		private Interface.Sprites.IText _promptText;
		private Interface.Sprites.IText _sentenceText;
		private Interface.Sprites.IText _underlineText;
		private Interface.Sprites.IText _selectedText;
		private Interface.Sprites.IRectangleSprite _textBoxRectangleSprite;
		private bool _firstOptionSelected;
		private string _currentlySelectedText;
		private int _textIndex;
		private int _startIndex;

		public SentenceCompletionPlayer(QuestionPlayerDependencies dependencies)
			: base(dependencies, false)
		{
			_firstOptionSelected = true;
		}

    public override WaitEvent[] Initialize()
    {
        var waitHandles = new List<WaitEvent>(base.Initialize());
		var downloads = new List<DownloadWaitEvent>();

	    // Collapses each run of newlines, with any spaces around it, into a single "|"; for
	    // example "Read this.\n  The cat _ ." becomes "Read this.|The cat _ .". Null text becomes
	    // empty.
	    Data.Text = Regex.Replace(Data.Text ?? String.Empty, @"( )*(\n)+( )*", "|");
	    if (Data.Text.Contains("|"))
	    {
	        // A prompt exists only when there is a separator. The first segment is the prompt and
	        // the last segment is the sentence, so any middle segments are not shown. Without a
	        // "|", the whole text becomes the sentence.
	        _promptText = Factory.TextFactory.Create(Data.Text.Split('|').First(), null);
	        QuestionDisposables.Add(_promptText);
	    }

	    _textBoxRectangleSprite = Factory.RectangleFactory.Create();
	    _sentenceText = Factory.TextFactory.Create(Data.Text.Split('|').Last(),_textBoxRectangleSprite);
	    // Index of the first underscore in the sentence, or -1 if there is none. SetUp places the
	    // gap and the underline at this position.
	    _startIndex = _sentenceText.GetText().IndexOf("_", StringComparison.Ordinal);

		_underlineText = Factory.TextFactory.Create("", _textBoxRectangleSprite ); 
		// Parented to the underline so that SwitchOutText can center the chosen answer on it.
		_selectedText = Factory.TextFactory.Create("", _underlineText );
		QuestionDisposables.Add(_underlineText);
	    QuestionDisposables.Add(_sentenceText);

        return waitHandles.Concat(downloads.ToArray()).ToArray();
    }

		public override void SetUp()
		{
			base.SetUp();
			if (_promptText != null)
			{
				_promptText.Location = new Point(100, 50);
			}
			_textBoxRectangleSprite.Width = 600;
			_textBoxRectangleSprite.Height = 100;
			_textBoxRectangleSprite.Location = new Point(100, 125);

			var textSpriteBuilder = new StringBuilder(_sentenceText.GetText());
			// Removes every underscore, not just the first; the blank comes back as spaces
			// inserted at _startIndex.
			textSpriteBuilder.Replace("_", "");

			string underline = "";
			string spaces = "";
			for (int i = 0; i < GetLengthOfLargestOption() + 2; ++i)
			{
				underline += "_";
			}
			// The gap is 1.8 times the underline length. For a longest option of 6 characters, the
			// underline is 8 underscores and this loop runs while i < 14.4, giving 15 spaces.
			for (int i = 0; i < (GetLengthOfLargestOption() + 2) * 1.8; ++i)
			{
				spaces += " ";
			}
			_underlineText.SetText(underline);

			if (_startIndex >= 0)
				textSpriteBuilder.Insert(_startIndex, spaces );

			_sentenceText.Location = new Point( 0,0);
			// The location is taken from the text that still holds its underscores, because the
			// new text is only set below.
			_underlineText.Location = _sentenceText.ConvertPositionToLocation(_startIndex);
			_underlineText.X += 5;
			_sentenceText.SetText(textSpriteBuilder.ToString());

			Options = SetUpAnswerTextBoxes(Data.TestQuestionTestOptions.ToList(), 32);
			// Centers the options vertically on y 325 and spreads them across the 800-wide span.
			var y = 325 - Options[0].Height / 2;
			Options.EvenlyDistribute(new Point(0, y), new Point(800, y));
			var qRect = Factory.RectangleFactory.Create(Options.BoundingRect(15));
			qRect.SetColor(BoxBackgoundColor);
			QuestionDisposables.Add(qRect);

			foreach (ISprite sprite in Options)
			{
				sprite.Pressed += OptionPressed;
			}
			_instructionAudio = new AudioSequence( QuestionAudios.ToArray());
			AudioManager.SetLastInstruction(_instructionAudio.Audios.First());
			
			// On repeat visits the first audio is dropped so it is not replayed, after it has
			// already been registered as the last instruction.
			if (!IsFirstTime && _instructionAudio.Audios.Any())
			{
				_instructionAudio.Audios.RemoveAt(0);
			}

			// Input stays off while the sequence plays and comes back when it stops. The handlers
			// are attached only when there is audio, and Dispose checks the same condition.
			if (_instructionAudio.Audios.Any())
			{
				_instructionAudio.Started += IntroAudioStarted;
				_instructionAudio.Stopped += IntroAudioStopped;
			}
		}

		private void IntroAudioStarted(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
		{
			DisableUserInput();
		}

		private void IntroAudioStopped(object sender, AudioSequenceEventArgs e)
		{
			EnableUserInput();
		}

		private void OptionPressed( object sender, PressEventArgs e )
		{
			var selectedText = sender as IText;
			SwitchOutText(selectedText);
		}

		public override void Play()
		{
			base.Play();
			// With no audio there is no Stopped event to re-enable input, so input is enabled here
			// directly.
			if (_instructionAudio.Audios.Any())
			{
				AudioManager.Play(_instructionAudio, false);
			}
			else
			{
				EnableUserInput();
			}
		}

		public override void Dispose()
		{
			if (_instructionAudio.Audios.Any())
			{
				_instructionAudio.Started -= IntroAudioStarted;
				_instructionAudio.Stopped -= IntroAudioStopped;
			}
			base.Dispose();
		}

		private void SwitchOutText(IText selectedText)
		{
		  _selectedText.SetText(selectedText.GetText());
		  // The size is set and the location reset before centering, so the text is centered at
		  // its final size.
		  _selectedText.FontSize = 24;
		    _selectedText.Location = new Point(0,0);

			_selectedText.CenterOnParent();
		}

		private int GetLengthOfLargestOption()
		{
			var options = Data.TestQuestionTestOptions.ToList();
			// Keeps the longer text, and on a tie keeps the earlier one. For "cat", "horse", "dog"
			// the result is "horse", length 5; an empty list gives "", length 0.
			var aggregate = options.Aggregate("", (max, cur) => max.Length > cur.Text.Length ? max : cur.Text);

			return aggregate.Length;
		}
	}
}
