/*
 * Shows one glossary word and its definition in a box over the gray screen while the passage book
 * is disabled. Open looks up the word's index in the passage data, and DownloadGlossaryWordMedia
 * uses that index to name the word and definition audio, so Open must run first for the names to
 * match the current word. Open moves the state manager to GlossaryOn and Close moves it to
 * GlossaryOff, re-enabling the book.
 */
using System;
using QuaviTix;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Sprites;

namespace SelvoVel.Passage
{
	/// <summary>
	/// Readable passage glossary.
	/// </summary>
	public class ReadablePassageGlossary : PassageGlossary
	{
		private readonly PassageBook _book;
		private readonly PassageData _data;
		/// <summary>
		/// Index of the open word in the passage data; it is 0 until the first Open.
		/// </summary>
		private int _wordIndex;
		
		protected readonly Color GLOSSARY_TEXT_HIGHLIGHT_COLOR = Colors.DarkOrange;
		// The word and its definition in the glossary box, which Initialize puts at (55, 47).
		protected readonly Point FIRST_PAGE_GLOSSARY_WORD = new Point(175, 162);
		protected readonly Point FIRST_PAGE_GLOSSARY_DEF = new Point(166, 235);
		
		/// <summary>
		/// The graphics are stored in GlossaryGraphics, which Initialize and Open dereference, so
		/// graphics and its Glossary and CloseGlossary members must be set.
		/// </summary>
		public ReadablePassageGlossary(Activity activity, PassageBook book, PassageData data, GlossaryBoxPassageGraphics graphics) : base(activity)
		{
			_book = book;
			_data = data;
			_wordIndex = 0;
			GlossaryGraphics = graphics;
		}
		
		public override void Initialize ()
		{
			base.Initialize ();
			
			GlossaryGraphics.Glossary.Location = new Point (55f, 47f);
		}
		
		public override void Close ()
		{
			// After the base close, this re-enables the book that Open disabled.
			base.Close ();
			_book.Enable ();
			_activity.StateManager.GoToState ((int)GlossaryState.GlossaryOff);
		}
		
		public override void Open ()
		{
			// With no selected word, nothing is shown and the state is not changed.
			if(GlossaryWord == null){ return; }
			// The word's text is the lookup key into the passage data.
			_wordIndex = _data.GetGlossaryObject (GlossaryWord.Word).Index;
			_isOpen = true;
			_book.Disable ();
			_grayScreen.Visible = true;
			GlossaryGraphics.Glossary.Visible = true;
			GlossaryGraphics.CloseGlossary.Visible = true;
			
			_wordText = _activity.InitializeText(GlossaryWord.Word);
			_wordText.FontSize = 26;
			_wordText.Location = FIRST_PAGE_GLOSSARY_WORD;
			_wordText.ZIndex = 22;
			_wordText.SetHighlightColor(GLOSSARY_TEXT_HIGHLIGHT_COLOR);
			
			// The definition text comes from the passage data's DefString, not from GlossaryWord.
			_definitionText = _activity.InitializeText(_data.GetGlossaryObject (GlossaryWord.Word).DefString, 22, true);
			_definitionText.Width = 590;
			_definitionText.Location = FIRST_PAGE_GLOSSARY_DEF;
			_definitionText.ZIndex = 22;
			_definitionText.SetHighlightColor(GLOSSARY_TEXT_HIGHLIGHT_COLOR);
			
			GlossaryGraphics.CloseGlossary.Enable();
			_activity.EnableUserInput(15000);
			_activity.StateManager.GoToState((int)GlossaryState.GlossaryOn);
		}
		
		public string GetCorrectGlossaryWord(string originalWord)
		{
			// The passage data maps a word as it appears in the text to its glossary form.
			return _data.GetGlossaryWordFromTextWord(originalWord);
		}
		
		public void PlayDefinitionByGrade(int grade)
		{
			if(GlossaryWord == null){ return; }
			// Only grade 1 plays the definition, and the state manager waits for that audio; other
			// grades do nothing. DefinitionAudio must already be set, for example by
			// DownloadGlossaryWordMedia.
			if (grade == 1) {
					_activity.StateManager.WaitFor (new WaitEvent[] { _activity.AudioManager.Play (GlossaryWord.DefinitionAudio) });
			}
		}
		
		public void HighlightDefinitionByGrade(int grade)
		{
			// Only grade 1 highlights; _definitionText is not checked, so Open must have created
			// it.
			if (grade == 1) {
					_definitionText.Highlight ();
			}
		}
		
		public void DownloadGlossaryWordMedia()
		{
			// The names come from _wordIndex: index 3 gives "glossary_word_3" and
			// "glossary_word_3_def". GlossaryWord is not checked for null here.
			GlossaryWord.WordAudio =
				_activity.InitializeAudio("glossary_word_" + _wordIndex, AudioType.VoiceOver, AudioRequirement.Sequential);
			GlossaryWord.DefinitionAudio =
				_activity.InitializeAudio("glossary_word_" + _wordIndex + "_def",
				                          AudioType.VoiceOver, AudioRequirement.Sequential);
		}
	}
}
