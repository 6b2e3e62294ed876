/*
 * Runs a story-reading and fill-in-the-blank activity as a chain of numbered states. Each state is
 * a method that switches on StateManager.Interaction: it loads media in an early step, places it
 * in the next, plays or waits in later steps, and then requests another state. Init loads the data
 * for the chosen DataSet, and every state reads from it. Story page groups are read with
 * word-by-word highlighting, each page that has a blank becomes a BlankSentence, and one shuffled
 * BlankButton per distinct correct word is pressed and released over a sentence. _currentWordIndex
 * is reset in FillInTheBlank and advanced only in CorrectWord, and ReadLine, ChooseAWord,
 * IncorrectWord and GetCorrectButton all read it. After the last blank, notice states highlight
 * the sentences and optionally animate dataset words, and MoveOn can lead to a pronouns video.
 */
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Extensions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Extensions;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.Media;

namespace SelvoVel.TimeSeekers
{
    [ProductFeature(Product.All)]
    [ActivityVisibility(ReleaseLevel.PreAlpha, ReleaseVisibility.Internal)]
    public class TimeSeekers : Activity
    {
        /// <summary>
        /// State numbers used both in the [State] attributes and in StateManager.GoToState calls.
        /// Each value must stay unique, because the number alone decides which method runs next.
        /// </summary>
        protected const int IntroStateNum = 1;
        protected const int ReadAStoryStateNum = 2;
        protected const int FillInTheBlankStateNum = 3;
        protected const int ReadLineStateNum = 4;
        protected const int ChooseAWordStateNum = 5;
        protected const int IncorrectWordStateNum = 6;
        protected const int CorrectWordStateNum = 7;
        protected const int DirectingToNoticeStateNum = 8;
        protected const int AnimateFirstTextState = 9;
        protected const int SecondNoticeStateNum = 10;
        protected const int AnimateSecondTextsState = 11;
        protected const int DirectingToNoticeEndStateNum = 12;
        protected const int PronounsVideoStateNum = 13;

        /// <summary>
        /// Six target spots for the words animated in AnimateSecondTexts, laid out in two columns
        /// and three rows. Each word moves to the spot matching its index, so TextsToAnimate2 can
        /// hold at most six entries before the index runs past this array.
        /// </summary>
        private readonly Point[] _noticeWordPositions = { new Point(100, 320), new Point(470, 320), new Point(100, 390), new Point(470, 390), new Point(100, 460), new Point(470, 460) };
        /// <summary>
        /// Start point where each animated notice word is placed before it is scaled.
        /// </summary>
        private readonly Point _noticeWordCenterPoint = new Point(330, 400);
        /// <summary>
        /// Highlight colour given to the story text, used for the word currently being read.
        /// </summary>
        private readonly Color _highlightColor = new Color(219, 74, 46);

        #region Resources

        private TimeSeekersDataProvider _dataProvider;
        private TimeSeekersDatasetData _datasetData;
        private IVideo _introVideo;
        private IGraphic _watchScreen;
        private IAnimation _leoSign1;
        private IText _leoSign1Text;
        private IAudio _leoSignSfx;
        private IAudio _todayExploreSomethingInEnglish;
        private AudioSequence _topic;
        private int _storyPageIndex;                            // 1-based index.
        /// <summary>
        /// Position in the split page text of the next word to highlight on a story cue point. It
        /// is reset to 0 when the next-page button is pressed.
        /// </summary>
        private int _storyWordHighlightIndex;
        private IText _storyPageText;
        private IGraphic _storyPageIllustration;
        private IGraphic _storyShadow;
        private IGraphic _storyNextPageButtonShadow;
        private IButtonSprite _storyNextPageButton;
        private AudioSequence _storyPageAudio;
        private IAudio _firstLetsLookAtThisStory;
        private IAudio _clickHereToGoOn;
        private TimeSeekersStoryPageGroup _storyPageData;
        /// <summary>
        /// Count of cue points reached in the current line audio, which is also the index of the
        /// next word to highlight. SentenceAudioStopped resets it to 0.
        /// </summary>
        private int _lineWordsHighlighted;
        private int _currentWordIndex;                         // 0-based index.
        private IParticleSystem _screenTrans;
        private IGraphic _watchBlanks;
        private IAudio _screenTransSfx;
        private IAudio _youllFillInTheBlanks;
        private IAudio _putRightAnswerInBlank;
        private IAudio _sentenceAudio;
        private IAudio _correctSfx;
        private IAudio _incorrectSfx;
        private IAudio _clickHere;
        private IAudio _reward;
        private IAudio _ohLookAtThis;
        private IAudio _notice1;
        private IAudio _notice2;
        private IAudio _notice2B;
        private IAudio _notice3;
        private IText _textToAnimate1;
        private IAudio _textToAnimate1Audio;
        private IText _textToAnimate2;
        private IAudio _textToAnimate2Audio;
        private IAnimation _leoSign2;
        private IText _leoSign2Text;
        /// <summary>
        /// Index into TextsToAnimate2 and _noticeWordPositions for the word currently being
        /// animated. SecondNoticeState sets it to 0 before the first pass.
        /// </summary>
        private int _currentWordAnimationIndex;

