/*
 * Runs a textbook-skills lesson as numbered states. It opens with an intro video, then asks about
 * the table of contents, a glossary word and headings, then, depending on the data set, the index
 * or the sidebar, and ends in a finish state. Each question state loads its audio, plays prompts,
 * wires press handlers on the TextBook's pages or tabs, and enables input. Handlers send a correct
 * answer to the shared state 3 and a miss to an incorrect state found by offset from the
 * question's state number plus _incorrectCount. State 3 picks the next question through
 * GetStateForNewQuestion, which must set _currentQuestion first because the handlers read it. The
 * audio start and stop overrides drive visual cues keyed on audio names, and TimedOut and
 * OnListenButton replay per-state sequences.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using SelvoVel.InformationalText;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

using StateAttribute = ValneRex.Attributes.StateAttribute;

namespace SelvoVel.TextExpert
{
  using TextBook = SelvoVel.InformationalText.TextBook;
  [ActivitySequenceName("TextExpert")]
  [ActivityVisibility(ReleaseLevel.None)]
  [ProductFeature(Product.All)]
  public class TextExpert : Activity
  {
    /// <summary>
    /// Registration point given to the sidebar highlight sprite. SetupBackArrow uses the same 10,10
    /// offset for the back arrow highlight.
    /// </summary>
    private static readonly Point HIGHLIGHT_REGPOINT = new Point(10, 10);
    /// <summary>
    /// Top-left corner. The intro video and the book background are placed here.
    /// </summary>
    private static readonly Point ORIGIN = new Point(0, 0);

    /// <summary>
    /// Handed to every TextExpertData that Init builds.
    /// </summary>
    private static TextExpertDataProvider _dataProvider;
    /// <summary>
    /// These are the question states where this activity sets _timedOutAudio and _listenButtonAudio
    /// itself. TimedOut and OnListenButton replay those sequences here instead of the base
    /// behaviour.
    /// </summary>
    private readonly int[] OVERRIDE_AUDIO_STATES = { 6, 8, 13, 16 };

    /// <summary>
    /// Holds the correct answers each question checks against: ToCCorrect, CorrectGlossWord and
    /// CorrectHeading. It also holds the caption, sidebar, chart and glossary data used to build
    /// the book.
    /// </summary>
    private TextExpertData _data;
    /// <summary>
    /// Starts at ToC, which maps to question state 2. Later questions set it only through
    /// GetStateForNewQuestion.
    /// </summary>
    private BookQuestion _currentQuestion = BookQuestion.ToC;
    /// <summary>
    /// Stays null until State 1 interaction 1 builds it. Every later state uses it.
    /// </summary>
    private TextBook _book;
    /// <summary>
    /// Glossary words the student picked wrongly in the current question. They are never
    /// re-highlighted and never accepted as the answer. The list is cleared when state 3 moves past
    /// the glossary-word or headings question.
    /// </summary>
    private readonly List<String> _incorrectChosenGlossaryWords = new List<string>();
    /// <summary>
    /// Maps each part of a multi-word glossary key to the full key. The paragraph handlers use it
    /// to resolve a press on one word.
    /// </summary>
    private Dictionary<string, string> _reverseLookupDictionary;
    /// <summary>
    /// Set after the first build, so BuildReverseLookupDictionary fills the dictionary once.
    /// </summary>
    private bool _builtReverseLookupDictionary;

    // Visuals
    private IGraphic _background;
    /// <summary>
    /// The back arrow returns from the glossary page to the section page. It is set up in
    /// SetupBackArrow.
    /// </summary>
    private IGraphic _backArrow;
    private IGraphic _backArrowHi;
    /// <summary>
    /// Normal and flipped graphics for each tab are passed together to BuildTabs. The index pair
    /// stays null for data set 1.
    /// </summary>
    private IGraphic _tocTab;
    private IGraphic _tocTabFlipped;
    private IGraphic _glossTab;
    private IGraphic _glossTabFlipped;
    private IGraphic _indexTab;
    private IGraphic _indexTabFlipped;
    private IGraphic _sidebar;
    /// <summary>
    /// One graphic per caption. The lists stay empty when the data has no captions.
    /// </summary>
    private List<IGraphic> _leftPageVisAids;
    private List<IGraphic> _rightPageVisAids;
    /// <summary>
    /// Stays null unless the data gives the chart a non-default location.
    /// </summary>
    private IGraphic _chart;

    // Audios
    private IVideo _intro;
    /// <summary>
    /// Audio fields are loaded in the state that first needs them, so each is null until that state
    /// runs.
    /// </summary>
    private IAudio _instruct1;
    private IAudio _instruct2;
    private IAudio _tocQuestion;
    /// <summary>
    /// Prompt for the active question. It is rebuilt in states 2, 6, 10, 13 and 16 and registered
    /// as the last instruction, so a replay repeats the current question.
    /// </summary>
    private AudioSequence _fullQuestion;
    /// <summary>
    /// TimedOut replays this prompt in the states listed in OVERRIDE_AUDIO_STATES.
    /// </summary>
    private AudioSequence _timedOutAudio;
    /// <summary>
    /// OnListenButton replays this prompt in the states listed in OVERRIDE_AUDIO_STATES. In state 8
    /// it is still the value set in state 6.
    /// </summary>
    private AudioSequence _listenButtonAudio;
    private IAudio _instruct3;
    private IAudio _instruct28;
    /// <summary>
    /// Three reward lines. State 3 picks one at random.
    /// </summary>
    private IAudio[] _reward;
    private IAudio _correctSfx;
    private IAudio _instruct5;
    private IAudio _incorrectSfx;

    /// <summary>
    /// Misses on the current question. It is 0 when a question starts and is raised before each
    /// incorrect-state lookup. Most handlers stop counting at 2, which leaves only the shown answer
    /// pressable.
    /// </summary>
    private int _incorrectCount;
    private IAudio _instruct6;
    private IAudio _instruct7;
    private IAudio _clickHere;
    private IAudio _instruct8;
    private IAudio _instruct9;
    private IAudio _instruct10;
    private IAudio _glossaryDefinition;
    /// <summary>
    /// Maps each glossary key to the audio of that word. State 9 uses it to say the correct word.
    /// </summary>
    private Dictionary<string, IAudio> _glossaryWordTuples;
    /// <summary>
    /// Set once the first glossary question has been played in full. A return from the glossary
    /// page then plays the question without blocking.
    /// </summary>
    private bool _initialInstructionHeard;
    /// <summary>
    /// Keeps the glossary-tab hint from playing again.
    /// </summary>
    private bool _glossaryHeard;
    /// <summary>
    /// Keeps the paragraph handlers from being attached twice when state 6 runs again.
    /// </summary>
    private bool _pageEventsSetUp;
    private AudioSequence _instruct11;
    private IAudio _instruct11a;
    private IAudio _instruct11b;
    private IAudio _instruct12;
    private IAudio _instruct13;
    private IAudio _headingQuestion;
    private IAudio _instruct16;
    private IAudio _sidebarAudio;
    private IAudio _instruct18;

    private IAudio _instruct23;
    private IAudio _instruct19;
    private IAudio _instruct20;
    private IAudio _heading;
    private IAudio _instruct21;
    private IAudio _instruct22;
    /// <summary>
    /// The wrong tab pressed in state 13. States 14 and 15 gray and disable it.
    /// </summary>
    private TextBookTab _clickedTab;
    private IAudio _instruct24;
    private IAudio _instruct25;
    private IAudio _instruct27;
    private IAudio _ending;
    private IAudio _letsgo;

    public TextExpert(ActivityDependencies dependencies) : base(dependencies)
    {
      // The provider field is static, so each new activity replaces the provider for all
      // instances.
      _dataProvider = new TextExpertDataProvider(DynamicDataProvider);
    }

    ///////// TEST METHODS /////////
    protected TextBook Test_Book => _book;
    /// <summary>
    /// These accessors only expose private fields to derived classes. They change nothing.
    /// </summary>
    protected List<IGraphic> Test_LeftPageVisAids => _leftPageVisAids;
    protected List<IGraphic> Test_RightPageVisAids => _rightPageVisAids;
    protected IGraphic Test_Sidebar => _sidebar;
    protected IGraphic Test_BackArrow => _backArrow;
    protected IGraphic Test_GlossTab => _glossTab;
    protected IGraphic Test_TocTab => _tocTab;
    protected IGraphic Test_IndexTab => _indexTab;
    protected TextExpertData Test_Data => _data;

    /// <summary>
    /// State 1 reads _data and BuildReverseLookupDictionary writes to the dictionary, so both are
    /// created here.
    /// </summary>
    protected override void Init()
    {
      _data = new TextExpertData(DataSet, _dataProvider);
      _reverseLookupDictionary = new Dictionary<string, string>();
    }

    /// <summary>
    /// Maps the current question to its opening state number. The incorrect-answer states are found
    /// by offsets from these numbers, so the numbers must stay in step with the [State] attributes.
    /// </summary>
    private int GetStateForCurrentQuestion()
    {
      // 0 means no mapping matched. The assert below reports that only in debug builds. A release
      // build returns 0.
      var state = 0;

      // Example: Index gives 13, and GetStateForIncorrectAnswer then yields 14 after the first
      // miss and 15 after the second.
      switch (_currentQuestion)
      {
        case BookQuestion.ToC:
          state = 2;
          break;
        case BookQuestion.GlossaryWord:
          state = 6;
          break;
        case BookQuestion.GlossaryHeadings:
          state = 10;
          break;
        case BookQuestion.Index:
          state = 13;
          break;
        case BookQuestion.Sidebar:
          state = 16;
          break;
        default:
          Debug.Assert(true, $"Missing the state mapping for new question type, {_currentQuestion}");
          break;
      }

      Debug.Assert(state != 0, $"Check logic for missing the state mapping for new question type, {_currentQuestion}");
      return state;
    }

    /// <summary>
    /// Sets the current question first, because the incorrect-state offsets and the press handlers
    /// read _currentQuestion.
    /// </summary>
    private int GetStateForNewQuestion(BookQuestion question)
    {
      _currentQuestion = question;
      return GetStateForCurrentQuestion();
    }

    private int GetStateForIncorrectAnswer()
    {
      // Starts from the question's own state number. The miss count is added on top.
      var state = GetStateForCurrentQuestion();
      // ToC and GlossaryWord each have a state right after their question state that is not an
      // incorrect state (3 is the shared correct state, 7 is the glossary page). The extra 1 skips
      // it. Examples: ToC gives 2 + 1 + 1 = 4 on the first miss and 5 on the second; GlossaryWord
      // gives 6 + 1 + 1 = 8, then 9.
      if (_currentQuestion == BookQuestion.ToC || _currentQuestion == BookQuestion.GlossaryWord) state += 1; // The question type has two incorrect states
      // The assert also accepts 0, but every caller raises the count before calling, so a lookup
      // with 0 would return the question state itself.
      Debug.Assert(0 <= _incorrectCount && _incorrectCount <= 2, $"Unexpected count of incorrect responses, {_incorrectCount}");
      // For the other questions the incorrect states follow the question state directly. Headings
      // goes 10 to 11 and 12, Index 13 to 14 and 15, Sidebar 16 to 17 and 18. The count must
      // already be incremented, so it is 1 or 2 here.
      return state + _incorrectCount;
    }

    /// <summary>
    /// Each interaction does one step. Case 0 loads media, 1 sizes the video and builds the book, 2
    /// waits for the video, 3 disposes it and builds the tabs, 4 builds the pages and glossary
    /// handlers, 5 turns to the table of contents, 6 plays the first instruction and 7 moves to the
    /// ToC question.
    /// </summary>
    [State(1)]
    public void State1_Introduction()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          _instruct1 = InitializeAudio("Instruct1");
          _intro = InitializeVideo("Intro");
          InitializeBookMedia();
          break;
        case 1:
          // The video covers the full 800x600 area at z-index 100, so it hides the book while it
          // plays.
          _intro.Resize(800, 600);
          _intro.ZIndex = 100;
          _intro.Location = ORIGIN;
          // Chart and sidebar may be null here, because InitializeBookMedia creates them only when
          // the data calls for them.
          _book = new TextBook(this, _data, _background, _leftPageVisAids, _rightPageVisAids, _chart, _sidebar) { Background = { Location = ORIGIN } };
          break;
        case 2:
          // The wait keeps case 3 from disposing the video before it has finished.
          StateManager.WaitFor(_intro.Play());
          break;
        case 3:
          _intro.Dispose();
          // Index graphics are null for data set 1, so the book gets no index tab graphics there.
          _book.BuildTabs(_tocTab, _glossTab, _indexTab, _tocTabFlipped, _glossTabFlipped, _indexTabFlipped);
          break;
        case 4:
          _book.BuildAllPages();
          // Glossary tab presses stay off until state 6 enables the tab and attaches its handler.
          _book.GlossaryTab.DisablePressEvents();
          // A press on a glossary entry highlights it and plays its word and definition. The
          // matching end handler removes the highlight. These handlers serve the glossary page in
          // state 7.
          _book.Glossary.GlossaryDefinitionPressBegan += (s, e) =>
          {
            var visText = s as IText;
            visText.Highlight();
            _book.Glossary.PlayGlossaryAndDefinition(visText);
          };
          _book.Glossary.GlossaryDefinitionPressEnded += (sender, args) =>
          {
            var visibleText = sender as IText;
            visibleText.Unhighlight();
          };
          // The dictionary must be ready before state 6 attaches the paragraph handlers that
          // consult it.
          BuildReverseLookupDictionary();
          break;
        case 5:
          _book.TurnTo(ContentType.TableOfContents);
          break;
        case 6:
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct1));
          break;
        case 7:
          StateManager.GoToState(2);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Loads every graphic the book needs. Optional parts are created only when the data set or the
    /// data calls for them: the index tabs, the sidebar and the chart. Otherwise those fields stay
    /// null.
    /// </summary>
    private void InitializeBookMedia()
    {
      _background = InitializeGraphic("Background");
      _backArrow = InitializeGraphic("BackArrow");
      _backArrowHi = InitializeGraphic("BackArrowHi", _backArrow);

      _tocTab = InitializeGraphic("ToC");
      _tocTab.HighlightSprite = InitializeGraphic("ToCHI");
      _tocTabFlipped = InitializeGraphic("ToCFlipped");
      // Only the flipped ToC tab is hidden here. The other flipped tabs keep their default
      // visibility.
      _tocTabFlipped.Visible = false;
      _tocTabFlipped.HighlightSprite = InitializeGraphic("ToCFlippedHi");

      _glossTab = InitializeGraphic("Glossary");
      _glossTab.HighlightSprite = InitializeGraphic("GlossaryHi");
      _glossTabFlipped = InitializeGraphic("GlossaryFlipped");
      _glossTabFlipped.HighlightSprite = InitializeGraphic("GlossaryFlippedHi");

      // Index tab graphics exist only for data sets above 1. IndexTab is null otherwise, which
      // UnhighlightAllText guards against.
      if (DataSet > 1)
      {
        _indexTab = InitializeGraphic("Index");
        _indexTab.HighlightSprite = InitializeGraphic("IndexHi");
        _indexTabFlipped = InitializeGraphic("IndexFlipped");
        _indexTabFlipped.HighlightSprite = InitializeGraphic("IndexFlippedHi");
      }

      _leftPageVisAids = new List<IGraphic>();
      if (_data.LeftPageCaptions != null)
      {
        // Visual aids are numbered from 1, one per caption. Example: two left captions load
        // LeftVisAid1 and LeftVisAid2.
        for (var i = 1; i <= _data.LeftPageCaptions.Count; i++)
        {
          _leftPageVisAids.Add(InitializeGraphic($"LeftVisAid{i}"));
        }
      }

      _rightPageVisAids = new List<IGraphic>();
      if (_data.RightPageCaptions != null)
      {
        for (var i = 1; i <= _data.RightPageCaptions.Count; i++)
        {
          _rightPageVisAids.Add(InitializeGraphic($"RightVisAid{i}"));
        }
      }

      // The sidebar graphic is created only when the data has sidebar text, so _sidebar may be
      // null. Code that touches it checks for that.
      if (_data.SidebarText != null)
      {
        _sidebar = InitializeGraphic("SidebarBG");
        // The highlight sprite is offset by HIGHLIGHT_REGPOINT, the same offset the back arrow
        // highlight gets.
        _sidebar.HighlightSprite = InitializeGraphic("SidebarBGHi", _sidebar);
        _sidebar.HighlightSprite.RegPoint = HIGHLIGHT_REGPOINT;
        // The sidebar stays hidden until state 6 shows it on the section page.
        _sidebar.Visible = false;
      }

      // A chart is created only when the data gives it a non-default location.
      if (_data.ChartLoc != default(Point))
      {
        _chart = InitializeGraphic("Chart");
      }
    }

    /// <summary>
    /// Maps each word of a multi-word glossary key back to the full key, so a press on any one word
    /// counts as the whole term. Example: the key "water cycle" adds "water" and "cycle", both
    /// pointing to "water cycle". Single-word keys are skipped.
    /// </summary>
    private void BuildReverseLookupDictionary()
    {
      if (!_builtReverseLookupDictionary)
      {
        foreach (var item in _data.GlossaryWords)
        {
          // A single-word key already matches a press on that word, so it needs no mapping.
          if (!item.Key.Contains(" ")) continue;

          // RemoveEmptyEntries drops the empty parts that doubled spaces would leave. Example:
          // "water  cycle" still yields two parts.
          var wordParts = item.Key.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
          // When two terms share a word, the first key enumerated keeps it and later keys are not
          // added. This also keeps Add from throwing on a duplicate.
          foreach (var wordPart in wordParts.Where(wordPart => !_reverseLookupDictionary.ContainsKey(wordPart)))
          {
            _reverseLookupDictionary.Add(wordPart, item.Key);
          }
        }
      }

      // The flag is set even when the dictionary was already built, so any later call is a no-op.
      _builtReverseLookupDictionary = true;
    }

    /// <summary>
    /// Asks which table-of-contents entry leads to the page in ToCCorrect. It plays the question
    /// and two instructions, then wires paired handlers on headings and page numbers. Only after
    /// that does it enable the ToC, user input and the timeout.
    /// </summary>
    [State(2)]
    public void State2_TableOfContents()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          _instruct2 = InitializeAudio("Instruct2");
          _tocQuestion = InitializeAudio("TOCQuestion");
          _instruct3 = InitializeAudio("Instruct3");
          _instruct28 = InitializeAudio("Instruct28");
          // The rewards are loaded here but serve state 3 for every later question.
          _reward = new IAudio[3];
          _reward[0] = InitializeAudio("reward1");
          _reward[1] = InitializeAudio("reward2");
          _reward[2] = InitializeAudio("reward3");
          break;
        case 1:
          _fullQuestion = InitializeAudioSequence(new IAudio[] { _instruct2, _tocQuestion });
          StateManager.WaitFor(AudioManager.PlayInstruction(_fullQuestion));
          _listenButtonAudio = _fullQuestion;
          break;
        case 2:
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct3));
          NavBar.LegacyShow(false, false);
          break;
        case 3:
          // Instruct28 is played as plain audio. Its start and stop flash the listen button
          // through the audio event overrides.
          StateManager.WaitFor(AudioManager.Play(_instruct28));
          break;
        case 4:
          // The press-begin and press-end handlers highlight a heading and its page number
          // together and then undo it, so the pair acts as one entry.
          _book.ToC.SectionHeadingPressBegan += SectionHeadingPressBegan;
          _book.ToC.SectionHeadingPressEnded += (s, e) =>
          {
            var visibleText = s as IText;
            visibleText.Unhighlight();
            _book.ToC.GetPageNumberBySectionHeadingText(visibleText).Unhighlight();
          };
          _book.ToC.SectionHeadingPressed += (s, e) =>
          {
            var visibleText = s as IText;

            // A heading is correct when its linked page-number text is the one for the expected
            // page.
            if (visibleText != null && visibleText.Vars["PageNumber"] == _book.ToC.GetTextByPageNumber(_data.ToCCorrect))
            {
              ProcessCorrectState2();
              visibleText.StartFlashing();
            }
            else
            {
              // One miss is counted per press. Both the heading and its page number are grayed and
              // disabled, so neither can be chosen again.
              _incorrectCount++;

              // Both calls compute the same target state, because the count was raised once before
              // them.
              HandleToCIncorrect(visibleText);
              HandleToCIncorrect((IText)visibleText.Vars["PageNumber"]);
            }
          };

          _book.ToC.PageNumberPressBegan += PageNumberPressBegan;
          _book.ToC.PageNumberPressEnded += (s, e) =>
          {
            var visibleText = s as IText;
            visibleText.Unhighlight();
            _book.ToC.GetSectionHeadingByPageNumberText(visibleText).Unhighlight();
          };
          _book.ToC.PageNumberPressed += (s, e) =>
          {
            var visibleText = s as IText;

            // Page numbers are checked by value rather than by text. Example: with ToCCorrect 12,
            // pressing the entry for 12 is correct, and its linked heading flashes with it.
            if (e.PageNumber == _data.ToCCorrect)
            {
              var visText = (IText)visibleText.Vars["SectionHeading"];
              ProcessCorrectState2();
              visText.StartFlashing();
            }
            else
            {
              _incorrectCount++;

              HandleToCIncorrect(visibleText);
              HandleToCIncorrect((IText)visibleText.Vars["SectionHeading"]);
            }
          };

          // A replay gives the full two-part question rather than the last hint.
          AudioManager.SetLastInstruction(_fullQuestion);
          _book.ToC.Enable();
          UserInput.Enable();
          // The timeout starts only after the handlers and input are ready.
          TimeOutManager.Start();
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Flashes the correct page number, then moves to state 3. Each caller flashes the matching
    /// heading after this returns.
    /// </summary>
    private void ProcessCorrectState2()
    {
      CorrectPageText.StartFlashing();
      StateManager.GoToState(3);
    }

    /// <summary>
    /// The wrong entry is grayed and disabled before the state change, so it is unavailable once
    /// state 4 or 5 enables input again.
    /// </summary>
    private void HandleToCIncorrect(IText incorrectText)
    {
      incorrectText.Disable();
      incorrectText.Gray();
      StateManager.GoToState(GetStateForIncorrectAnswer());
    }

    /// <summary>
    /// The ToC lookup pairs a heading with its page number, so both light up during the press.
    /// </summary>
    private void SectionHeadingPressBegan(object s, SectionHeadingEventArgs e)
    {
      var visibleText = s as IText;
      visibleText.Highlight();
      _book.ToC.GetPageNumberBySectionHeadingText(visibleText).Highlight();
    }

    private void PageNumberPressBegan(object s, PageNumberEventArgs e)
    {
      var visibleText = s as IText;
      visibleText.Highlight();
      _book.ToC.GetSectionHeadingByPageNumberText(visibleText).Highlight();
    }

    /// <summary>
    /// Looked up again from the ToC on each use, by the ToCCorrect page number.
    /// </summary>
    private IText CorrectPageText => _book.ToC.GetTextByPageNumber(_data.ToCCorrect);

    /// <summary>
    /// Shared correct-answer state for all questions. It plays the sound effect, ends any flashing,
    /// plays a reward when there were fewer than two misses, and then routes to the next question
    /// or to the finish.
    /// </summary>
    [State(3)]
    public void State3_CorrectAnswer()
    {
      int sfxNo;
      switch (StateManager.Interaction)
      {
        case 0:
          // Input stays off during the feedback, so the answer cannot be pressed again.
          DisableUserInput(true);
          _correctSfx = InitializeAudio("correct_sfx", AudioType.Sfx);
          break;
        case 1:
          StateManager.WaitFor(AudioManager.Play(_correctSfx));
          break;
        case 2:
          StopAllFlashing();
          // A reward line plays only when the answer came in with at most one miss. After the
          // second miss the answer had been shown, so only the sound effect plays.
          if (_incorrectCount < 2)
          {
            // The inner switch handles 0, 1 and 2. Any other value would play no reward and
            // continue at case 3.
            sfxNo = RandomFactory.Next(3);
            switch (sfxNo)
            {
              case 0:
                StateManager.WaitFor(AudioManager.Play(_reward[0]));
                break;
              case 1:
                StateManager.WaitFor(AudioManager.Play(_reward[1]));
                break;
              case 2:
                StateManager.WaitFor(AudioManager.Play(_reward[2]));
                break;
            }
          }

          break;
        case 3:
          // The next question depends on the one just answered. Index and Sidebar both end at
          // finish state 19.
          switch (_currentQuestion)
          {
            case BookQuestion.ToC:
              // The miss count and the list of wrongly chosen words are reset before each new
              // question, because the incorrect-state offsets rely on starting at 0.
              _incorrectCount = 0;
              StateManager.GoToState(GetStateForNewQuestion(BookQuestion.GlossaryWord));
              break;

            case BookQuestion.GlossaryWord:
              // The glossary word that HandleCorrectGlossaryWord started flashing is stopped here,
              // before the headings question.
              StopFlashingCorrectGlossaryWord();
              _incorrectCount = 0;
              _incorrectChosenGlossaryWords.Clear();
              StateManager.GoToState(GetStateForNewQuestion(BookQuestion.GlossaryHeadings));
              break;
            case BookQuestion.GlossaryHeadings:
              // Data set 1 ends after the headings question. Data set 2 goes on to the index
              // question. Any other data set goes on to the sidebar question.
              if (DataSet == 1)
              {
                StateManager.GoToState(19);
              }
              else if (DataSet == 2)
              {
                _incorrectCount = 0;
                _incorrectChosenGlossaryWords.Clear();
                StateManager.GoToState(GetStateForNewQuestion(BookQuestion.Index));
              }
              else
              {
                _incorrectCount = 0;
                _incorrectChosenGlossaryWords.Clear();
                StateManager.GoToState(GetStateForNewQuestion(BookQuestion.Sidebar));
              }

              break;
            case BookQuestion.Index:
              StateManager.GoToState(19);
              break;
            case BookQuestion.Sidebar:
              StateManager.GoToState(19);
              break;
          }
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Clears tab highlights and stops the heading, page-heading and sidebar flashing on every
    /// readable page. The sidebar graphic is stopped too when it exists.
    /// </summary>
    private void StopAllFlashing()
    {
      _book.UnhighlightAllTabs();
      _book.ReadablePages.ToList()
        .ForEach(page =>
        {
          page.StopFlashingPageHeading();
          page.StopFlashingSectionHeadings();
          page.StopFlashingSidebar();
        });

      if (_sidebar != null)
      {
        _sidebar.StopFlashing();
      }
    }

    /// <summary>
    /// Resets all highlighting before the finish. The index tab is null for data set 1, hence its
    /// check.
    /// </summary>
    private void UnhighlightAllText()
    {
      _book.ToCTab.Unhighlight();
      _book.GlossaryTab.Unhighlight();
      if (_book.IndexTab != null) _book.IndexTab.Unhighlight();

      _book.ReadablePages.ToList()
        .ForEach(page =>
        {
          page.UnhighlightGlossaryWords(_data.GlossaryWords.Keys.ToList());
          page.UnhighlightCaptions();
          page.UnhighlightPageHeading();
          page.UnhighlightSectionHeadings();
          page.UnhighlightSidebar();
        });
    }

    /// <summary>
    /// First ToC miss. It plays the miss sound, starts the hint without blocking and re-enables
    /// input. The ToC handlers from state 2 remain attached, so they judge the next press.
    /// </summary>
    [State(4)]
    public void State4_ToC1stIncorrect()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          _instruct5 = InitializeAudio("Instruct5");
          // The miss sound is loaded once and shared by every incorrect state.
          InitializeIncorrectSfx();
          break;
        case 1:
          StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
          break;
        case 2:
          // The hint is not awaited, so input is enabled while it plays.
          AudioManager.PlayInstruction(_instruct5);
          AudioManager.SetLastInstruction(_fullQuestion);
          break;
        case 3:
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    private void InitializeIncorrectSfx()
    {
      if (_incorrectSfx == null) _incorrectSfx = InitializeAudio("incorrect_sfx", AudioType.Sfx);
    }

    /// <summary>
    /// Second ToC miss. It names the correct page in audio, then leaves only the correct heading
    /// and page number enabled and flashing. Their existing handlers then lead to state 3, which
    /// skips the reward because the count is 2.
    /// </summary>
    [State(5)]
    public void State5_ToCSecondIncorrect()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          _instruct6 = InitializeAudio("Instruct6");
          _instruct7 = InitializeAudio("Instruct7");
          InitializeClickHereAudio();
          InitializeIncorrectSfx();
          break;
        case 1:
          StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
          break;
        case 2:
          // The page audio is named by the correct page number. Example: ToCCorrect 12 loads
          // "page12".
          var page = InitializeAudio($"page{_data.ToCCorrect}");
          var audio = InitializeAudioSequence(new[] { _instruct6, _tocQuestion, _instruct7, page });

          StateManager.WaitFor(AudioManager.Play(audio));
          break;
        case 3:
          StateManager.WaitFor(AudioManager.PlayInstruction(_clickHere));
          // The whole ToC is disabled first, then only the correct pair is enabled again.
          _book.ToC.Disable();

          var correctHeading = _book.ToC.GetSectionHeadingByPageNumberText(CorrectPageText);
          CorrectPageText.StartFlashing();
          correctHeading.StartFlashing();

          CorrectPageText.Enable();
          correctHeading.Enable();
          break;
        case 4:
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    private void InitializeClickHereAudio()
    {
      if (_clickHere == null) _clickHere = InitializeAudio("clickhere");
    }

    /// <summary>
    /// Glossary-word question on the section page. It shows the section, plays the question with
    /// the correct word's definition, attaches the paragraph handlers once, enables paragraphs and
    /// enables the glossary tab that leads to state 7.
    /// </summary>
    [State(6)]
    public void State6_GlossaryWord()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          // The ToC is disposed only at interaction 0. The back arrow re-enters this state at
          // interaction 1, so this runs once.
          _book.ToC.Dispose();
          DisableUserInput(true);

          // The instruction audio is loaded only until the full question has been heard.
          if (!_initialInstructionHeard)
          {
            _instruct8 = InitializeAudio("Instruct8");
            _instruct9 = InitializeAudio("Instruct9");
            _instruct10 = InitializeAudio("Instruct10");
          }

          // The word audio dictionary is rebuilt each time case 0 runs. The definition is loaded
          // only once.
          InitializeGlossaryWordDefinition();
          InitializeGlossaryWordAudios();
          break;
        case 1:
          // The back arrow is hidden on the section page. State 7 shows it again.
          _backArrow.Visible = false;
          _book.GlossaryTab.Enable();
          // The handler removes itself when pressed, so each visit to the section page subscribes
          // exactly once.
          _book.GlossaryTab.Pressed += State6_GlossaryTabClicked;
          _book.TurnTo(ContentType.Section);

          if (_sidebar != null)
          {
            _sidebar.Visible = true;
          }

          break;
        case 2:
          // The question is built as instruction, definition of the correct word, instruction.
          _fullQuestion = InitializeAudioSequence(new IAudio[] { _instruct8, _glossaryDefinition, _instruct9 });

          // The first time, the lesson waits for the question to finish. On a return from the
          // glossary page it plays without blocking, so the student can act at once.
          if (!_initialInstructionHeard)
          {
            StateManager.WaitFor(AudioManager.PlayInstruction(_fullQuestion));
            _initialInstructionHeard = true;
          }
          else
          {
            AudioManager.PlayInstruction(_fullQuestion);
          }
          break;
        case 3:
          // State 6 is re-entered at interaction 1 from the back arrow, and after a glossary miss.
          // The flag keeps the paragraph handlers from being attached more than once. Paragraphs
          // are still re-enabled on every pass.
          if (!_pageEventsSetUp)
          {
            var pages = _book.ReadablePages.ToList();
            pages.ForEach(page =>
            {
              page.ParagraphPressBegan +=
                (s, e) =>
              {
                var visibleText = s as IText;
                var word = e.Word;
                // A press on part of a multi-word term is resolved to the full term before the
                // bold and highlight checks.
                if (_reverseLookupDictionary.ContainsKey(word))
                {
                  word = _reverseLookupDictionary[word];
                }

                if (visibleText != null && visibleText.IsBolded(word) && visibleText.IsTextHighlighted(word))
                {
                  visibleText.UnHighlightText(word);
                }
              };
              page.ParagraphPressEnded +=
                (s, e) => _book.ReadablePages.ToList().ForEach(readablePage => readablePage.HighlightGlossaryWords(_data.GlossaryWords.Keys.Except(_incorrectChosenGlossaryWords).ToList()));
              page.ParagraphPressed +=
                (s, e) =>
              {
                var visibleText = s as IText;
                var word = e.Word;
                if (_reverseLookupDictionary.ContainsKey(word))
                {
                  word = _reverseLookupDictionary[word];
                }

                // Only bolded glossary terms react. Presses on plain text are ignored without
                // counting as a mistake.
                if (!_data.GlossaryWords.Keys.Contains(word) || visibleText == null || !visibleText.IsBolded(word)) return;

                // A word already chosen wrongly cannot become the answer. The correct word is
                // accepted only while the glossary-word question is active.
                if (_currentQuestion == BookQuestion.GlossaryWord && word == _data.CorrectGlossWord && !_incorrectChosenGlossaryWords.Contains(word))
                {
                  HandleCorrectGlossaryWord();
                }
                else if (_data.IsGlossaryWord(word) && !_incorrectChosenGlossaryWords.Contains(word) && _incorrectCount < 2)
                {
                  HandleIncorrectGlossaryWord(visibleText, word);
                }
              };
            });
            _pageEventsSetUp = true;
          }

          for (var pageNumber = 0; pageNumber < _book.ReadablePages.Length; pageNumber++)
          {
            _book.ReadablePages[pageNumber].EnableParagraphs();
          }

          break;
        case 4:
          // The glossary-tab hint plays once per run. It is skipped when returning from the
          // glossary page.
          if (!_glossaryHeard)
          {
            StateManager.WaitFor(AudioManager.PlayInstruction(_instruct10));
            _glossaryHeard = true;
          }

          AudioManager.SetLastInstruction(_fullQuestion);
          // A timeout replays the full question. The listen button replays it without Instruct9.
          _timedOutAudio = InitializeAudioSequence(new[] { _instruct8, _glossaryDefinition, _instruct9 });
          _listenButtonAudio = InitializeAudioSequence(new[] { _instruct8, _glossaryDefinition });
          break;
        case 5:
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Flashes the correct word on its first page, then goes to state 3. Case 3 of state 3 stops
    /// the flashing before the headings question starts.
    /// </summary>
    private void HandleCorrectGlossaryWord()
    {
      StartFlashingCorrectGlossaryWord();
      _book.ReadablePages.ToList().ForEach(page => page.EnableParagraphPressEvents(_data.CorrectGlossWord));
      StateManager.GoToState(3);
    }

    /// <summary>
    /// The word is recorded and the count raised before the lookup. The first wrong word therefore
    /// goes to 8 and the second to 9.
    /// </summary>
    private void HandleIncorrectGlossaryWord(IText paragraph, string word)
    {
      paragraph.UnHighlightText(word);
      _incorrectChosenGlossaryWords.Add(word);
      _incorrectCount++;
      StateManager.GoToState(GetStateForIncorrectAnswer());
    }

    /// <summary>
    /// Word audios are numbered by key position from 1. When the student's L1 differs from L2, the
    /// L1 recording is loaded instead.
    /// </summary>
    private void InitializeGlossaryWordAudios()
    {
      // Rebuilt on each call, so a repeat of state 6 case 0 replaces the previous audios.
      _glossaryWordTuples = new Dictionary<string, IAudio>();
      var words = _data.GlossaryWords.Keys.ToList();
      for (var i = 1; i <= words.Count; i++)
      {
        // Example: the first key loads "GlossaryWord1", or "GlossaryWord1L1" as L1 audio when the
        // two languages differ.
        _glossaryWordTuples.Add(words[i - 1], Student.L1 == Student.L2
          ? InitializeAudio($"GlossaryWord{i}")
          : InitializeAudio($"GlossaryWord{i}L1", AudioType.L1));
      }
    }

    /// <summary>
    /// The handler removes itself first, so one press leads to state 7 once.
    /// </summary>
    private void State6_GlossaryTabClicked(object sender, PressEventArgs e)
    {
      _book.GlossaryTab.Pressed -= State6_GlossaryTabClicked;
      StateManager.GoToState(7);
    }

    /// <summary>
    /// The definition audio is chosen by the position of the correct word among the glossary keys,
    /// counting from 1. Example: if it is the third key, this loads "GlossaryDef3". It depends on
    /// the key order matching the audio numbering.
    /// </summary>
    private void InitializeGlossaryWordDefinition()
    {
      // Loaded only once. If CorrectGlossWord is not a key, IndexOf gives -1 and the name becomes
      // "GlossaryDef0".
      if (_glossaryDefinition == null)
        _glossaryDefinition = InitializeAudio(
          $"GlossaryDef{_data.GlossaryWords.Keys.ToList().IndexOf(_data.CorrectGlossWord) + 1}");
    }

    /// <summary>
    /// Glossary page. The tab is switched off, the glossary is shown and enabled, and the back
    /// arrow is set up before the two-part instruction plays.
    /// </summary>
    [State(7)]
    public void State7_GlossaryPage()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          _book.GlossaryTab.Unhighlight();
          // With the tab disabled, another press cannot enter this state again while the glossary
          // page is open.
          _book.GlossaryTab.Disable();
          _instruct11a = InitializeAudio("Instruct11a");
          _instruct11b = InitializeAudio("Instruct11b");
          InitializeClickHereAudio();
          _instruct11 = InitializeAudioSequence(new[] { _instruct11a, _instruct11b });
          break;
        case 1:
          _book.TurnTo(ContentType.Glossary);
          SetupBackArrow();
          // Entries on this page use the definition handlers attached in state 1.
          _book.Glossary.Enable();
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct11));
          // A replay from this page gives the click-here prompt.
          AudioManager.SetLastInstruction(_clickHere);
          break;
        case 2:
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Shows and places the back arrow. A press returns to state 6 at interaction 1, which skips
    /// the ToC dispose and the audio loading of interaction 0. During a press the arrow drops its
    /// highlight and gets it back at press end.
    /// </summary>
    private void SetupBackArrow()
    {
      _backArrow.Visible = true;
      _backArrow.HighlightSprite = _backArrowHi;
      _backArrowHi.RegPoint = new Point(10, 10);
      _backArrow.Location = new Point(50, 35);
      _backArrow.PressBegan += (s, e) => _backArrow.Unhighlight();
      _backArrow.PressEnded += (s, e) => _backArrow.Highlight();
      _backArrow.Pressed +=
        (s, e) => StateManager.GoToState(6, 1);
      _backArrow.Enable();
    }

    /// <summary>
    /// First glossary miss. It plays the miss sound, starts Instruct12 without blocking and makes
    /// Instruct12 alone the timeout prompt. The paragraph handlers from state 6 still judge the
    /// next press.
    /// </summary>
    [State(8)]
    public void State8_Glossary1stIncorrect()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          _instruct12 = InitializeAudio("Instruct12");
          InitializeClickHereAudio();
          InitializeIncorrectSfx();
          break;
        case 1:
          StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
          break;
        case 2:
          AudioManager.PlayInstruction(_instruct12);
          _timedOutAudio = InitializeAudioSequence(new[] { _instruct12 });
          break;
        case 3:
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Second glossary miss. It says the correct word and its definition and then flashes the word
    /// on the click-here cue. Wrong words no longer count, because the paragraph handler accepts
    /// misses only while the count is below 2.
    /// </summary>
    [State(9)]
    public void State9_Glossary2ndIncorrect()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          InitializeIncorrectSfx();
          InitializeGlossaryWordDefinition();
          InitializeClickHereAudio();

          var pages = _book.ReadablePages.ToList();
          pages.ForEach(page => page.DisableParagraphPressEvents(_data.CorrectGlossWord));
          _instruct13 = InitializeAudio("Instruct13");

          // The tab graphic is disabled, so the student cannot leave for the glossary page at this
          // point.
          _glossTab.Disable();
          break;
        case 1:
          StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
          break;
        case 2:
          // The word audio comes from the dictionary filled in state 6, keyed by CorrectGlossWord.
          StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(new[] { _instruct13, _glossaryWordTuples[_data.CorrectGlossWord], _glossaryDefinition })));
          break;
        case 3:
          StateManager.WaitFor(AudioManager.PlayInstruction(_clickHere));
          break;
        case 4:
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// The correct word is flashed on the first page that holds it, and only there, hence the
    /// break.
    /// </summary>
    private void StartFlashingCorrectGlossaryWord()
    {
      // Only pages that hold the correct glossary text are considered.
      foreach (var page in _book.ReadablePages.ToList().Where(page => page.CorrectGlossaryText != null))
      {
        page.StartFlashingGlossaryWord(page.CorrectGlossaryText, _data.CorrectGlossWord);
        break;
      }
    }

    /// <summary>
    /// Stops flashing on the same first page that StartFlashingCorrectGlossaryWord used.
    /// </summary>
    private void StopFlashingCorrectGlossaryWord()
    {
      foreach (var page in _book.ReadablePages.ToList().Where(page => page.CorrectGlossaryText != null))
      {
        page.StopFlashingGlossaryWord(page.CorrectGlossaryText, _data.CorrectGlossWord);
        break;
      }
    }

    /// <summary>
    /// Headings question. It clears the glossary-word setup, then highlights, wires and enables
    /// every page heading, section heading, caption and the sidebar. Handlers attached here are
    /// never removed, so they keep judging presses by _currentQuestion in later questions.
    /// </summary>
    [State(10)]
    public void State10_Headings()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          StopFlashingCorrectGlossaryWord();

          // Glossary highlighting and paragraphs are switched off, so only heading-like parts
          // respond.
          _book.ReadablePages.ToList().ForEach(page => page.UnhighlightGlossaryWords(_data.GlossaryWords.Keys.ToList()));
          _book.ReadablePages.ToList().ForEach(page => page.DisableParagraphs());

          _book.GlossaryTab.Unhighlight();
          _book.GlossaryTab.Disable();

          _headingQuestion = InitializeAudio("HeadingQuestion");
          _instruct16 = InitializeAudio("Instruct16");
          break;
        case 1:
          _book.ReadablePages.ToList().ForEach(page =>
          {
            page.HighlightPageHeading();
            page.HighlightSectionHeadings();
            page.HighlightCaptions();
            page.HighlightSidebar(true);
            SetupPageHeadingEvents(page);
            SetupSectionHeadingEvents(page);
            SetupCaptionEvents(page);
            // Sidebar handlers are attached only when a sidebar graphic exists.
            if (_sidebar != null) SetupSidebarEvents(page);
            page.EnablePageHeading();
            page.EnableSectionHeadings();
            page.EnableSidebar();
            page.EnableCaptions();
          });
          _fullQuestion = InitializeAudioSequence(new[] { _instruct16, _headingQuestion });
          // Only Instruct16 is awaited. The question itself plays without blocking after input is
          // enabled in case 2.
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct16));
          break;
        case 2:
          EnableUserInput(showNavBarMinimized: false);
          AudioManager.PlayInstruction(_headingQuestion);
          AudioManager.SetLastInstruction(_fullQuestion);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// A caption is never a correct answer. Each press below two misses grays it and counts a miss.
    /// </summary>
    private void SetupCaptionEvents(ReadablePage page)
    {
      page.CaptionPressBegan +=
        (s, e) =>
        {
          var visibleText = s as IText;
          visibleText.Unhighlight();
        };

      page.CaptionPressEnded +=
        (s, e) =>
          (s as IText).Highlight();

      page.CaptionPressed += (s, e) =>
        {
          // Once two misses are reached, wrong captions stop counting. Only the answer shown by
          // the 2nd-incorrect state moves on.
          if (_incorrectCount < 2)
          {
            GrayAndDisableText(s as IText);
            HandleIncorrectHeading();
          }
        };
    }

    /// <summary>
    /// A sidebar press is the answer only in the sidebar question. The press-begin and press-end
    /// handlers toggle its highlight.
    /// </summary>
    private void SetupSidebarEvents(ReadablePage page)
    {
      page.SidebarPressBegan +=
        (s, e) => page.UnhighlightSidebar(true);

      page.SidebarPressEnded +=
        (s, e) => page.HighlightSidebar(true);

      page.SidebarPressed += (s, e) =>
      {
        // A sidebar press is correct only during the sidebar question. Before that it counts as a
        // wrong heading.
        if (_currentQuestion == BookQuestion.Sidebar)
        {
          page.StartFlashingSidebar(false);
          StateManager.GoToState(3);
        }
        else
        {
          if (_incorrectCount < 2)
          {
            page.UnhighlightSidebar(true);
            GrayAndDisableText(s as IText);
            HandleIncorrectHeading();
          }
        }
      };
    }

    /// <summary>
    /// Section heading handlers. A heading un-highlights while pressed and is highlighted again at
    /// the end.
    /// </summary>
    private void SetupSectionHeadingEvents(ReadablePage page)
    {
      page.SectionHeadingPressBegan +=
        (s, e) =>
          (s as IText).Unhighlight();

      page.SectionHeadingPressEnded +=
        (s, e) =>
          HighlightHeading(s as IText);

      page.SectionHeadingPressed += (s, e) =>
      {
        var sectionHeadingText = s as IText;
        // A section heading counts as correct only during the headings question. In other
        // questions any heading press is a miss.
        if (_currentQuestion == BookQuestion.GlossaryHeadings && _data.GetSectionHeadings().Contains(e.SectionHeading) &&
            e.SectionHeading == _data.CorrectHeading)
        {
          // The correct heading must also be one of the data's section headings, or this branch is
          // never taken.
          HandleCorrectHeading(sectionHeadingText);
        }
        else
        {
          if (_incorrectCount < 2)
          {
            GrayAndDisableText(sectionHeadingText);
            HandleIncorrectHeading();
          }
        }
      };
    }

    /// <summary>
    /// A page heading is never a correct answer. Each press below two misses grays it through the
    /// page and counts a miss.
    /// </summary>
    private void SetupPageHeadingEvents(ReadablePage page)
    {
      page.PageHeadingPressBegan +=
        (s, e) =>
          page.UnhighlightPageHeading();

      page.PageHeadingPressEnded += (s, e) =>
        page.HighlightPageHeading();

      page.PageHeadingPressed += (s, e) =>
      {
        if (_incorrectCount < 2)
        {
          page.GrayAndDisablePageHeading();
          HandleIncorrectHeading();
        }
      };
    }

    private void HandleCorrectHeading(IText headingText)
    {
      headingText.StartFlashing();
      StateManager.GoToState(3);
    }

    /// <summary>
    /// Example: in the headings question the first miss goes to 10 + 1 = 11. During the sidebar
    /// question the same miss goes to 16 + 1 = 17.
    /// </summary>
    private void HandleIncorrectHeading()
    {
      _incorrectCount++;
      StateManager.GoToState(GetStateForIncorrectAnswer());
    }

    private void HighlightHeading(IText heading)
    {
      heading.Highlight();
    }

    /// <summary>
    /// Flashing is stopped first, so a wrong heading that state 11 set flashing does not keep
    /// flashing after it is disabled.
    /// </summary>
    private void GrayAndDisableText(IText text)
    {
      if (text.IsFlashing) text.StopFlashing();
      text.Unhighlight();
      text.Disable();
    }

    /// <summary>
    /// First heading miss. It plays the miss sound and Instruct23, starts the question again
    /// without blocking, then flashes all section headings as a hint.
    /// </summary>
    [State(11)]
    public void State11_Headings1stIncorrect()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          InitializeIncorrectSfx();
          InitializeInstruct23();
          _instruct18 = InitializeAudio("Instruct18");
          break;
        case 1:
          StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectSfx));
          break;
        case 2:
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct23));
          break;
        case 3:
          AudioManager.PlayInstruction(InitializeAudioSequence(new[] { _instruct18, _headingQuestion }));
          break;
        case 4:
          StartFlashingSectionHeadings();
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Loaded fresh on every call, unlike the null-checked loaders.
    /// </summary>
    private void InitializeInstruct23()
    {
      _instruct23 = InitializeAudio("Instruct23");
    }

    /// <summary>
    /// Second heading miss. It names the correct heading, flashes it on the click-here prompt and
    /// leaves only it enabled.
    /// </summary>
    [State(12)]
    public void State12_Headings2ndIncorrect()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          // The all-heading flashing from state 11 is stopped, so only the correct heading flashes
          // later.
          StopFlashingSectionHeadings();
          DisableUserInput(true);
          InitializeIncorrectSfx();
          InitializeClickHereAudio();
          _instruct19 = InitializeAudio("Instruct19");
          _instruct20 = InitializeAudio("Instruct20");
          // The heading audio is numbered by the correct heading's position from 1. Example: the
          // second section heading loads "Heading2".
          var headingIndex = _data.GetSectionHeadings().IndexOf(_data.CorrectHeading) + 1;
          _heading = InitializeAudio($"Heading{headingIndex}");
          break;
        case 1:
          StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectSfx));
          break;
        case 2:
          StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(new[] { _instruct19, _heading })));
          break;
        case 3:
          StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(new[] { _instruct20, _headingQuestion })));
          break;
        case 4:
          StateManager.WaitFor(AudioManager.PlayInstruction(_clickHere));
          StartFlashingCorrectSectionHeading();
          break;
        case 5:
          // Only the correct heading stays pressable after the second miss.
          _book.DisableCurrentPages();
          EnableCorrectSectionHeading();
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    private void EnableCorrectSectionHeading()
    {
      _book.ReadablePages.ToList().ForEach(page =>
        page.EnableCorrectSectionHeading(_data.CorrectHeading));
    }

    private void StartFlashingCorrectSectionHeading()
    {
      _book.ReadablePages.ToList().ForEach(page =>
        page.StartFlashingSectionHeading(_data.CorrectHeading));
    }

    private void StopFlashingCorrectSectionHeading()
    {
      _book.ReadablePages.ToList().ForEach(page =>
        page.StopFlashingSectionHeading(_data.CorrectHeading));
    }

    private void StartFlashingSectionHeadings()
    {
      _book.ReadablePages.ToList().ForEach(page =>
        page.StartFlashingSectionHeadings());
    }

    private void StopFlashingSectionHeadings()
    {
      _book.ReadablePages.ToList().ForEach(page =>
        page.StopFlashingSectionHeadings());
    }

    /// <summary>
    /// Index question, reached only for data set 2. It clears the headings setup, plays two
    /// instructions with the tabs highlighted, then attaches one-shot handlers to the three tabs.
    /// </summary>
    [State(13)]
    public void State13_Index()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          // The headings question is cleaned up: flashing stopped, pages disabled, captions
          // un-highlighted.
          StopFlashingSectionHeadings();
          _book.DisableCurrentPages();
          _book.ReadablePages.ToList().ForEach(page => page.UnhighlightCaptions());

          DisableUserInput(true);

          _instruct21 = InitializeAudio("Instruct21");
          InitializeInstruct22();
          break;
        case 1:
          _fullQuestion = InitializeAudioSequence(new[] { _instruct21, _instruct22 });
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct21));
          _listenButtonAudio = InitializeAudioSequence(new[] { _instruct21 });
          break;
        case 2:
          _book.ToCTab.Highlight();
          _book.GlossaryTab.Highlight();
          // IndexTab exists only for data sets above 1, and this state is reached only for data
          // set 2.
          _book.IndexTab.Highlight();

          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct22));
          _timedOutAudio = InitializeAudioSequence(new[] { _instruct22 });
          break;
        case 3:
          // Each tab handler removes itself when pressed, so a tab is judged at most once.
          _book.ToCTab.Pressed += State13_ToCTabClicked;
          _book.GlossaryTab.Pressed += State13_GlossaryTabClicked;
          _book.IndexTab.Pressed += State13_IndexTabClicked;
          _book.EnableAllTabs();
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    private void InitializeInstruct22()
    {
      _instruct22 = InitializeAudio("Instruct22");
    }

    /// <summary>
    /// The index tab is the correct answer. The handler unsubscribes so a second press cannot
    /// trigger the correct state again.
    /// </summary>
    private void State13_IndexTabClicked(object sender, PressEventArgs e)
    {
      if (_book.IndexTab.IsFlashing) _book.IndexTab.StopFlashing();
      _clickedTab = _book.IndexTab;
      _book.IndexTab.Pressed -= State13_IndexTabClicked;
      StateManager.GoToState(3);
    }

    /// <summary>
    /// A wrong tab counts one miss and removes its own handler, so the same tab cannot be counted
    /// twice. State 14 or 15 then grays it.
    /// </summary>
    private void State13_GlossaryTabClicked(object sender, PressEventArgs e)
    {
      _incorrectCount++;
      _clickedTab = _book.GlossaryTab;
      _book.GlossaryTab.Pressed -= State13_GlossaryTabClicked;
      StateManager.GoToState(GetStateForIncorrectAnswer());
    }

    private void State13_ToCTabClicked(object sender, PressEventArgs e)
    {
      _incorrectCount++;
      _clickedTab = _book.ToCTab;
      _book.ToCTab.Pressed -= State13_ToCTabClicked;
      StateManager.GoToState(GetStateForIncorrectAnswer());
    }

    /// <summary>
    /// First wrong tab. It grays the pressed tab, plays the miss sound and Instruct23, then plays
    /// Instruct21 again without blocking.
    /// </summary>
    [State(14)]
    public void State14_Index()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          // _clickedTab was set by the tab handler before the state change.
          _clickedTab.Unhighlight();
          _clickedTab.Disable();
          InitializeIncorrectSfx();
          InitializeInstruct23();
          break;
        case 1:
          StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectSfx));
          break;
        case 2:
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct23));
          break;
        case 3:
          AudioManager.PlayInstruction(_instruct21);
          break;
        case 4:
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Second wrong tab. It grays that tab, plays the answer hint and the click-here prompt, whose
    /// start flashes the index tab. The index handler from state 13 is still attached.
    /// </summary>
    [State(15)]
    public void State15_Index2ndIncorrect()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          _clickedTab.Unhighlight();
          _clickedTab.Disable();
          InitializeClickHereAudio();
          InitializeIncorrectSfx();
          _instruct24 = InitializeAudio("Instruct24");
          break;
        case 1:
          StateManager.WaitFor(AudioManager.Play(_incorrectSfx));
          break;
        case 2:
          StateManager.WaitFor(AudioManager.Play(_instruct24));
          break;
        case 3:
          StateManager.WaitFor(AudioManager.PlayInstruction(_clickHere));
          break;
        case 4:
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Sidebar question. It stops the heading flashing from state 12, highlights every candidate on
    /// the pages, plays the question and then enables the parts that can be chosen.
    /// </summary>
    [State(16)]
    public void State16_Sidebar()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          StopFlashingCorrectSectionHeading();
          DisableUserInput(true);
          _book.ReadablePages.ToList().ForEach(page =>
          {
            page.HighlightGlossaryWords(_data.GlossaryWords.Keys.ToList());
            page.HighlightPageHeading();
            page.HighlightSectionHeadings();
            page.HighlightCaptions();
            page.HighlightSidebar(true);
          });
          InitializeInstruct22();
          _instruct25 = InitializeAudio("Instruct25");
          _sidebarAudio = InitializeAudio("SidebarAudio");
          break;
        case 1:
          _fullQuestion = InitializeAudioSequence(new[] {_instruct25, _sidebarAudio});
          StateManager.WaitFor(AudioManager.PlayInstruction(_fullQuestion));
          _listenButtonAudio = _fullQuestion;
          break;
        case 2:
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct22));
          _timedOutAudio = InitializeAudioSequence(new[] { _instruct25, _sidebarAudio, _instruct22 });
          break;
        case 3:
          _book.ReadablePages.ToList().ForEach(page =>
          {
            // The whole page is disabled first, then only the parts that can be chosen are
            // re-enabled.
            page.Disable();
            page.EnableSectionHeadings();
            page.EnablePageHeading();
            // Paragraphs are enabled too. The state 6 handler counts a press on a bolded glossary
            // word here as a miss, because _currentQuestion is no longer GlossaryWord.
            page.EnableParagraphs();
            page.EnableSidebar();
            page.EnableCaptions();
          });
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// First sidebar miss. It plays the miss sound and Instruct23, then plays the sidebar question
    /// again without blocking.
    /// </summary>
    [State(17)]
    public void State17_Sidebar1stIncorrect()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          InitializeIncorrectSfx();
          InitializeInstruct23();
          break;
        case 1:
          StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectSfx));
          break;
        case 2:
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct23));
          break;
        case 3:
          AudioManager.PlayInstruction(InitializeAudioSequence(new[] { _instruct25, _sidebarAudio }));
          break;
        case 4:
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Second sidebar miss. It plays the hint and click-here, whose start raises and flashes the
    /// sidebar, then leaves only the sidebar enabled.
    /// </summary>
    [State(18)]
    public void State18_Sidebar2ndIncorrect()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          DisableUserInput(true);
          InitializeIncorrectSfx();
          InitializeClickHereAudio();
          break;
        case 1:
          _instruct27 = InitializeAudio("Instruct27");
          break;
        case 2:
          StateManager.WaitFor(AudioManager.PlayInstruction(_incorrectSfx));
          break;
        case 3:
          StateManager.WaitFor(AudioManager.PlayInstruction(_instruct27));
          break;
        case 4:
          StateManager.WaitFor(AudioManager.PlayInstruction(_clickHere));
          break;
        case 5:
          // After the second miss, only the sidebar is left enabled, so it is the only possible
          // answer.
          _book.DisableCurrentPages();
          EnableSidebar();
          EnableUserInput(showNavBarMinimized: false);
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Every page's sidebar is enabled again after the pages have been disabled.
    /// </summary>
    private void EnableSidebar()
    {
      _book.ReadablePages.ToList().ForEach(page => page.EnableSidebar());
    }

    /// <summary>
    /// Finish. It clears all flashing and highlights, disables pages and tabs, plays the ending,
    /// then enables the LetsGo button and plays its prompt.
    /// </summary>
    [State(19)]
    public void State19_Finish()
    {
      switch (StateManager.Interaction)
      {
        case 0:
          StopAllFlashing();
          UnhighlightAllText();
          _book.DisableAllPages();
          _book.DisableAllTabs();
          _ending = InitializeAudio("ending");
          _letsgo = InitializeAudio("letsgo");
          break;
        case 1:
          StateManager.WaitFor(AudioManager.PlayInstruction(_ending));
          break;
        case 2:
          // The letsgo audio's start and stop flash the LetsGo button through the audio event
          // overrides.
          NavBar.EnableButton(NavBarButton.LetsGo);
          EnableUserInput(showNavBarMinimized: false);
          StateManager.WaitFor(AudioManager.PlayInstruction(_letsgo));
          break;
        default:
          StateManager.RepeatInteraction();
          break;
      }
    }

    /// <summary>
    /// Example: in state 6 the first and second timeouts replay the full glossary question, and the
    /// third goes to the base handling. States outside the list always use the base handling.
    /// </summary>
    public override void TimedOut(int timedOutTimes)
    {
      // For the first two timeouts in a question state, the custom prompt is replayed. From the
      // third timeout on, the base handling takes over.
      if (timedOutTimes < 3 && OVERRIDE_AUDIO_STATES.Contains(StateManager.State))
      {
        StateManager.WaitFor(AudioManager.PlayInstruction(_timedOutAudio));
      }
      else
      {
        base.TimedOut(timedOutTimes);
      }
    }

    /// <summary>
    /// In the listed states the listen button plays _listenButtonAudio however many misses there
    /// were. In every other state the base handling runs.
    /// </summary>
    public override void OnListenButton()
    {
      if (OVERRIDE_AUDIO_STATES.Contains(StateManager.State))
      {
        StateManager.WaitFor(AudioManager.PlayInstruction(_listenButtonAudio));
      }
      else
      {
        base.OnListenButton();
      }
    }

    /// <summary>
    /// Starts visual cues when particular audios begin. The clickhere audio is shared, so the state
    /// check picks which cue it triggers.
    /// </summary>
    public override void AudioManager_AudioStarted(object sender, AudioEventArgs e)
    {
      // Visual cues are tied to specific audio names. Renaming an audio asset silently drops its
      // cue.
      if (e.Audio.AudioName == "Instruct28")
      {
        NavBar.StartFlashing(NavBarButton.Listen);
      }
      else if (e.Audio.AudioName == "Instruct10" || e.Audio.AudioName == "Instruct12")
      {
        _book.GlossaryTab.Highlight();
      }
      else if (e.Audio.AudioName == "Instruct8")
      {
        // Page 0 is highlighted first. Page 1 gets the remaining terms, leaving out the words page
        // 0 returned and any wrong choices.
        _book.ReadablePages[1].HighlightGlossaryWords(_data.GlossaryWords.Keys.Except(_incorrectChosenGlossaryWords).ToList()
              .Except(_book.ReadablePages[0].HighlightGlossaryWords(_data.GlossaryWords.Keys.Except(_incorrectChosenGlossaryWords).ToList())).ToList());
      }
      else if (e.Audio.AudioName == "Instruct11b")
      {
        _backArrow.StartFlashing();
      }
      else if (StateManager.State == 7 && e.Audio.AudioName == "clickhere")
      {
        // On the glossary page, click-here points at the back arrow.
        _backArrow.StartFlashing();
      }
      else if (StateManager.State == 9 && e.Audio.AudioName == "clickhere")
      {
        // In state 9, click-here flashes the correct glossary word.
        StartFlashingCorrectGlossaryWord();
      }
      else if (StateManager.State == 15 && e.Audio.AudioName == "clickhere")
      {
        // In state 15, click-here flashes the index tab's visible graphic.
        _book.IndexTab.VisibleTab.StartFlashing();
      }
      else if (StateManager.State == 18 && e.Audio.AudioName == "clickhere")
      {
        // The sidebar is raised above the page content so that its flashing is visible.
        _sidebar.ZIndex = 100;
        _sidebar.StartFlashing();
      }
      else if (StateManager.State == 13 && e.Audio.AudioName == "Instruct22")
      {
        // The tabs are highlighted while the tab prompt plays in state 13.
        _book.HighlightAllTabs();
      }
      else if (e.Audio.AudioName == "letsgo")
      {
        NavBar.StartFlashing(NavBarButton.LetsGo);
      }
    }

    /// <summary>
    /// Ends the cues that the start handler began for the listen button, glossary tab, back arrow
    /// and LetsGo. The clickhere cues for states 9, 15 and 18 are not ended here. State 3 stops the
    /// glossary word and the sidebar, and State13_IndexTabClicked stops the index tab.
    /// </summary>
    public override void AudioManager_AudioStopped(object sender, AudioEventArgs e)
    {
      if (e.Audio.AudioName == "Instruct28")
      {
        NavBar.StopFlashing(NavBarButton.Listen);
      }
      else if (e.Audio.AudioName == "Instruct10" || e.Audio.AudioName == "Instruct12")
      {
        _book.GlossaryTab.Unhighlight();
      }
      else if (e.Audio.AudioName == "Instruct11b")
      {
        _backArrow.StopFlashing();
        // The highlight is restored after flashing, so the arrow still reads as pressable.
        _backArrow.Highlight();
      }
      else if (StateManager.State == 7 && e.Audio.AudioName == "clickhere")
      {
        _backArrow.StopFlashing();
        _backArrow.Highlight();
      }
      else if (e.Audio.AudioName == "letsgo")
      {
        NavBar.StopFlashing(NavBarButton.LetsGo);
      }
    }

    /// <summary>
    /// Questions in the order the lesson asks them. GetStateForCurrentQuestion maps each one to its
    /// opening state.
    /// </summary>
    private enum BookQuestion
    {
      ToC, GlossaryWord, GlossaryHeadings, Index, Sidebar
    }
  }
}
