using System;
using QuaviTix;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;


namespace SelvoVel.Passage {
    /// <summary>
    /// Shows one glossary word over a dimmed screen. Set GlossaryGraphics before calling
    /// Initialize, SetUpEvents or Close, and set GlossaryWord before Open.
    /// </summary>
    public class PassageGlossary {

        
        /***** CONSTANTS *****/
        protected const int GRAY_ZINDEX = 20;
        protected const int GLOSSARY_ZINDEX = 21;
        protected const int GLOSSARY_CLOSE_ZINDEX = 22;
        protected const int GLOSSARY_WORD_SIZE = 26;
        protected const int GLOSSARY_DEF_SIZE = 22;
        protected const int GLOSSARY_DEF_WIDTH = 590;
        protected const int PARTOFSPEECH_SIZE = 18;
        protected readonly Color DEFINITION_COLOR = Colors.Black;
        protected readonly Color PARTOFSPEECH_COLOR = Colors.Black;
        protected readonly Point WORD_POINT = new Point(120, 115);
        protected readonly Point DEFINITION_POINT = new Point(111, 188);
        protected readonly Point PARTOFSPEECH_POINT = new Point(210, 98);
        protected readonly Point ZERO_ZERO = new Point(0, 0);
        /********************/

        
        /***** INSTANCE VARIABLES *****/
        protected Activity _activity;
        protected IRectangleSprite _grayScreen;
        protected IText _wordText;
        protected IText _definitionText;
        protected IText _partOfSpeechText;
        /******************************/

        
        /***** PROPERTIES *****/
        public GlossaryBoxPassageGraphics GlossaryGraphics { get; set; }
        public PassageGlossaryWord GlossaryWord { get; set; }
        public IText WordText {
            get { return _wordText; }
        }
        protected bool _isOpen;
        public bool IsOpen {
            get { return _isOpen; }
        }
        /**********************/


        public PassageGlossary(Activity activity)
        {
            _isOpen = false;
            _activity = activity;
            // The gray screen covers the full 800 by 600 area at z-index 20, just below the box at
            // 21. This dims the lesson behind it. Its alpha of 220 out of 255 leaves the lesson
            // faintly visible.
            _grayScreen = _activity.InitializeRectangleSprite();
            _grayScreen.Location = ZERO_ZERO;
            _grayScreen.Width = 800;
            _grayScreen.Height = 600;
            _grayScreen.SetColor(new Color(128, 128, 128, 220));
            _grayScreen.ZIndex = GRAY_ZINDEX;
            _grayScreen.Visible = false;
        }

        /// <summary>
        /// Sets the initial Glossary Z values.  To be used after Glossary.FillGraphics()
        /// has been called.
        /// </summary>
        public virtual void Initialize(){
            GlossaryGraphics.Glossary.Location = new Point(0,0);
            GlossaryGraphics.Glossary.ZIndex = GLOSSARY_ZINDEX;
            GlossaryGraphics.Glossary.Visible = false;
            GlossaryGraphics.CloseGlossary.HighlightSprite = GlossaryGraphics.CloseGlossaryHighlight;
            GlossaryGraphics.CloseGlossary.Location = new Point(614, 74);
            GlossaryGraphics.CloseGlossary.ZIndex = GLOSSARY_CLOSE_ZINDEX;
            GlossaryGraphics.CloseGlossary.Visible = false;
        }
        

