/*
 * Shows a small glossary box for one word over a translucent gray overlay, with pressable word and
 * definition text that play their audio, an optional part-of-speech label and an optional
 * translate button. GlossaryGraphics must be assigned before Initialize, which hides the box and
 * close button, and SetUpEvents wires the close button to Close. Open builds the texts and shows
 * everything; Close hides it, stops audio and disposes the texts Open created. The translate
 * handler is added in Open and removed in Close under the same TranslatedAudio check.
 */
using ValneRex.Event;
using QuaviTix;
using ValneRex.Sprites;
using ValneRex.Enum;
using ValneRex.Manager;

namespace SelvoVel.Passage
{
	/// <summary>
	/// Helps you create the small, translatable glossary sections for the stories.
	/// </summary>
	public class SmallPassageGlossary : PassageGlossary
	{
		/// <summary>
		/// Clustering of all the aspects of the glossary page.
		/// </summary>
		public SmallGlossaryBoxPassageGraphics GlossaryGraphics { get; set; }
		
		protected const int GLOSSARY_WORD_SIZE = 36;
		protected const int GLOSSARY_DEF_SIZE = 26;
		protected const int GLOSSARY_DEF_WIDTH = 564;
		protected const int PARTOFSPEECH_SIZE = 28;
		
		protected readonly Color PARTOFSPEECH_COLOR = new Color(48, 133, 151);
		protected readonly Color GLOSSARY_TEXT_HIGHLIGHT_COLOR = Colors.DarkOrange;

		protected readonly Point GLOSSARY_WORD_POINT = new Point (55, 64);
		protected readonly Point GLOSSARY_DEF_POINT = new Point (55, 150);
		/// <summary>
		/// X is where the label's right edge goes, not its left edge.
		/// </summary>
		protected readonly Point GLOSSARY_PARTOFSPEECH_POINT = new Point(507, 75);
		
		public SmallPassageGlossary (Activity activity) : base (activity)
		{
			_isOpen = false;
			
			// Creates the darkening background to the glossary
			_activity = activity;
			// The overlay covers 800 by 600 from the origin with alpha 220. Its ZIndex of 20 puts
			// it under the box at 21 and the texts and buttons at 22. It stays hidden until Open.
			_grayScreen = _activity.InitializeRectangleSprite (null);
			_grayScreen.Location = ZERO_ZERO;
			_grayScreen.Width = 800;
			_grayScreen.Height = 600;
			_grayScreen.SetColor (new Color (128,128,128,220));
			_grayScreen.ZIndex = 20;
			_grayScreen.Visible = false;
		}
		
		public override void Initialize ()
		{
			// Setup the background box for the glossary
			GlossaryGraphics.Glossary.ZIndex = 21;
			GlossaryGraphics.Glossary.Visible = false;
			
			// Set up the close button for the glossary.
			GlossaryGraphics.CloseGlossaryButton.ZIndex = 22;
			GlossaryGraphics.CloseGlossaryButton.Visible = false;
		}
		
		public override void SetUpEvents ()
		{
			// Each call adds another handler, so this is meant to run once.
			GlossaryGraphics.CloseGlossaryButton.Pressed += (s, e) => Close ();
		}
		
		public override void Close ()
		{
			// Without a word there are no texts to dispose, so Close returns early.
			if(GlossaryWord == null){ return; }
			_isOpen = false;
			
			// Close the glossary
			_activity.AudioManager.InterruptAllAudio ();
			_grayScreen.Visible = false;
			GlossaryGraphics.Glossary.Visible = false;
			GlossaryGraphics.CloseGlossaryButton.Visible = false;
			GlossaryGraphics.CloseGlossaryButton.Disable ();
			
			// If translated audio enabled, stop showing the button
			if (GlossaryGraphics.TranslateGlossaryButton != null) {
				// The handler is removed only in the case where Open added it.
				if (GlossaryWord.TranslatedAudio != null) {
					GlossaryGraphics.TranslateGlossaryButton.Pressed -= TranslateGlossaryButtonPressed;
				}
				GlossaryGraphics.TranslateGlossaryButton.Visible = false;
				GlossaryGraphics.TranslateGlossaryButton.Disable ();
			}
			
			// These texts exist only after Open. The part-of-speech label is created only when the
			// word has one, hence the check.
			_wordText.Dispose ();
			_definitionText.Dispose ();
			if (_partOfSpeechText != null) {
				_partOfSpeechText.Dispose ();
			}
		}
		