        /// <summary>
        /// Story pages whose TextWithBlank is not "n/a", in dataset order. Indices match
        /// _blankSentences one for one, and _currentWordIndex walks both lists.
        /// </summary>
        private List<TimeSeekersStoryPage> _pagesWithBlanks;
        private List<BlankSentence> _blankSentences;
        /// <summary>
        /// Protected accessors that hand private members to subclasses without making the fields
        /// themselves writable.
        /// </summary>
        protected IButtonSprite test_storyNextPageButton { get { return _storyNextPageButton; } }
        protected List<BlankSentence> test_blankSentences { get { return _blankSentences; } }
        /// <summary>
        /// One button per distinct correct word, in shuffled order. Its order is therefore
        /// unrelated to _blankSentences, so buttons are matched to sentences by Word.
        /// </summary>
        private List<BlankButton> _blankButtons;
        protected List<BlankButton> test_blankButtons { get { return _blankButtons; } }
        private List<IText> _secondAnimatedTexts;
        private IVideo _pronounVideo;

        #endregion


        public TimeSeekers(ActivityDependencies dependencies)
            : base(dependencies)
        {
        }

        protected override void Init()
        {
            // Builds the data provider over the dynamic data source and reads the dataset selected
            // by DataSet once. Every state reads from _datasetData afterwards.
            _dataProvider = new TimeSeekersDataProvider(DynamicDataProvider);
            _datasetData = _dataProvider.GetDatasetData(DataSet);
        }

        [State(IntroStateNum)]
        public void IntroState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // First-time players see the long intro video and returning players see the
                    // short one.
                    _introVideo = InitializeVideo(IsFirstTimeEver ? "TS_intro_long" : "TS_intro_short");
                    _watchScreen = InitializeGraphic("TS_watch_story");
                    _leoSign1 = InitializeAnimation("TS_leosign1");
                    _leoSign1Text = InitializeText(_datasetData.LeoSignString1);
                    _leoSignSfx = InitializeAudio("TS_leo_sign_sfx", AudioType.SFX);
                    // The topic line is always queued in L1, and a second L2 copy is added only
                    // when the two languages differ, so the same recording is not heard twice.
                    var topicAudios = new List<IAudio> { InitializeAudio("TS_topic", AudioType.InstructionL1) };
                    if (Student.L1 != Student.L2)
                        topicAudios.Add(InitializeAudio("TS_topic", AudioType.InstructionL2));
                    _topic = new AudioSequence(topicAudios.ToArray());
                    _todayExploreSomethingInEnglish = InitializeAudio("TS1_1");
                    break;

                case 1:
                    _introVideo.Location = Point.Origin;
                    _introVideo.ZIndex = 1;

                    _leoSign1.Location = Point.Origin;
                    _watchScreen.Location = Point.Origin;

                    // The sign text starts almost transparent so that the FadeIn in step 5 can
                    // bring it up. The centred registration point makes the -23 degree turn pivot
                    // about the text's middle, which sits on the sign.
                    _leoSign1Text.Opacity = 0.01f;
                    _leoSign1Text.TextAlignment = TextAlignment.Center;
                    _leoSign1Text.FontSize = 30;
                    _leoSign1Text.Width = 164;
                    _leoSign1Text.CenterRegPoint();
                    _leoSign1Text.Location = new Point(227, 126);
                    _leoSign1Text.Rotate(-23, true, Axis.Z);
                    break;

                case 2:
                    StateManager.WaitFor(_introVideo.Play());
                    break;

                case 3:
                    _introVideo.Dispose();
                    StateManager.WaitFor(AudioManager.PlayInstruction(_todayExploreSomethingInEnglish));
                    break;

                case 4:
                    AudioManager.PlaySfx(_leoSignSfx, 0.5f);
                    StateManager.WaitFor(_leoSign1.Play());
                    break;

                case 5:
                    // The fade and the topic instruction are both registered as waits in the same
                    // interaction.
                    StateManager.WaitFor(_leoSign1Text.FadeIn());
                    StateManager.WaitFor(AudioManager.PlayInstruction(_topic));
                    break;

                case 6:
                    StateManager.WaitFor(_leoSign1.FadeOut());
                    StateManager.WaitFor(_leoSign1Text.FadeOut());
                    break;

