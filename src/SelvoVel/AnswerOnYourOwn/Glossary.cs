/*
 * Glossary shows a definition popup for one word. The constructor creates a box, a close button, a
 * translate button and five text fields, keeps them hidden, and wires the press highlighting.
 * Callers fill the popup with SetUpGlossaryForWord, which sets the texts and the narration clips.
 * Each clip's Started and Stopped events highlight its matching text, and pressing a text plays
 * its clip through the activity's AudioManager. Show makes the box visible and lays it out, the
 * close button hides and disables it, and Dispose releases every text, clip and graphic.
 */
using QuaviTix;
using ValneRex;
using ValneRex.Enum;
using ValneRex.Sprites;
using ValneRex.Manager;

namespace SelvoVel.AnswerOnYourOwn
{
	public class Glossary
	{
		
		/// <summary>
		/// Supplies the media set, the factories for graphics, texts and audio, and the
		/// AudioManager that plays a clip when its text is pressed.
		/// </summary>
		private readonly Activity _activity;
		
		private readonly IGraphic _glossaryBox;
		private readonly IGraphic _closeButton;
		private readonly IGraphic _translateButton;
		private readonly IText _wordText;
		private readonly IText _definitionText;
		private readonly IText _partOfSpeechText;
		private readonly IText _extraText;
		private readonly IText _extraDetailText;
		
		/// <summary>
		/// Each string is kept beside its IText, so GetWord and GetDefinition return the value last
		/// set without reading the display.
		/// </summary>
		private string _word;
		private string _definition;
		private string _partOfSpeech;
		private string _extra;
		private string _extraDetail;
		
		/// <summary>
		/// These stay null until a SetUpAudio overload assigns them. The IAudio overload fills only
		/// the word and definition clips, and the file-name overload leaves each optional clip null
		/// when its name is null.
		/// </summary>
		private IAudio _wordAudio;
		private IAudio _definitionAudio;
		private IAudio _partOfSpeechAudio;
		private IAudio _extraAudio;
		private IAudio _extraDetailAudio;
		
		/// <summary>
		/// The box and both buttons share this layer, and Show puts the three laid-out texts one
		/// above it, at 51.
		/// </summary>
		private const int GlossaryBoxZIndex = 50;
		
		/// <summary>
		/// With the empty-string defaults a blank glossary can be built now and filled later, since
		/// the texts made here are changed through SetText.
		/// </summary>
		public Glossary(Activity activity, string word = "", string definition = "", string partOfSpeech = "", string extra = "", string extraDetail = "") {
			_activity = activity;
			
			_word = word;
			_definition = definition;
			_partOfSpeech = partOfSpeech;
			_extra = extra;
			_extraDetail = extraDetail;
				
			// The box has to exist first, because every button and text created below is passed
			// the box.
			_glossaryBox = _activity.InitializeGraphic(_activity.MediaSet, "glossary_defbox"); 
			_closeButton = _activity.InitializeGraphic(_activity.MediaSet, "glossary_defbox_close", _glossaryBox); 
			_closeButton.HighlightSprite = _activity.InitializeGraphic(_activity.MediaSet, "glossary_defbox_close_hi", _closeButton);
			_translateButton = _activity.InitializeGraphic(_activity.MediaSet, "glossary_translate_button", _glossaryBox); 
			_translateButton.HighlightSprite = _activity.InitializeGraphic(_activity.MediaSet, "glossary_translate_button_hi", _translateButton);
			
			_wordText = _activity.InitializeText(_word, _glossaryBox);
			_definitionText = _activity.InitializeText(_definition, _glossaryBox);
			_partOfSpeechText = _activity.InitializeText(_partOfSpeech, _glossaryBox);
			_extraText = _activity.InitializeText(_extra, _glossaryBox);
			_extraDetailText = _activity.InitializeText(_extraDetail, _glossaryBox);
			
			// The popup starts hidden, and IsOpen reads this flag until Show sets it.
			_glossaryBox.Visible = false;
			
			// Only highlighting and the two button actions are wired here; the Pressed handlers
			// that play audio on the texts are added by the Set methods.
			AddPressEvents();
		}
		
		/// <summary>
		/// PressBegan highlights and PressEnded unhighlights, so a control stays lit only while it
		/// is held; the extra and extra-detail texts get no press highlighting.
		/// </summary>
		private void AddPressEvents() {
			_closeButton.PressBegan += (sender, args) => _closeButton.Highlight();
			_closeButton.PressEnded += (sender, args) => _closeButton.Unhighlight();
			_closeButton.Pressed += (sender, args) => Close();
			
			_translateButton.PressBegan += (sender, args) => _translateButton.Highlight();
			_translateButton.PressEnded += (sender, args) => _translateButton.Unhighlight();
			_translateButton.Pressed += (sender, args) => Translate();
			
			_wordText.PressBegan += (sender, args) => _wordText.Highlight();
			_wordText.PressEnded += (sender, args) => _wordText.Unhighlight();
			
			_definitionText.PressBegan += (sender, args) => _definitionText.Highlight();
			_definitionText.PressEnded += (sender, args) => _definitionText.Unhighlight();
			
			_partOfSpeechText.PressBegan += (sender, args) => _partOfSpeechText.Highlight();
			_partOfSpeechText.PressEnded += (sender, args) => _partOfSpeechText.Unhighlight();
		}
		