		public override void Open ()
		{
			if(GlossaryWord == null){ return; }
			
			// Starting the glossary
			_isOpen = true;
			
			// Inital word
			_wordText = _activity.InitializeText(GlossaryWord.Word, GlossaryGraphics.Glossary);
			_wordText.SetHighlightColor(GLOSSARY_TEXT_HIGHLIGHT_COLOR);
			_wordText.FontSize = GLOSSARY_WORD_SIZE;
			_wordText.Location = GLOSSARY_WORD_POINT;
			_wordText.ZIndex = 22;
			// The handlers attach to a newly created text each time, so they do not pile up across
			// opens. Press start and end toggle the highlight, and a full press plays the word
			// audio.
			_wordText.PressBegan += (s, e) => _wordText.Highlight();
			_wordText.PressEnded += (s, e) => _wordText.Unhighlight();
			_wordText.Pressed += (s, e) => _activity.AudioManager.Play(GlossaryWord.WordAudio);
			_wordText.Enable();
			
			// If using translated words, enable it
			if (GlossaryGraphics.TranslateGlossaryButton != null) {
				GlossaryGraphics.TranslateGlossaryButton.Visible = true;
				
				if (GlossaryWord.TranslatedAudio != null) {
					GlossaryGraphics.TranslateGlossaryButton.Pressed += TranslateGlossaryButtonPressed;
					GlossaryGraphics.TranslateGlossaryButton.Enable ();
				} else {
					// If none exists, gray out the translation button
					GlossaryGraphics.TranslateGlossaryButton.Gray();
					GlossaryGraphics.TranslateGlossaryButton.Disable ();
				}
			}
			
			// Initial definition
			_definitionText = _activity.InitializeText(GlossaryWord.Definition, GLOSSARY_DEF_SIZE, true, GlossaryGraphics.Glossary);
			_definitionText.SetColor(DEFINITION_COLOR);
			_definitionText.SetHighlightColor(GLOSSARY_TEXT_HIGHLIGHT_COLOR);
			_definitionText.Width = GLOSSARY_DEF_WIDTH;
			_definitionText.Location = GLOSSARY_DEF_POINT;
			_definitionText.ZIndex = 22;
			_definitionText.PressBegan += (s, e) => _definitionText.Highlight();
			_definitionText.PressEnded += (s, e) => _definitionText.Unhighlight();
			_definitionText.Pressed += (s, e) => _activity.AudioManager.Play(GlossaryWord.DefinitionAudio);
			_definitionText.Enable();
			
			// If a part of speech exists, display that as well.
			if(GlossaryWord.PartOfSpeech != null){
				// A part of speech "noun" becomes "(noun)".
				_partOfSpeechText = _activity.InitializeText(string.Format("({0})", GlossaryWord.PartOfSpeech), PARTOFSPEECH_SIZE, false, GlossaryGraphics.Glossary);
				_partOfSpeechText.SetColor(PARTOFSPEECH_COLOR);
				// Right-aligned to x 507: a label 60 wide is placed at (447, 75).
				_partOfSpeechText.Location = new Point(GLOSSARY_PARTOFSPEECH_POINT.X - _partOfSpeechText.NaturalWidth, GLOSSARY_PARTOFSPEECH_POINT.Y);
				_partOfSpeechText.ZIndex = 22;
			}
			
			// Show the glossary contents.
			_grayScreen.Visible = true;
			GlossaryGraphics.Glossary.Visible = true;
			GlossaryGraphics.CloseGlossaryButton.Visible = true;
			GlossaryGraphics.CloseGlossaryButton.Enable ();
			
			_activity.EnableUserInput(15000);
		}
		
		private void TranslateGlossaryButtonPressed(object sender, PressEventArgs args)
		{
			// This is subscribed only when TranslatedAudio is not null.
			_activity.AudioManager.Play(GlossaryWord.TranslatedAudio);
		}
		
		public override void StartFlashingClose ()
		{
			// Only the close button flashes, and StopFlashingClose ends it.
			GlossaryGraphics.CloseGlossaryButton.StartFlashing ();
		}
		
		public override void StopFlashingClose ()
		{
			GlossaryGraphics.CloseGlossaryButton.StopFlashing ();
		}
	}
}