                case 7:
                    // Sets the 1-based page index before entering ReadAStory, which uses the value
                    // 1 to load the shared story chrome.
                    _storyPageIndex = 1;
                    _leoSign1.Dispose();
                    _leoSign1Text.Dispose();
                    StateManager.GoToState(ReadAStoryStateNum);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(ReadAStoryStateNum)]
        public void ReadAStory()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The shadow, the next-page button and the two prompts are created only on the
                    // first page and reused on later pages. Every page creates a new illustration,
                    // text block and audio sequence.
                    if (_storyPageIndex == 1)
                    {
                        _storyShadow = InitializeGraphic("TS_storypage_shadow");
                        _storyNextPageButtonShadow = InitializeGraphic("TS_arrowbutton_shadow");
                        _storyNextPageButton = InitializeButtonSprite("TS_arrow_hi", null, "TS_arrow");
                        _firstLetsLookAtThisStory = InitializeAudio("TS1_2");
                        _clickHereToGoOn = InitializeAudio("TS1_3");
                    }
                    // The 1-based index is shifted to a 0-based list position. The group's pages
                    // are joined with spaces into one text block, and their sentence recordings
                    // are joined into one sequence. Cue points from all of these recordings
                    // therefore advance through the whole joined text.
                    _storyPageData = _datasetData.StoryPageGroups[_storyPageIndex - 1];
                    _storyPageIllustration = InitializeGraphic(_storyPageData.StoryPages[0].Illustration);
                    _storyPageText = InitializeText(string.Join(" ", _storyPageData.StoryPages.Select(page => page.Text).ToArray()), 30);
                    _storyPageAudio = new AudioSequence(_storyPageData.StoryPages.Select(page => InitializeAudio(page.SentenceAudio, AudioType.InstructionL1)).ToArray());
                    break;

                case 1:
                    // The button's Pressed handler is attached only once, on the first page.
                    // Attaching it on every page would make one press fire NextButtonPressed
                    // several times.
                    if (_storyPageIndex == 1)
                    {
                        _storyShadow.Location = new Point(157, 59);
                        _storyNextPageButtonShadow.Location = new Point(619, 251);
                        _storyNextPageButton.Location = new Point(644, 251);
                        _storyNextPageButton.Gray();
                        _storyNextPageButton.Pressed += NextButtonPressed;
                    }
                    // The layout tables are indexed by the group's position in StoryPageGroups,
                    // and only their first inner entry is used for the whole page.
                    var index = _datasetData.StoryPageGroups.IndexOf(_storyPageData);
                    _storyPageText.Height = 430;
                    _storyPageText.Width = _datasetData.Widths[index][0];
                    _storyPageText.FontSize = _datasetData.FontSizes[index][0];
                    _storyPageText.Location = _datasetData.TextLocations[index][0];
                    _storyPageText.VerticalContentAlignment = VerticalContentAlignment.Top;
                    _storyPageText.TextAlignment = TextAlignment.Left;
                    _storyPageText.SetHighlightColor(_highlightColor);
                    _storyPageText.WordWrap = true;
                    _storyPageIllustration.Location = new Point(180, 59);
                    break;