		/// <summary>
		/// Hiding does not change the controls' enabled state, so Disable follows. Reopening needs
		/// both Show and Enable, because Show does not re-enable anything.
		/// </summary>
		private void Close() {
			_glossaryBox.Visible = false;
			
			Disable();
		}
		
		private void Translate() {
		
		}
		
		/// <summary>
		/// The texts are set before the clips load, and this order works because each Pressed
		/// handler reads its audio field at press time. For example, pressing the word after this
		/// call plays the clip loaded from wordAudioFile.
		/// </summary>
		public void SetUpGlossaryForWord(string word, string wordAudioFile, string definition,string defAudioFile, string partOfSpeech, string partAudioFile, string extra, string extraAudioFile, string extraDetail, string extraDetailAudioFile) {
			SetWord(word);
			SetDefinition(definition);
			SetPartOfSpeech(partOfSpeech);
			SetExtra(extra);
			SetExtraDetail(extraDetail);
			SetUpAudio(wordAudioFile, defAudioFile, partAudioFile, extraAudioFile, extraDetailAudioFile);
		}
		
		/// <summary>
		/// Only the word and the definition change; part of speech, extra and extra detail keep
		/// their earlier texts and clips.
		/// </summary>
		public void SetUpGlossaryForWord(string wordString, string defString, IAudio wordAudio, IAudio defAudio) {
			
			SetWord(wordString);
			SetDefinition(defString);
			SetUpAudio(wordAudio, defAudio);
			
		}
		
		/// <summary>
		/// The clips are used as given, not loaded, and the highlight handlers are added to
		/// whatever handlers the clips already carry.
		/// </summary>
		public void SetUpAudio(IAudio wordAudio, IAudio defAudio) {
			_wordAudio = wordAudio;
			_definitionAudio = defAudio;
			
			_wordAudio.Started += (sender, args) => _wordText.Highlight();
			_wordAudio.Stopped += (sender, args) => _wordText.Unhighlight();
			_definitionAudio.Started += (sender, args) => _definitionText.Highlight();
			_definitionAudio.Stopped += (sender, args) => _definitionText.Unhighlight();
		}
		
		/// <summary>
		/// Each clip is loaded from its file name in the activity's media set, and handlers go on
		/// it. The word and definition clips are required. The other three clips are optional and
		/// are skipped when their file name is null.
		/// </summary>
		public void SetUpAudio(string wordAudioFile,string defAudioFile, string partAudioFile, string extraAudioFile, string extraDetailAudioFile) {
			_wordAudio = _activity.InitializeAudio(wordAudioFile, AudioType.Narration);
			_wordAudio.Started += (sender, args) => _wordText.Highlight();
			_wordAudio.Stopped += (sender, args) => _wordText.Unhighlight();
			if (partAudioFile != null) {
				_partOfSpeechAudio = _activity.InitializeAudio(partAudioFile, AudioType.Narration);
				_partOfSpeechAudio.Started += (sender, args) => _partOfSpeechText.Highlight();
				_partOfSpeechAudio.Stopped += (sender, args) => _partOfSpeechText.Unhighlight();
			}
			_definitionAudio = _activity.InitializeAudio(defAudioFile, AudioType.Narration);
			_definitionAudio.Started += (sender, args) => _definitionText.Highlight();
			_definitionAudio.Stopped += (sender, args) => _definitionText.Unhighlight();
			if (extraAudioFile != null) {
				_extraAudio = _activity.InitializeAudio(extraAudioFile, AudioType.Narration);
				_extraAudio.Started += (sender, args) => _extraText.Highlight();
				_extraAudio.Stopped += (sender, args) => _extraText.Unhighlight();
			}
			if (extraDetailAudioFile != null) {
				_extraDetailAudio = _activity.InitializeAudio(extraDetailAudioFile, AudioType.Narration);
				_extraDetailAudio.Started += (sender, args) => _extraDetailText.Highlight();
				_extraDetailAudio.Stopped += (sender, args) => _extraDetailText.Unhighlight();
			}
		}
		
		public string GetWord() {
			return _word;
		}
		
		public string GetDefinition() {
			return _definition;
		}
		
		/// <summary>
		/// The lambda reads _wordAudio when pressed, not when subscribed, so a clip assigned after
		/// this call still plays. Each call subscribes one more handler.
		/// </summary>
		public void SetWord(string word) {
			_word = word;
			_wordText.SetText(_word);
			_wordText.Pressed += (sender, args) => _activity.AudioManager.Play(_wordAudio);
		}
		
		public void SetDefinition(string def) {
			_definition = def;
			_definitionText.SetText(_definition);
			_definitionText.Pressed += (sender, args) => _activity.AudioManager.Play(_definitionAudio);
		}
		