        /// <summary>
        /// Sets up the delegates for the close glossary button.
        /// </summary>
        public virtual void SetUpEvents() {
            // This repeats the highlight sprite assignment from Initialize, so SetUpEvents still
            // works if it is called on its own. Each call adds another set of handlers, so calling
            // it twice makes Close run twice per press.
            GlossaryGraphics.CloseGlossary.HighlightSprite = GlossaryGraphics.CloseGlossaryHighlight;
            GlossaryGraphics.CloseGlossary.PressBegan += (s,e) => GlossaryGraphics.CloseGlossary.Highlight();
            GlossaryGraphics.CloseGlossary.PressEnded += (s,e) => GlossaryGraphics.CloseGlossary.Unhighlight();
            GlossaryGraphics.CloseGlossary.Pressed += (s, e) => Close();
        }
        /// <summary>
        /// Closes the glossary
        /// </summary>
        public virtual void Close() {
            _isOpen = false;
            // Audio is interrupted first, so a word or definition still playing stops as the box
            // closes.
            _activity.AudioManager.InterruptAllAudio();
            _grayScreen.Visible = false;
            GlossaryGraphics.Glossary.Visible = false;
            GlossaryGraphics.CloseGlossary.Visible = false;
            GlossaryGraphics.CloseGlossary.Disable();
            // The word and definition texts are disposed but their fields keep their references, so
            // a later Enable or Highlight call before the next Open acts on disposed texts. Open
            // replaces the word and definition texts each time.
            if (_wordText != null)
                _wordText.Dispose();
            if (_definitionText != null)
                _definitionText.Dispose();
            // The part-of-speech field is cleared here, so a word with no part of speech leaves it
            // null.
            if (_partOfSpeechText != null) {
                _partOfSpeechText.Dispose();
                _partOfSpeechText = null;
            }
        }
        /// <summary>
        /// Opens the glossary.
        /// </summary>
        public virtual void Open() {
            // With no word set, Open does nothing. IsOpen stays false and the gray screen stays
            // hidden.
            if (GlossaryWord == null)
                return;
            _isOpen = true;
            _wordText = _activity.InitializeText(GlossaryWord.Word);
            _wordText.FontSize = GLOSSARY_WORD_SIZE;
            _wordText.Location = WORD_POINT;
            // The texts share the close button's z-index of 22, which is above the glossary box at
            // 21, so they draw on top of the box.
            _wordText.ZIndex = GLOSSARY_CLOSE_ZINDEX;
            _definitionText = _activity.InitializeText(GlossaryWord.Definition, GLOSSARY_DEF_SIZE, true);
            _definitionText.FontFamily = FontFamily.GenericSansSerif;
            _definitionText.SetColor(DEFINITION_COLOR);
            _definitionText.Width = GLOSSARY_DEF_WIDTH;
            _definitionText.Location = DEFINITION_POINT;
            _definitionText.ZIndex = GLOSSARY_CLOSE_ZINDEX;
            
            // The part of speech is shown wrapped in parentheses, so a noun appears as "(noun)".
            // When it is null, no text is created for it.
            if (GlossaryWord.PartOfSpeech != null) {
                _partOfSpeechText = _activity.InitializeText(String.Format("({0})", GlossaryWord.PartOfSpeech), PARTOFSPEECH_SIZE);
                _partOfSpeechText.FontFamily = FontFamily.GenericSerif;
                _partOfSpeechText.SetColor(PARTOFSPEECH_COLOR);
                _partOfSpeechText.Location = PARTOFSPEECH_POINT;
                _partOfSpeechText.ZIndex = GLOSSARY_CLOSE_ZINDEX;
            }

            _grayScreen.Visible = true;
            GlossaryGraphics.Glossary.Visible = true;
            GlossaryGraphics.CloseGlossary.Visible = true;
            GlossaryGraphics.CloseGlossary.Enable();
            // Open returns before user input is re-enabled, so the 15000 and false arguments are
            // passed to EnableUserInput unchanged; their meaning lies inside Activity.
            _activity.EnableUserInput(15000, false);
        }
        /// <summary>
        /// Enables the texts for the word, definition, and partOfSpeech
        /// </summary>
        public void Enable() {
            // Open must have been called first, or the word and definition texts are null here.
            _wordText.Enable();
            _definitionText.Enable();
            if (_partOfSpeechText != null)
                _partOfSpeechText.Enable();
        }
        /// <summary>
        /// Plays the word's audio
        /// </summary>
        public void PlayWord() {
            if (GlossaryWord == null)
                return;
            // WaitFor holds the state manager until the word audio finishes playing.
            _activity.StateManager.WaitFor(_activity.AudioManager.Play(GlossaryWord.WordAudio, false));
        }
        /// <summary>
        /// Plays the definition's audio
        /// </summary>
        public void PlayDefinition() {
            if (GlossaryWord == null)
                return;
            _activity.StateManager.WaitFor(_activity.AudioManager.Play(GlossaryWord.DefinitionAudio, false));
        }
        /// <summary>
        /// Highlights the word in the glossary.
        /// </summary>
        public void HighlightWord() {
            // Open must have been called first, or the word text is null here.
            _wordText.Highlight();
        }
        /// <summary>
        /// Removes the highlight over the word.
        /// </summary>
        public void UnhighlightWord() {
            _wordText.Unhighlight();
        }
        /// <summary>
        /// Highlights the definition of the glossary.
        /// </summary>
        public void HighlightDefinition() {
            _definitionText.Highlight();
        }
        /// <summary>
        /// Removes the highlight over the definition.
        /// </summary>
        public void UnhighlightDefinition() {
            _definitionText.Unhighlight();
        }
        
        /// <summary>
        /// Starts flashing the close button.
        /// </summary>
        public virtual void StartFlashingClose() {
            GlossaryGraphics.CloseGlossary.StartFlashing();
        }
        /// <summary>
        /// Stops flashing the close button.
        /// </summary>
        public virtual void StopFlashingClose() {
            GlossaryGraphics.CloseGlossary.StopFlashing();
        }
    }
}
