/*
 * Shows a glossary card for one entry (word, part of speech, definition and extra word info, with
 * translate and close buttons) and plays the entry's voice clips in order, highlighting the text
 * that belongs to each clip. The constructor creates the two card backgrounds, the buttons and
 * four text fields and wires their events; Update lays them out once, after the card media reports
 * downloaded. SetAndDisplayGlossaryInfo fills the text, disposes the previous entry's clips,
 * starts the new entry's downloads and sets a flag; Update waits until every one of those
 * downloads is finished, then shows the card, raises DisplayCompleted and starts reading. Start
 * and stop notifications from the shared audio manager are matched to clips by name to toggle text
 * highlights and to raise ReadingStarted and ReadingStopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace Lanvania.Framework.Components.Implementation
{
    public class GlossaryComponent : ComponentBase, IDisposable, IDownloadable, IGlossaryComponent
    {
        #region Glossary specific Constants

        /// <summary>
        /// Coordinates applied by Layout; they are relative to the parent each element has at that
        /// moment, which is the container at first and one of the two cards after an entry is set.
        /// </summary>
        private readonly Point _closeButtonLocation = new Point(526, 0);
        private readonly Point _translateButtonLocation = new Point(37, 367);

        private readonly Point _wordTextLocation = new Point(70, 80);
        private readonly Point _definitionTextLocation = new Point(70, 145);
        /// <summary>
        /// The X value is the right edge of the part-of-speech text, not its left edge:
        /// SetAndDisplayGlossaryInfo subtracts the text's natural width from it.
        /// </summary>
        private readonly Point _partOfSpeechTextLocation = new Point(505, 80);
        private readonly Point _extraInfoTextLocation = new Point(190, 382);

        private readonly Color _highlightColor = Colors.Orange;

        /// <summary>
        /// Colours keyed by part of speech, used for the part-of-speech, definition and extra-info
        /// text; a WordType with no entry here makes the dictionary indexer throw
        /// KeyNotFoundException in SetAndDisplayGlossaryInfo.
        /// </summary>
        private readonly Dictionary<WordType, Color> _wordColors = new Dictionary<WordType, Color>
        {
            {WordType.Adjective, new Color(217, 192, 76)},
            {WordType.Adverb, new Color(38, 109, 118)},
            {WordType.Article, new Color(205, 54, 63)},
            {WordType.Noun, new Color(112, 125, 160)},
            {WordType.Pronoun, new Color(54, 209, 56)},
            {WordType.Preposition, new Color(237, 125, 49)},
            {WordType.Conjunction, new Color(255, 217, 102)},
            {WordType.Verb, new Color(146, 208, 80)},
            {WordType.Phrase, new Color(0, 176, 240)},
            {WordType.Interjection, new Color(112, 48, 160)}
        };

        #endregion Glossary specific Constants

        #region Fields

        private readonly IGraphicFactory _graphicFactory;
        private readonly IButtonFactory _buttonFactory;
        private readonly ITextFactory _textFactory;
        private readonly IAudioFactory _audioFactory;
        private readonly IAudioManager _audioManager;

        private readonly IMediaSet _mediaSet;

        /// <summary>
        /// Full-screen rectangle that parents both cards and both buttons; the constructor puts it
        /// one z level above the parent so it draws over the background mask.
        /// </summary>
        protected readonly ISprite _glossaryContainer;

        /// <summary>
        /// Full-screen rectangle at the parent's own z level, enabled while an entry is displayed
        /// and disabled by HideGlossary.
        /// </summary>
        private readonly ISprite _backgroundMask;

        /// <summary>
        /// Left position of the part-of-speech text for the current entry; recomputed on each entry
        /// and reapplied by Layout, so a late Layout does not undo the right alignment.
        /// </summary>
        private Point _curPartOfSpeechTextLocation;

        /// <summary>
        /// Only one of the two cards is made visible by ShowGlossary, chosen by the current entry's
        /// Icon flag; entries with an icon use the card that also parents the icon graphic.
        /// </summary>
        protected IGraphic _glossaryCard;
        protected IGraphic _glossaryCardWithIcon;
        private IGraphic _icon;
        private IButtonSprite _translateButton;
        private IButtonSprite _closeButton;

        /// <summary>
        /// Null until the first entry is set; Width, Height and both audio manager handlers check
        /// it before using the entry's clips.
        /// </summary>
        private GlossaryEntryData _currentGlossaryEntryData;

        private bool _isEnabled;

        private Point _location;
        /// <summary>
        /// Per-entry clips, created by DownloadEntryMedia and disposed and nulled by
        /// CleanUpOldMedia; the optional ones stay null when the entry does not need them.
        /// </summary>
        private IAudio _textWordAudio;
        private IAudio _wordAudio;
        private IAudio _introAudio;
        private IAudio _definitionAudio;
        private IAudio _partOfSpeechAudio;
        private IAudio _translateAudio;
        /// <summary>
        /// Reused for every reading: Read clears it and refills it from the current clips, and the
        /// start handler compares against its first element.
        /// </summary>
        private readonly AudioSequence _entryAudio;
        /// <summary>
        /// One clip for the extra-info type, or two when the entry also has a detail; the stop
        /// handler relies on this count to find the last clip.
        /// </summary>
        private AudioSequence _extraInfoAudio;

        /// <summary>
        /// Download handles for the current entry's icon and clips; Update shows the card only when
        /// all of them report downloaded.
        /// </summary>
        private readonly List<DownloadWaitEvent> _mediaWaitEvents;

        /// <summary>
        /// Set by DownloadMedia and cleared by Update the first time the card media is downloaded,
        /// so Layout runs once.
        /// </summary>
        private bool _layout;
        /// <summary>
        /// Set at the end of SetAndDisplayGlossaryInfo and cleared by Update when the card is
        /// shown, so each entry is shown and read once.
        /// </summary>
        private bool _showGlossary;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// The order of steps matters: the container must exist before Location is set because the
        /// setter writes to it, and DownloadMedia must create the texts and buttons before
        /// AddEvents subscribes to them. The audio handlers can already fire before _entryAudio
        /// exists, but they return early while no entry has been set.
        /// </summary>
        public GlossaryComponent(GameObjectBase gameObject, IGraphicFactory graphicFactory, IButtonFactory buttonFactory,
            ITextFactory textFactory, IAudioFactory audioFactory, IAudioManager audioManager, IMediaSet mediaSet,
            IRectangleFactory rectangleFactory, Point location, ISprite parent) : base(gameObject)
        {
            _graphicFactory = graphicFactory;
            _buttonFactory = buttonFactory;
            _textFactory = textFactory;
            _audioFactory = audioFactory;
            _audioManager = audioManager;
            _mediaSet = mediaSet;

            _glossaryContainer = rectangleFactory.Create(Rect.FullScreen, parent);
            // The container is one level above the parent and the mask sits at the parent's level,
            // so the card is drawn above the mask.
            _glossaryContainer.ZIndex = parent.ZIndex + 1;

            _backgroundMask = rectangleFactory.Create(Rect.FullScreen, parent);
            _backgroundMask.ZIndex = parent.ZIndex;

            // Goes through the property so the container is moved as well as the field.
            Location = location;
            _curPartOfSpeechTextLocation = _partOfSpeechTextLocation;
            _mediaWaitEvents = new List<DownloadWaitEvent>();

            DownloadMedia();
            AddEvents();

            _entryAudio = new AudioSequence();
            _isEnabled = true;
        }

        #endregion Constructor

        #region Public Events

        public event EventHandler<PressEventArgs> GlossaryWordPressBegan;
        public event EventHandler<PressEventArgs> GlossaryWordPressEnded;
        public event EventHandler<PressEventArgs> GlossaryWordPressed;

        public event EventHandler<PressEventArgs> GlossaryDefinitionPressBegan;
        public event EventHandler<PressEventArgs> GlossaryDefinitionPressEnded;
        public event EventHandler<PressEventArgs> GlossaryDefinitionPressed;

        public event EventHandler<PressEventArgs> GlossaryPartOfSpeechPressBegan;
        public event EventHandler<PressEventArgs> GlossaryPartOfSpeechPressEnded;
        public event EventHandler<PressEventArgs> GlossaryPartOfSpeechPressed;

        public event EventHandler<PressEventArgs> ExtraInfoPressBegan;
        public event EventHandler<PressEventArgs> ExtraInfoPressEnded;
        public event EventHandler<PressEventArgs> ExtraInfoPressed;

        public event EventHandler<PressEventArgs> GlossaryTranslateButtonPressBegan;
        public event EventHandler<PressEventArgs> GlossaryTranslateButtonPressEnded;
        public event EventHandler<PressEventArgs> GlossaryTranslateButtonPressed;

        public event EventHandler<PressEventArgs> GlossaryCloseButtonPressBegan;
        public event EventHandler<PressEventArgs> GlossaryCloseButtonPressEnded;
        public event EventHandler<PressEventArgs> GlossaryCloseButtonPressed;

        /// <summary>
        /// Raised by ShowGlossary after the correct card and the buttons are made visible, just
        /// before reading starts.
        /// </summary>
        private EventHandler<EventArgs> _displayCompleted;

        public event EventHandler<EventArgs> DisplayCompleted
        {
            add { _displayCompleted += value; }
            remove { _displayCompleted -= value; }
        }

        /// <summary>
        /// Raised by the audio start handler when the first clip of the entry sequence begins.
        /// </summary>
        private EventHandler<AudioEventArgs> _readingStarted;

        public event EventHandler<AudioEventArgs> ReadingStarted
        {
            add { _readingStarted += value; }
            remove { _readingStarted -= value; }
        }

        /// <summary>
        /// Raised by the audio stop handler when the clip that ends the entry sequence stops: the
        /// definition, or the last extra-info clip when there is extra info.
        /// </summary>
        private EventHandler<AudioEventArgs> _readingStopped;

        public event EventHandler<AudioEventArgs> ReadingStopped
        {
            add { _readingStopped += value; }
            remove { _readingStopped -= value; }
        }

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Created by DownloadMedia under the plain card and moved to the chosen card for each
        /// entry by ChangeBackgroundGlossaryCard.
        /// </summary>
        public IText WordText { get; set; }
        public IText DefinitionText { get; set; }
        public IText PartOfSpeechText { get; set; }
        public IText ExtraInfoText { get; set; }

        #region ISub Implementation

        /// <summary>
        /// Starts true from the constructor and follows EnableGlossary and DisableGlossary.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
        }

        /// <summary>
        /// True when either card is shown; HideGlossary clears both.
        /// </summary>
        public bool IsVisible
        {
            get { return _glossaryCard.Visible || _glossaryCardWithIcon.Visible; }
        }

        public Point Location
        {
            get { return _location; }
            set { _location = _glossaryContainer.Location = value; }
        }

        public int ZIndex
        {
            get { return _glossaryContainer.ZIndex; }
            set { _glossaryContainer.ZIndex = value; }
        }

        /// <summary>
        /// Before any entry is set, or for an entry without an icon, this reports the plain card's
        /// size; otherwise it reports the size of the card with the icon.
        /// </summary>
        public double Width
        {
            get
            {
                return _currentGlossaryEntryData == null || !_currentGlossaryEntryData.Icon
                    ? _glossaryCard.Width
                    : _glossaryCardWithIcon.Width;
            }
        }

        public double Height
        {
            get
            {
                return _currentGlossaryEntryData == null || !_currentGlossaryEntryData.Icon
                    ? _glossaryCard.Height
                    : _glossaryCardWithIcon.Height;
            }
        }

        #endregion ISub Implementation

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Hides both cards and both buttons and disables the mask, but keeps the current entry and
        /// its clips. InterruptAllAudio acts on the shared audio manager, so any audio it is
        /// playing is cut, not only this card's reading.
        /// </summary>
        public void HideGlossary()
        {
            _backgroundMask.Disable();
            _glossaryCard.Visible = false;
            _glossaryCardWithIcon.Visible = false;
            _closeButton.Visible = false;
            _translateButton.Visible = false;

            _audioManager.InterruptAllAudio();
        }

        /// <summary>
        /// The translate button is enabled only when the student's first language is not English,
        /// the same condition under which DownloadEntryMedia creates the translation clip.
        /// </summary>
        public void EnableGlossary()
        {
            _isEnabled = true;
            _closeButton.Enable();
            WordText.Enable();
            DefinitionText.Enable();
            PartOfSpeechText.Enable();
            ExtraInfoText.Enable();

            if (Student.L1 != Language.English)
            {
                _translateButton.Enable();
            }
        }

        /// <summary>
        /// Unlike EnableGlossary, this disables the translate button whatever the student's
        /// language.
        /// </summary>
        public void DisableGlossary()
        {
            _isEnabled = false;
            _closeButton.Disable();
            _translateButton.Disable();
            WordText.Disable();
            DefinitionText.Disable();
            PartOfSpeechText.Disable();
            ExtraInfoText.Disable();
        }

        public void HighlightCloseButton()
        {
            _closeButton.Highlight();
        }

        public void UnHighlightCloseButton()
        {
            _closeButton.Unhighlight();
        }

        public void HighlightTranslateButton()
        {
            _translateButton.Highlight();
        }

        public void UnHighlightTranslateButton()
        {
            _translateButton.Unhighlight();
        }

        /// <summary>
        /// Fills in all text right away, but the card is not made visible here; Update shows it and
        /// starts the reading once all of the new entry's downloads finish.
        /// </summary>
        public void SetAndDisplayGlossaryInfo(GlossaryEntryData entryData)
        {
            _backgroundMask.Enable();
            // Moves the mask so it starts at the screen origin: with a screen location of (100,
            // 50) the mask is placed at (-100, -50), and a zero component leaves that coordinate
            // as it was.
            _backgroundMask.Location = GetRelativePointOfOrigin(_backgroundMask.Location, _backgroundMask.ScreenLocation);

            _currentGlossaryEntryData = entryData;

            WordText.SetText(entryData.Display);

            // The label is the enum name with underscores turned into spaces and lowercased, so a
            // value named Verb shows as "verb".
            PartOfSpeechText.SetText(entryData.PartOfSpeech.ToString().Replace("_", " ").ToLower());
            PartOfSpeechText.SetColor(_wordColors[entryData.PartOfSpeech]);
            // Right-aligns the text on X = 505: a natural width of 60 gives a left edge of 445.
            _curPartOfSpeechTextLocation = new Point(_partOfSpeechTextLocation.X - PartOfSpeechText.NaturalWidth,
                _partOfSpeechTextLocation.Y);
            PartOfSpeechText.Location = _curPartOfSpeechTextLocation;

            DefinitionText.SetText(entryData.Definition);
            DefinitionText.SetColor(_wordColors[entryData.PartOfSpeech]);

            // The extra line reads "Type: Detail", or just the type when the detail is null or
            // empty, and is blanked when the type is null so text from the previous entry does not
            // remain.
            if (entryData.ExtraWordInfo.Type != null)
            {
                if (!String.IsNullOrEmpty(entryData.ExtraWordInfo.Detail))
                {
                    ExtraInfoText.SetText(entryData.ExtraWordInfo.Type + ": " + entryData.ExtraWordInfo.Detail);
                }
                else
                {
                    ExtraInfoText.SetText(entryData.ExtraWordInfo.Type);
                }
                ExtraInfoText.SetColor(_wordColors[entryData.PartOfSpeech]);
            }
            else
            {
                ExtraInfoText.SetText(string.Empty);
            }

            // Must come before DownloadEntryMedia: it clears the wait list and disposes the old
            // clips that the new download fills and replaces.
            CleanUpOldMedia();
            DownloadEntryMedia(entryData);
            // Set last, once the wait list holds every new download, so Update cannot show the
            // card against a half-filled list.
            _showGlossary = true;
        }

        public void SetHighlightColor(Color color)
        {
            WordText.SetHighlightColor(color);
            PartOfSpeechText.SetHighlightColor(color);
            DefinitionText.SetHighlightColor(color);
            ExtraInfoText.SetHighlightColor(color);
        }

        public void StartFlashingCloseButton()
        {
            _closeButton.StartFlashing();
        }

        public void StopFlashingCloseButton()
        {
            _closeButton.StopFlashing();
        }

        /// <summary>
        /// Every flag defaults to false, so a call with no arguments removes the highlight from all
        /// four fields.
        /// </summary>
        public void HighlightGlossaryInfo(bool highlightWord = false, bool highlightPartOfSpeech = false,
            bool highlightDefinition = false, bool highlightExtraDetail = false)
        {
            if (highlightWord)
            {
                WordText.Highlight();
            }
            else
            {
                WordText.Unhighlight();
            }

            if (highlightPartOfSpeech)
            {
                PartOfSpeechText.Highlight();
            }
            else
            {
                PartOfSpeechText.Unhighlight();
            }

            if (highlightDefinition)
            {
                DefinitionText.Highlight();
            }
            else
            {
                DefinitionText.Unhighlight();
            }

            if (ExtraInfoText != null)
            {
                if (highlightExtraDetail)
                {
                    ExtraInfoText.Highlight();
                }
                else
                {
                    ExtraInfoText.Unhighlight();
                }
            }
        }

        /// <summary>
        /// Builds the reading order text-word clip, intro, word, part of speech, definition, then
        /// the extra-info clips, skipping optional clips that are null. The translation clip is
        /// never part of it and plays only from the translate button.
        /// </summary>
        private void Read()
        {
            // The sequence is reused, so it must be emptied or clips from the previous entry would
            // play again.
            _entryAudio.Audios.Clear();

            if (_textWordAudio != null) _entryAudio.Audios.Add(_textWordAudio);
            if (_introAudio != null) _entryAudio.Audios.Add(_introAudio);
            _entryAudio.Audios.Add(_wordAudio);
            if (_partOfSpeechAudio != null) _entryAudio.Audios.Add(_partOfSpeechAudio);
            _entryAudio.Audios.Add(_definitionAudio);
            // The extra-info clips are copied into the same sequence so they play straight after
            // the definition.
            if (_extraInfoAudio != null) _entryAudio.Audios.AddRange(_extraInfoAudio.Audios);

            _audioManager.Play(_entryAudio, false);
        }

        /// <summary>
        /// Returns location with each non-zero screen coordinate replaced by its negation; a zero
        /// screen coordinate keeps the original location value for that axis.
        /// </summary>
        public Point GetRelativePointOfOrigin(Point location, Point screenLocation)
        {
            var newLocation = location;

            if (screenLocation.X != 0)
            {
                newLocation.X = screenLocation.X*-1;
            }

            if (screenLocation.Y != 0)
            {
                newLocation.Y = screenLocation.Y*-1;
            }

            return newLocation;
        }

        #endregion Public Methods

        #region ComponentBase Implementation

        /// <summary>
        /// Called by the component base each frame; handles the one-time layout and the deferred
        /// showing of the current entry.
        /// </summary>
        protected override void Update()
        {
            // IsDownloaded covers only the two cards and two buttons, so layout does not wait for
            // any entry's media.
            if (_layout && IsDownloaded)
            {
                _layout = false;
                Layout();
            }
            // After an entry is set the list always holds at least the word and definition
            // downloads, so the card is never shown before those two clips are ready.
            if (_showGlossary && _mediaWaitEvents.All(loader => loader.IsDownloaded))
            {
                _showGlossary = false;

                if (_icon != null)
                {
                    // Centres the icon on (490, 275) within its card: an icon of 100 by 80 is
                    // placed at (440, 235).
                    _icon.Location = new Point(490 - _icon.Width/2, 275 - _icon.Height/2);
                }

                ShowGlossary();
            }
        }

        #endregion ComponentBase Implementation

        #region Private Methods

        #region Layout Methods

        /// <summary>
        /// Puts both cards at the container's origin, places buttons and texts at their fixed
        /// positions and sets wrapping, alignment and the orange highlight colour.
        /// </summary>
        private void Layout()
        {
            _glossaryCard.Location = Point.Origin;
            _glossaryCardWithIcon.Location = Point.Origin;

            _translateButton.Location = _translateButtonLocation;
            _closeButton.Location = _closeButtonLocation;

            WordText.Location = _wordTextLocation;
            PartOfSpeechText.Location = _curPartOfSpeechTextLocation;
            DefinitionText.Location = _definitionTextLocation;
            ExtraInfoText.Location = _extraInfoTextLocation;

            // ChangeBackgroundGlossaryCard also sets this width (285 or 560) for each entry, so
            // whichever of the two runs later decides the definition width.
            DefinitionText.Width = 450;
            DefinitionText.WordWrap = true;
            DefinitionText.TextAlignment = TextAlignment.CenterLeft;

            ExtraInfoText.WordWrap = true;
            ExtraInfoText.TextAlignment = TextAlignment.CenterLeft;

            SetHighlightColor(_highlightColor);
        }

        #endregion Layout Methods

        #region Media Methods

        /// <summary>
        /// Creates the card graphics, buttons and text fields from the media set and raises the
        /// layout flag; Update waits on IsDownloaded before laying them out.
        /// </summary>
        private void DownloadMedia()
        {
            _layout = true;
            _glossaryCard = _graphicFactory.Create(_mediaSet, "glossarycard_small", _glossaryContainer);
            _glossaryCardWithIcon = _graphicFactory.Create(_mediaSet, "glossarycard_small_icon", _glossaryContainer);

            // The button's second and third image names are the same rollover image here; likewise
            // for the close button below.
            _translateButton = _buttonFactory.Create(_mediaSet, "glossary_translate_button",
                "glossary_translate_button_rollover", "glossary_translate_button_rollover", _glossaryContainer);
            _closeButton = _buttonFactory.Create(_mediaSet, "glossary_defbox_close", "glossary_defbox_close_hi",
                "glossary_defbox_close_hi", _glossaryContainer);

            // All four texts start under the plain card; ChangeBackgroundGlossaryCard moves them
            // when an entry is set.
            WordText = _textFactory.Create(_glossaryCard);
            DefinitionText = _textFactory.Create(_glossaryCard);
            PartOfSpeechText = _textFactory.Create(_glossaryCard);
            ExtraInfoText = _textFactory.Create(_glossaryCard);
        }

        #endregion Media Methods

        /// <summary>
        /// Only reached from Update after SetAndDisplayGlossaryInfo, so the current entry is set
        /// when this runs.
        /// </summary>
        private void ShowGlossary()
        {
            if (_currentGlossaryEntryData.Icon)
            {
                _glossaryCardWithIcon.Visible = true;
            }
            else
            {
                _glossaryCard.Visible = true;
            }

            _translateButton.Visible = true;
            _closeButton.Visible = true;

            // Subscribers hear about the display before the audio starts, so anything they set up
            // is in place when ReadingStarted fires.
            _displayCompleted.RaiseEvent(this, new EventArgs());

            Read();
        }

        /// <summary>
        /// Drops the old wait handles and disposes every per-entry clip and the icon, setting each
        /// field back to null so Read and the handlers skip clips the new entry does not have.
        /// </summary>
        private void CleanUpOldMedia()
        {
            _mediaWaitEvents.Clear();

            if (_icon != null)
            {
                _icon.Dispose();
                _icon = null;
            }
            if (_textWordAudio != null)
            {
                _textWordAudio.Dispose();
                _textWordAudio = null;
            }
            if (_introAudio != null)
            {
                _introAudio.Dispose();
                _introAudio = null;
            }
            if (_wordAudio != null)
            {
                _wordAudio.Dispose();
                _wordAudio = null;
            }
            if (_partOfSpeechAudio != null)
            {
                _partOfSpeechAudio.Dispose();
                _partOfSpeechAudio = null;
            }
            if (_definitionAudio != null)
            {
                _definitionAudio.Dispose();
                _definitionAudio = null;
            }
            if (_extraInfoAudio != null)
            {
                // The extra-info sequence is not disposed itself; each clip in it is disposed and
                // the sequence reference is dropped.
                foreach (var audio in _extraInfoAudio.Audios)
                {
                    audio.Dispose();
                }
                _extraInfoAudio = null;
            }
            if (_translateAudio != null)
            {
                _translateAudio.Dispose();
                _translateAudio = null;
            }
        }

        /// <summary>
        /// Clip and icon names are built from the entry's FileName plus a fixed suffix; each
        /// created item's download handle is added to the wait list that Update checks.
        /// </summary>
        private void DownloadEntryMedia(GlossaryEntryData entryData)
        {
            if (entryData.Icon)
            {
                _icon = _graphicFactory.Create(_mediaSet, entryData.FileName + "_glossary_icon", _glossaryCardWithIcon);
                _mediaWaitEvents.Add(_icon.Download());

                // The icon card leaves a narrower area for the definition text (285) than the
                // plain card (560).
                ChangeBackgroundGlossaryCard(_glossaryCardWithIcon, 285);
            }
            else
            {
                ChangeBackgroundGlossaryCard(_glossaryCard, 560);
            }

            // Only for this one intro clip name is an extra clip of the word as it appears in the
            // text added, played first in Read.
            if (entryData.AudioIntroFileName != null && entryData.AudioIntroFileName.Equals("DBS_101_booster"))
            {
                var textFileName = entryData.WordInTextFileName;
                // Without a WordInTextFileName, the name comes from the entry's word with every
                // non-ASCII-letter removed, so "don't" becomes "dont" and the clip is
                // "dont_glossary_word".
                if (string.IsNullOrEmpty(textFileName))
                {
                    textFileName = entryData.Word;
                    var regex = new System.Text.RegularExpressions.Regex("[^a-zA-Z]");
                    textFileName = regex.Replace(textFileName, string.Empty);
                }
                _textWordAudio = _audioFactory.Create(_mediaSet, textFileName + "_glossary_word", AudioType.Voice, AudioRequirement.Primary);
                _mediaWaitEvents.Add(_textWordAudio.Download());
            }

            if (entryData.AudioIntroFileName != null)
            {
                _introAudio = _audioFactory.Create(_mediaSet, entryData.AudioIntroFileName, AudioType.Voice, AudioRequirement.Primary);
                _mediaWaitEvents.Add(_introAudio.Download());
            }

            _wordAudio = _audioFactory.Create(_mediaSet, entryData.FileName + "_glossary_word", AudioType.Voice, AudioRequirement.Primary);
            _mediaWaitEvents.Add(_wordAudio.Download());

            // Nouns get no part-of-speech clip; otherwise the name is "Booster_" plus the
            // lowercased enum name, for example "Booster_verb".
            if (entryData.PartOfSpeech != WordType.Noun)
            {
                _partOfSpeechAudio = _audioFactory.Create(_mediaSet, "Booster_" + entryData.PartOfSpeech.ToString().ToLower(), AudioType.Voice, AudioRequirement.Primary);
                _mediaWaitEvents.Add(_partOfSpeechAudio.Download());
            }

            _definitionAudio = _audioFactory.Create(_mediaSet, entryData.FileName + "_glossary_definition", AudioType.Voice, AudioRequirement.Primary);
            _mediaWaitEvents.Add(_definitionAudio.Download());

            // Spaces in the type become underscores in the clip name, so a type "past tense" loads
            // "Booster_past_tense".
            if (!string.IsNullOrEmpty(entryData.ExtraWordInfo.Type))
            {
                var typeAudio = _audioFactory.Create(_mediaSet,
                    "Booster_" + entryData.ExtraWordInfo.Type.Replace(" ", "_"), AudioType.Voice,
                    AudioRequirement.Primary);
                _mediaWaitEvents.Add(typeAudio.Download());

                IAudio detailAudio = null;
                if (!string.IsNullOrEmpty(entryData.ExtraWordInfo.Detail))
                {
                    detailAudio = _audioFactory.Create(_mediaSet, entryData.FileName + "_glossary_extra", AudioType.Voice,
                        AudioRequirement.Primary);
                    _mediaWaitEvents.Add(detailAudio.Download());
                }

                // The stop handler tells the one-clip and two-clip cases apart by this sequence's
                // count.
                _extraInfoAudio = detailAudio != null
                    ? new AudioSequence(new[] {typeAudio, detailAudio})
                    : new AudioSequence(new[] {typeAudio});
            }

            // Narration type rather than Voice; played only by TranslateButtonOnPressed.
            if (Student.L1 != Language.English)
            {
                _translateAudio = _audioFactory.Create(_mediaSet, entryData.FileName + "_glossary_translation", AudioType.Narration,
                    AudioRequirement.Primary);
                _mediaWaitEvents.Add(_translateAudio.Download());
            }
        }

        /// <summary>
        /// Moves all four texts and both buttons under the given card so they show with it, and
        /// sets the definition width to fit that card.
        /// </summary>
        private void ChangeBackgroundGlossaryCard(IGraphic glossaryCard, int textWidth)
        {
            WordText.ChangeParentTo(glossaryCard);
            PartOfSpeechText.ChangeParentTo(glossaryCard);
            DefinitionText.ChangeParentTo(glossaryCard);
            ExtraInfoText.ChangeParentTo(glossaryCard);
            _closeButton.ChangeParentTo(glossaryCard);
            _translateButton.ChangeParentTo(glossaryCard);

            DefinitionText.Width = textWidth;
        }

        #region Event Methods

        /// <summary>
        /// Each text and button gets an internal handler plus lambdas that forward its press events
        /// to this component's public events. For Pressed, the internal handler is attached before
        /// the forwarding lambda, so the clip is asked to play before outside Pressed subscribers
        /// run.
        /// </summary>
        private void AddEvents()
        {
            WordText.Pressed += WordTextOnPressed;
            WordText.PressBegan += (sender, args) => GlossaryWordPressBegan.RaiseEvent(sender, args);
            WordText.PressEnded += (sender, args) => GlossaryWordPressEnded.RaiseEvent(sender, args);
            WordText.Pressed += (sender, args) => GlossaryWordPressed.RaiseEvent(sender, args);

            DefinitionText.Pressed += DefinitionTextOnPressed;
            DefinitionText.PressBegan += (sender, args) => GlossaryDefinitionPressBegan.RaiseEvent(sender, args);
            DefinitionText.PressEnded += (sender, args) => GlossaryDefinitionPressEnded.RaiseEvent(sender, args);
            DefinitionText.Pressed += (sender, args) => GlossaryDefinitionPressed.RaiseEvent(sender, args);

            PartOfSpeechText.Pressed += PartOfSpeechTextOnPressed;
            PartOfSpeechText.PressBegan += (sender, args) => GlossaryPartOfSpeechPressBegan.RaiseEvent(sender, args);
            PartOfSpeechText.PressEnded += (sender, args) => GlossaryPartOfSpeechPressEnded.RaiseEvent(sender, args);
            PartOfSpeechText.Pressed += (sender, args) => GlossaryPartOfSpeechPressed.RaiseEvent(sender, args);

            ExtraInfoText.Pressed += ExtraInfoTextOnPressed;
            ExtraInfoText.PressBegan += (sender, args) => ExtraInfoPressBegan.RaiseEvent(sender, args);
            ExtraInfoText.PressEnded += (sender, args) => ExtraInfoPressEnded.RaiseEvent(sender, args);
            ExtraInfoText.Pressed += (sender, args) => ExtraInfoPressed.RaiseEvent(sender, args);

            _translateButton.PressBegan += (sender, args) => GlossaryTranslateButtonPressBegan.RaiseEvent(sender, args);
            _translateButton.PressBegan += ButtonOnPressBegan;
            _translateButton.PressEnded += (sender, args) => GlossaryTranslateButtonPressEnded.RaiseEvent(sender, args);
            _translateButton.PressEnded += ButtonOnPressEnded;
            _translateButton.Pressed += (sender, args) => GlossaryTranslateButtonPressed.RaiseEvent(sender, args);
            _translateButton.Pressed += TranslateButtonOnPressed;

            _closeButton.PressBegan += (sender, args) => GlossaryCloseButtonPressBegan.RaiseEvent(sender, args);
            _closeButton.PressBegan += ButtonOnPressBegan;
            _closeButton.PressEnded += (sender, args) => GlossaryCloseButtonPressEnded.RaiseEvent(sender, args);
            _closeButton.PressEnded += ButtonOnPressEnded;
            _closeButton.Pressed += (sender, args) => GlossaryCloseButtonPressed.RaiseEvent(sender, args);

            _audioManager.AudioStarted += AudioManagerOnAudioStarted;
            _audioManager.AudioStopped += AudioManagerOnAudioStopped;

            // The mask is given a Pressed handler that does nothing in response to the press.
            _backgroundMask.Pressed += (sender, args) => { };
        }

        /// <summary>
        /// Detaches the named handlers and the audio manager subscriptions; the forwarding lambdas
        /// are anonymous and are not removed here.
        /// </summary>
        private void CleanUpEvents()
        {
            WordText.Pressed -= WordTextOnPressed;
            DefinitionText.Pressed -= DefinitionTextOnPressed;
            PartOfSpeechText.Pressed -= PartOfSpeechTextOnPressed;
            ExtraInfoText.Pressed -= ExtraInfoTextOnPressed;

            _translateButton.PressBegan -= ButtonOnPressBegan;
            _translateButton.PressEnded -= ButtonOnPressEnded;
            _translateButton.Pressed -= TranslateButtonOnPressed;

            _closeButton.PressBegan -= ButtonOnPressBegan;
            _closeButton.PressEnded -= ButtonOnPressEnded;

            _audioManager.AudioStarted -= AudioManagerOnAudioStarted;
            _audioManager.AudioStopped -= AudioManagerOnAudioStopped;
        }

        /// <summary>
        /// Tapping a field replays only that field's clip, separately from the full reading; the
        /// audio handlers still highlight the field while it plays.
        /// </summary>
        private void ExtraInfoTextOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _audioManager.Play(_extraInfoAudio, false);
        }

        private void PartOfSpeechTextOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _audioManager.Play(_partOfSpeechAudio, false);
        }

        private void DefinitionTextOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _audioManager.Play(_definitionAudio, false);
        }

        private void WordTextOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _audioManager.Play(_wordAudio, false);
        }

        /// <summary>
        /// Highlights the pressed button for the length of the press; a sender that is not a button
        /// sprite is ignored.
        /// </summary>
        private void ButtonOnPressBegan(object sender, PressEventArgs pressEventArgs)
        {
            var button = sender as IButtonSprite;
            if (button == null)
            {
                return;
            }

            button.Highlight();
        }

        /// <summary>
        /// Pairs with ButtonOnPressBegan to remove the highlight when the press ends.
        /// </summary>
        private void ButtonOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            var button = sender as IButtonSprite;
            if (button == null)
            {
                return;
            }

            button.Unhighlight();
        }

        private void TranslateButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            _audioManager.Play(_translateAudio, false);
        }

        /// <summary>
        /// Matches the started clip by name, ignoring case, against the current entry's clips.
        /// ReadingStarted fires when the first clip of the last built sequence starts, which is the
        /// text-word clip if present, else the intro, else the word. Only the first extra-info clip
        /// starts the extra-info highlight.
        /// </summary>
        private void AudioManagerOnAudioStarted(object sender, AudioEventArgs audioEventArgs)
        {
            if (_currentGlossaryEntryData == null)
            {
                return;
            }

            if (_entryAudio.Audios.Count > 0 &&
                string.Equals(audioEventArgs.AudioRecord.Name, _entryAudio.Audios[0].AudioName,
                    StringComparison.CurrentCultureIgnoreCase))
            {
                _readingStarted.RaiseEvent(this, audioEventArgs);
            }
            // The manager reports any audio it plays, so this also highlights when a single clip
            // is replayed by tapping its text.
            if (string.Equals(audioEventArgs.AudioRecord.Name, _wordAudio.AudioName,
                StringComparison.CurrentCultureIgnoreCase))
            {
                WordText.HighlightAllText();
            }
            else if (_partOfSpeechAudio != null &&
                     string.Equals(audioEventArgs.AudioRecord.Name, _partOfSpeechAudio.AudioName,
                         StringComparison.CurrentCultureIgnoreCase))
            {
                PartOfSpeechText.HighlightAllText();
            }
            else if (string.Equals(audioEventArgs.AudioRecord.Name, _definitionAudio.AudioName,
                StringComparison.CurrentCultureIgnoreCase))
            {
                DefinitionText.HighlightAllText();
            }
            else if (_extraInfoAudio != null &&
                     string.Equals(audioEventArgs.AudioRecord.Name, _extraInfoAudio.Audios.First().AudioName,
                         StringComparison.CurrentCultureIgnoreCase))
            {
                ExtraInfoText.HighlightAllText();
            }
        }

        /// <summary>
        /// Removes the highlight of the field whose clip stopped and raises ReadingStopped when the
        /// clip that ends Read's order stops. With type and detail, that is the detail clip: when
        /// the type clip stops nothing happens, and the highlight set at its start stays on through
        /// the detail.
        /// </summary>
        private void AudioManagerOnAudioStopped(object sender, AudioEventArgs audioEventArgs)
        {
            if (_currentGlossaryEntryData == null)
            {
                return;
            }

            if (string.Equals(audioEventArgs.AudioRecord.Name, _wordAudio.AudioName,
                StringComparison.CurrentCultureIgnoreCase))
            {
                WordText.UnHighlightAllText();
            }
            else if (_partOfSpeechAudio != null &&
                     string.Equals(audioEventArgs.AudioRecord.Name, _partOfSpeechAudio.AudioName,
                         StringComparison.CurrentCultureIgnoreCase))
            {
                PartOfSpeechText.UnHighlightAllText();
            }
            else if (string.Equals(audioEventArgs.AudioRecord.Name, _definitionAudio.AudioName,
                StringComparison.CurrentCultureIgnoreCase))
            {
                // With no extra info the definition is the last clip, so its stop ends the
                // reading; replaying the definition alone by tapping also raises ReadingStopped in
                // this case.
                DefinitionText.UnHighlightAllText();
                if (_extraInfoAudio == null)
                {
                    _readingStopped.RaiseEvent(this, audioEventArgs);
                }
            }
            else if (_extraInfoAudio != null)
            {
                if (_extraInfoAudio.Audios.Count == 1 && string.Equals(audioEventArgs.AudioRecord.Name,
                    _extraInfoAudio.Audios.First().AudioName,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    ExtraInfoText.UnHighlightAllText();
                    _readingStopped.RaiseEvent(this, audioEventArgs);
                }
                if (_extraInfoAudio.Audios.Count == 2 && string.Equals(audioEventArgs.AudioRecord.Name,
                    _extraInfoAudio.Audios.Last().AudioName,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    ExtraInfoText.UnHighlightAllText();
                    _readingStopped.RaiseEvent(this, audioEventArgs);
                }
            }
        }

        #endregion Event Methods

        #endregion Private Methods

        /// <summary>
        /// Detaches the handlers first so no audio notification reaches fields that are being
        /// disposed, then disposes the buttons, cards and texts.
        /// </summary>
        public void Dispose()
        {
            CleanUpEvents();
            _closeButton.Dispose();
            _translateButton.Dispose();
            _glossaryCard.Dispose();
            _glossaryCardWithIcon.Dispose();
            WordText.Dispose();
            DefinitionText.Dispose();
            PartOfSpeechText.Dispose();
            ExtraInfoText.Dispose();
        }

        /// <summary>
        /// True only when both cards and both buttons report downloaded; the texts and the entry
        /// clips are not part of it.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                return _glossaryCard.IsDownloaded && _glossaryCardWithIcon.IsDownloaded && _translateButton.IsDownloaded &&
                       _closeButton.IsDownloaded;
            }
        }

        /// <summary>
        /// Wraps this component in a DownloadWaitEvent, the same handle type the entry media
        /// downloads return.
        /// </summary>
        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        /// <summary>
        /// No loader is exposed; this always returns null.
        /// </summary>
        public IMediaElementLoader MediaElementLoader
        {
            get { return null; }
        }

        /// <summary>
        /// Exposes the close button, the cards and the container as plain sprites for callers that
        /// need to position or inspect them.
        /// </summary>
        public ISprite CloseButton
        {
            get { return _closeButton; }
        }

        public ISprite GlossaryCard
        {
            get { return _glossaryCard; }
        }

        public ISprite GlossaryCardWithIcon
        {
            get { return _glossaryCardWithIcon; }
        }

        public ISprite GlossaryContainer
        {
            get { return _glossaryContainer; }
        }
    }
}