		/// <summary>
		/// Same pattern as SetWord: a press plays whatever _partOfSpeechAudio holds at that moment.
		/// </summary>
		public void SetPartOfSpeech(string part) {
			_partOfSpeech = part;
			_partOfSpeechText.SetText(_partOfSpeech);
			_partOfSpeechText.Pressed += (sender, args) => _activity.AudioManager.Play(_partOfSpeechAudio);
		}
		
		public void SetExtra(string extra) {
			_extra = extra;
			_extraText.SetText(_extra);
			_extraText.Pressed += (sender, args) => _activity.AudioManager.Play(_extraAudio);
		}
		
		public void SetExtraDetail(string extraDetail) {
			_extraDetail = extraDetail;
			_extraDetailText.SetText(_extraDetail);
			_extraDetailText.Pressed += (sender, args) => _activity.AudioManager.Play(_extraDetailAudio);
		}
		
		/// <summary>
		/// Like the other audio getters, this returns null until a SetUpAudio overload has assigned
		/// the clip.
		/// </summary>
		public IAudio GetWordAudio() {
			return _wordAudio;
		}
		
		public IAudio GetPartOfSpeechAudio() {
			return _partOfSpeechAudio;
		}
		
		public IAudio GetDefinitionAudio() {
			return _definitionAudio;
		}
		
		public IAudio GetExtraAudio() {
			return _extraAudio;
		}
		
		public IAudio GetExtraDetailAudio() {
			return _extraDetailAudio;
		}
		
		/// <summary>
		/// The whole layout is reapplied on each call with fixed coordinates. The extra and
		/// extra-detail texts are given no position, colour or layer here.
		/// </summary>
		public void Show() {
			_glossaryBox.Visible = true;
			_glossaryBox.ZIndex = GlossaryBoxZIndex;
			_closeButton.ZIndex = GlossaryBoxZIndex;
			_translateButton.ZIndex = GlossaryBoxZIndex;
			
			_glossaryBox.Location = new Point(55, 59);
			_closeButton.Location = new Point(534, 22);
			_translateButton.Location = new Point(40, 371);
			
			_closeButton.Resize(80, 80, true);
			_translateButton.Resize(80, 80, true);
			
			// The word at (70, 80) shares a row with the part of speech at (415, 80). The
			// definition sits below at y 145, wrapped to width 450 and left aligned.
			_wordText.Location = new Point(70, 80);
			_wordText.SetHighlightColor(Colors.Orange);
			// Box layer 50 plus one gives 51, so each text is placed one layer above the box.
			_wordText.ZIndex = _glossaryBox.ZIndex + 1;
			
			_definitionText.Location = new Point(70, 145);
			_definitionText.SetColor(117, 216, 181, 255);
			_definitionText.SetHighlightColor(Colors.Orange);
			_definitionText.WordWrap = true;
			_definitionText.Width = 450;
			_definitionText.TextAlignment = TextAlignment.Left;
			_definitionText.ZIndex = _glossaryBox.ZIndex + 1;
			
			_partOfSpeechText.Location = new Point(415, 80);
			_partOfSpeechText.SetColor(117, 216, 181, 255);
			_partOfSpeechText.SetHighlightColor(Colors.Orange);
			_partOfSpeechText.ZIndex = _glossaryBox.ZIndex + 1;
		}
		
		/// <summary>
		/// This covers the five texts and the close button; the translate button's state is not
		/// touched.
		/// </summary>
		public void Enable() {
			_wordText.Enable();
			_definitionText.Enable();
			_partOfSpeechText.Enable();
			_extraText.Enable();
			_extraDetailText.Enable();
			_closeButton.Enable();
		}
		
		public void Disable() {
			_wordText.Disable();
			_definitionText.Disable();
			_partOfSpeechText.Disable();
			_extraText.Disable();
			_extraDetailText.Disable();
			_closeButton.Disable();
		}
		
		/// <summary>
		/// True from Show until the close button runs Close, because it reads only the box's
		/// visibility.
		/// </summary>
		public bool IsOpen() {
			return _glossaryBox.Visible;
		}
		
		/// <summary>
		/// The texts and buttons always exist after construction, so they are disposed
		/// unconditionally, while each clip is null-checked because it may never have been loaded.
		/// The box goes last, after the buttons that were created with it.
		/// </summary>
		public void Dispose() {
			_wordText.Dispose();
			_definitionText.Dispose();
			_partOfSpeechText.Dispose();
			_extraText.Dispose();
			_extraDetailText.Dispose();
			if (_wordAudio != null) {
				_wordAudio.Dispose();
			}
			if (_definitionAudio != null) {
				_definitionAudio.Dispose();
			}
			if (_partOfSpeechAudio != null) {
				_partOfSpeechAudio.Dispose();
			}
			if (_extraAudio != null) {
				_extraAudio.Dispose();
			}
			if (_extraDetailAudio != null) {
				_extraDetailAudio.Dispose();
			}
			_translateButton.Dispose();
			_closeButton.Dispose();
			_glossaryBox.Dispose();
		}
	}
}