                case 2:
                    // Stops any sound effect still playing, such as the screen transition, before
                    // the page's narration starts.
                    AudioManager.InterruptSfxChannel();
                    if (_storyPageIndex == 1)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_firstLetsLookAtThisStory, false));
                    break;

                case 3:
                    if (_storyPageIndex == 1)
                        StateManager.WaitFor(Delay());
                    break;

                case 4:
                    // Each recording in the new sequence gets the cue handler, which steps the
                    // highlight one word forward. The Stopped handler clears the highlight at the
                    // end.
                    foreach (var audio in _storyPageAudio.Audios)
                    {
                        audio.CuePointReached += StoryCuePointReached;
                    }
                    _storyPageAudio.Stopped += StoryPageAudio_Stopped;

                    StateManager.WaitFor(AudioManager.PlayInstruction(_storyPageAudio, false));
                    break;

                case 5:
                    // The next-page button stays gray until the page narration has finished.
                    _storyNextPageButton.Ungray();
                    _storyNextPageButton.Enable();
                    break;

                case 6:
                    if (_storyPageIndex == 1)
                        StateManager.WaitFor(AudioManager.PlayInstruction(_clickHereToGoOn, false));
                    break;

                case 7:
                    // Both prompts are only played on the first page. Every page afterwards opens
                    // input for 15000 and keeps the click-here prompt as the last instruction.
                    EnableUserInput(15000, false);
                    AudioManager.SetLastInstruction(_clickHereToGoOn);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Highlights the word at _storyWordHighlightIndex and then moves the index forward.
        /// Because HighlightText selects a word by its text plus an occurrence number, repeated
        /// words are counted first. For example, in "the cat saw the dog" at index 3, the word is
        /// "the", words[0] matches, occurrence becomes 2, and the second "the" is highlighted.
        /// </summary>
        private void StoryCuePointReached(object sender, CuePointReachedEventArgs e)
        {
            _storyPageText.Unhighlight();
            var words = _storyPageText.GetText().SplitWords();
            var word = words[_storyWordHighlightIndex].StripHtmlFormatting().StripBeginningAndEndingPunctuation();
            var occurrence = 1;
            // The loop stops two short of the current index and compares stripped split words against
            // the stripped word. Copies carrying punctuation or formatting are counted too.
            for (var i = 0; i < _storyWordHighlightIndex - 1; i++)
            {
                if (words[i].StripHtmlFormatting().StripBeginningAndEndingPunctuation() == word)
                    occurrence++;
            }
            _storyWordHighlightIndex++;
            _storyPageText.HighlightText(word, occurrence);
        }

        /// <summary>
        /// Input is disabled first so that a second press cannot run this twice. While groups
        /// remain, the current page's illustration and text are disposed and ReadAStory is
        /// requested again with the next index. After the last group, the activity goes to
        /// FillInTheBlank, which disposes the last page itself.
        /// </summary>
        private void NextButtonPressed(object sender, PressEventArgs args)
        {
            DisableUserInput();
            _storyWordHighlightIndex = 0;
            if (_storyPageIndex < _datasetData.StoryPageGroups.Count)
            {
                _storyPageIllustration.Dispose();
                _storyPageText.Dispose();
                StateManager.GoToState(ReadAStoryStateNum);
                _storyPageIndex++;
            }
            else
            {
                StateManager.GoToState(FillInTheBlankStateNum);
            }
        }

        private void StoryPageAudio_Stopped(object sender, AudioSequenceEventArgs e)
        {
            _storyPageText.Unhighlight();
        }

        [State(FillInTheBlankStateNum)]
        public void FillInTheBlank()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _pagesWithBlanks = _datasetData.StoryPageGroups.SelectMany(storyPage => storyPage.StoryPages).Where(page => page.TextWithBlank != "n/a").ToList();

                    _screenTrans = InitializeParticleSystem("LensFlare");
                    _screenTransSfx = InitializeAudio("TS_screen_trans_sfx", AudioType.SFX);

                    _watchBlanks = InitializeGraphic("TS_watch_blanks");

                    // Each blank sentence is built from its page's blanked text, its correct word
                    // and its words to highlight, in the same order as _pagesWithBlanks.
                    _blankSentences = _pagesWithBlanks.Select(page => new BlankSentence(InitializeText(page.TextWithBlank), page.CorrectWord, page.WordsToHighlight, Factory.RectangleFactory)).ToList();
                    _blankButtons = new List<BlankButton>();
                    // Skips any page whose correct word already has a button. For example, correct
                    // words "he", "she", "he" give two buttons.
                    for (var i = 0; i < _pagesWithBlanks.Count; i++)
                    {
                        var pageData = _pagesWithBlanks[i];
                        var found = false;
                        for (var j = 0; j < _blankButtons.Count; j++)
                            if (_blankButtons[j].Word == pageData.CorrectWord) found = true;
                        if (found) continue;
                        _blankButtons.Add(new BlankButton(InitializeGraphic("TS_blank_button"), InitializeGraphic("TS_blank_button_hi"), InitializeGraphic("TS_blank_button_dim"), InitializeAudio(pageData.WordListAudio, AudioType.InstructionL1), InitializeText(pageData.CorrectWord), Factory.RectangleFactory));
                    }
                    // The buttons are shuffled so their positions do not reveal the sentence
                    // order.
                    _blankButtons.Shuffle(RandomFactory);

                    _youllFillInTheBlanks = InitializeAudio("TS1_4", AudioType.InstructionL2);
                    break;

                case 1:
                    _screenTrans.Location = new Point(400, 300);
                    _screenTrans.ZIndex = SecondNoticeStateNum;
                    break;

                case 2:
                    StateManager.WaitFor(AudioManager.PlaySfx(_screenTransSfx, 0.5f));
                    _screenTrans.Play();
                    break;

                case 3:
                    // The story media is disposed here, after the transition effect has started
                    // playing.
                    CleanUpStoryMedia();
                    _watchBlanks.Location = Point.Origin;
                    // Sentences are initialized before LayoutBlankSentences, which reads each
                    // sentence's Height to stack them.
                    for (var i = 0; i < _blankSentences.Count; i++)
                    {
                        _blankSentences[i].Initialize();
                    }
                    LayoutBlankSentences();
                    for (var i = 0; i < _blankButtons.Count; i++)
                    {
                        _blankButtons[i].Initialize();
                        // Buttons use four columns 168 apart, starting at x 75. Indices 0 to 3 sit
                        // at y 340 and all later ones at y 455. For example, index 5 is placed at
                        // (243, 455).
                        _blankButtons[i].Location = new Point(75 + (i % 4) * 168, i < 4 ? 340 : 455);
                        _blankButtons[i].PressBegan += WordButtonPressBegan;
                        _blankButtons[i].PressEnded += WordButtonPressEnded;
                    }
                    StateManager.WaitFor(Delay());
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_youllFillInTheBlanks));
                    break;

                case 5:
                    _screenTrans.Dispose();
                    // Starts the blank loop at the first sentence. CorrectWord advances this index
                    // until every sentence is done.
                    _currentWordIndex = 0;
                    StateManager.GoToState(ReadLineStateNum);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void CleanUpStoryMedia()
        {
            _storyPageIllustration.Dispose();
            _storyPageText.Dispose();
            _storyNextPageButton.Dispose();
            _storyShadow.Dispose();
            _storyNextPageButtonShadow.Dispose();
            _watchScreen.Dispose();
        }


        [State(ReadLineStateNum)]
        public void ReadLine()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // A new recording is loaded for each sentence, so the handlers attached in the
                    // next step are attached to a fresh instance each time.
                    _sentenceAudio = InitializeAudio(_pagesWithBlanks[_currentWordIndex].SentenceAudio, AudioType.InstructionL1);
                    break;

                case 1:
                    _sentenceAudio.Started += SentenceAudioStarted;
                    _sentenceAudio.CuePointReached += LineCuePointReached;
                    _sentenceAudio.Stopped += SentenceAudioStopped;

                    // Pressing the current sentence replays its recording through
                    // BlankSentencePressed.
                    _blankSentences[_currentWordIndex].Pressed += BlankSentencePressed;

                    StateManager.WaitFor(AudioManager.PlayInstruction(_sentenceAudio, false));
                    break;

                case 2:
                    StateManager.GoToState(ChooseAWordStateNum);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void SentenceAudioStarted(object sender, AudioEventArgs audioEventArgs)
        {
            _blankSentences[_currentWordIndex].ResetHighlight();
        }

        private void SentenceAudioStopped(object sender, AudioEventArgs audioEventArgs)
        {
            _lineWordsHighlighted = 0;
            _blankSentences[_currentWordIndex].Unhighlight();
        }

        /// <summary>
        /// Clears the previous highlight and highlights the next word. For example, the first cue
        /// highlights word 0 and the second highlights word 1.
        /// </summary>
        private void LineCuePointReached(object sender, CuePointReachedEventArgs e)
        {
            _blankSentences[_currentWordIndex].Unhighlight();
            _blankSentences[_currentWordIndex].HighlightWordAtIndex(_lineWordsHighlighted);
            _lineWordsHighlighted++;
        }

        private void BlankSentencePressed(object sender, PressEventArgs pressEventArgs)
        {
            AudioManager.Play(_sentenceAudio);
        }

        [State(ChooseAWordStateNum)]
        public void ChooseAWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _putRightAnswerInBlank = InitializeAudio("TS1_9");
                    break;

                case 1:
                    // Every button and the current sentence become pressable. The sentence audio
                    // followed by the TS1_9 prompt becomes the instruction that is replayed as the
                    // last instruction.
                    for (var i = 0; i < _blankButtons.Count(); i++)
                    {
                        _blankButtons[i].Enable();
                    }
                    _blankSentences[_currentWordIndex].Enable();

                    AudioManager.SetLastInstruction(new AudioSequence(_sentenceAudio, _putRightAnswerInBlank));
                    break;

                case 2:
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Plays the button's own word recording as soon as the press begins.
        /// </summary>
        private void WordButtonPressBegan(object sender, PressEventArgs args)
        {
            var button = sender as BlankButton;
            if (button != null)
                AudioManager.Play(button.IconAudio);
        }

        /// <summary>
        /// On release, only an enabled sentence whose blank overlaps the button's text counts. If
        /// the word matches, input is disabled, the button's text is hidden, the button is reset,
        /// the blank's highlight box is removed and CorrectWord is requested. Any other word sends
        /// the activity to IncorrectWord.
        /// </summary>
        private void WordButtonPressEnded(object sender, PressEventArgs args)
        {
            var button = sender as BlankButton;
            if (button == null)
                return;

            for (var i = 0; i < _blankSentences.Count; i++)
            {
                var sentence = _blankSentences[i];
                if (!sentence.IsEnabled || !sentence.IsBlankCollidingWith(button.Text)) continue;
                var correctWord = sentence.CorrectWord;

                if (button.Word == correctWord)
                {
                    DisableUserInput();
                    button.HideText();
                    button.Reset();
                    sentence.UnhighlightBlankWithRect();
                    StateManager.GoToState(CorrectWordStateNum);
                    return;
                }
                else
                {
                    DisableUserInput();
                    StateManager.GoToState(IncorrectWordStateNum);
                }
            }
        }
        [State(IncorrectWordStateNum)]
        public void IncorrectWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _incorrectSfx = InitializeAudio("TS_incorrect_word_sfx", AudioType.SFX);
                    _clickHere = InitializeAudio("TS1_10");
                    break;

                case 1:
                    // Disables all buttons, then enables only the one whose word fills the current
                    // blank, so the next release can only be correct.
                    for (var i = 0; i < _blankButtons.Count; i++)
                    {
                        _blankButtons[i].Disable();
                    }
                    // GetCorrectButton finds a match when the sentence reports the correct word it
                    // was built with, because a button was created for every page's correct word.
                    GetCorrectButton().Enable();
                    break;

                case 2:
                    GetCorrectButton().StartFlashing();
                    break;

                case 3:
                    // Cuts off any instruction still playing before the error sound.
                    AudioManager.InterruptAudio();
                    AudioManager.PlaySfx(_incorrectSfx, 0.5f);
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickHere));
                    break;

                case 5:
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(CorrectWordStateNum)]
        public void CorrectWord()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _correctSfx = InitializeAudio("TS_correct1_sfx", AudioType.SFX);
                    break;

                case 1:
                    // The word is placed into the blank and the sentence is disabled so later
                    // releases skip it. Layout is run again because the substitution can change
                    // the sentence's height, and every sentence below is positioned from the
                    // heights above it.
                    _blankSentences[_currentWordIndex].SubInCorrectWord();
                    _blankSentences[_currentWordIndex].Disable();
                    LayoutBlankSentences();
                    // Buttons are enabled again here, which undoes the Disable calls made in
                    // IncorrectWord.
                    for (var i = 0; i < _blankButtons.Count(); i++)
                    {
                        _blankButtons[i].Enable();
                    }
                    break;

                case 2:

                    AudioManager.InterruptAudio();
                    StateManager.WaitFor(AudioManager.PlaySfx(_correctSfx, 0.5f));
                    break;

                case 3:
                    // The index advances only after the success sound. When no pages with blanks
                    // remain, the activity goes to the notice states.
                    _currentWordIndex++;
                    StateManager.GoToState(_currentWordIndex < _pagesWithBlanks.Count ? ReadLineStateNum : DirectingToNoticeStateNum);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DirectingToNoticeStateNum)]
        public void DirectingToNotice()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The word buttons are no longer needed, so they are disabled and hidden
                    // before the notice sequence.
                    for (var i = 0; i < _blankButtons.Count; i++)
                    {
                        _blankButtons[i].Disable();
                        _blankButtons[i].Visible = false;
                    }
                    _reward = InitializeAudio(string.Format("TS1_reward{0}", RandomFactory.Next(1, 5)), AudioType.InstructionL1);
                    _ohLookAtThis = InitializeAudio("TS1_8", AudioType.InstructionL2);
                    _notice1 = InitializeAudio("TS_notice1", AudioType.InstructionL2);
                    break;

                case 1:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_reward, false));
                    break;

                case 2:
                    StateManager.WaitFor(Delay());
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_ohLookAtThis));
                    break;

                case 4:
                    // Passes each sentence the same vertical offset LayoutBlankSentences used: 3
                    // per row plus the heights of the rows above. This lines the highlight up with
                    // the text.
                    var textHeight = 0d;
                    for (var i = 0; i < _blankSentences.Count; i++)
                    {
                        _blankSentences[i].Gray();
                        _blankSentences[i].DirectedNoticeHighlight(i * 3 + textHeight);
                        textHeight += _blankSentences[i].Height;
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_notice1));
                    break;

                case 5:
                    // A dataset without TextsToAnimate1 skips straight to the second notice.
                    StateManager.GoToState(_datasetData.TextsToAnimate1 == null ? SecondNoticeStateNum : AnimateFirstTextState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(AnimateFirstTextState)]
        public void AnimateFirstText()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Only the first entry of TextsToAnimate1 is animated.
                    _textToAnimate1Audio = InitializeAudio(_datasetData.TextsToAnimate1[0].Audio, AudioType.InstructionL1);
                    _textToAnimate1 = InitializeText(_datasetData.TextsToAnimate1[0].Word, 30);
                    break;

                case 1:
                    _textToAnimate1.TextAlignment = TextAlignment.Center;
                    _textToAnimate1.Location = _noticeWordCenterPoint;
                    // The word grows to twice its font size over 2000 ms while its recording
                    // plays.
                    StateManager.WaitFor(ScaleTextToMultipleOfFontSize(_textToAnimate1, 2, 2000));
                    StateManager.WaitFor(AudioManager.PlayInstruction(_textToAnimate1Audio));
                    break;

                case 2:
                    _textToAnimate1.Dispose();
                    break;

                case 3:
                    StateManager.GoToState(SecondNoticeStateNum);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(SecondNoticeStateNum)]
        public void SecondNoticeState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _notice2 = InitializeAudio("TS_notice2", AudioType.InstructionL2);
                    break;

                case 1:
                    var textHeight = 0d;
                    for (var i = 0; i < _blankSentences.Count; i++)
                    {
                        _blankSentences[i].DirectedNoticeHighlight(i * 3 + textHeight);
                        textHeight += _blankSentences[i].Height;
                    }
                    StateManager.WaitFor(AudioManager.PlayInstruction(_notice2));
                    break;

                case 2:
                    _currentWordAnimationIndex = 0;
                    // The word index is reset before the loop. A dataset without TextsToAnimate2
                    // goes directly to the closing sign.
                    StateManager.GoToState(_datasetData.TextsToAnimate2 == null ? DirectingToNoticeEndStateNum : AnimateSecondTextsState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(AnimateSecondTextsState)]
        public void AnimateSecondTexts()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The list is created on the first pass and keeps every animated word so that
                    // CleanupForLeo can dispose them all together.
                    if (_secondAnimatedTexts == null) _secondAnimatedTexts = new List<IText>();
                    _textToAnimate2 = InitializeText(_datasetData.TextsToAnimate2[_currentWordAnimationIndex].Word, 30);
                    _textToAnimate2Audio = InitializeAudio(_datasetData.TextsToAnimate2[_currentWordAnimationIndex].Audio, AudioType.InstructionL1);
                    break;

                case 1:
                    _textToAnimate2.TextAlignment = TextAlignment.Center;
                    _textToAnimate2.Location = _noticeWordCenterPoint;
                    _secondAnimatedTexts.Add(_textToAnimate2);
                    break;

                case 2:
                    // The word grows to twice its font size and is read aloud, then grows toward
                    // three times while moving to its numbered spot in the grid.
                    StateManager.WaitFor(ScaleTextToMultipleOfFontSize(_textToAnimate2, 2, 1000));
                    StateManager.WaitFor(AudioManager.PlayInstruction(_textToAnimate2Audio));
                    break;

                case 3:
                    StateManager.WaitFor(ScaleTextToMultipleOfFontSize(_textToAnimate2, 3, 1000));
                    StateManager.WaitFor(_textToAnimate2.MoveTo(_noticeWordPositions[_currentWordAnimationIndex]));
                    break;

                case 4:
                    _currentWordAnimationIndex++;
                    break;

                case 5:
                    // The state repeats itself once per entry in TextsToAnimate2.
                    StateManager.GoToState(_currentWordAnimationIndex >= _datasetData.TextsToAnimate2.Count ? DirectingToNoticeEndStateNum : AnimateSecondTextsState);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Sizes the animation by measurement. A temporary text with the same content at FontSize
        /// times the multiplier is created, its height is divided by the current height, and that
        /// ratio is passed to ScaleTo. For example, a 30-point text 36 high with a multiplier of 2
        /// is measured at 60 points; if that is 72 high, the scale is 2. The temporary text is
        /// disposed before the wait is returned.
        /// </summary>
        private WaitEvent ScaleTextToMultipleOfFontSize(IText textToAnimate, double fontSizeMultiplier, double milliSeconds)
        {
            var tempTextSprite = InitializeText(textToAnimate.GetText(), textToAnimate.FontSize * fontSizeMultiplier);
            var result = textToAnimate.ScaleTo(tempTextSprite.Height / textToAnimate.Height, (int)milliSeconds);
            tempTextSprite.Dispose();
            return result;
        }

        [State(DirectingToNoticeEndStateNum)]
        public void DirectingToNoticeEnd()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    _leoSign2 = InitializeAnimation("TS_leosign2");
                    _leoSign2Text = InitializeText(_datasetData.LeoSignString2);
                    // _clickHere now holds TS1_7, whose start and stop callbacks highlight and
                    // unhighlight the MoveOn button.
                    _clickHere = InitializeAudio("TS1_7");
                    _notice3 = InitializeAudio("TS_notice3", AudioType.InstructionL2);
                    // The extra notice is loaded only for the same dataset and language pairs that
                    // later play it, so _notice2B is never played before it is initialized.
                    if (ShouldPlayNotice2B(DataSet, Student.L1))
                    {
                        _notice2B = InitializeAudio("TS_notice2b", AudioType.InstructionL2);
                    }
                    break;

                case 1:
                    _leoSign2.Location = Point.Origin;
                    // The second sign is placed but hidden until step 4. Its text is set up with
                    // the same values as the intro sign so that it sits on the board.
                    _leoSign2.Visible = false;

                    _leoSign2Text.Opacity = 0.01f;
                    _leoSign2Text.TextAlignment = TextAlignment.Center;
                    _leoSign2Text.FontSize = 30;
                    _leoSign2Text.Width = 164;
                    _leoSign2Text.CenterRegPoint();
                    _leoSign2Text.Location = new Point(227, 126);
                    _leoSign2Text.Rotate(-23, true, Axis.Z);
                    break;

                case 2:
                    if (ShouldPlayNotice2B(DataSet, Student.L1))
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(_notice2B, false));
                    }
                    break;

                case 3:
                    // The notice audio plays while the sentences receive their directed highlight,
                    // using the same per-row offsets as the layout.
                    StateManager.WaitFor(AudioManager.PlayInstruction(_notice3));

                    var textHeight = 0d;
                    for (var i = 0; i < _blankSentences.Count; i++)
                    {
                        _blankSentences[i].DirectedNoticeHighlight(i * 3 + textHeight);
                        textHeight += _blankSentences[i].Height;
                    }
                    break;

                case 4:
                    // The animated words and the sentences are disposed before the sign animation
                    // is shown over the screen.
                    CleanupForLeo();
                    _leoSign2.Visible = true;
                    StateManager.WaitFor(_leoSign2.Play());
                    AudioManager.Play(_leoSignSfx);
                    break;

                case 5:
                    StateManager.WaitFor(_leoSign2Text.FadeIn());
                    break;

                case 6:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickHere));
                    // Dataset 30 offers Move On, which leads to the pronouns video through
                    // OnMoveOnButton. All other datasets offer only Let's Go.
                    var buttonToEnable = DataSet == 30 ? NavBarButton.MoveOn : NavBarButton.LetsGo;
                    NavBar.EnableButton(buttonToEnable, false);
                    NavBar.StartFlashing(buttonToEnable);
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void CleanupForLeo()
        {
            if (_textToAnimate1 != null)
                _textToAnimate1.Dispose();
            if (_secondAnimatedTexts != null)
            {
                foreach (var secondAnimatedText in _secondAnimatedTexts)
                    secondAnimatedText.Dispose();
            }
            foreach (var blankSentence in _blankSentences)
                blankSentence.Dispose();
        }

        /// <summary>
        /// Returns true only for datasets 13 to 15 when L1 is ja or zh, and for dataset 40 when L1
        /// is es, ja or pl. Every other pair returns false.
        /// </summary>
        private bool ShouldPlayNotice2B(int dataSet, Language language)
        {
            switch (dataSet)
            {
                case 13:
                case 14:
                case 15:
                    switch (language)
                    {
                        case Language.ja:
                        case Language.zh:
                            return true;
                    }
                    break;

                case 40:
                    switch (language)
                    {
                        case Language.es:
                        case Language.ja:
                        case Language.pl:
                            return true;
                    }
                    break;
            }
            return false;
        }

        [State(PronounsVideoStateNum)]
        public void PronounsVideo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Reached from OnMoveOnButton. It clears the buttons, the sentences, the
                    // blanks background and the sign before the video starts.
                    DisableUserInput();
                    Cleanup();
                    // _clickHere is loaded again as TS1_7, so the audio callbacks handle the final
                    // prompt here as well.
                    _pronounVideo = InitializeVideo("TS_pronouns");
                    _clickHere = InitializeAudio("TS1_7");
                    break;

                case 1:
                    _pronounVideo.Location = new Point(0, 75);
                    break;

                case 2:
                    StateManager.WaitFor(_pronounVideo.Play());
                    break;

                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(_clickHere));
                    // After the video, MoveOn is switched off and Let's Go becomes the only way
                    // forward.
                    NavBar.DisableButton(NavBarButton.MoveOn);
                    NavBar.EnableButton(NavBarButton.LetsGo, false);
                    NavBar.StartFlashing(NavBarButton.LetsGo);
                    EnableUserInput(15000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void Cleanup()
        {
            // Buttons are null-checked before Dispose; sentences are disposed without a check.
            foreach (var blankButton in _blankButtons)
                if (blankButton != null) blankButton.Dispose();
            foreach (var blankSentence in _blankSentences)
                blankSentence.Dispose();
            _watchBlanks.Dispose();
            _leoSign2.Dispose();
        }

        public override void OnMoveOnButton()
        {
            // The pronouns video state is requested before the base class handles the press.
            StateManager.GoToState(PronounsVideoStateNum);
            base.OnMoveOnButton();
        }

        /// <summary>
        /// Matches the audio record name rather than the instance. TS1_3 flashes the next-page
        /// button, and TS1_9 flashes every word button. TS1_7 flashes the correct button while in
        /// IncorrectWord and otherwise highlights MoveOn. AudioManager_AudioStopped undoes each of
        /// these when the same recording ends.
        /// </summary>
        public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
        {
            var audioName = e.AudioRecord.Name;
            switch (audioName)
            {
                case "TS1_3":
                    _storyNextPageButton.StartFlashing();
                    break;

                case "TS1_9":
                    foreach (var button in _blankButtons)
                        button.StartFlashing();
                    break;

                case "TS1_7":
                    if (StateManager.State == IncorrectWordStateNum)
                        GetCorrectButton().StartFlashing();
                    else
                        NavBar.Highlight(NavBarButton.MoveOn);
                    break;
            }
        }

        public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
        {
            var audioName = e.AudioRecord.Name;
            switch (audioName)
            {
                case "TS1_3":
                    _storyNextPageButton.StopFlashing();
                    break;

                case "TS1_9":
                    foreach (var button in _blankButtons)
                        if (button != null)
                            button.StopFlashing();
                    break;

                case "TS1_7":
                    if (StateManager.State == IncorrectWordStateNum)
                        GetCorrectButton().StopFlashing();
                    else
                        NavBar.Unhighlight(NavBarButton.MoveOn);
                    break;
            }
        }

        /// <summary>
        /// Scans the shuffled buttons for the one whose word equals the current sentence's correct
        /// word. It returns null only if none matches.
        /// </summary>
        private BlankButton GetCorrectButton()
        {
            for (var i = 0; i < _blankButtons.Count(); i++)
            {
                if (_blankButtons[i].Word == _blankSentences[_currentWordIndex].CorrectWord)
                    return _blankButtons[i];
            }
            return null;
        }

        /// <summary>
        /// Stacks the sentences from (100, 50) at font size 23, with a 3-pixel gap per row plus the
        /// heights of the rows above. For example, with heights of 40 each, the rows land at y 50,
        /// 93 and 136.
        /// </summary>
        private void LayoutBlankSentences()
        {
            var currentHeight = 0d;
            for (var i = 0; i < _blankSentences.Count; i++)
            {
                _blankSentences[i].FontSize(23);
                _blankSentences[i].Location = new Point(100, 50) + new Point(0, i * 3) + new Point(0, currentHeight);
                currentHeight += _blankSentences[i].Height;
            }
        }
    }
}
