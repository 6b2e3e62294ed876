/*
 * Wraps one selectable text sprite built from the lines of a TextBoxData and adds clickable
 * choices, highlighting, bolding and line or per-word audio on top of it. The constructor sorts
 * the lines, decodes the BookOperations flags and builds the glossary sets. It then runs InitText
 * to create the text and its choices, and DownloadMedia to create audio for lines and for the
 * choices InitText made, so that order must hold. ReadTextBox and ReadLine play line audio through
 * the audio manager; in BoldedText mode its start and stop handlers highlight the spoken line and
 * re-insert bold tags recorded by BoldPhrase. A press records the word when it begins, then plays
 * that word's audio when enabled and raises Pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelvoVel.DecodableBooks;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using QuaviTix.Web.Util;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Primitives;
using ILogger = ValneRex.Framework.ILogger;

namespace Assets.Source.Framework.Components.Implementation
{
    /// <summary>
    /// Layout properties forward to the inner selectable text; the rest of the state tracks bold
    /// phrases, audio objects and the current read mode.
    /// </summary>
    public class TextBox : ComponentBase, ITextBox
    {
        private readonly ILogger _logger;

        private readonly TextBoxData _textBoxData;

        private readonly IMediaSet _mediaSet;

        private readonly ValneRex.Sprites.ISprite _parent;

        private readonly ISelectableTextFactory _selectableTextFactory;

        private readonly IAudioFactory _audioFactory;

        private readonly SelvoVel.IAudioManager _audioManager;

        private readonly IAudioSyncHighlighterFactory _audioSyncHighlighterFactory;
        /// <summary>
        /// Replaced whenever a Synchronized read starts (the previous one is disposed first) and
        /// disposed again in Dispose.
        /// </summary>
        private IAudioSyncHighlighter _audioSyncHighlighter;

        /// <summary>
        /// Created by InitText during construction; every position, size and visibility property
        /// reads and writes through it.
        /// </summary>
        protected ISelectableText Text;

        /// <summary>
        /// This and the next three flags are decoded once from the BookOperations bitmask in the
        /// constructor and never change.
        /// </summary>
        private readonly bool _allWordsClickable;

        private readonly bool _punctuationIsClickable;

        private readonly bool _enableAudioForEveryWord;

        private readonly bool _downloadLineMedia;

        /// <summary>
        /// Created empty in InitText and filled by DownloadMedia only when per-word audio is on;
        /// words without an entry just raise Pressed when clicked.
        /// </summary>
        private Dictionary<WordOccurrence, ValneRex.Sprites.IAudio> _wordAudio;

        /// <summary>
        /// Keyed by LineNumber and filled only when DownloadLineMedia is set; ReadTextBox plays all
        /// its values as one sequence, ReadLine plays a single entry.
        /// </summary>
        private readonly Dictionary<int, ValneRex.Sprites.IAudio> _lineAudio;

        /// <summary>
        /// Used to build a line audio name for lines that have none: the prefix, then "line", then
        /// the line number.
        /// </summary>
        private readonly string _defaultAudioPrefix;

        /// <summary>
        /// Set by the last ReadTextBox or ReadLine call; the audio manager handlers act only while
        /// it is BoldedText.
        /// </summary>
        private AudioHighlightOption _audioHighlightOption;

        /// <summary>
        /// Phrases bolded through BoldPhrase, each with the first line that contains it;
        /// UnBoldPhrase removes entries, UnBoldAllText clears them, and AddTagsForBoldedWords reads
        /// them.
        /// </summary>
        private readonly List<TextBoxLine> _boldWords;

        private readonly BookType _bookType;

        private readonly int _pageNumber;

        /// <summary>
        /// Set when a press begins and read when the press completes; null until the first press.
        /// </summary>
        private WordOccurrence _selectedWord;

        /// <summary>
        /// Looked up with the lowercased word in DownloadMedia, so only lowercase entries can
        /// match.
        /// </summary>
        private readonly List<string> _stretchWords;

        private readonly List<IndividualWordCase> _individualWordCases;

        private bool _isTouchScreenMode;

        /// <summary>
        /// Lowercased glossary entries; any selectable word found here gets no per-word audio.
        /// </summary>
        private HashSet<string> _glossaryWords;

        /// <summary>
        /// Glossary entries that SplitWords breaks into more than one part; runs of choices
        /// matching one of them also get no per-word audio.
        /// </summary>
        private List<string> _multiwordGlossary;

        private EventHandler<AudioSequenceEventArgs> _readTextBoxComplete;

        private EventHandler<ChoicePressEventArgs> _pressed;

        public event EventHandler<AudioSequenceEventArgs> ReadTextBoxComplete
        {
            add { _readTextBoxComplete += value; }
            remove { _readTextBoxComplete -= value; }
        }

        public event EventHandler<ChoicePressEventArgs> Pressed
        {            
            add { _pressed += value; }
            remove { _pressed -= value; }
        }

        public TextBoxData TextBoxData
        {
            get { return _textBoxData; }
        }


        /// <summary>
        /// Current choices of the inner text, each paired with its occurrence number.
        /// </summary>
        public IEnumerable<WordOccurrence> SelectableWords
        {
            get { return Text.GetChoicesWithOccurrences(); }
        }
        /// <summary>
        /// True from a matched line's AudioStarted to its AudioStopped in BoldedText mode; while
        /// set, HighlightPhrase and UnHighlightPhrase add bold tags to the phrase first.
        /// </summary>
        protected bool ReadingLineAudio { get; set; }



        /// <summary>
        /// The glossary sets are built before InitText and DownloadMedia because DownloadMedia
        /// reads them, and the selected word is cleared last.
        /// </summary>
        public TextBox(TextBoxParams textBoxParams)
            : base(textBoxParams.GameObject)
        {
            _logger = textBoxParams.Logger;
            _textBoxData = textBoxParams.TextBoxData;
            // Sorting makes InitText concatenate lines in number order and lets ReadLine index
            // Lines[lineNumber - 1], which finds the right line only when numbers run 1, 2, 3
            // without gaps.
            _textBoxData.Lines = _textBoxData.Lines.OrderBy(x => x.LineNumber).ToList();
            _mediaSet = textBoxParams.MediaSet;
            _selectableTextFactory = textBoxParams.SelectableTextFactory;
            _audioFactory = textBoxParams.AudioFactory;
            _audioManager = textBoxParams.AudioManager;
            _audioSyncHighlighterFactory = textBoxParams.AudioSyncHighlighterFactory;
            _parent = textBoxParams.Parent;
            // A flag counts as set only when all of its bits are present in the mask.
            _allWordsClickable = (textBoxParams.BookOperations & BookOperations.AllWordsClickable) ==
                                    BookOperations.AllWordsClickable;
            _punctuationIsClickable = (textBoxParams.BookOperations & BookOperations.PunctuationIsClickable) ==
                                    BookOperations.PunctuationIsClickable;
            _enableAudioForEveryWord = (textBoxParams.BookOperations & BookOperations.EnableAudioForEveryWord) ==
                                    BookOperations.EnableAudioForEveryWord;
            _downloadLineMedia = (textBoxParams.BookOperations & BookOperations.DownloadLineMedia) ==
                                    BookOperations.DownloadLineMedia;
            _defaultAudioPrefix = textBoxParams.DefaultAudioPrefix;
            // A null stretch list becomes empty so DownloadMedia can call Contains without a null
            // check.
            _stretchWords = textBoxParams.StretchWords ?? new List<string>();
            _lineAudio = new Dictionary<int, ValneRex.Sprites.IAudio>();
            _boldWords = new List<TextBoxLine>();
            _bookType = textBoxParams.BookType;
            _pageNumber = textBoxParams.PageNumber;
            _individualWordCases = textBoxParams.IndividualWordCases;
            _isTouchScreenMode = (textBoxParams.BookOperations & BookOperations.TouchScreenMode) ==
                                    BookOperations.TouchScreenMode;

            // A missing glossary yields empty sets, so every word is eligible for per-word audio.
            if (textBoxParams.Glossary == null)
            {
                _glossaryWords = new HashSet<string>();
                _multiwordGlossary =new List<string>();
            }
            else
            {
                // Lowercasing makes entries that differ only by case collapse into one set member.
                _glossaryWords = textBoxParams.Glossary.Select(x => x.Word.ToLowerInvariant()).ToHashSet();
                _multiwordGlossary = _glossaryWords.Where(x => x.SplitWords().Length > 1).ToList();
            }
            InitText();
            DownloadMedia();
            _selectedWord = null;
        }

        /// <summary>
        /// Line texts are appended with no separator, so any spaces or breaks between lines must be
        /// part of the line texts themselves.
        /// </summary>
        private void InitText()
        {
            var builder = new StringBuilder();
            foreach (var lineData in _textBoxData.Lines)
            {
                builder.Append(lineData.Text);
            }

            Text = _selectableTextFactory.Create(builder.ToString());
            Text.ChangeParentTo(_parent, false);
            Text.Location = _textBoxData.Location;
            Text.HighlightChoiceWhenSelected = false;
            Text.TextObject.SetColor(_textBoxData.TextColor);
            Text.TextObject.SetHighlightColor(_textBoxData.HighlightColor);
            Text.TextObject.FontSize = _textBoxData.FontSize;
            Text.TextObject.FontFamily = _textBoxData.FontFamily;
            Text.TextObject.TextAlignment = _textBoxData.TextAlignment;
            // A width of zero or less means auto-size: a natural width of 240 gives 241.
            Text.Width = _textBoxData.Width > 0 ? _textBoxData.Width : Text.TextObject.NaturalWidth + 1; //give a little leeway to avoid unexpected line breaks
            Text.ChoicePressBegan += TextOnChoicePressBegan;
            Text.ChoicePressEnded += TextOnChoicePressEnded;
            Text.ChoicePressed += TextOnChoicePressed;
            // In touch screen mode the text object passes events through.
            Text.TextObject.PassthroughEvents = _isTouchScreenMode;

            _wordAudio= new Dictionary<WordOccurrence, ValneRex.Sprites.IAudio>();

            // In either mode every word becomes a choice, with punctuation only when its flag is
            // set and the individual word case words handed along.
            if (_enableAudioForEveryWord || _allWordsClickable)
            {
                Text.AddAllWordsAsChoices(_punctuationIsClickable, _individualWordCases.Select(c=>c.Word).ToList());
            }
        }

        /// <summary>
        /// X, Y, ZIndex, Location, Visible, Width and Height all read and write the inner text
        /// directly.
        /// </summary>
        public double X
        {
            get { return Text.X; }
            set { Text.X = value; }
        }

        public double Y
        {
            get { return Text.Y; }
            set { Text.Y = value; }
        }

        public int ZIndex
        {
            get { return Text.ZIndex; }
            set { Text.ZIndex = value; }
        }

        public Point Location
        {
            get { return Text.Location; }
            set { Text.Location = value; }
        }

        public bool Visible
        {
            get { return Text.Visible; }
            set { Text.Visible = value; }
        }

        public double Width
        {
            get { return Text.Width; }
            set { Text.Width = value; }
        }

        public double Height
        {
            get { return Text.Height; }
            set { Text.Height = value; }
        }

        /// <summary>
        /// Searches the lowercased, tag-stripped text for the instance-th whole-word match,
        /// counting from 1, and returns that position's location plus the text's screen offset. For
        /// "the cat and the dog", "the" and instance 2, the first match at 0 moves the search to 3,
        /// the second match is at 12, and index 12 is converted. An instance below 1 or past the
        /// last match returns Point.Origin.
        /// </summary>
        public Point GetWordLocation(string word, int instance)
        {
            var text = Text.TextObject.GetText().ToLower().StripHtmlFormatting();
            if (text.Contains(word.ToLower()))
            {
                int startingIndex = 0;
                int counter = 0;
                while ((startingIndex = text.WholeWordIndexOf(word, startingIndex)) != -1)
                {
                    if (++counter == instance)
                    {
                        return Text.TextObject.ConvertPositionToLocation(startingIndex).Add(new Point(Text.TextObject.ScreenX, Text.TextObject.ScreenY));
                    }
                    startingIndex += word.Length;
                }
            }

            return Point.Origin;
        }

        /// <summary>
        /// Same search as GetWordLocation but converts the index just past the match: "cat" in "the
        /// cat" at index 4 gives position 7.
        /// </summary>
        public Point GetEndOfWordLocation(string word, int instance)
        {
            var text = Text.TextObject.GetText().ToLower().StripHtmlFormatting();
            if (text.Contains(word.ToLower()))
            {
                int startingIndex = 0;
                int counter = 0;
                while ((startingIndex = text.WholeWordIndexOf(word, startingIndex)) != -1)
                {
                    if (++counter == instance)
                    {
                        return Text.TextObject.ConvertPositionToLocation(startingIndex + word.Length).Add(new Point(Text.TextObject.ScreenX, Text.TextObject.ScreenY));
                    }
                    startingIndex += word.Length;
                }
            }

            return Point.Origin;
        }

        /// <summary>
        /// The audio manager handlers are subscribed on every call and removed in
        /// AudioSequenceOnStopped, which also raises ReadTextBoxComplete when the sequence stops. A
        /// Synchronized read gets a fresh highlighter over the whole text; other options only
        /// change what the start and stop handlers do.
        /// </summary>
        public AudioWaitEvent ReadTextBox(AudioHighlightOption audioHighlightOption)
        {
            _audioManager.AudioStarted += AudioManagerOnAudioStarted;
            _audioManager.AudioStopped += AudioManagerOnAudioStopped;
            _audioHighlightOption = audioHighlightOption;

            var audioSequence = new AudioSequence(_lineAudio.Values.ToArray());
            audioSequence.Stopped += AudioSequenceOnStopped;
            if (audioHighlightOption == AudioHighlightOption.Synchronized)
            {
                if (_audioSyncHighlighter != null)
                {
                    _audioSyncHighlighter.Dispose();
                }
                _audioSyncHighlighter = _audioSyncHighlighterFactory.Create(audioSequence, Text.TextObject);
            }
            return _audioManager.Play(audioSequence, false);
        }

        /// <summary>
        /// An unknown line number returns a wait event with nothing played. Only in BoldedText mode
        /// are the stop handler and the manager handlers attached, so only then does a line read
        /// raise ReadTextBoxComplete.
        /// </summary>
        public AudioWaitEvent ReadLine(int lineNumber, AudioHighlightOption audioHighlightOption)
        {
            if (!_lineAudio.ContainsKey(lineNumber))
            {
                return new AudioWaitEvent(_audioManager);
            }
            _audioHighlightOption = audioHighlightOption;
            var audioSequence = new AudioSequence(new[] { _lineAudio[lineNumber] });
            if (audioHighlightOption == AudioHighlightOption.Synchronized)
            {
                if (_audioSyncHighlighter != null)
                {
                    _audioSyncHighlighter.Dispose();
                }
                // The highlighter starts at the first ordinal match of the line text in the whole
                // text, which is -1 when the line text is not found there verbatim.
                var startIndex = Text.TextObject.GetText().IndexOf(_textBoxData.Lines[lineNumber-1].Text, StringComparison.Ordinal);
                _audioSyncHighlighter = _audioSyncHighlighterFactory.Create(audioSequence, Text.TextObject, true, startIndex);
            }
            if (audioHighlightOption == AudioHighlightOption.BoldedText)
            {
                _audioManager.AudioStarted += AudioManagerOnAudioStarted;
                _audioManager.AudioStopped += AudioManagerOnAudioStopped;
                audioSequence.Stopped += AudioSequenceOnStopped;
            }
            return _audioManager.Play(audioSequence, false);
        }

        /// <summary>
        /// Runs the stop handler directly: unsubscribes the manager handlers and raises
        /// ReadTextBoxComplete with null args, without stopping any audio itself.
        /// </summary>
        public void InterruptAudio()
        {
            AudioSequenceOnStopped(this, null);
        }

        public void Enable()
        {
            Text.Enable();
        }

        public void Disable()
        {
            Text.Disable();
        }

        /// <summary>
        /// Returns false when the phrase is not in the text and true without changes when it is
        /// already a choice. In all-words mode a multiword phrase first takes over its words: for
        /// choices [the, big, dog] and phrase "big dog", "big" at index 1 starts a run, "dog" at
        /// index 2 completes it, and both single-word choices are removed before the phrase is
        /// added.
        /// </summary>
        public bool AddSelectablePhrase(string phrase, int occurrence, bool wholeInstance = true, bool ignoreCase = false)
        {
            if (!VerifyPhraseIsInText(phrase, Text.TextObject.GetText(), wholeInstance, ignoreCase))
            {
                return false;
            }

            var choices = ignoreCase
                ? Text.GetChoices().Select(choice => choice.ToLowerInvariant())
                : Text.GetChoices();
            if (choices.Contains(phrase))
            {
                return true;
            }

            if (_enableAudioForEveryWord || _allWordsClickable)
            {
                // automatically resolve multiword glossary selectable lines by removing existing single-word glossary words
                var phraseWords = ignoreCase
                    ? phrase.ToLowerInvariant().SplitWords()
                    : phrase.SplitWords();
                if (phraseWords.Length > 1)
                {
                    // Works on a snapshot array, so removing choices during the scan does not
                    // shift the indices being compared.
                    var wordsWithOccurrences = Text.GetChoicesWithOccurrences().ToArray();
                    var matches = new List<WordOccurrence>();
                    for (int wordsIndex = 0; wordsIndex < wordsWithOccurrences.Length; wordsIndex++)
                    {
                        var wordOccurrence = wordsWithOccurrences[wordsIndex];
                        var possibleMatch = ignoreCase ? wordOccurrence.Word.ToLowerInvariant() : wordOccurrence.Word;
                        // A run can start only where a choice equals the first phrase word.
                        if (possibleMatch != phraseWords[0])
                        {
                            continue;
                        }
                        matches.Clear();
                        matches.Add(wordOccurrence);
                        for (int phraseWordsIndex = 1; phraseWordsIndex < phraseWords.Length; phraseWordsIndex++)
                        {
                            // Stops when the phrase would run past the last choice, so a partial
                            // run at the end removes nothing.
                            if (wordsIndex + phraseWordsIndex >= wordsWithOccurrences.Length)
                            {
                                break;
                            }
                            var matchWord = ignoreCase
                                ? wordsWithOccurrences[wordsIndex + phraseWordsIndex].Word.ToLowerInvariant()
                                : wordsWithOccurrences[wordsIndex + phraseWordsIndex].Word;
                            // A mismatch does not end the inner loop, but the count can then no
                            // longer reach the phrase length, so nothing is removed for that
                            // start.
                            if (matchWord == phraseWords[phraseWordsIndex])
                            {
                                matches.Add(wordsWithOccurrences[wordsIndex + phraseWordsIndex]);
                                if (matches.Count ==
                                    phraseWords.Length)
                                {
                                    // found all matches, remove them
                                    foreach (var stringOccurrence in matches)
                                    {
                                        // Every complete run in the text is removed, not only the
                                        // one at the requested occurrence; removal uses each
                                        // choice's exact stored word and occurrence.
                                        Text.RemoveChoice(
                                            stringOccurrence.Word,
                                            stringOccurrence.Occurrence,
                                            ignoreCase: false);
                                    }
                                    matches.Clear();
                                }
                            }
                        }
                    }
                }
            }

            // just add to selectables...
            Text.AddChoice(phrase, occurrence, wholeInstance, ignoreCase);
            return true;
        }

        /// <summary>
        /// Reports true whatever RemoveChoice does.
        /// </summary>
        public bool RemoveSelectablePhrase(string phrase, int occurrence, bool ignoreCase = false)
        {
            Text.RemoveChoice(phrase, occurrence, ignoreCase);
            return true;
        }

        public void RemoveAllSelectablePhrases()
        {
            Text.RemoveAllChoices();
        }

        /// <summary>
        /// Unlike InitText, punctuation is excluded and no individual word cases are passed.
        /// </summary>
        public void MakeAllWordsSelectable()
        {
            Text.AddAllWordsAsChoices(includePunctuation: false);
        }

        private void HighlightWord(string word, int occurrence)
        {
            Text.TextObject.HighlightText(word, occurrence);
        }

        /// <summary>
        /// While line audio is reading, recorded bold phrases inside the phrase are wrapped in
        /// &lt;b&gt; tags before the highlight is applied.
        /// </summary>
        public bool HighlightPhrase(string phrase, int occurrence, bool ignoreCase = false)
        {
            if (ReadingLineAudio)
            {
                phrase = AddTagsForBoldedWords(phrase, occurrence);
            }
            
            return Text.TextObject.HighlightText(phrase, occurrence, ignoreCase);
        }

        public bool UnHighlightPhrase(string phrase, int occurrence, bool ignoreCase = false)
        {
            if (ReadingLineAudio)
            {
                phrase = AddTagsForBoldedWords(phrase, occurrence);
            }

            return Text.TextObject.UnHighlightText(phrase, occurrence, ignoreCase);
        }

        public void UnHighlightAllText()
        {
            Text.TextObject.UnHighlightAllText();
        }

        /// <summary>
        /// The recorded line is the first line holding the phrase as a whole word, not necessarily
        /// the line holding the requested occurrence; the bold itself is applied to that occurrence
        /// in the whole text.
        /// </summary>
        public bool BoldPhrase(string phrase, int occurrence, bool ignoreCase = false)
        {
            int lineNumber = -1;
            bool found = false;
            var newOccurrence = 0;
            foreach (var lineData in TextBoxData.Lines)
            {
                found = VerifyPhraseIsInText(phrase, lineData.Text, true, ignoreCase);
                if (found)
                {
                    lineNumber = lineData.LineNumber;
                    break;
                }
            }
            if (!found)
            {
                return false;
            }

            newOccurrence = occurrence;

            var success = Text.TextObject.BoldText(phrase, newOccurrence, ignoreCase);
            if (!success)
            {
                _logger.WarnFormat("BoldPhrase failed to bold: [{0}] ", phrase);
                return false;
            }

            var textBoxLine = new TextBoxLine
            {
                Text = phrase,
                LineNumber = lineNumber
            };
            // A phrase and line pair is recorded at most once, however often it is bolded.
            if (!_boldWords.Contains(textBoxLine))
            {
                _boldWords.Add(textBoxLine);
            }
            return true;
        }

        /// <summary>
        /// The phrase must be in the text, in some line, and recorded in the bold list with that
        /// line; if any check fails it returns false and the text is left unchanged.
        /// </summary>
        public bool UnBoldPhrase(string phrase, int occurrence, bool ignoreCase = false)
        {
            int lineNumber = -1;
            bool found = false;

            if (!VerifyPhraseIsInText(phrase, Text.TextObject.GetText(), true, ignoreCase))
            {
                return false;
            }

            foreach (var lineData in TextBoxData.Lines)
            {
                found = VerifyPhraseIsInText(phrase, lineData.Text, true, ignoreCase);
                if (found)
                {
                    lineNumber = lineData.LineNumber;
                    break;
                }
            }

            if (!found)
            {
                return false;
            }

            var textBoxLine = new TextBoxLine
            {
                Text = phrase,
                LineNumber = lineNumber
            };

            var success = _boldWords.Remove(textBoxLine);

            if (!success)
            {
                return false;
            }

            return Text.TextObject.UnBoldText(phrase, occurrence, ignoreCase);

        }

        public void UnBoldAllText()
        {
            _boldWords.Clear();
            Text.TextObject.UnBoldAllText();
        }

        /// <summary>
        /// Checks only for a first match, whole-word or plain substring as chosen, optionally
        /// ignoring case.
        /// </summary>
        private static bool VerifyPhraseIsInText(string phrase, string text, bool wholeInstance = true, bool ignoreCase = false)
        {
            var index = wholeInstance
                ? text.NthWholeIndexOf(phrase, 1, ignoreCase)
                : text.NthIndexOf(phrase, 1, ignoreCase);
            if (index != -1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a new list, so callers cannot add or remove entries in the line audio map.
        /// </summary>
        public List<ValneRex.Sprites.IAudio> GetLineAudios()
        {
            return new List<ValneRex.Sprites.IAudio>(_lineAudio.Values);
        }

        public ValneRex.Sprites.IText GetText()
        {
            return Text.TextObject;
        }

        /// <summary>
        /// Word audio has its stop handler detached before disposal, then the inner text is
        /// disposed last.
        /// </summary>
        public void Dispose()
        {
            if (_audioSyncHighlighter != null)
            {
                _audioSyncHighlighter.Dispose();
            }
            foreach (var audio in _lineAudio.Values)
            {
                audio.Dispose();
            }
            foreach (var audio in _wordAudio.Values)
            {
                audio.Stopped -= OnWordStopped;
                audio.Dispose();
            }
            Text.Dispose();
        }

        /// <summary>
        /// Shared end point for ReadTextBox, BoldedText line reads and InterruptAudio: drops the
        /// manager handlers, then raises ReadTextBoxComplete.
        /// </summary>
        private void AudioSequenceOnStopped(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            _audioManager.AudioStarted -= AudioManagerOnAudioStarted;
            _audioManager.AudioStopped -= AudioManagerOnAudioStopped;
            _readTextBoxComplete.RaiseEvent(this, audioSequenceEventArgs);
        }
        
        /// <summary>
        /// Outside per-word audio mode the word is highlighted for as long as it is held; in that
        /// mode highlighting waits until its audio plays.
        /// </summary>
        private void TextOnChoicePressBegan(object sender, ChoicePressEventArgs choicePressEventArgs)
        {
            _selectedWord = new WordOccurrence(choicePressEventArgs.ChoicePressed, choicePressEventArgs.ChoiceOccurrence);
            if (!_enableAudioForEveryWord)
            {
                HighlightWord(_selectedWord.Word, _selectedWord.Occurrence);
            }
        }

        /// <summary>
        /// In per-word audio mode the highlight stays until the word audio stops and OnWordStopped
        /// clears it.
        /// </summary>
        private void TextOnChoicePressEnded(object sender, ChoicePressEventArgs choicePressEventArgs)
        {
            if (!_enableAudioForEveryWord)
            {
                UnHighlightAllText();
            }
        }

        /// <summary>
        /// Uses the word recorded at press begin, so the begin event must come first. Words without
        /// audio, such as glossary words, only raise Pressed; playing audio is stopped and
        /// restarted from the beginning. Every path raises Pressed once.
        /// </summary>
        private void TextOnChoicePressed(object sender, ChoicePressEventArgs choicePressEventArgs)
        {
            if (_enableAudioForEveryWord)
            {
                if (!_wordAudio.ContainsKey(_selectedWord))
                {
                    _pressed.RaiseEvent(this, choicePressEventArgs);
                    return;
                }
                if (_wordAudio[_selectedWord].IsPlaying)
                {
                    _wordAudio[_selectedWord].Stop();
                    UnHighlightAllText();
                }

                _audioManager.Play(_wordAudio[_selectedWord], false);
                HighlightWord(_selectedWord.Word, _selectedWord.Occurrence);
            }
            _pressed.RaiseEvent(this, choicePressEventArgs);
        }

        private void OnWordStopped(object sender, ValneRex.Sprites.AudioEventArgs audioEventArgs)
        {
            UnHighlightAllText();
        }

        /// <summary>
        /// Filling a missing AudioFile on the LineData itself is what lets GetTextFromAudioFileName
        /// later match the played audio name back to its line. Two lines with the same LineNumber
        /// make Dictionary.Add throw.
        /// </summary>
        private void DownloadMedia()
        {
            if (_downloadLineMedia)
            {
                foreach (var lineData in _textBoxData.Lines)
                {
                    if (string.IsNullOrEmpty(lineData.AudioFile))
                    {
                        lineData.AudioFile = _defaultAudioPrefix + "line" + lineData.LineNumber;
                    }
                    _lineAudio.Add(lineData.LineNumber, _audioFactory.Create(_mediaSet, lineData.AudioFile,
                                                                             AudioType.Line,
                                                                             AudioRequirement.Required));
                }
            }

            if (_enableAudioForEveryWord)
            {
                var selectables = Text.GetChoicesWithOccurrences().ToList();
                for (int i = 0; i < selectables.Count; i++)
                {
                    var selectable = selectables[i];
                    if (_glossaryWords.Contains(selectable.Word.ToLowerInvariant()))
                    {
                        continue;
                    }

                    // downloading audio for words in a multiword glossary phrase is not supported
                    bool continueOuterLoop = false;
                    // Each multiword entry is compared part by part, lowercased, against the
                    // choices starting at i; every part must match for the entry to count.
                    foreach (var multiwordGlossaryEntry in _multiwordGlossary)
                    {
                        var glossaryWords = multiwordGlossaryEntry.SplitWords();
                        for (int windex = 0; windex < glossaryWords.Length; windex++)
                        {
                            if (i + windex < selectables.Count &&
                                selectables[i + windex].Word.ToLowerInvariant() == glossaryWords[windex])
                            {
                                // found part of glossary, move forward past rest of list if we find them all
                                continueOuterLoop = true;
                            }
                            else
                            {
                                continueOuterLoop = false;
                                break;
                            }
                        }
                        if (continueOuterLoop)
                        {
                            // increment past glossary entry in loop
                            i += glossaryWords.Length-1;
                            break;
                        }
                    }

                    if (continueOuterLoop)
                    {
                        continue;
                    }

                    // The media name is built from book type, word, page, occurrence, the stretch
                    // flag and the individual word cases.
                    _wordAudio[selectable] = _audioFactory.Create(_mediaSet,
                                                                  BookHelpers.GetAudioMediaName(_bookType,
                                                                                                selectable.Word,
                                                                                                _pageNumber,
                                                                                                selectable.Occurrence,
                                                                                                _stretchWords.Contains(selectable.Word.ToLower()),
                                                                                                _individualWordCases),
                                                                  AudioType.Line,
                                                                  AudioRequirement.Required);
                    // The stop handler clears the highlight once the word audio ends.
                    _wordAudio[selectable].Stopped += OnWordStopped;
                }
            }
        }

        #region Implementation of IDownloadable


        /// <summary>
        /// True only when every line and word audio reports downloaded, and also when both maps are
        /// empty.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                return _lineAudio.Values.Count(audio => !audio.IsDownloaded) == 0 && _wordAudio.Values.Count(words => !words.IsDownloaded) == 0;
            }
        }

        public DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public IMediaElementLoader MediaElementLoader
        {
            // Throws on every read.
            get { throw new NotSupportedException(); }
        }

        #endregion

        /// <summary>
        /// Fires for every audio the manager starts; names that match no line of this box are
        /// ignored. The flag is set before highlighting so HighlightPhrase re-inserts bold tags,
        /// and the first case-insensitive match of the line text is highlighted.
        /// </summary>
        private void AudioManagerOnAudioStarted(object sender, ValneRex.Sprites.AudioEventArgs audioEventArgs)
        {
            if (_audioHighlightOption != AudioHighlightOption.BoldedText)
            {
                return;
            }

            var lineData = GetTextFromAudioFileName(audioEventArgs.Audio.AudioName);

            if (lineData != null)
            {
                ReadingLineAudio = true;

                var success = HighlightPhrase(lineData.Text, 1, true);
                if (!success)
                {
                    _logger.WarnFormat("TextBox AudioManagerOnAudioStarted: Couldn't highlight [{0}]", lineData.Text);
                }
            }
        }

        private void AudioManagerOnAudioStopped(object sender, ValneRex.Sprites.AudioEventArgs audioEventArgs)
        {
            if (_audioHighlightOption != AudioHighlightOption.BoldedText)
            {
                return;
            }

            var lineData = GetTextFromAudioFileName(audioEventArgs.Audio.AudioName);

            if (lineData != null)
            {
                // Unhighlighting runs before the flag is cleared, so the phrase gets the same bold
                // tags it had when highlighted.
                var success = UnHighlightPhrase(lineData.Text, 1, true);

                ReadingLineAudio = false;

                if (!success)
                {
                    _logger.WarnFormat("TextBox AudioManagerOnAudioStopped: Couldn't unhighlight [{0}]", lineData.Text);
                }
            }
        }

        /// <summary>
        /// Returns a new LineData, not the stored one, with the first matching line's text trimmed
        /// and its &lt;u&gt; and &lt;/u&gt; tags removed: " &lt;u&gt;Hi&lt;/u&gt; there " becomes
        /// "Hi there". Returns null when no line uses that audio name.
        /// </summary>
        private LineData GetTextFromAudioFileName(string audioFileName)
        {
            var matchingLines = _textBoxData.Lines.Where(line => line.AudioFile == audioFileName).ToArray();

            var matchCount = matchingLines.Length;

            if (matchCount == 0)
            {
                return null;
            }

            LineData matchedLine = new LineData();

            foreach (var line in _textBoxData.Lines)
            {
                if (line.AudioFile == audioFileName)
                {
                    var stripped = line.Text.Trim().Replace("<u>", string.Empty).Replace("</u>", string.Empty);

                    matchedLine.Text = stripped;
                    matchedLine.AudioFile = line.AudioFile;
                    matchedLine.LineNumber = line.LineNumber;
                    break;
                }
            }
            return matchedLine;
        }

        /// <summary>
        /// For each recorded bold phrase still present in the text (whole-word, ignoring case) and
        /// not already tagged at this occurrence, wraps it in &lt;b&gt; tags; each successful
        /// result feeds the next iteration. A null phrase is returned as null.
        /// </summary>
        private string AddTagsForBoldedWords(string phrase, int occurrence)
        {
            if (phrase == null)
            {
                return null;
            }

            foreach (var boldWord in _boldWords)
            {
                if (!VerifyPhraseIsInText(boldWord.Text, Text.TextObject.GetText(), true, true))
                {
                    continue;
                }

                var isAlreadyMarkedup = (phrase.EvaluateIfWordIsTagged(boldWord.Text, HtmlParse.RgxBoldTag, occurrence, true, true)) != null;
                    
                if (isAlreadyMarkedup)
                {
                    continue;
                }

                var tagResult = phrase.TagWord(boldWord.Text, occurrence, "<b>{0}</b>", true,
                                               true, true);

                if (tagResult.Success)
                {
                        phrase = tagResult.FormattedString;
                }
            }
            return phrase;
        }
    }
}
