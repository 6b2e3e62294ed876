/*
 * Runs a book activity as a set of numbered states. Each [State] method switches on
 * StateManager.Interaction and takes one step per interaction, and StateManager.WaitFor holds the
 * next step until narration, an animation, a recording or a page turn completes. Init builds the
 * book from the data set, mode, segment and book type, and InitializationState loads the book's
 * media and sends the activity to the first state of the FindWord, Record/EchoRead, ReadStory or
 * ListenToStory flow. Within each flow, Book and glossary events subscribed in one state move the
 * activity to the next, often through handlers that remove themselves after one firing. Fields
 * such as _highestReadPage, _isFirstPage and _validRecordings, and the keys held in AUDIO, carry
 * progress between states, so a clip key must be added before any later interaction plays it.
 * OnLetsGoButton stores any pending recordings, disposes the book and the button panel, and then
 * leaves through LetsGo or the base handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using QuaviTix.Effects;
using Lanvania.Framework;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.UI;

namespace SelvoVel.DecodableBooks
{
    /// <summary>
    /// The base Activity dispatches to the methods marked [State] by their numeric ids, so each
    /// state constant below must stay unique within this class. The attributes set the release
    /// level at which the activity is visible and the product feature it belongs to.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Release)]
    [ProductFeature(Product.Phontrons)]
    public class DecodableBooks : Activity
    {

        /// <summary>
        /// Reads and writes _timeoutReason directly, so BadRecordREC and OnStopPressed can be
        /// driven into a chosen branch without running the two record timers.
        /// </summary>
        public TimeoutReason test_timeoutReason
        {
            get { return _timeoutReason; }
            set { _timeoutReason = value; }
        }

        /// <summary>
        /// InitializationState sends both EchoRead and Record modes here. The record flow then runs
        /// the cover, the display page, bad-record coaching, play-back and the final end states,
        /// using the ids 1201 to 1208 below.
        /// </summary>
        public const int REC_STATE_COVER = 1201;

        /// <summary>
        /// Case 0 wires up the buttons, the timers and the glossary hooks. Cases 1 to 4 play the
        /// first-time tutorial, case 5 loads the page clips and reads the cover, and case 6 turns
        /// to the first page to record, which hands control to BookOnPageTurnedREC.
        /// </summary>
        [State(REC_STATE_COVER)]
        public void IntroReadableREC()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The empty clip, wrapped in a sequence, is what VoidLastInstruction puts in
                    // place of the last instruction, so a timeout during a recording or an open
                    // glossary entry replays nothing audible.
                    _nullAudioSequence = InitializeAudioSequence(InitializeAudio(_mediaSet, "emptyaudio", AudioType.Narration, AudioRequirement.Optional, true));

                    // Until a page is recorded, page turns come only from code. Every turn,
                    // including the one made in case 6, goes through BookOnPageTurnedREC, which
                    // decides whether the new page needs recording.
                    Book.UserPageTurnEnabled = false;
                    Book.PageTurned += BookOnPageTurnedREC;

                    // The four panel buttons are subscribed once per session here. Replay is wired
                    // to OnListenPressed, which rereads the page. The panel stays disabled until
                    // BookOnPageTurnedREC or SetButtonDefault enables parts of it.
                    _buttonPanel.Record.ButtonClickEvent += OnRecordPressed;
                    _buttonPanel.Stop.ButtonClickEvent += OnStopPressed;
                    _buttonPanel.Play.ButtonClickEvent += OnPlayPressed;
                    _buttonPanel.Replay.ButtonClickEvent += OnListenPressed;
                    _buttonPanel.Disable();

                    // This booster is used only by the BadRecordREC coaching, which moves it,
                    // makes it point and has it speak.
                    _booster = InitializeBooster(true);

                    // Both timers start with a 1000 ms interval. OnRecordPressed sets the real
                    // per-page intervals before each recording.
                    const int tooLongListenTime = 1000;
                    _minimumRecordTimer = InitializeActivityTimer(tooLongListenTime, RecordTooShort, true);
                    _maxRecordTimer = InitializeActivityTimer(tooLongListenTime, RecordTooLong, true);

                    // Clips are registered under a key before any interaction plays them. DBS123
                    // and DBS18 make up the readable first-time intro in case 1, and DBS114 is the
                    // resume clip that ReadPageREC plays for readable books.
                    AUDIO.Add("DBS123", "DBS_123", AudioType.Narration);
                    AUDIO.Add("DBS18", "DBS_18");

                    AUDIO.Add("DBS114", "DBS_114", AudioType.Narration);

                    // The three decodable tutorial clips are loaded under the same two tests,
                    // Decodable and IsFirstTimeEver, that cases 1 to 3 check before playing them,
                    // so no key is played without first being added.
                    if (_bookType == BookType.Decodable)
                    {
                        if (IsFirstTimeEver)
                        {
                            AUDIO.Add("DBS6", "DBS_6");
                            AUDIO.Add("DBS19", "DBS_19");
                            AUDIO.Add("DBS20", "DBS_20");
                        }
                    }
                    else
                    {
                        // While a glossary entry is open, the last instruction is swapped for the
                        // empty sequence, and the saved one is put back on close. A timeout replay
                        // therefore does not repeat the recording prompt over the glossary.
                        _glossaryComponent.DisplayCompleted += (sender, args) =>
                        {
                            // The panel shows Busy while an entry is displayed. The close handler
                            // below brings back the default buttons through SetButtonDefault.
                            _buttonPanel.SetState(RecordPanelState.Busy);
                            VoidLastInstruction();
                        };

                        _glossaryComponent.GlossaryCloseButtonPressed += (sender, args) =>
                        {
                            SetButtonDefault();
                            AudioManager.SetLastInstruction(_lastInstruction);
                        };
                    }
                    break;
                // On a first run, decodable books hear DBS6 then DBS18, and readable books hear
                // DBS123 then DBS18. On later runs nothing is waited on, so the state goes
                // straight on to case 2.
                case 1:
                    if (IsFirstTimeEver)
                    {
                        if (_bookType == BookType.Decodable)
                        {
                            StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(AUDIO["DBS6"], AUDIO["DBS18"])));
                        }
                        else
                        {
                            StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(AUDIO["DBS123"], AUDIO["DBS18"])));
                        }
                    }
                    break;

                // Each highlight is set in the same interaction that starts its clip, so it shows
                // while that clip plays, and the next case clears it. Replay is lit during DBS19
                // and Play during DBS20.
                case 2:
                    if (_bookType == BookType.Decodable && IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS19"]));
                        _buttonPanel.Replay.Highlight();
                    }
                    break;

                case 3:
                    if (_bookType == BookType.Decodable && IsFirstTimeEver)
                    {
                        _buttonPanel.Replay.Unhighlight();
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS20"]));
                        _buttonPanel.Play.Highlight();
                    }
                    break;

                // Decodable books that are not on their first run hear DBS123 here. Readable books
                // get nothing in this case, because their returning-user DBS123 plays in
                // ReadPageREC case 1.
                case 4:
                    if (_bookType == BookType.Decodable)
                    {
                        _buttonPanel.Play.Unhighlight();
                        if (!IsFirstTimeEver)
                        {
                            StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS123"]));
                        }
                    }
                    break;
                case 5:
                    // DBS107 is loaded for every book type. ReadPageREC case 2 plays it on the
                    // first page of a first run.
                    AUDIO.Add("DBS107", "DBS_107");

                    if (_bookType == BookType.Decodable)
                    {
                        // These clips are loaded under the same book-number and review conditions
                        // that ReadPageREC case 1 uses to play them. A key added here but never
                        // played is harmless, but a key played without being added is not.
                        if (Book.Number <= 35 && !Book.IsReview)
                        {
                            AUDIO.Add("DBS8", "DBS_8", AudioType.Narration);
                        }

                        if (Book.IsReview)
                        {
                            AUDIO.Add("DBS9a", "DBS_9a", AudioType.Narration);
                        }

                        if (Book.IsReview || Book.Number >= 37)
                        {
                            AUDIO.Add("DBS9b", "DBS_9b", AudioType.Narration);
                        }
                    }

                    // The clip is an instruction on the first time ever and plain narration
                    // otherwise.
                    AUDIO.Add("DBS108", "DBS_108", IsFirstTimeEver ? AudioType.Instruction : AudioType.Narration);
                    AUDIO.Add("DBS10", "DBS_10");
                    // The Record button is highlighted for as long as this prompt plays.
                    AUDIO["DBS10"].Started += (sender, args) => _buttonPanel.Record.Highlight();
                    AUDIO["DBS10"].Stopped += (sender, args) => _buttonPanel.Record.Unhighlight();

                    // This reads the page that is current at this point, which is the cover when
                    // the book opened on page 0.
                    StateManager.WaitFor(Book.ReadCurrentPage(AudioHighlightOption.HighlightAndWait));
                    break;
                case 6:
                    // A non-zero _highestReadPage here can only come from
                    // SetUpMidBookResumeIfNeeded. The turn goes to the page after it, which is
                    // page 1 on a fresh start. _resumedOnPage is also where the final play-back of
                    // all recordings begins.
                    _resumedFromSave = _highestReadPage > 0;
                    _resumedOnPage = _highestReadPage + 1;
                    // For example, on a fresh start _highestReadPage is 0, so the book turns to
                    // page 1, and BookOnPageTurnedREC sees 1 > 0 and enters
                    // REC_STATE_DISPLAY_PAGE. After a resume with _highestReadPage 4, the turn
                    // goes to page 5 instead.
                    Book.TurnToPage(_resumedOnPage);
                    break;
                default:
                    // Every state method ends its switch this way. A state is left through the
                    // GoToState calls made in its cases or in event handlers, never by running
                    // past its last case.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This is true until PlayBackRec case 10 sets it false. It limits the play-back tutorial
        /// clips and the loading of their keys to the first play-back of the session.
        /// </summary>
        private bool _firstTimeListen = true;
        /// <summary>
        /// Counts failed attempts on the current page: presses of Stop before the minimum time, and
        /// recordings stopped by the maximum timer. It goes back to 0 after a good recording or
        /// once the third failure moves on to play-back.
        /// </summary>
        private int _readableAttempts = 0;
        /// <summary>
        /// Set in IntroReadableREC case 6 from whether a resume raised _highestReadPage. For
        /// readable books, ReadPageREC case 1 then plays DBS114 instead of DBS123.
        /// </summary>
        private bool _resumedFromSave = false;
        /// <summary>
        /// The page the record flow began on this session, which is 1 on a fresh start. A decodable
        /// book turns back to it when the last page is done, so its final play-back starts there.
        /// </summary>
        private int _resumedOnPage;
        private DecodableBooks.TimeoutReason _timeoutReason;
        /// <summary>
        /// With a limit of 3, the third failed attempt on a page counts the page as read.
        /// </summary>
        private const int MAX_READABLE_ATTEMPTS = 3;

        /// <summary>
        /// Holds the instruction that VoidLastInstruction replaced. The glossary close handler in
        /// IntroReadableREC puts it back as the last instruction.
        /// </summary>
        private AudioSequence _lastInstruction;
        private AudioSequence _nullAudioSequence;

        /// <summary>
        /// This state is entered only from BookOnPageTurnedREC, for pages beyond _highestReadPage.
        /// </summary>
        public const int REC_STATE_DISPLAY_PAGE = 1203;

        /// <summary>
        /// This introduces a newly reached page. Case 0 may have the page read aloud, cases 1 to 3
        /// play the first-page prompts, and case 4 enables input, or marks a wordless page as read.
        /// </summary>
        [State(REC_STATE_DISPLAY_PAGE)]
        public void ReadPageREC()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // Input stays off while the page is introduced. Case 4 turns it back on with a
                    // 15-second timeout.
                    DisableUserInput(true);
                    SetButtonDefault();

                    // Only read the page if it has not been read before.
                    if (_highestReadPage < Book.CurrentPage)
                    {
                        // The child cannot leave an unread page until it has been recorded.
                        // PlayBackRec case 10 turns page turning back on after play-back. A page
                        // that was already read may be left at once.
                        Book.UserPageTurnEnabled = false;

                        // Decodable books up to number 36 get the page read aloud first, and so do
                        // review books above 48. All other decodable books, and all readable
                        // books, leave the page for the child to read unaided.
                        if (_bookType == BookType.Decodable && !(Book.Number >= 37 && (!Book.IsReview || Book.Number <= 48)))
                        {
                            // For example, non-review book 20 fails the inner test and is read.
                            // Non-review book 40 passes it (40 >= 37 and not review) and is not
                            // read. Review book 40 passes it because 40 <= 48, and review book 50
                            // fails it and is read.
                            StateManager.WaitFor(Book.ReadCurrentPage(AudioHighlightOption.HighlightAndWait));
                        }
                    }
                    else
                    {
                        Book.UserPageTurnEnabled = true;
                    }

                    break;

                case 1:
                    // These prompts run only on the first page of the session, because case 3
                    // clears _isFirstPage. The panel shows Busy while they play.
                    if (_isFirstPage)
                    {
                        _buttonPanel.SetState(RecordPanelState.Busy);

                        if (_bookType == BookType.Decodable)
                        {
                            AudioSequence clickHereToBeginSequence = InitializeAudioSequence();

                            // These three tests pick the clips that IntroReadableREC case 5
                            // loaded. For example, non-review book 20 hears DBS8, review book 40
                            // hears DBS9a then DBS9b, and non-review book 40 hears only DBS9b.
                            if (Book.Number <= 35 && !Book.IsReview)
                            {
                                clickHereToBeginSequence.Audios.Add(AUDIO["DBS8"]);
                            }

                            if (Book.IsReview && Book.Number <= 48)
                            {
                                clickHereToBeginSequence.Audios.Add(AUDIO["DBS9a"]);
                            }

                            if (Book.IsReview || Book.Number >= 37)
                            {
                                clickHereToBeginSequence.Audios.Add(AUDIO["DBS9b"]);
                            }

                            StateManager.WaitFor(AudioManager.PlayInstruction(clickHereToBeginSequence));
                        }
                        else
                        {
                            // For readable books, a resumed session hears DBS114 and a returning
                            // user hears DBS123. A first run gets nothing here, because the cover
                            // already played DBS123 with DBS18.
                            if (_resumedFromSave)
                            {
                                StateManager.WaitFor(AudioManager.Play(AUDIO["DBS114"]));
                            }
                            else if (!IsFirstTimeEver)
                            {
                                StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS123"]));
                            }
                        }
                    }

                    break;

                case 2:
                    // DBS107 was loaded in IntroReadableREC case 5 for every book, so on a first
                    // run it can play on the first page of either book type.
                    if (IsFirstTimeEver && _isFirstPage)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS107"]));
                    }

                    break;

                case 3:
                    if (_isFirstPage)
                    {
                        _buttonPanel.Record.Highlight();
                        // Each time the first page is shown, another Stopped handler is added. The
                        // flag is cleared right after, so this runs once per session.
                        AUDIO["DBS108"].Stopped += (sender, args) => _buttonPanel.Record.Unhighlight();

                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS108"]));
                        _isFirstPage = false;
                    }
                    // A timeout replays the record prompt on every page.
                    AudioManager.SetLastInstruction(AUDIO["DBS10"]);
                    break;

                case 4:
                    SetButtonDefault();

                    // A page with no words has nothing to record. It is marked read at once, and
                    // the child is sent on with a turn-the-page prompt.
                    if (Book.CurrentPageWordCount == 0)
                    {
                        // Math.Max keeps _highestReadPage from going down when a lower page is
                        // marked.
                        _highestReadPage = Math.Max(_highestReadPage, Book.CurrentPage);

                        Book.UserPageTurnEnabled = true;

                        if (IsTouchScreen)
                        {
                            // The turn prompts may not be loaded yet. PlayBackRec loads them on
                            // the first play-back, and a wordless page can be reached before any
                            // recording has been made, so the key is checked before it is loaded
                            // here.
                            if (!AUDIO.ContainsKey("DBS131"))
                            {
                                LoadTapToTurnPageAudio();
                            }
                            AudioManager.SetLastInstruction(AUDIO["DBS131"]);
                        }
                        else
                        {
                            if (!AUDIO.ContainsKey("DBS1"))
                            {
                                LoadClickHereToTurnPageAudio();
                            }
                            AudioManager.SetLastInstruction(AUDIO["DBS1"]);
                        }
                    }

                    // User input is re-enabled with a 15-second timeout.
                    EnableUserInput(15*1000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    
        /// <summary>
        /// BadRecordREC is entered from OnStopPressed after the first or second too-short
        /// recording, and from RecordTooLong when the maximum time runs out.
        /// </summary>
        public const int REC_STATE_BAD_RECORD = 1204;

        [State(REC_STATE_BAD_RECORD)]
        public void BadRecordREC()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The panel shows Busy for the whole coaching sequence. Case 6 puts the
                    // default buttons back.
                    _buttonPanel.SetState(RecordPanelState.Busy);

                    // A slowdown clip is picked at random and added each time this state is
                    // entered.
                    AUDIO.Add("DBS4Booster", "DBS_4_slowdown" + RandomFactory.Next(1, 5));

                    // The too-long clips are added only once per session.
                    if (!AUDIO.ContainsKey("DBS5Booster"))
                    {
                        AUDIO.Add("DBS5Booster", "DBS_5_booster");
                        AUDIO.Add("DBS6Booster", "DBS_6_booster");
                    }

                    // Input stays off while the booster coaches. Case 6 enables it again with a
                    // 15-second timeout.
                    DisableUserInput(true);
                    break;

                case 1:
                    // The booster walks over to the button panel and points at it before speaking.
                    StateManager.WaitFor(_booster.MoveToAndWait(600, 150));
                    break;

                case 2:
                    // After moving, the booster points at the panel before it speaks in case 3.
                    StateManager.WaitFor(_booster.PointAtAndWait(610, 150));
                    break;

                case 3:
                    // A too-short recording points at Record, and a too-long one points at Stop.
                    // The TooLong case then adds a second step in case 4.
                    switch (_timeoutReason)
                    {
                        case TimeoutReason.TooShort:
                            _buttonPanel.Record.Highlight();

                            StateManager.WaitFor(_booster.SayAndWait(InitializeAudioSequence(AUDIO["DBS4Booster"])));
                            break;
                        case TimeoutReason.TooLong:
                            _buttonPanel.Stop.Highlight();

                            StateManager.WaitFor(_booster.SayAndWait(InitializeAudioSequence(AUDIO["DBS5Booster"])));
                            break;
                        default:
                            break;
                    }
                    break;

                case 4:
                    // Only the TooLong path gets this second clip. The clip also becomes the last
                    // instruction, so a timeout after the coaching repeats the advice to press
                    // Record.
                    if (_timeoutReason == TimeoutReason.TooLong)
                    {
                        _buttonPanel.Stop.Unhighlight();
                        _buttonPanel.Record.Highlight();

                        StateManager.WaitFor(_booster.SayAndWait(InitializeAudioSequence(AUDIO["DBS6Booster"])));
                        AudioManager.SetLastInstruction(AUDIO["DBS6Booster"]);
                    }
                    break;
                
                case 5:
                    // This clears the Record highlight set in case 3 or case 4 for both paths,
                    // before the booster leaves.
                    _buttonPanel.Record.Unhighlight();

                    StateManager.WaitFor(_booster.ExitLeftAndWait());
                    break;
                
                case 6:
                    // Page turning is still disabled here, because OnRecordPressed turned it off,
                    // so the child can only record the same page again.
                    SetButtonDefault();
                    EnableUserInput(15*1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This fires once the minimum recording time has elapsed. From then on a Stop press counts
        /// as a good recording, so the reason becomes Ok rather than a too-short value.
        /// </summary>
        private void RecordTooShort(object sender, ActivityTimerEventArgs e)
        {
            _timeoutReason = TimeoutReason.Ok;

            // Stopping the timer keeps it from firing again during this recording. OnRecordPressed
            // sets the interval again and restarts it before the next recording.
            _minimumRecordTimer.Stop();
        }

        /// <summary>
        /// This fires when the child is still recording at the maximum time. It counts as a failed
        /// attempt, ends the recording and sends the child to the bad-record coaching state without
        /// waiting for Stop.
        /// </summary>
        private void RecordTooLong(object sender, ActivityTimerEventArgs e)
        {
            _readableAttempts++;

            // The recording is stopped before the state change, so nothing is still recording
            // while the booster coaches. No entry goes into _validRecordings, so the attempt
            // leaves no playable recording.
            RecordingManager.Stop();

            _timeoutReason = TimeoutReason.TooLong;
            _maxRecordTimer.Stop();
            // The maximum timer stops itself above, so it does not fire again while the coaching
            // state runs.
            StateManager.GoToState(REC_STATE_BAD_RECORD);
        }

        /// <summary>
        /// Record starts a timed recording of the current page. The two timers and _timeoutReason
        /// decide whether Stop, or the maximum time running out, counts as a good take.
        /// </summary>
        private void OnRecordPressed(object sender, EventArgs e)
        {
            // The last instruction is swapped for the empty sequence, so a timeout during the
            // recording does not play the record prompt over the child's voice.
            VoidLastInstruction();
            // Any narration still playing is cut off before recording starts, and the child cannot
            // turn the page mid-recording.
            AudioManager.InterruptAllAudio();
            Book.UserPageTurnEnabled = false;

            _buttonPanel.SetState(RecordPanelState.Recording);

            // The recording limits scale with the page's word count at one second per word. For a
            // 12-word page, durationMs is 12000. The decodable minimum is 12000/5 + 1000 = 3400
            // ms, and the readable minimum is 12000/7 + 1000 = 2714 ms because of integer
            // division. The maximum is 12000 + 7000 = 19000 ms. A page with no words gets a 1000
            // ms minimum and a 7000 ms maximum.
            int durationMs = Book.CurrentPageWordCount * 1000;

            // Each recording starts out counted as too short. RecordTooShort switches it to Ok
            // once the minimum time has passed, and RecordTooLong switches it to TooLong.
            // OnStopPressed branches on whichever value is set last.
            _timeoutReason = TimeoutReason.TooShort;

            if (_bookType == BookType.Decodable)
            {
                _minimumRecordTimer.Interval = (durationMs / 5) + 1000;
            }
            else
            {
                _minimumRecordTimer.Interval = (durationMs / 7) + 1000;
            }
            // Restart followed by Start runs each timer from zero with the new interval, whatever
            // was left over from the last attempt.
            _minimumRecordTimer.Restart();
            _minimumRecordTimer.Start();

            _maxRecordTimer.Interval = durationMs + 7000;
            _maxRecordTimer.Restart();
            _maxRecordTimer.Start();

            // The page is disabled during recording so taps on it cannot start narration.
            // OnStopPressed enables it again.
            Book.Pages[Book.CurrentPage].Disable();

            // Disable glossary as you can't record while a message is shown.
            if (_glossaryComponent != null)
            {
                _glossaryComponent.DisableGlossary();
            }

            // The name depends only on the book and the page, so recording a page again reuses the
            // same name. _validRecordings keeps that name for the page.
            RecordingManager.Start(GetRecordingName(Book.CurrentPage));
        }

        private void OnStopPressed(object sender, EventArgs e)
        {
            // Stop restores the default buttons and re-enables the page before stopping the
            // recording, and it does so whichever way the attempt is judged below.
            SetButtonDefault();
            Book.Pages[Book.CurrentPage].Enable();
            RecordingManager.Stop();

            // Re-nable the glossary after recording is done.
            if (_glossaryComponent != null)
            {
                _glossaryComponent.EnableGlossary();
            }

            // Both timers are stopped, so neither can fire after the child has pressed Stop.
            _minimumRecordTimer.Stop();
            _maxRecordTimer.Stop();

            // TooLong has no branch here because RecordTooLong has already stopped the recording
            // and changed state.
            switch (_timeoutReason)
            {
                case TimeoutReason.TooShort:
                    // For example, three presses of Stop before the minimum time move the count
                    // through 1, 2 and 3. The first two go to coaching, and the third resets the
                    // count and plays the page back. A too-long attempt raises the same count
                    // through RecordTooLong.
                    _readableAttempts++;

                    // After three short recordings in a row, the page is counted as read anyway
                    // and play-back follows. No entry goes into _validRecordings, so play-back
                    // finds no recording for this page and only the book narration plays.
                    if (_readableAttempts >= MAX_READABLE_ATTEMPTS)
                    {
                        _readableAttempts = 0;
                        _highestReadPage = Math.Max(_highestReadPage, Book.CurrentPage);
                        StateManager.GoToState(REC_STATE_PLAY_BACK);
                    }
                    else
                    {
                        StateManager.GoToState(REC_STATE_BAD_RECORD);
                    }
                    break;
                case TimeoutReason.Ok:
                    // A good recording clears the failure count, so the next page starts from zero
                    // attempts.
                    _readableAttempts = 0;
                    _highestReadPage = Math.Max(_highestReadPage, Book.CurrentPage);
                    // Only recordings that met the minimum time are kept. The page number maps to
                    // the recording name, and play-back, the Play button and final storage all
                    // look the page up here.
                    _validRecordings[Book.CurrentPage] = GetRecordingName(Book.CurrentPage);
                    StateManager.GoToState(REC_STATE_PLAY_BACK);
                    break;
            }
        }

        private void OnPlayPressed(object sender, EventArgs e)
        {
            // The lookup has no guard, so it depends on SetButtonDefault enabling Play only for
            // pages with a good recording.
            RecordingManager.PlayRecording(_validRecordings[Book.CurrentPage]);
        }

        private void OnListenPressed(object sender, EventArgs e)
        {
            // Replay cuts off any current audio and rereads the page with highlighting. The read
            // is not waited on, so the current state does not pause for it.
            AudioManager.InterruptAllAudio();
            Book.ReadCurrentPage(AudioHighlightOption.HighlightAndWait);
        }

        private void VoidLastInstruction()
        {
            // The current last instruction is saved before being replaced, so the glossary close
            // handler can put it back.
            _lastInstruction = AudioManager.GetLastInstruction();
            AudioManager.SetLastInstruction(_nullAudioSequence);
        }

        private void StoreCurrentPageRecording(int page = -1)
        {
            // -1 is the default value, and it stands for the current page.
            if (page == -1)
            {
                page = Book.CurrentPage;
            }

            // Nothing is stored for pages outside 1..PageCount or for pages without a good
            // recording. The default of -1 means the current page.
            if (page > 0 && page <= Book.PageCount && _validRecordings.ContainsKey(page))
            {
                // GetRecordingName(page) builds the same string that OnStopPressed stored for this
                // page, so the stored name and the map entry agree.
                var recordingInfo = new RecordingInfo
                {
                    RawAudioData = RecordingManager.GetRawAudioData(_validRecordings[page]),
                    RecordingName = GetRecordingName(page)
                };
                // Each call queues a one-element array, so several pages are stored through
                // several calls.
                StoreRecordings(new[] { recordingInfo });
                // The raw audio is dropped once it has been queued so the buffer is not held for
                // longer.
                recordingInfo.RawAudioData = null;
            }
        }

        private void SetButtonDefault()
        {
            // The panel is reset to Default first, and then particular buttons are turned off or
            // on. Stop is always disabled at the end, since it is enabled only while a recording
            // runs.
            _buttonPanel.SetState(RecordPanelState.Default);

            if (_bookType == BookType.Decodable)
            {
                // For decodable books, Replay stays off for books above 35 and for review books.
                // For readable books, Replay stays off until the page has been read once.
                if (Book.Number > 35 || Book.IsReview)
                {
                    // For example, decodable book 30 that is not a review keeps Replay enabled.
                    // Book 40, or any review book, has it disabled.
                    _buttonPanel.Replay.Disable();
                }
            }
            else if (_highestReadPage < Book.CurrentPage)
            {
                // For example, a readable book on page 3 with _highestReadPage 2 has Replay
                // disabled until that page has been read once.
                _buttonPanel.Replay.Disable();
            }

            // Play is enabled only when a good recording exists for the page, so OnPlayPressed
            // never looks up a missing key through this button.
            if (_validRecordings.ContainsKey(Book.CurrentPage))
            {
                _buttonPanel.Play.Enable();
            }

            _buttonPanel.Stop.Disable();
        }

        /// <summary>
        /// PlayBackRec is entered from OnStopPressed after a good recording, or after the third
        /// failed attempt.
        /// </summary>
        public const int REC_STATE_PLAY_BACK = 1205;

        /// <summary>
        /// The child's recording plays first, then the book narration. On the first play-back of
        /// the session, tutorial clips go around them. Case 11 then hands control back to the page
        /// turn, or, on the last page, to the end of the book.
        /// </summary>
        [State(REC_STATE_PLAY_BACK)]
        public void PlayBackRec()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_firstTimeListen)
                    {
                        // These keys are loaded only on the first play-back, because later
                        // play-backs skip every case that plays them.
                        AUDIO.Add("DBS11", "DBS_11", AudioType.Narration);
                        AUDIO.Add("DBS12", "DBS_12", AudioType.Narration);

                        LoadClickHereToTurnPageAudio();

                        // DBS13 and DBS130 are loaded only on a first run, which is the same test
                        // that cases 8 and 9 make before playing them. On non-touch screens,
                        // DBS130 blinks the forward page-turn indicator while it plays.
                        if (IsFirstTimeEver)
                        {
                            AUDIO.Add("DBS13", "DBS_13", AudioType.Narration);
                            AUDIO.Add("DBS130", "DBS_130", AudioType.Narration);
                            if (!IsTouchScreen)
                            {
                                AUDIO["DBS130"].Started += (sender, args) => Book.ForwardPageTurnIndicatorGraphic.StartBlinking();
                                AUDIO["DBS130"].Stopped += (sender, args) => Book.ForwardPageTurnIndicatorGraphic.StopBlinking();
                            }
                        }

                        if (IsTouchScreen)
                        {
                            LoadTapToTurnPageAudio();
                        }

                        // DBS127, DBS20 and DBS14 are loaded for readable books only. Cases 6, 7
                        // and 9 play them under the same book-type test.
                        if (_bookType == BookType.Readable)
                        {
                            _buttonPanel.SetState(RecordPanelState.Busy);
                            AUDIO.Add("DBS127", "DBS_127", AudioType.Narration);
                            AUDIO.Add("DBS20", "DBS_20", AudioType.Narration);
                            AUDIO.Add("DBS14", "DBS_14", AudioType.Narration);
                        }
                    }

                    // Any narration still playing is cut off, and input stays off until case 11
                    // enables it.
                    AudioManager.InterruptAllAudio();
                    _buttonPanel.SetState(RecordPanelState.Busy);
                    DisableUserInput(true);
                    break;

                case 1:
                    // Cases 1 to 3 do nothing for a page with no good recording. That happens
                    // after three failed attempts, so only the narration in case 5 plays.
                    if (_validRecordings.ContainsKey(Book.CurrentPage))
                    {
                        // The state waits on the event that RecordingManager returns for this
                        // recording name before the recording is played in case 3.
                        StateManager.WaitFor(RecordingManager.GetRecordingPlaybackWaitEvent(_validRecordings[Book.CurrentPage]));
                    }
                    break;

                case 2:
                    if (_firstTimeListen)
                    {
                        if (_validRecordings.ContainsKey(Book.CurrentPage))
                        {
                            // DBS11 plays before the child's first recording of the session, and
                            // only when a recording exists.
                            StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS11"]));
                        }
                    }
                    break;

                case 3:
                    if (_validRecordings.ContainsKey(Book.CurrentPage))
                    {
                        // The child's own recording is played from the name stored for this page.
                        StateManager.WaitFor(RecordingManager.PlayRecording(_validRecordings[Book.CurrentPage]));
                    }
                    break;

                case 4:
                    if (_firstTimeListen && _bookType == BookType.Decodable)
                    {
                        // For decodable books, DBS12 plays on the first play-back between the
                        // child's voice and the book's narration.
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS12"]));
                    }
                    break;

                case 5:
                    // The book's narration follows, so the child hears their own reading and then
                    // the model reading.
                    StateManager.WaitFor(Book.ReadCurrentPage(AudioHighlightOption.HighlightAndWait));
                    break;

                case 6:
                    // Cases 6 and 7 form the readable first-run tutorial. Replay is lit during
                    // DBS127, then Play during DBS20, and case 8 clears the Play highlight for
                    // every book.
                    if (_firstTimeListen && IsFirstTimeEver && _bookType == BookType.Readable)
                    {
                        _buttonPanel.Replay.Highlight();

                        StateManager.WaitFor(AudioManager.Play(AUDIO["DBS127"]));
                    }
                    break;

                case 7:
                    if (_firstTimeListen && IsFirstTimeEver && _bookType == BookType.Readable)
                    {
                        _buttonPanel.Replay.Unhighlight();
                        _buttonPanel.Play.Highlight();

                        StateManager.WaitFor(AudioManager.Play(AUDIO["DBS20"]));
                    }
                    break;

                case 8:
                    _buttonPanel.Play.Unhighlight();

                    // On a first run, both book types hear DBS13 with Record lit.
                    if (_firstTimeListen && IsFirstTimeEver)
                    {
                        _buttonPanel.Record.Highlight();

                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS13"]));
                    }
                    break;

                case 9:
                    if (_firstTimeListen && IsFirstTimeEver)
                    {
                        _buttonPanel.Record.Unhighlight();

                        // Touch screens and decodable books hear DBS130. Readable books on
                        // non-touch screens instead blink the forward indicator directly and hear
                        // DBS14. Case 10 stops that blinking.
                        if (IsTouchScreen || _bookType == BookType.Decodable)
                        {
                            StateManager.WaitFor(AudioManager.Play(AUDIO["DBS130"]));
                        }
                        else
                        {
                            _buttonPanel.Record.Unhighlight();
                            Book.ForwardPageTurnIndicatorGraphic.StartBlinking();
                            StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS14"]));
                        }
                    }
                    break;

                case 10:
                    SetButtonDefault();
                    // Page turning comes back on here. This is where a recorded page can finally
                    // be left, and blinking started in case 9 is stopped.
                    Book.ForwardPageTurnIndicatorGraphic.StopBlinking();
                    Book.UserPageTurnEnabled = true;

                    // Returning users hear the turn prompt on the first play-back only. After
                    // _firstTimeListen is cleared, later play-backs skip every tutorial clip.
                    if (_firstTimeListen && !IsFirstTimeEver)
                    {
                        if (IsTouchScreen)
                        {
                            StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS131"]));
                        }
                        else
                        {
                            StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS1"]));
                        }
                    }
                    _firstTimeListen = false;
                    break;

                case 11:
                    // The turn prompt becomes the last instruction, so a timeout replays it until
                    // the child turns the page.
                    if (IsTouchScreen)
                    {
                        AudioManager.SetLastInstruction(AUDIO["DBS131"]);
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(AUDIO["DBS1"]);
                    }
                    SetButtonDefault();
                    EnableUserInput(15 * 1000, false);

                    // The decodable book, when finished, swaps the page-turn handler and turns
                    // back to the page where this session began. Each later turn then enters
                    // REC_STATE_END, which plays every recording in order.
                    if (Book.CurrentPage == Book.PageCount)
                    {
                        if (_bookType == BookType.Decodable)
                        {
                            DisableUserInput();
                            Book.UserPageTurnEnabled = false;
                            Book.PageTurned -= BookOnPageTurnedREC;
                            // This handler is never removed, so every page turn after this point
                            // enters REC_STATE_END.
                            Book.PageTurned += (sender, args) => StateManager.GoToState(REC_STATE_END);
                            // Turning to the first page of the session fires the new handler,
                            // which enters REC_STATE_END for that page and starts the final
                            // play-back.
                            Book.TurnToPage(_resumedOnPage);
                        }
                        else
                        {
                            // A readable book goes to the print prompt when printing is enabled,
                            // and otherwise straight to STATE_LETS_GO.
                            StateManager.GoToState(IsPrintingEnabled ? REC_PRINT_STATE : STATE_LETS_GO);
                        }
                    }

                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        public const int REC_REVISIT_PAGE = 1206;

        /// <summary>
        /// Only the readable branch of PlayBackRec case 11 reaches this print state.
        /// </summary>
        public const int REC_PRINT_STATE = 1207;

        [State(REC_PRINT_STATE)]
        public void PrintRec()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // DBS15 flashes the Print button on the nav bar while it plays.
                    AUDIO.Add("DBS16", "DBS_16", AudioType.Narration);
                    AUDIO.Add("DBS15", "DBS_15", AudioType.Narration);
                    AUDIO["DBS15"].Started += (sender, args) => NavBar.StartFlashing(NavBarButton.Print);
                    AUDIO["DBS15"].Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.Print);
                    break;
                case 1:
                    NavBar.EnableButton(NavBarButton.Print);
                    NavBar.LegacyShow(false);

                    // Play is called here without WaitFor. PrintoutFTW, by contrast, waits on the
                    // same pair of clips before moving on.
                    AudioManager.Play(InitializeAudioSequence(AUDIO["DBS15"], AUDIO["DBS16"]));
                    break;

                case 2:
                    // The activity then finishes in STATE_LETS_GO.
                    StateManager.GoToState(STATE_LETS_GO);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Each page turn after the decodable book's last page enters this state, through the
        /// handler added in PlayBackRec case 11.
        /// </summary>
        public const int REC_STATE_END = 1208;

        [State(REC_STATE_END)]
        public void ReadBookRec()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    Book.UserPageTurnEnabled = false;

                    // Pages with no good recording, such as a wordless page or one that ran out of
                    // attempts, reach the error branch. Nothing is waited on there, so case 1
                    // follows at once.
                    if (_validRecordings.ContainsKey(Book.CurrentPage))
                    {
                        StateManager.WaitFor(RecordingManager.PlayRecording(_validRecordings[Book.CurrentPage]));
                    }
                    else
                    {
                        LoggingManager.Error("Tried to play recording for page: " + Book.CurrentPage +
                                             " but no recording was found.\nExisting recordings: " +
                                             string.Join(", ", _validRecordings.Values.ToArray()));
                    }

                    break;

                // On the last page the activity ends. Otherwise the book downloads, this page's
                // recording is queued for storage, and the next page is turned to, which fires
                // REC_STATE_END again for that page.
                case 1:
                    // The last page's recording is not queued in this state. OnLetsGoButton stores
                    // the current page, which is then the last page, before it disposes the book.
                    if (Book.CurrentPage == Book.PageCount)
                    {
                        StateManager.GoToState(STATE_LETS_GO);
                    }
                    else
                    {
                        // The download is waited on before case 2 queues this page's recording and
                        // turns the page.
                        StateManager.WaitFor(Book.Download());
                    }
                    break;

                case 2:
                    LoggingManager.InfoFormat("Queue recording for page: {0}", Book.CurrentPage);
                    StoreCurrentPageRecording(Book.CurrentPage);
                    Book.TurnToNextPage();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void BookOnPageTurnedREC(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // On the cover (page 0), only Replay works. Recording starts from page 1.
            if (pageTurnedEventArgs.SelectedPage == 0)
            {
                // On the cover the whole panel is disabled except Replay, which rereads the cover
                // through OnListenPressed.
                _buttonPanel.Disable();
                _buttonPanel.Replay.Enable();
            }
            else
            {
                // Any page other than the cover first gets the default buttons, whether it is new
                // or revisited.
                SetButtonDefault();
                // Only pages beyond the highest page already read go through the
                // display-and-record flow. Revisited pages just get the default buttons.
                if (_highestReadPage < pageTurnedEventArgs.SelectedPage)
                {
                    StateManager.GoToState(REC_STATE_DISPLAY_PAGE);
                }
            }
        }

        protected const int _pageResizeTime = 150;
        protected readonly Point ORIGIN = new Point(0, 0);
        /// <summary>
        /// Init places the book at this point in Record mode and at ORIGIN in every other mode.
        /// </summary>
        protected readonly Point RECORD_BOOK_LOCATION = new Point(26, 24);
        protected readonly Point COVER_MAPOVERLAY_LOCATION = new Point(17, 19);

        private const int MAX_RECORDED_PAGES = 5;

        /// <summary>
        /// This key names the segment setting. Init reads it, and OnLetsGoButton checks for it and
        /// passes its value on to the next activity.
        /// </summary>
        protected string SEGMENT_KEY = "Segment";

        /// <summary>
        /// DB_STATE_INIT is the first state. The three tutorial states run in order, each one
        /// entered from a glossary event handler.
        /// </summary>
        protected const int DB_STATE_INIT = 1;
        protected const int DB_STATE_GLOSSARY_TUTORIAL_PART_1 = 906;
        protected const int DB_STATE_GLOSSARY_TUTORIAL_PART_2 = 907;
        protected const int DB_STATE_GLOSSARY_TUTORIAL_PART_3 = 908;

        /// <summary>
        /// Every flow that is not FindWord finishes in this state.
        /// </summary>
        protected const int STATE_LETS_GO = 99;

        protected readonly IDateTime _dateTime;
        /// <summary>
        /// SetUpMidBookResumeIfNeeded reads this to find the last page recorded in an earlier
        /// session. It may be null, and that method checks for null.
        /// </summary>
        private readonly IPreviousActivityData _previousActivityData;

        /// <summary>
        /// Init uses this factory to create Book. AUDIO and GRAPH are made from the book's media
        /// set in InitializationState case 0, so no clip key can be added before that case has run.
        /// </summary>
        private IBookFactory _bookFactory;
        protected IBook Book;
        protected IAudioAssetManager AUDIO;
        protected ISpriteAssetManager<IGraphic> GRAPH;

        /// <summary>
        /// This equals DataSet. Both the book type and the book that the factory creates are chosen
        /// from it.
        /// </summary>
        protected int _bookNumber;
        protected IMediaSet _mediaSet;
        protected IMediaSet _bookMediaSet;

        protected BookSegment _bookSegment;

        protected BookMode _bookMode;
        protected BookType _bookType;

        /// <summary>
        /// This flag is shared by the Record, FindWord and ReadStory flows. Each of them clears it
        /// after its first-page prompts.
        /// </summary>
        protected bool _isFirstPage;
        protected bool _isAutoPlay;

        /// <summary>
        /// The booster is created in IntroReadableREC or in IntroFTW, depending on which flow runs.
        /// </summary>
        private IBooster _booster;

        /// <summary>
        /// The button panel exists only in Record mode, so CleanUpCanvas checks it for null.
        /// </summary>
        protected RecordButtonPanel _buttonPanel;

        /// <summary>
        /// The value 1001 is also compared with DataSet in IsFirstTimeEver and with _bookNumber in
        /// the readable intros and CoverRAS.
        /// </summary>
        public const int FTW_STATE_INTRO = 1001;

        public const int FTW_STATE_GO_TO_NEXT_PAGE = 1004;

        public const int FTW_STATE_CORRECT = 1005;

        /// <summary>
        /// The prompt and first-incorrect states come in DECODABLE_ and READABLE_ versions, chosen
        /// by _bookType each time one is entered. FTW_STATE_INCORRECT2, FTW_STATE_CORRECT and the
        /// end states are shared by both types.
        /// </summary>
        public const int DECODABLE_FTW_STATE_INCORRECT = 1006;

        public const int FTW_STATE_INCORRECT2 = 1007;

        public const int DECODABLE_FTW_STATE_PROMPT = 1008;

        public const int FTW_STATE_LETS_GO = 1010;

        public const int FTW_STATE_PRINT = 1011;

        public const int READABLE_FTW_STATE_INCORRECT = 2006;
        public const int READABLE_FTW_STATE_INCORRECT_FINISH = 2007;

        public const int READABLE_FTW_STATE_PROMPT = 2008;

        /// <summary>
        /// This is a verbatim string, so the doubled quote is a single quotation mark, and the five
        /// characters are ? ! " , and '.
        /// </summary>
        private const string DECODABLE_PUNCUATION = @"?!"",'";
        /// <summary>
        /// These flags are reset for each target in FTWGoToNextPage. BookOnTextPressed and
        /// AwardTokens read them to tell apart a first, second or later wrong tap.
        /// </summary>
        private bool _incorrectResponse;
        private bool _secondIncorrectResponse;
        /// <summary>
        /// Maps each skill name to whether the child found it without a wrong tap. LetsGoFTW
        /// submits it.
        /// </summary>
        private Dictionary<string, bool> _masteryData;
        private IText _targetWord;
        private IText _clueWord;
        private Point _wordLocation;
        /// <summary>
        /// OnListenButton rereads the page when the current state is in this list.
        /// </summary>
        protected readonly List<int> RepeatPageStates = new List<int>
        {
            LTAS_STATE_DISPLAY_PAGE,
            READABLE_LTAS_STATE_THOUGHT_MODELLING,
            RAS_STATE_INTRO,
            RAS_STATE_DISPLAY_PAGE,
            STATE_LETS_GO
        };
        /// <summary>
        /// OnListenButton and ShouldPromptToTurnPage only prompt for a page turn when the current
        /// state is in this list.
        /// </summary>
        protected readonly List<int> GoToNextPageStates = new List<int>
        {
            LTAS_STATE_DISPLAY_PAGE,
            RAS_STATE_DISPLAY_PAGE,
            LTAS_STATE_DISPLAY_PAGE,
            READABLE_LTAS_STATE_THOUGHT_MODELLING,
            RAS_STATE_INTRO
        };
        /// <summary>
        /// In these states, a timeout on a non-touch screen plays DBS3 instead of DBS1.
        /// </summary>
        private readonly List<int> CoverDisplayedStates = new List<int>
        {
            READABLE_LTAS_STATE_THOUGHT_MODELLING,
            RAS_STATE_INTRO
        };
        private string _target;
        protected string skillName;
        private bool _pageRecordingFinished;
        /// <summary>
        /// The default scale is 1, and Init shrinks it to 0.8 in Record mode.
        /// </summary>
        private float _bookScale = 1f;

        /// <summary>
        /// Maps a page number to the name of its good recording. It is created only in Record mode
        /// in InitializationState, and OnStopPressed fills it after each good take.
        /// </summary>
        private Dictionary<int, string> _validRecordings;
        /// <summary>
        /// Set to true in SetUpMidBookResumeIfNeeded when the last previous recording name yields a
        /// page number.
        /// </summary>
        private bool _resumingFromSave;

        protected const int DECODABLE_LTAS_STATE_INTRO = 1101;
        protected const int READABLE_LTAS_STATE_INTRO = 2101;
        protected const int READABLE_LTAS_STATE_THOUGHT_MODELLING = 2103;
        protected const int LTAS_STATE_DISPLAY_PAGE = 2104;
        protected const int LTAS_STATE_SEGMENTED_SETUP = 2109;
        public const int RAS_STATE_COVER = 2201;
        public const int RAS_STATE_INTRO = 2202;
        public const int RAS_STATE_SEGMENTED_INTRO = 2203;
        public const int RAS_STATE_DISPLAY_PAGE = 2204;

        private IGlossaryComponent _glossaryComponent;

        /// <summary>
        /// Each readable cover state sets this before starting the glossary tutorial, and
        /// GlossaryTutorialPart3 calls it to return to the chosen flow.
        /// </summary>
        private GlossaryTutorialReturnHandlerDelegate GlossaryTutorialReturnHandler;
        private string _glossaryWord;

        /// <summary>
        /// In the readable ReadStory flow, each newly reached page keeps its turn indicators hidden
        /// for this many milliseconds.
        /// </summary>
        private const int MIN_READING_TIME = 5000;

        /// <summary>
        /// This is the highest page counted as read. In Record mode it rises after a good take,
        /// after the third failed attempt or on a wordless page, and a resume can also set it. In
        /// ReadStory it rises on each page turn.
        /// </summary>
        private int _highestReadPage;
        /// <summary>
        /// Init sets both from the segment and from the StartPage and EndPage settings. IntroFTW
        /// resets _currentPage to 0, and FindWord then moves it page by page.
        /// </summary>
        protected int _currentPage;
        protected int _endPage;

        protected double _pageWidth;
        protected double _pageHeight;

        /// <summary>
        /// The blink timer exists only while the second-incorrect prompt makes the target blink,
        /// and ClickedCorrectWordFTW disposes it.
        /// </summary>
        private IActivityTimer _wordBlinkTimer;
        private bool _wordBlinkIsActive;
        private bool _forceCorrectionEnabled;
        private int _instructionSet;
        private List<FindWordInstructionData> _findWordInstructionDataList;
        private FindWordInstructionData _currentInstructionData;
        private Queue<int> _findWordPages;
        private int _nextPage;
        private string _skillName;
        private IActivityTimer _minimumReadingTimer;
        private IActivityTimer _minimumRecordTimer;
        private IActivityTimer _maxRecordTimer;

        /// <summary>
        /// This returns the _currentPage field, not Book.CurrentPage. The field is set in Init and
        /// moved only by FindWord, so it can differ from the page shown in other flows.
        /// </summary>
        protected int CurrentPage
        {
            get { return _currentPage; }
        }

        protected IAudioAssetManager AudioList
        {
            get { return null; }
        }

        protected string LastClickedWord
        {
            get { return null; }
        }

        protected int LastClickedInstance
        {
            get { return 0; }
        }

        protected IGlossaryComponent Glossary
        {
            get { return _glossaryComponent; }
        } 

        protected RecordButtonPanel ButtonPanel
        {
            get { return _buttonPanel; }
        }

        protected Dictionary<string, object> GlossaryWords
        {
            get { return null; }
        }


        /// <summary>
        /// Only the dependencies are stored here. The book itself is created later, in Init.
        /// </summary>
        public DecodableBooks(ActivityDependencies dependencies, IDateTime dateTime,
                              IPreviousActivityData previousActivityData, IBookFactory bookFactory)
            : base(dependencies)
        {
            _dateTime = dateTime;
            _previousActivityData = previousActivityData;
            _bookFactory = bookFactory;
        }

        public override bool IsFirstTimeEver
        {
            // A data set equal to FTW_STATE_INTRO (1001) always counts as first time, so its full
            // introductions play every time.
            get { return base.IsFirstTimeEver || DataSet == FTW_STATE_INTRO; }
        }

        protected override void Init()
        {
            // The data set doubles as the book number passed to the book factory.
            _bookNumber = DataSet;

            _isFirstPage = true;
            // The mode defaults to ReadStory and is parsed ignoring case. An unknown name makes
            // Enum.Parse throw.
            _bookMode = (BookMode) Enum.Parse(typeof (BookMode), GetActivitySpecific("Mode", "ReadStory"), true);
            _bookSegment =
                (BookSegment) Enum.Parse(typeof (BookSegment), GetActivitySpecific(SEGMENT_KEY, "Full"), true);
            // The book type comes from the book number alone, so it is fixed before any
            // mode-specific setup.
            _bookType = BookHelpers.GetDecodableBookType(_bookNumber);

            // Only touch screens let the child interrupt narration. Every word of the book can be
            // clicked to hear it, and the book has its glossary, in every mode. Each mode below also
            // names itself, so the book loads that mode's media.
            BookOperations bookOperations = (IsTouchScreen ? BookOperations.CanInterruptAudio : BookOperations.None) | BookOperations.EnableAudioForEveryWord | BookOperations.Glossary;
            // Every mode starts from this set of page visibility flags.
            PageVisibilityOptions pageVisibilityOptions = PageVisibilityOptions.Cover | PageVisibilityOptions.Single | PageVisibilityOptions.Enabled |
                                                          PageVisibilityOptions.BufferEnabled;
            Point location = ORIGIN;
            switch (_bookMode)
            {
                // Each mode adds its own operations to the base set. A mode with no case here,
                // such as EchoRead, keeps only the base operations.
                case BookMode.ListenToStory:
                    if (_bookType == BookType.Readable)
                    {
                        bookOperations |= BookOperations.AutoAdvance | BookOperations.Paginate |
                                          BookOperations.NavigateWithinCurrentPage;
                    }
                    else
                    {
                        bookOperations |= BookOperations.AutoAdvance | BookOperations.AutoHighlightWordsAsTheyAreTapped |
                                          BookOperations.NavigateWithinCurrentPage;
                    }
                    break;
                case BookMode.ReadStory:
                    bookOperations |= BookOperations.Read | BookOperations.AudioNavButtons;
                    // Readable books split text at page breaks. Decodable books treat the page's
                    // words as one stretch.
                    bookOperations |= _bookType == BookType.Readable ? BookOperations.DefinePageBreaks : BookOperations.TrackWordRangeReadAsOneStretch;
                    break;
                case BookMode.FindWord:
                    bookOperations |= BookOperations.FindWord | BookOperations.AutoHighlightWordsAsTheyAreTapped | BookOperations.NavigateWithinCurrentPage;
                    if (_bookType == BookType.Decodable)
                    {
                        bookOperations |= BookOperations.HighlightRhymingWords | BookOperations.HighlightRhymingPhrases;
                    }
                    break;
                case BookMode.Record:
                    // In record mode the book is shrunk to 0.8 to make room for the button panel
                    // on a 640x480 page area.
                    _bookScale = 0.8f;
                    _pageWidth = 640;
                    _pageHeight = 480;
                    bookOperations |= BookOperations.Record | BookOperations.Paginate | BookOperations.NavigateWithinCurrentPage | BookOperations.DisplayRhymes;
                    if (_bookType == BookType.Readable)
                    {
                        bookOperations |= BookOperations.DefinePageBreaks;
                    }
                    break;
            }

            // At this call the resume has not been worked out yet, because
            // SetUpMidBookResumeIfNeeded runs at the end of Init. When _highestReadPage is above 0
            // the book opens on the page after it, and otherwise on the cover, page 0.
            Book = _bookFactory.Create(
                _bookNumber, bookOperations, pageVisibilityOptions, _bookSegment,
                true, "Books/DecodableBooks", null, _bookScale, firstPage: _highestReadPage > 0? _highestReadPage + 1 : 0);
            Book.Location = _bookMode == BookMode.Record ? RECORD_BOOK_LOCATION : location;
            // The book's creation is waited on. InitializationState later reads Book.MediaSet, and
            // the states read its pages.
            StateManager.WaitFor(Book.CreateBook());

            // These start as the whole book, from the current page to PageCount. The segment
            // switch and the settings below may narrow them.
            _currentPage = Book.CurrentPage;
            _endPage = Book.PageCount;

            // Only the exact string "true" turns autoplay on.
            _isAutoPlay = GetActivitySpecific("autoplaymodel", "-1") == "true";

            if (_bookType == BookType.Readable && (_bookMode == BookMode.ReadStory || _bookMode == BookMode.ListenToStory))
            {
                // Segment bounds come from the next segment's start page. For example, with Middle
                // starting at page 6, End at page 11 and 15 pages, Beginning is 1-5, Middle 6-10
                // and End 11-15.
                switch (_bookSegment)
                {
                    case BookSegment.Beginning:
                        _currentPage = 1;
                        _endPage = Book.GetStartPage(BookSegment.Middle) - 1;
                        break;
                    case BookSegment.Middle:
                        _currentPage = Book.GetStartPage(BookSegment.Middle);
                        _endPage = Book.GetStartPage(BookSegment.End) - 1;
                        break;
                    case BookSegment.End:
                        _currentPage = Book.GetStartPage(BookSegment.End);
                        _endPage = Book.PageCount;
                        break;
                    case BookSegment.Full:
                        _currentPage = 1;
                        _endPage = Book.PageCount;
                        break;
                }
            }
            // StartPage and EndPage settings override everything above. A value that is not a
            // number makes int.Parse throw.
            _currentPage = int.Parse(GetActivitySpecific("StartPage", string.Format("{0}", _currentPage)));
            _endPage = int.Parse(GetActivitySpecific("EndPage", string.Format("{0}", _endPage)));

            // This runs once _endPage is set, because a resume is limited to it.
            SetUpMidBookResumeIfNeeded();
        }

        [State(DB_STATE_INIT)]
        public void InitializationState()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The book's media set becomes the activity's media set. AUDIO and GRAPH are
                    // made from it, so every clip key refers to this book's media.
                    _mediaSet = MediaSet = Book.MediaSet;
                    GRAPH = Factory.AssetManagerFactory.CreateSpriteManager<IGraphic>(MediaSet);
                    AUDIO = Factory.AssetManagerFactory.CreateAudioManager(MediaSet);
                    // Registering the book as interruptible lets the state manager interrupt it
                    // along with the activity's other interruptible parts.
                    StateManager.RegisterInterruptible(Book);

                    break;

                case 1:
                    if (_bookType == BookType.Readable)
                    {
                        // Only readable books have a glossary. For decodable books the field stays
                        // null, so every use of it must check for null or be limited to readable
                        // books.
                        _glossaryComponent = Book.GlossaryComponent;
                    }

                    if (_bookMode == BookMode.Record)
                    {
                        // The recording map is created only here, so anything that reads
                        // _validRecordings can run only in Record mode.
                        _validRecordings = new Dictionary<int, string>();

                        // Decodable and readable books get different backgrounds, drawn behind
                        // everything else.
                        IGraphic background = InitializeGraphic(_bookType == BookType.Decodable ? "Decodables_Background" : "Readables_background");
                        background.Location = Point.Origin;
                        background.ZIndex = DrawOrder.Background;
                        background.Visible = true;

                        // The panel is made visible but disabled. BookOnPageTurnedREC and
                        // SetButtonDefault enable its buttons later.
                        SetUpButtonPanel();
                        _buttonPanel.Visible = true;
                        _buttonPanel.Disable();
                    }

                    // Outside student mode, a partial segment always runs as ListenToStory,
                    // whatever mode was requested.
                    if (!IsStudentMode && _bookSegment != BookSegment.Full)
                    {
                        // The book was already built in Init with the operations of the requested
                        // mode, and only the state flow chosen below follows ListenToStory.
                        _bookMode = BookMode.ListenToStory;
                    }

                    // Media with a priority above 0 are loaded up front.
                    List<MediaRecord> mediaAudio = _mediaSet.GetMediaRecords().Where(media => media.Priority > 0).ToList();
                    foreach (MediaRecord audio in mediaAudio)
                    {
                        MediaElementLoaderFactory.Create(audio).Load();
                    }

                    break;

                case 2:
                    // A mode value that matches no case here reaches no GoToState, so the activity
                    // stays in this state.
                    switch (_bookMode)
                    {
                        case BookMode.FindWord:
                            StateManager.GoToState(FTW_STATE_INTRO);
                            break;
                        case BookMode.EchoRead:
                        case BookMode.Record:
                            // EchoRead and Record hide the turn indicators and share the record
                            // flow.
                            Book.HidePageTurnIndicators();
                            StateManager.GoToState(REC_STATE_COVER);
                            break;
                        case BookMode.ReadStory:
                            StateManager.GoToState(RAS_STATE_COVER);
                            break;
                        case BookMode.ListenToStory:
                            StateManager.GoToState(_bookType == BookType.Decodable
                                                       ? DECODABLE_LTAS_STATE_INTRO
                                                       : READABLE_LTAS_STATE_INTRO);
                            break;
                    }
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DB_STATE_GLOSSARY_TUTORIAL_PART_1)]
        public void GlossaryTutorialPart1()
        {
            // The tutorial always uses page 9 and the word "entrance" in text box 1, so the first
            // book must hold that word there.
            int tutorialStartPage = 9;
            switch (StateManager.Interaction)
            {
                case 0:
                    Book.UserPageTurnEnabled = false;
                    // This state adds DBS2 from DBS_2_intro2, while ModelThoughtsReadableLTAS and
                    // CoverRAS add the same key from DBS_2_intro1, so each state plays its own
                    // clip under one key.
                    AUDIO.Add("DBS2", "DBS_2_intro2", AudioType.Narration);
                    AUDIO.Add("DBS100", "DBS_100");
                    AUDIO.Add("DBS101", "DBS_101");
                    AUDIO.Add("DBS102", "DBS_102");
                    Book.TurnToPage(tutorialStartPage); //start page for tutorial
                    break;

                case 1:
                    // The glossary is disabled, so tapping a word does not open it by the usual
                    // path. BookOnTextEntrancePressed opens the entry only for "entrance".
                    _glossaryComponent.DisableGlossary();
                    Book.TextPressed += BookOnTextEntrancePressed;
                    break;

                case 2:
                    // Cases 2 and 3 wait on the intro clips in turn. DBS102 lights up "entrance"
                    // while it plays and clears the light when it stops.
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(AUDIO["DBS2"], AUDIO["DBS100"], AUDIO["DBS101"])));
                    break;

                case 3:
                    AUDIO["DBS102"].Started +=
                        (object sender, AudioEventArgs args) => Book.HighlightPhrase("entrance", tutorialStartPage, 1, 1, false);
                    AUDIO["DBS102"].Stopped += (object sender, AudioEventArgs args) => Book.ClearHighlights(tutorialStartPage, 1);
                    StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS102"]));
                    break;

                case 4:
                    // The book and input are enabled, and the tutorial then waits for the child to
                    // tap "entrance".
                    Book.Enable();
                    EnableUserInput(15 * 1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void BookOnTextEntrancePressed(object sender, ChoicePressEventArgs choicePressEventArgs)
        {
            // The comparison is exact and case-sensitive, so only the text "entrance" matches.
            if (choicePressEventArgs.ChoicePressed == "entrance")
            {
                DisplayGlossaryForEntrance();
            }
        }

        private void DisplayGlossaryForEntrance()
        {
            // The handler removes itself so that only the first tap on "entrance" opens the
            // glossary.
            Book.TextPressed -= BookOnTextEntrancePressed;
            // ReadingStopped is subscribed before the entry opens, so the end of the entry's
            // reading moves the tutorial to part 2.
            _glossaryComponent.ReadingStopped += GlossaryComponentOnReadingStopped;
            Book.DisplayGlossaryEntryForWord("entrance");
        }

        private void GlossaryComponentOnReadingStopped(object sender, AudioEventArgs audioEventArgs)
        {
            // The handler removes itself, so a later glossary reading does not restart part 2.
            _glossaryComponent.ReadingStopped -= GlossaryComponentOnReadingStopped;

            StateManager.GoToState(DB_STATE_GLOSSARY_TUTORIAL_PART_2);
        }


        [State(DB_STATE_GLOSSARY_TUTORIAL_PART_2)]
        public void GlossaryTutorialPart2()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The close press ends part 2, and its handler removes itself and enters part
                    // 3.
                    _glossaryComponent.GlossaryCloseButtonPressed += GlossaryComponentOnGlossaryCloseButtonPressed;
                    // Students whose L1 is Italian skip the translate-button clip. Case 0 loads it
                    // and case 1 plays it under the same test, so the key is never played without
                    // being loaded.
                    if (Student.L1 != Language.Italian)
                    {
                        AUDIO.Add("DBS103", "DBS_103", AudioType.Narration);
                        AUDIO["DBS103"].Started += (sender, args) => _glossaryComponent.HighlightTranslateButton();
                        AUDIO["DBS103"].Stopped += (sender, args) => _glossaryComponent.UnHighlightTranslateButton();
                    }
                    AUDIO.Add("DBS104", "DBS_104", AudioType.Narration);
                    AUDIO["DBS104"].Started += (sender, args) => _glossaryComponent.HighlightCloseButton();
                    AUDIO["DBS104"].Stopped += (sender, args) => _glossaryComponent.UnHighlightCloseButton();
                    AUDIO.Add("DBS118", "DBS_118", AudioType.Narration);

                    break;

                case 1:
                    if (Student.L1 != Language.Italian)
                    {
                        StateManager.WaitFor(AudioManager.Play(AUDIO["DBS103"]));
                    }
                    break;

                case 2:
                    // DBS104 lights the close button while it plays, and as an instruction it is
                    // what a timeout replays.
                    StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS104"]));
                    break;

                case 3:
                    // Input and the glossary are turned on, so the close press that ends part 2
                    // can be made.
                    EnableUserInput(15*1000, false);
                    _glossaryComponent.EnableGlossary();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void GlossaryComponentOnGlossaryCloseButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            // The handler removes itself so that only one close press moves on to part 3.
            _glossaryComponent.GlossaryCloseButtonPressed -= GlossaryComponentOnGlossaryCloseButtonPressed;

            StateManager.GoToState(DB_STATE_GLOSSARY_TUTORIAL_PART_3);
        }

        [State(DB_STATE_GLOSSARY_TUTORIAL_PART_3)]
        public void GlossaryTutorialPart3()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();
                    // Input stays off while DBS118 plays. Case 1 then hands over to the return
                    // handler.
                    StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS118"]));
                    break;

                case 1:
                    // This handler must be set before the tutorial starts. The readable intro
                    // states set it to return either to the cover or to RAS.
                    GlossaryTutorialReturnHandler();  //trigger the passed handler
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private delegate void GlossaryTutorialReturnHandlerDelegate();

        [State(STATE_LETS_GO)]
        public void LetsGo()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The timeout clip is added once. Partial segments also get a custom question
                    // button that ends the activity through OnLetsGoButton.
                    if (!AUDIO.ContainsKey("timeout"))
                    {
                        if (_bookSegment == BookSegment.Full)
                        {
                            AUDIO.Add("timeout", "DBS_129");
                            AUDIO["timeout"].Started +=
                                (object sender, AudioEventArgs args) => NavBar.StartFlashing(NavBarButton.Start);
                            AUDIO["timeout"].Stopped += (object sender, AudioEventArgs args) => NavBar.StopFlashing(NavBarButton.Start);
                        }
                        else
                        {
                            // The custom question button is waited on while it is created, and
                            // pressing it calls OnLetsGoButton.
                            StateManager.WaitFor(NavBar.CreateCustomButton(_mediaSet, "question", (sender, args) => OnLetsGoButton()));

                            AUDIO.Add("timeout", "DBS_116");
                            AUDIO["timeout"].Started +=
                                (object sender, AudioEventArgs args) => NavBar.StartFlashing(NavBarButton.Play);
                            AUDIO["timeout"].Stopped += (object sender, AudioEventArgs args) => NavBar.StopFlashing(NavBarButton.Play);
                        }
                    }

                    AudioManager.SetLastInstruction(AUDIO["timeout"]);
                    break;
                case 1:
                    // A full book enables Start, and a segment enables Play, matching the button
                    // that the timeout clip flashes.
                    NavBar.EnableButton(_bookSegment == BookSegment.Full ? NavBarButton.Start : NavBarButton.Play);

                    // The minimum reading timer exists only if the readable ReadStory flow created
                    // it, so the null-conditional call covers every other flow.
                    _minimumReadingTimer?.Dispose();

                    // Input is turned on with a 15-second timeout, and each timeout replays the
                    // flashing clip set above.
                    EnableUserInput(15 * 1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// While DBS1 plays, the forward indicator blinks. Each call adds another pair of Started
        /// and Stopped handlers to the key.
        /// </summary>
        protected virtual void LoadClickHereToTurnPageAudio()
        {
            AUDIO.Add("DBS1", "DBS_1", AudioType.Narration);
            AUDIO["DBS1"].Started += (sender, args) => Book.ForwardPageTurnIndicatorGraphic.StartBlinking();
            AUDIO["DBS1"].Stopped += (sender, args) => Book.ForwardPageTurnIndicatorGraphic.StopBlinking();
        }

        /// <summary>
        /// While DBS131 plays, all page-turn indicators blink, not only the forward one.
        /// </summary>
        private void LoadTapToTurnPageAudio()
        {
            AUDIO.Add("DBS131", "DBS_131", AudioType.Narration);

            AUDIO["DBS131"].Started += (sender, args) => Book.StartBlinkingPageTurnIndicators();
            AUDIO["DBS131"].Stopped += (sender, args) => Book.StopBlinkingPageTurnIndicators();
        }

        #region Find The Word

        private string TrimTarget(string target)
        {
            // The clip name is built from the target: spaces, quotes and apostrophes are removed,
            // the text is lowercased and ñ becomes n. For example, "Piñata's" becomes "pinatas".
            // Hyphens are dropped, except that "an-tiem" becomes "an_tiem".
            target = Regex.Replace(target, "[ '\"]", "").ToLower();
            target = Regex.Replace(target, "ñ", "n").ToLower();
            // The first replacement keeps commas, so "Lights, camera, and action" has reached
            // "lights,camera,andaction" at this point, and this check removes its commas.
            if (target == "lights,camera,andaction")
            {
                target = "lightscameraandaction";
            }
            // Lowercasing has already turned "An-Tiem" into "an-tiem", so that spelling keeps its
            // separator as an underscore.
            target = target == "an-tiem" ? "an_tiem" : Regex.Replace(target, "-", "").ToLower();

            return target;
        }

        private string GetRecordingName(int pageNumber)
        {
            // The name is the book name followed by the page in square brackets, with every '?'
            // removed. For example, "Sam?" page 3 becomes "Sam[3]". SetUpMidBookResumeIfNeeded
            // parses that trailing "[n]" back out, so both places must keep the same format.
            string recordingName = string.Format("{0}[{1}]", Book.Name, pageNumber);
            recordingName = Regex.Replace(recordingName, @"\?", string.Empty);
            return recordingName;
        }

        #endregion

        #region Recording

        private void SetUpButtonPanel()
        {
            // The panel is tied to the book's sprite and created hidden. InitializationState shows
            // it straight after.
            _buttonPanel = new RecordButtonPanel(Factory.GraphicFactory, StateManager, _mediaSet, new Point(685, 97),
                                                 new Point(-14, -15), Book.BookSprite, 71);
            _buttonPanel.Visible = false;
        }

        #endregion

        /// <summary>
        /// OnLetsGoButton calls this only after storing recordings, because
        /// StoreCurrentPageRecording still reads the book that is disposed here.
        /// </summary>
        private void CleanUpCanvas()
        {
            NavBar.LegacyHide(false);
            TimeOutManager.Stop();

            if (_buttonPanel != null)
            {
                _buttonPanel.Dispose();
            }

            Book.Dispose();
        }

        /// <summary>
        /// Punctuation maps to fixed skill names. Listed proper nouns are capitalised. The result
        /// then loses apostrophes and commas, spaces become underscores, and the skill type is
        /// appended. For example, "i'm" becomes "Im" plus the type suffix.
        /// </summary>
        private string GetSkillName(string targetWord)
        {
            // The lowercase form is what both switches test, and it is also what
            // IsDecodableSkillType looks up in the book's word lists.
            targetWord = targetWord.ToLower();
            string skillName;
            switch (targetWord)
            {
                // Punctuation returns early, so it gets none of the clean-up below and no skill
                // type suffix.
                case "?":
                    skillName = "question_mark_punctuation";
                    return skillName;
                case "!":
                    skillName = "exclamation_mark_punctuation";
                    return skillName;
                case "\"":
                    skillName = "quotation_marks_punctuation";
                    return skillName;
                case ",":
                    skillName = "comma_punctuation";
                    return skillName;
                case "'":
                    skillName = "apostrophe_punctuation";
                    return skillName;
            }

            // For example, "Cris's" becomes "cris's", maps to "Criss" and then gets its suffix.
            // "Piñata" maps to "pinata". A word with no case keeps its lowercase form.
            switch (targetWord)
            {
                case "bob":
                    skillName = "Bob";
                    break;
                case "brent":
                    skillName = "Brent";
                    break;
                case "cris's":
                    skillName = "Criss";
                    break;
                case "fran":
                    skillName = "Fran";
                    break;
                case "i":
                    skillName = "I";
                    break;
                case "i'd":
                    skillName = "Id";
                    break;
                case "i'm":
                    skillName = "Im";
                    break;
                case "kim":
                    skillName = "Kim";
                    break;
                case "mat":
                    skillName = "Mat";
                    break;
                case "pam":
                    skillName = "Pam";
                    break;
                case "piñata":
                    skillName = "pinata";
                    break;
                case "roy":
                    skillName = "Roy";
                    break;
                case "sam":
                    skillName = "Sam";
                    break;
                case "saturday":
                    skillName = "Saturday";
                    break;
                case "shane":
                    skillName = "Shane";
                    break;
                case "sue":
                    skillName = "Sue";
                    break;
                case "tom":
                    skillName = "Tom";
                    break;
                case "mars":
                    skillName = "Mars";
                    break;
                case "wright":
                    skillName = "Wright";
                    break;
                case "river":
                    skillName = "River";
                    break;
                case "california":
                    skillName = "California";
                    break;
                case "pluto":
                    skillName = "Pluto";
                    break;
                case "an-tiem":
                    skillName = "An-Tiem";
                    break;
                default:
                    skillName = targetWord;
                    break;
            }

            // For example, "hello, there" loses its comma to become "hello there", and then
            // "hello_there".
            skillName = skillName.Replace("'", "");
            skillName = skillName.Replace(",", "");
            skillName = skillName.Replace(" ", "_");
            // The type is worked out from the lowercase target, not from the cleaned skill name.
            skillName += GetSkillType(skillName, targetWord, DataSet);

            return skillName;
        }

        internal string GetSkillType(string skill, string targetWord, int dataset)
        {
            // Readable books always use "_gloss". Decodable books use "_decodable" or "_sight".
            string skillType = "_gloss";
            if (_bookType == BookType.Decodable)
            {
                if (IsDecodableSkillType(skill, targetWord, dataset))
                {
                    skillType = "_decodable";
                }
                else
                {
                    skillType = "_sight";
                }
            }

            return skillType;
        }

        internal bool IsDecodableSkillType(string skill, string targetWord, int dataset)
        {
            // From data set 49 on, any word that is not a sight word counts as decodable. Below
            // 49, only stretch words do.
            if (dataset >= 49)
            {
                // For example, with data set 50, a word in the book's sight list gives false and
                // so "_sight". With data set 20, a word gives "_decodable" only if it is in the
                // stretch list.
                return !Book.SightWords.Contains(targetWord);
            }
            else
            {
                return Book.StretchWords.Contains(targetWord);
            }
        }

        private bool StringIsPunctuation(string s)
        {
            // A single character that char.IsPunctuation accepts gives true. For example, "?"
            // gives true, while "??" and "a" give false.
            return (s.Length == 1 && char.IsPunctuation(s[0]));
        }
        
        private void SetUpMidBookResumeIfNeeded()
        {
            if (_bookMode == BookMode.Record)
            {
                // Outside Record mode nothing here changes. In Record mode the resume state is
                // reset before any previous recording is looked at.
                _highestReadPage = 0;
                _resumingFromSave = false;

                if (_previousActivityData != null &&  _previousActivityData.PreviousRecordings != null)
                {
                    string previousActivityRecordingName = "";
                    foreach (var recordingInfo in _previousActivityData.PreviousRecordings)
                    {
                        previousActivityRecordingName = recordingInfo.RecordingName;
                        // Only the names are needed here, so each previous recording's raw audio
                        // is dropped as the loop passes it.
                        recordingInfo.RawAudioData = null;
                    }

                    // The loop overwrites the name on each pass, so only the last previous
                    // recording decides where to resume. The pattern takes the digits in the final
                    // bracket pair. For example, "Sam[4]" gives page 4; a name without a trailing
                    // "[digits]" fails to match and the book starts at page 1.
                    Match match = Regex.Match(previousActivityRecordingName, @"(.[^\[]*)\[(\d*)\]$");

                    if (match.Success)
                    {
                        _resumingFromSave = true;
                        // An empty bracket pair such as "Sam[]" still matches the pattern, and
                        // int.Parse then throws on the empty group.
                        int resumedOnPage = int.Parse(match.Groups[2].Value);
                        // Data sets above 1000 are limited to 5 recorded pages; other data sets
                        // use _endPage as the limit.
                        int pageLimit = DataSet > 1000 ? 5 : _endPage;

                        // Below the limit, the activity continues on the page after the last one
                        // recorded. Exactly at the limit, it leaves through base.LetsGo. Above the
                        // limit, it neither resumes nor leaves.
                        if (resumedOnPage < pageLimit)
                        {
                            // For example, with a data set of 12, _endPage 10 and a last recording
                            // "Sam[4]", the activity resumes with _currentPage 5 and
                            // _highestReadPage 4. With a data set of 1005, "Sam[5]" equals the
                            // limit of 5 and leaves through base.LetsGo.
                            _currentPage = resumedOnPage + 1;
                            _highestReadPage = resumedOnPage;
                        }
                        else if(resumedOnPage == pageLimit)
                        {
                            base.LetsGo();
                        }

                        // The first-page introductions in ReadPageREC play only when the activity
                        // starts on page 1.
                        _isFirstPage = _currentPage == 1;
                    }
                    else
                    {
                        LoggingManager.Debug("Cannot parse page from last recording name. Defaulting to page 1");
                    }
                }
            }
        }

        public override void OnLetsGoButton()
        {
            // In record mode, the current page's recording is stored before the canvas and book
            // are disposed. Only a decodable book goes through REC_STATE_END, which stores its
            // other pages as it plays them back; for any other book they are stored here too.
            if (_bookMode == BookMode.Record)
            {
                if (_bookType != BookType.Decodable)
                {
                    // Only keys are read here. The current page is skipped because the call after
                    // the loop stores it.
                    foreach (int page in _validRecordings.Keys)
                    {
                        if (page != Book.CurrentPage)
                        {
                            StoreCurrentPageRecording(page);
                        }
                    }
                }
                StoreCurrentPageRecording();
            }

            // The canvas and the book are disposed only after every recording has been stored.
            CleanUpCanvas();

            // Outside student mode, a segmented run hands over to the listen-to-story version of
            // the same book and segment.
            if (!IsStudentMode && ActivitySpecific != null && ActivitySpecific.ContainsKey(SEGMENT_KEY))
            {
                LetsGo("UnderstandWhatIRead", DataSet,
                    new Dictionary<string, string> { { "Mode", "ListenToStory" }, { SEGMENT_KEY, ActivitySpecific[SEGMENT_KEY] } });
            }
            else
            {
                base.OnLetsGoButton();
            }
        }

        protected bool GlossaryBoxIsShowing()
        {
            // A book with no glossary component counts as having no glossary showing.
            return Book.GlossaryComponent != null && Book.GlossaryComponent.IsVisible;
        } 

        public override void OnListenButton()
        {
            if (IsTouchScreen && !GlossaryBoxIsShowing())
            {
                // On touch screens, Listen rereads the page in the reading states (except
                // ReadStory). In page-turn states where turning is allowed, it blinks the turn
                // indicators instead.
                if (RepeatPageStates.Contains(StateManager.State) && _bookMode != BookMode.ReadStory)
                {
                    Book.ReadCurrentPage(AudioHighlightOption.HighlightAndWait);
                    return;
                }
                if (GoToNextPageStates.Contains(StateManager.State) && Book.UserPageTurnEnabled)
                {
                    Book.StartBlinkingPageTurnIndicators();
                    return;
                }
            }

            // Every other case, including any press while a glossary entry is open, falls through
            // to the base Listen behaviour.
            base.OnListenButton();
        }

        public override void TimedIn()
        {
            // Touch screens get the blinking indicator when a page turn is due. Other devices
            // replay the last instruction.
            if (IsTouchScreen)
            {
                if (ShouldPromptToTurnPage)
                {
                    Book.StartBlinkingPageTurnIndicators();
                }
            }
            else
            {
                AudioManager.ReplayLastInstructionTimeOut();
            }
        }

        public bool ShouldPromptToTurnPage
        {
            get
            {
                bool shouldTurn = false;
                // The prompt to turn the page is given only in the page-turn states, with no
                // glossary open and pages still left. In record mode, the page's recording must
                // also be finished.
                shouldTurn = GoToNextPageStates.Contains(StateManager.State) && !GlossaryBoxIsShowing() && _currentPage < _endPage;
                if (_bookMode == BookMode.Record)
                {
                    shouldTurn &= _pageRecordingFinished;
                }
                return shouldTurn;
            }
        }

        public override void TimedOut(int timedOutTimes)
        {
            // ReadStory with a data set of 1000 or more ignores timeouts altogether.
            if (_bookMode == BookMode.ReadStory && DataSet >= 1000)  //is record story activity
            {
                return;
            }

            // From the third timeout on, in student mode, the teacher screen replaces the prompts.
            if (timedOutTimes >= 3 && IsStudentMode)
            {
                TimeOutManager.ShowTeacherTimeOutScreen(ContentLevel);
            }
            else
            {
                if (ShouldPromptToTurnPage)
                {
                    if (IsTouchScreen)
                    {
                        Book.StartBlinkingPageTurnIndicators();
                    }
                    else
                    {
                        // Cover states use DBS3 and other states use DBS1, so both keys must be
                        // loaded before a timeout can reach this line.
                        AudioManager.PlayInstruction(AUDIO["DBS" + (CoverDisplayedStates.Contains(StateManager.State) ? "3" : "1")]);
                    }
                }
                else
                {
                    base.TimedOut(timedOutTimes);
                }
            }
        }

        [State(FTW_STATE_INTRO)]
        public void IntroFTW()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_bookType == BookType.Decodable)
                    {
                        // DBS5punctuation and DBS5word are loaded only for decodable books, which
                        // is the only prompt state that plays them.
                        AUDIO.Add("DBS5punctuation", "DBS_5_punctuation");
                        AUDIO.Add("DBS5word", "DBS_5_word");
                    }
                    _masteryData = new Dictionary<string, bool>();
                    _booster = InitializeBooster();

                    Book.UserPageTurnEnabled = false;

                    // The close handler sends every later glossary close in this flow to
                    // READABLE_FTW_STATE_INCORRECT_FINISH. Text taps go to BookOnTextPressed, and
                    // page turns to FTWBookOnPageTurned.
                    Book.GlossaryComponent.GlossaryCloseButtonPressed += FTWGlossaryComponentOnGlossaryCloseButtonPressed;
                    Book.TextPressed += BookOnTextPressed;
                    Book.PageTurned += FTWBookOnPageTurned;
                    // Starting _currentPage at 0 makes the page scan begin at the cover, and it
                    // makes the first queued page count as a new page in FTWGoToNextPage.
                    _currentPage = 0;
                    _findWordPages = GetPagesWithInstructionData();
                    // The book is limited to the pages that hold find-word instructions.
                    Book.LimitToPages(_findWordPages.ToArray());
                    // The first page is taken from the queue here, so an empty queue throws at
                    // this point.
                    _nextPage = _findWordPages.Dequeue();
                    break;
                case 1:
                    StateManager.GoToState(FTW_STATE_GO_TO_NEXT_PAGE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        
        [State(FTW_STATE_GO_TO_NEXT_PAGE)]
        public void FTWGoToNextPage()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The same page coming round again means the next instruction set on it. The
                    // previous target's bold, selectable and highlight marks are cleared first.
                    if (_nextPage == _currentPage)
                    {
                        Book.UnBoldAllText(_currentPage);
                        Book.RemoveAllSelectablePhrases(_currentPage);
                        Book.UnHighlightAllText(_currentPage);

                        _instructionSet += 1;
                    }
                    else
                    {
                        _instructionSet = 0;
                        _findWordInstructionDataList = Book.GetFindWordInstructionData(_nextPage);
                    }

                    _incorrectResponse = false;
                    _secondIncorrectResponse = false;
                    // This index relies on the queue holding a page exactly as many times as it
                    // has instruction sets.
                    _currentInstructionData = _findWordInstructionDataList[_instructionSet];
                    if (_bookType == BookType.Readable)
                    {
                        // Only readable books mark the target and the distractors here. Decodable
                        // books use the page's words as they are.
                        SetUpTargetAndDistractors(_nextPage);
                    }
                    _skillName = GetSkillName(_currentInstructionData.Target.Word);
                    // Mastery starts as true for the skill and is set to false by either incorrect
                    // state. A skill that comes up again is reset to true.
                    if (!_masteryData.ContainsKey(_skillName))
                    {
                        _masteryData.Add(_skillName, true);
                    }
                    else
                    {
                        _masteryData[_skillName] = true;
                    }
                    break;
                case 1:
                    // Turning the page fires FTWBookOnPageTurned, which goes to the prompt. When
                    // the page does not change, no turn event comes, so the prompt state is
                    // entered directly.
                    if (_nextPage != _currentPage)
                    {
                        // _currentPage is moved before the turn, so the next pass through case 0
                        // compares against this page.
                        _currentPage = _nextPage;
                        Book.TurnToPage(_currentPage);
                    }
                    else
                    {
                        StateManager.GoToState(_bookType == BookType.Decodable
                                                  ? DECODABLE_FTW_STATE_PROMPT
                                                  : READABLE_FTW_STATE_PROMPT);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void SetUpTargetAndDistractors(int page)
        {
            // The target and each distractor are made selectable and bold at their box and
            // instance. After a second wrong tap, BookOnTextPressed removes the distractors again.
            Book.AddSelectablePhrase(_currentInstructionData.Target.Word, page, _currentInstructionData.Target.Box, _currentInstructionData.Target.Instance, true);
            Book.BoldPhrase(_currentInstructionData.Target.Word, page, _currentInstructionData.Target.Box, _currentInstructionData.Target.Instance, true);

            foreach (WordOnPage distractor in _currentInstructionData.Distractors)
            {
                Book.AddSelectablePhrase(distractor.Word, page, distractor.Box, distractor.Instance, true);
                Book.BoldPhrase(distractor.Word, page, distractor.Box, distractor.Instance, true);
            }
        }

        private void FTWBookOnPageTurned(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // Every page turn in FindWord goes to the prompt state for the book's type.
            StateManager.GoToState(_bookType == BookType.Decodable ? DECODABLE_FTW_STATE_PROMPT : READABLE_FTW_STATE_PROMPT);
        }

        /// <summary>
        /// A page is queued once per instruction set it holds, so a page with two sets appears
        /// twice in a row. FTWGoToNextPage treats the repeat as the next set on the same page.
        /// Pages whose data is null are skipped.
        /// </summary>
        private Queue<int> GetPagesWithInstructionData()
        {
            var pages = new Queue<int>();
            // The scan runs from _currentPage, which IntroFTW sets to 0, up to PageCount
            // inclusive. For example, if page 2 has null data and page 4 has two sets, the queue
            // holds 4, 4.
            for (int page = _currentPage; page <= Book.PageCount; page++)
            {
                List<FindWordInstructionData> instructions = Book.GetFindWordInstructionData(page);
                if (instructions != null)
                {
                    for (int i = 0; i < instructions.Count; i++)
                        pages.Enqueue(page);
                }
            }
            return pages;
        }

        private void BookOnTextPressed(object sender, ChoicePressEventArgs choicePressEventArgs)
        {
            // Press events without arguments are ignored.
            if (choicePressEventArgs == null)
                return;

            if (IsTargetWord(choicePressEventArgs))
            {
                // A right answer turns input off and goes straight to FTW_STATE_CORRECT, whatever
                // the wrong-tap flags say.
                DisableUserInput(true);
                StateManager.GoToState(FTW_STATE_CORRECT);
            }
            else
            {
                // The first wrong tap gives the incorrect coaching, and the second removes the
                // distractors and goes to FTW_STATE_INCORRECT2. After that, further wrong taps are
                // ignored until the right one is found.
                if (!_secondIncorrectResponse)
                {
                    DisableUserInput();
                    if (!_incorrectResponse)
                    {
                        StateManager.GoToState(_bookType == BookType.Decodable
                                                ? DECODABLE_FTW_STATE_INCORRECT
                                                : READABLE_FTW_STATE_INCORRECT);
                    }
                    else
                    {
                        if (_bookType == BookType.Readable)
                        {
                            foreach (WordOnPage distractor in _currentInstructionData.Distractors)
                            {
                                Book.RemoveSelectablePhrase(distractor.Word, Book.CurrentPage, distractor.Box,
                                                            distractor.Instance);
                            }
                        }

                        if (_bookType == BookType.Decodable)
                        {
                            // On decodable pages, every word stays selectable only if it is the
                            // target occurrence or contains the target punctuation mark. All other
                            // words are removed, so only the answer remains tappable.
                            foreach (WordOccurrence wo in Book.Pages[Book.CurrentPage].SelectableWords)
                            {
                                var thisTarget = _currentInstructionData.Target.Word.ToLower();
                                if ((wo.Word.ToLower() == thisTarget && wo.Occurrence == _currentInstructionData.Target.Instance)
                                    || (Punctuation.ExtendedPunctuationMarks.Contains(thisTarget) && wo.Word.Contains(thisTarget)))
                                {
                                    continue;
                                }
                                // This removes by box 1 only, which is the text box IsTargetWord
                                // reads for decodable punctuation.
                                Book.RemoveSelectablePhrase(wo.Word, Book.CurrentPage, 1, wo.Occurrence, false);
                            }
                        }

                        StateManager.GoToState(FTW_STATE_INCORRECT2);
                    }
                }
            }
        }

        private bool IsTargetWord(ChoicePressEventArgs choicePressed)
        {
            // Words are matched by text, ignoring case. Punctuation is too small to tap exactly,
            // so the tapped character in text box 1 counts as correct if it, or either character
            // next to it, equals the mark.
            if(!Punctuation.ExtendedPunctuationMarks.Contains(_currentInstructionData.Target.Word))
                return choicePressed.ChoicePressed.ToLower().Equals(_currentInstructionData.Target.Word.ToLower());
            else
            {
                int textBoxIndex = 1;
                IText text = Book.Pages[Book.CurrentPage].TextBoxes[textBoxIndex].GetText();
                // The tap point is moved into the text box's own coordinates before it is turned
                // into a character index.
                var iCharacterPosition = text.ConvertLocationToCharacterPosition(choicePressed.Point -
                                                                                   new Point(text.ScreenX,
                                                                                             text.ScreenY));
                var pressedText = Book.Pages[Book.CurrentPage].TextBoxes[textBoxIndex].GetText().GetText();

                // For example, with the text "Hi, Sam" and a tap landing on the space after the
                // comma, the left neighbour is ',' and the tap counts as correct for a ',' target.
                var correctItem = pressedText[iCharacterPosition] == _currentInstructionData.Target.Word[0];
                int iLeft = iCharacterPosition - 1;
                int iRight = iCharacterPosition + 1;
                if (iLeft > -1)
                    correctItem = correctItem || (pressedText[iLeft] == _currentInstructionData.Target.Word[0]);
                if (iRight < pressedText.Length)
                    correctItem = correctItem || (pressedText[iRight] == _currentInstructionData.Target.Word[0]);

                return correctItem;
            }
        }

        [State(DECODABLE_FTW_STATE_PROMPT)]
        public void PromptForWordDecodableFTW()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // DBS106 is loaded and played only on the first target, because
                    // ClickedCorrectWordFTW clears _isFirstPage before the next one.
                    if (_isFirstPage)
                    {
                        AUDIO.Add("DBS106", "DBS_106", AudioType.Narration);
                    }
                    string word = _currentInstructionData.Target.Word;
                    // The keys "target" and "boosterCorrect" are added again for each new target.
                    // Punctuation uses fixed clip names, and words use the trimmed target, so
                    // "Piñata" gives "pinata" and "booster_pinata".
                    switch (word)
                    {
                        case "?":
                            AUDIO.Add("target", "questionmark");
                            AUDIO.Add("boosterCorrect", "booster_questionmark");
                            break;
                        case "!":
                            AUDIO.Add("target", "exclamationmark");
                            AUDIO.Add("boosterCorrect", "booster_exclamationmark");
                            break;
                        case @"""":
                            AUDIO.Add("target", "quotationmarks");
                            AUDIO.Add("boosterCorrect", "booster_quotationmarks");
                            break;
                        case ",":
                            AUDIO.Add("target", "comma");
                            AUDIO.Add("boosterCorrect", "booster_comma");
                            break;
                        case "'":
                            AUDIO.Add("target", "apostrophe");
                            AUDIO.Add("boosterCorrect", "booster_apostrophe");
                            break;
                        default:
                            AUDIO.Add("target", TrimTarget(_currentInstructionData.Target.Word));
                            AUDIO.Add("boosterCorrect", "booster_" + TrimTarget(_currentInstructionData.Target.Word));
                            break;
                    }

                    break;
                case 1:
                    if (_isFirstPage)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS106"]));
                    }
                    break;
                case 2:
                    var sequence = new AudioSequence();
                    // Any one of the characters ?!",' gets the punctuation prompt. A target longer
                    // than one character that still appears inside this string would also get it.
                    if (DECODABLE_PUNCUATION.Contains(_currentInstructionData.Target.Word))
                    {
                        sequence.Audios.Add(AUDIO["DBS5punctuation"]);
                    }
                    else
                    {
                        sequence.Audios.Add(AUDIO["DBS5word"]);
                    }
                    sequence.Audios.Add(AUDIO["target"]);
                    StateManager.WaitFor(AudioManager.PlayInstruction(sequence));
                    break;
                case 3:
                    // Input is turned on with a 15-second timeout, and the child's tap is then
                    // handled by BookOnTextPressed.
                    EnableUserInput(15*1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(READABLE_FTW_STATE_PROMPT)]
        public void PromptForWordReadableFTW()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (_isFirstPage)
                    {
                        AUDIO.Add("DBS106", "DBS_106", AudioType.Narration);
                        AUDIO.Add("DBS113", "DBS_113", AudioType.Narration);
                    }
                    // For example, the target "Sam" gives the clips "sam_findword_prompt" and
                    // "sam_findword_target".
                    AUDIO.Add("prompt", string.Format("{0}_findword_prompt", TrimTarget(_currentInstructionData.Target.Word)));
                    AUDIO.Add("boosterCorrect", string.Format("{0}_findword_target", TrimTarget(_currentInstructionData.Target.Word)));
                    break;
                case 1:
                    if (_isFirstPage)
                    {
                        StateManager.WaitFor(AudioManager.Play(AUDIO["DBS106"]));
                    }
                    break;
                case 2:
                    // The prompt plays between the first-page clips DBS106 and DBS113. Case 4 then
                    // sets it as the last instruction, so a timeout repeats it.
                    StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["prompt"]));
                    break;
                case 3:
                    if (_isFirstPage)
                    {
                        StateManager.WaitFor(AudioManager.Play(AUDIO["DBS113"]));
                    }
                    break;
                case 4:
                    AudioManager.SetLastInstruction(AUDIO["prompt"]);
                    EnableUserInput(15 * 1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FTW_STATE_CORRECT)]
        public void ClickedCorrectWordFTW()
        {
            switch (StateManager.Interaction)
            {
                // The blink flags and timer are reset here so the next target starts without
                // blinking.
                case 0:
                    // AwardTokens reads the wrong-tap flags, which are still set at this point.
                    // FTWGoToNextPage resets them only once the next target starts.
                    StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["boosterCorrect"]));
                    _wordBlinkIsActive = false;
                    _forceCorrectionEnabled = false;
                    if (_wordBlinkTimer != null)
                    {
                        _wordBlinkTimer.Stop();
                        _wordBlinkTimer.Dispose();
                        _wordBlinkTimer = null;
                    }
                    AwardTokens();
                    break;
                case 1:
                    // Only the second wrong tap moves the booster onto the page, so only that path
                    // needs it to walk off.
                    if (_secondIncorrectResponse)
                    {
                        StateManager.WaitFor(_booster.ExitLeftAndWait());
                    }
                    break;
                case 2:
                    // An empty queue becomes _endPage + 1, which fails the check below and ends
                    // the book.
                    _nextPage = _findWordPages.Any() ? _findWordPages.Dequeue() : _endPage + 1;
                    // For example, with _endPage 12 an empty queue gives 13 and ends the book. A
                    // queued page past an EndPage setting ends it in the same way.
                    if (_nextPage <= _endPage)
                    {
                        _isFirstPage = false;
                        // The nav bar is hidden and timeouts are stopped between targets. The next
                        // prompt turns input back on.
                        NavBar.LegacyHide(false);
                        TimeOutManager.Stop();
                        StateManager.GoToState(FTW_STATE_GO_TO_NEXT_PAGE);
                    }
                    else
                    {
                        Book.Disable();
                        TimeOutManager.Stop();
                        if (IsPrintingEnabled)
                        {
                            StateManager.GoToState(FTW_STATE_PRINT);
                        }
                        else
                        {
                            StateManager.GoToState(FTW_STATE_LETS_GO);
                        }
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DECODABLE_FTW_STATE_INCORRECT)]
        public void ClickedIncorrectWordDecodableFTW()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // DBS_8_booster or DBS_2_booster is chosen by the kind of clue. DBS_7_booster
                    // is played when the clue equals the target.
                    AUDIO.Add("booster1", "DBS_1_booster");
                    // A clue that is part of a word uses a different booster clip from a clue that
                    // is a whole word.
                    AUDIO.Add("booster2", _currentInstructionData.ClueIsWordPart ? "DBS_8_booster" : "DBS_2_booster");
                    AUDIO.Add("booster7", "DBS_7_booster");

                    string skillName = GetSkillName(_currentInstructionData.Target.Word);
                    // The skill's key was already added in FTWGoToNextPage, so the indexer only
                    // changes its value to false.
                    _masteryData[skillName] = false;
                    _incorrectResponse = true;
                    break;
                case 1:
                    StateManager.WaitFor(_booster.ZoomToShowAndWait());
                    break;
                case 2:
                    var target = _currentInstructionData.Target;
                    var clue = _currentInstructionData.Clue;

                    // There are three layouts: with no clue, the large target stands alone; with a
                    // whole-word clue, the target and clue are stacked with an icon; and with a
                    // word-part clue, the target sits above the part.
                    if (clue == null)
                    {
                        _targetWord = InitializeText(target.Word, 800, 600, new Point(0, 0), null, 72, 0, 0, 0, false);
                        _targetWord.TextAlignment = TextAlignment.Center;
                        _targetWord.VerticalContentAlignment = VerticalContentAlignment.Middle;
                    }
                    else if (!_currentInstructionData.ClueIsWordPart)
                    {
                        _targetWord = InitializeText(target.Word, 300, 200, new Point(410, 260), null, 56, 0, 0, 0, false);
                        _targetWord.TextAlignment = TextAlignment.Center;
                        // A separate clue line and its audio are shown only when the clue differs
                        // from the target, ignoring case.
                        if (_currentInstructionData.Clue != null && !TargetIsClueWord())
                        {
                            _clueWord = InitializeText(clue.Word, 300, 200, new Point(410, 290), null, 56, 0, 0, 0, false);
                            _clueWord.ZIndex = DrawOrder.HUDPrimary;
                            _clueWord.SetHighlightColor(new Color(255, 0, 0));
                            _clueWord.TextAlignment = TextAlignment.Center;

                            _targetWord.Location = new Point(410, 225);

                            AUDIO.Add("clueAudio", "booster_" + TrimTarget(target.Word) + "_family");
                            AUDIO["clueAudio"].Stopped += (s, e) =>
                            {
                                _clueWord.Unhighlight();
                                GRAPH["clueIcon"].Unhighlight();
                            };
                        }

                        // The icon is added for every whole-word clue, including one equal to the
                        // target, where case 7 lights it with booster7.
                        GRAPH.Add("clueIcon", TrimTarget(target.Word) + "_clue_icon");
                        GRAPH["clueIcon"].HighlightEffect = new TintEffect { TintColor = new Color(178, 178, 255) };
                    }
                    else
                    {
                        _targetWord = InitializeText(target.Word, 400, 300, new Point(200, 108), null, 56, 0, 0, 0, false);
                        _targetWord.TextAlignment = TextAlignment.Center;
                        _clueWord = InitializeText(clue.Word, 400, 300, new Point(200, 192), null, 56, 0, 0, 0, false);
                        _clueWord.TextAlignment = TextAlignment.Center;
                        _clueWord.ZIndex = DrawOrder.HUDPrimary;
                        _clueWord.SetHighlightColor(new Color(255, 0, 0));

                        AUDIO.Add("clueAudio", "booster_" + TrimTarget(target.Word) + "_family");
                        AUDIO["clueAudio"].Stopped += (s, e) => _clueWord.Unhighlight();
                    }

                    _targetWord.ZIndex = DrawOrder.HUDPrimary;
                    _targetWord.SetHighlightColor(new Color(255, 0, 0));
                    break;

                case 3:
                    if (_currentInstructionData.Clue != null && !_currentInstructionData.ClueIsWordPart)
                    {
                        // Only a whole-word clue has an icon to place, which matches the test used
                        // when the icon was added.
                        GRAPH["clueIcon"].Location = new Point(125, 200);
                        GRAPH["clueIcon"].ZIndex = DrawOrder.HUDPrimary;
                    }
                    StateManager.WaitFor(AudioManager.Play(AUDIO["booster1"]));
                    break;
                case 4:
                    // The target is lit while its clip plays, and case 5 clears it and pauses for
                    // 200 ms.
                    _targetWord.Highlight();
                    StateManager.WaitFor(AudioManager.Play(AUDIO["boosterCorrect"]));
                    break;
                case 5:
                    _targetWord.Unhighlight();
                    StateManager.WaitFor(Delay(200));
                    break;
                case 6:
                    // booster2 introduces the clue only when it differs from the target, which is
                    // the same test case 7 uses for the clue clip.
                    if (_currentInstructionData.Clue != null && !TargetIsClueWord())
                    {
                        StateManager.WaitFor(AudioManager.Play(AUDIO["booster2"]));
                    }
                    break;
                case 7:
                    if (_currentInstructionData.Clue != null && !TargetIsClueWord())
                    {
                        if (!_currentInstructionData.ClueIsWordPart)
                            GRAPH["clueIcon"].Highlight();
                        _clueWord.Highlight();

                        StateManager.WaitFor(AudioManager.Play(AUDIO["clueAudio"]));
                    }

                    // When the clue is the target itself, only the icon is highlighted, with a
                    // generic clip.
                    if (_currentInstructionData.Clue != null && TargetIsClueWord())
                    {
                        GRAPH["clueIcon"].Highlight();
                        StateManager.WaitFor(AudioManager.Play(AUDIO["booster7"]));
                        AUDIO["booster7"].Stopped += (s, e) => GRAPH["clueIcon"].Unhighlight();
                    }
                    
                    break;
                case 8:
                    // There is a 1500 ms pause before the texts and icon are disposed.
                    StateManager.WaitFor(Delay(1500));
                    break;
                case 9:
                    _targetWord.Dispose();
                    if (_currentInstructionData.Clue != null)
                    {
                        if (!_currentInstructionData.ClueIsWordPart)
                            GRAPH["clueIcon"].Dispose();
                        // _clueWord is checked for null because no clue text was made when the
                        // clue equals the target.
                        if (_clueWord != null) _clueWord.Dispose();
                    }

                    break;
                case 10:
                    StateManager.WaitFor(_booster.UnZoomAndWait());
                    break;
                case 11:
                    // Page highlights are cleared, and input comes back for the child's next try.
                    Book.UnHighlightAllText(Book.CurrentPage);
                    EnableUserInput(15 * 1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private bool TargetIsClueWord()
        {
            // Clue must not be null. Every caller tests Clue != null before calling this. The
            // comparison ignores case in the current culture.
            return String.Equals(_currentInstructionData.Target.Word, _currentInstructionData.Clue.Word, StringComparison.CurrentCultureIgnoreCase);
        }

        [State(READABLE_FTW_STATE_INCORRECT)]
        public void ClickedIncorrectWordReadableFTW()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    string skillName = GetSkillName(_currentInstructionData.Target.Word);
                    AUDIO.Add("booster1", "DBS_1_booster");
                    AUDIO.Add("booster100", "DBS_100_booster");
                    _masteryData[skillName] = false;
                    _incorrectResponse = true;
                    break;
                case 1:
                    // The glossary entry for the target opens in case 2. Its close button fires
                    // FTWGlossaryComponentOnGlossaryCloseButtonPressed, which leads to
                    // READABLE_FTW_STATE_INCORRECT_FINISH.
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(AUDIO["booster100"], AUDIO["boosterCorrect"])));
                    break;
                case 2:
                    EnableUserInput(15 * 1000, false);
                    Book.DisplayGlossaryEntryForWord(_currentInstructionData.Target.Word);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void FTWGlossaryComponentOnGlossaryCloseButtonPressed(object sender, PressEventArgs pressEventArgs)
        {
            StateManager.GoToState(READABLE_FTW_STATE_INCORRECT_FINISH);
        }

        [State(READABLE_FTW_STATE_INCORRECT_FINISH)]
        public void ClickedIncorrectWordReadableFTWFinish()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // This sequence is played as an instruction, so it is what a timeout repeats
                    // until the right word is tapped.
                    StateManager.WaitFor(AudioManager.PlayInstruction(InitializeAudioSequence(AUDIO["booster1"], AUDIO["boosterCorrect"])));
                    break;
                case 1:
                    EnableUserInput(15 * 1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FTW_STATE_INCORRECT2)]
        public void ClickedSecondIncorrectWordFTW()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    if (!AUDIO.ContainsKey("booster3"))
                    {
                        AUDIO.Add("booster3", "DBS_3_booster");
                    }
                    break;
                case 1:
                    // The target's location on the page is found from its word, box and instance,
                    // and cases 2 and 3 move the booster to it.
                    _wordLocation = Book.Pages[Book.CurrentPage].GetWordLocation(_currentInstructionData.Target.Word, _currentInstructionData.Target.Box, _currentInstructionData.Target.Instance);
                    break;
                case 2:
                    int offset = 100;
                    // Near the left edge the booster stands to the right of the word instead of
                    // 100 px to its left, so it stays on screen.
                    if (_wordLocation.X < 200)
                    {
                        // For example, a word at X = 300 puts the booster at 200, to its left,
                        // while a word at X = 150 puts it at 250, to its right.
                        offset = offset * -1;
                        Point endWordLocation = 
                            Book.Pages[Book.CurrentPage].GetEndOfWordLocation(_currentInstructionData.Target.Word, _currentInstructionData.Target.Box, _currentInstructionData.Target.Instance);
                    }
                    if (!_secondIncorrectResponse)
                    {
                        StateManager.WaitFor(_booster.MoveToAndWait(_wordLocation.X - offset, _wordLocation.Y));
                    }
                    break;
                case 3:                    
                    if (!_secondIncorrectResponse)
                    {
                        StateManager.WaitFor(_booster.PointAtAndWait(_wordLocation.X, _wordLocation.Y));
                    }
                    break;
                case 4:
                    // The sequence says the target again and then plays DBS_3_booster.
                    AudioSequence word3Sequence = InitializeAudioSequence(AUDIO["boosterCorrect"], AUDIO["booster3"]);
                    // The blinking starts only once per target, guarded by
                    // _forceCorrectionEnabled. ClickedCorrectWordFTW stops and disposes the timer.
                    word3Sequence.Started += (sender, args) =>
                    {
                        if (!_forceCorrectionEnabled)
                        {
                            _forceCorrectionEnabled = true;
                            Book.UnHighlightAllText(Book.CurrentPage);
                            // Every 500 ms the handler toggles the target's highlight, so it
                            // blinks once a second.
                            _wordBlinkTimer = InitializeActivityTimer(500, ForceCorrectBlinkTimerHandler);
                            _wordBlinkTimer.Start();
                        }
                    };
                    StateManager.WaitFor(_booster.SayAndWait(word3Sequence));
                    break;
                case 5:
                    // The flag is set only after the coaching, so later wrong taps are ignored and
                    // AwardTokens gives Red once the right word is found.
                    _secondIncorrectResponse = true;
                    break;
                case 6:
                    EnableUserInput(15 * 1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void ForceCorrectBlinkTimerHandler(object sender, EventArgs args)
        {
            // Each tick reads the current target, so the blink follows whatever target is set.
            string word = _currentInstructionData.Target.Word;
            int box = _currentInstructionData.Target.Box;
            int instance = _currentInstructionData.Target.Instance;

            if (_wordBlinkIsActive)
            {
                Book.ClearHighlights(Book.CurrentPage, box);
                _wordBlinkIsActive = false;
            }
            else
            {
                Book.HighlightPhrase(word, Book.CurrentPage, box, instance, true);
                _wordBlinkIsActive = true;
            }
        }

        [State(FTW_STATE_PRINT)]
        public void PrintoutFTW()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AUDIO.Add("DBS16", "DBS_16", AudioType.Narration);
                    AUDIO.Add("DBS15", "DBS_15", AudioType.Narration);
                    AUDIO["DBS15"].Started += (sender, args) => NavBar.StartFlashing(NavBarButton.Print);
                    AUDIO["DBS15"].Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.Print);
                    break;
                case 1:
                    NavBar.EnableButton(NavBarButton.Print);
                    NavBar.LegacyShow(false);
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.Play(new AudioSequence(AUDIO["DBS15"], AUDIO["DBS16"])));
                    break;
                case 3:
                    // Case 3 does nothing. Case 4 then moves to the end state once the print clips
                    // have played.
                    break;
                case 4:
                    StateManager.GoToState(FTW_STATE_LETS_GO);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(FTW_STATE_LETS_GO)]
        public void LetsGoFTW()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The key is loaded once, and it flashes Start while it plays.
                    if (!AUDIO.ContainsKey("DBS129"))
                    {
                        AUDIO.Add("DBS129", "DBS_129");
                        AUDIO["DBS129"].Started += (sender, args) => NavBar.StartFlashing(NavBarButton.Start);
                        AUDIO["DBS129"].Stopped += (sender, args) => NavBar.StopFlashing(NavBarButton.Start);
                    }
                    break;
                case 1:
                    // Mastery is submitted once, at the end of the whole book.
                    SetMasteryScoresData(_masteryData);
                    break;
                case 2:
                    // The timeout manager is restarted, since ClickedCorrectWordFTW stopped it,
                    // and the Start button is shown and enabled.
                    TimeOutManager.Start();
                    NavBar.EnableButton(NavBarButton.Start);
                    NavBar.LegacyShow(false);
                    UserInput.Enable();
                    AudioManager.PlayInstruction(AUDIO["DBS129"]);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void AwardTokens()
        {
            // Red means the answer came after two wrong taps, Yellow after one, and Blue on the
            // first try.
            if (_secondIncorrectResponse) RewardManager.AddBoosterBit(BoosterBitColor.Red);
            else
            if (_incorrectResponse) RewardManager.AddBoosterBit(BoosterBitColor.Yellow);
            else RewardManager.AddBoosterBit(BoosterBitColor.Blue);
        }

        #region LTAS
        
        /// <summary>
        /// This state does its work in interaction 0 and then leaves. Any later interaction is
        /// repeated until the chosen next state takes over.
        /// </summary>
        [State(READABLE_LTAS_STATE_INTRO)]
        public void IntroReadableLTAS()
        {
            if (StateManager.Interaction != 0)
            {
                StateManager.RepeatInteraction();
                return;
            }
            LoadClickHereToTurnPageAudio();

            // For example, a first run of book 1001 takes the glossary tutorial, and its return
            // handler goes through the cover to thought modelling. Any other full or beginning run
            // goes straight to thought modelling.
            if (_bookSegment == BookSegment.Full || _bookSegment == BookSegment.Beginning)
            {
                // The glossary tutorial runs only the first time ever and only when the book
                // number equals FTW_STATE_INTRO (1001).
                if (IsFirstTimeEver && _bookNumber == FTW_STATE_INTRO)
                {
                    GlossaryTutorialReturnHandler = GoToCoverPage;
                    StateManager.GoToState(DB_STATE_GLOSSARY_TUTORIAL_PART_1);
                }
                else
                {
                    StateManager.GoToState(READABLE_LTAS_STATE_THOUGHT_MODELLING);
                }
            }
            else
            {
                // A middle or end segment first turns to its start page. The self-removing handler
                // then moves on to the segmented setup.
                Book.PageTurned += LTAS_MidSegmentOnPageTurned;
                Book.TurnToPage(_currentPage);
            }
        }

        private void LTAS_MidSegmentOnPageTurned(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // The handler removes itself, so only the turn to the segment's start page triggers
            // the segmented setup.
            Book.PageTurned -= LTAS_MidSegmentOnPageTurned;
            StateManager.GoToState(LTAS_STATE_SEGMENTED_SETUP);
        }

        [State(LTAS_STATE_SEGMENTED_SETUP)]
        public void SegmentedSetupReadableLTAS()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AUDIO.Add("DBS115", "DBS_115", AudioType.Narration);
                    break;
                case 1:
                    StateManager.WaitFor(AudioManager.Play(AUDIO["DBS115"]));
                    break;
                case 2:
                    // The page-turn handler is subscribed first, and the state then goes directly
                    // to the display page, so the segment's start page is read without waiting for
                    // a turn.
                    Book.PageTurned += LTASBookOnPageTurned;
                    StateManager.GoToState(LTAS_STATE_DISPLAY_PAGE);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(DECODABLE_LTAS_STATE_INTRO)]
        public void IntroDecodableLTAS()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AUDIO.Add("DBS3", "DBS_3", AudioType.Narration);
                    // The thought_mod clip is loaded from the activity's media set and plays as
                    // narration. ModelThoughtsReadableLTAS loads it as an instruction.
                    AUDIO.Add("thoughtModelling", "thought_mod", AudioType.Narration, _mediaSet);
                    break;
                case 1:
                    LoadClickHereToTurnPageAudio();

                    StateManager.WaitFor(Book.ReadCurrentPage(AudioHighlightOption.HighlightAndWait));
                    break;
                case 2:
                    StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["thoughtModelling"]));
                    break;
                case 3:
                    // On touch screens the indicators blink and the last instruction becomes the
                    // empty clip, so a timeout stays silent. On other screens DBS3 blinks the
                    // indicators while it plays.
                    if (IsTouchScreen)
                    {
                        Book.StartBlinkingPageTurnIndicators();
                        AudioManager.SetLastInstruction(InitializeAudio(_mediaSet, "emptyaudio", AudioType.Narration, AudioRequirement.Optional, true));
                    }
                    else
                    {
                        AUDIO["DBS3"].Started += (sender, args) => Book.StartBlinkingPageTurnIndicators();
                        AUDIO["DBS3"].Stopped += (sender, args) => Book.StopBlinkingPageTurnIndicators();
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS3"]));
                    }
                    break;
                case 4:
                    // From here each page turn enters LTAS_STATE_DISPLAY_PAGE.
                    Book.PageTurned += LTASBookOnPageTurned;
                    Book.Enable();
                    EnableUserInput(15*1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void GoToCoverPage()
        {
            // The handler is subscribed before the turn, so it catches the turn to the cover.
            Book.PageTurned += BookOnPageTurnedToCover;
            Book.TurnToPage(0);
        }

        private void BookOnPageTurnedToCover(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // The handler re-enables page turning, which the tutorial had locked, and removes
            // itself before moving on to thought modelling.
            Book.UserPageTurnEnabled = true;
            Book.PageTurned -= BookOnPageTurnedToCover;
            StateManager.GoToState(READABLE_LTAS_STATE_THOUGHT_MODELLING);
        }

        [State(READABLE_LTAS_STATE_THOUGHT_MODELLING)]
        public void ModelThoughtsReadableLTAS()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // The clips are loaded and the cover reading starts in the same interaction,
                    // so the clips are ready before cases 1 to 4 play them.
                    AUDIO.Add("DBS3", "DBS_3", AudioType.Narration);
                    if (_bookSegment == BookSegment.Beginning && IsFirstTimeEver)
                    {
                        AUDIO.Add("DBS117", "DBS_117", AudioType.Narration);
                    }
                    if (!IsFirstTimeEver)
                    {
                        AUDIO.Add("DBS119", "DBS_119", AudioType.Narration);
                    }
                    if (_bookNumber == FTW_STATE_INTRO)
                    {
                        AUDIO.Add("DBS2", "DBS_2_intro1", AudioType.Narration);
                    }
                    AUDIO.Add("thoughtModelling", "thought_mod", AudioType.Instruction, _mediaSet);
                    StateManager.WaitFor(Book.ReadCurrentPage(AudioHighlightOption.HighlightAndWait));
                    break;

                case 1:
                    if (_bookSegment == BookSegment.Beginning && IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.Play(AUDIO["DBS117"]));
                    }
                    break;

                case 2:
                    if (!IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.Play(AUDIO["DBS119"]));
                    }
                    break;

                case 3:
                    if (_bookNumber == FTW_STATE_INTRO)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS2"]));
                    }
                    break;

                case 4:
                    StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["thoughtModelling"]));
                    break;

                case 5:
                    // A beginning segment with an end page of 0 stops after the cover.
                    if (_bookSegment == BookSegment.Beginning && _endPage == 0)
                    {
                        StateManager.GoToState(STATE_LETS_GO);
                    }
                    break;

                case 6:
                    if (IsTouchScreen)
                    {
                        Book.StartBlinkingPageTurnIndicators();
                        AudioManager.SetLastInstruction(InitializeAudio(_mediaSet, "emptyaudio", AudioType.Narration, AudioRequirement.Optional, true));
                    }
                    else
                    {
                        AUDIO["DBS3"].Started += (sender, args) => Book.StartBlinkingPageTurnIndicators();
                        AUDIO["DBS3"].Stopped += (sender, args) => Book.StopBlinkingPageTurnIndicators();
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS3"]));
                    }
                    break;

                case 7:
                    Book.PageTurned += LTASBookOnPageTurned;
                    Book.Enable();
                    // The glossary is turned back on for the reading that follows. This state is
                    // reached only by readable books, and they are the ones with a glossary
                    // component.
                    _glossaryComponent.EnableGlossary();
                    EnableUserInput(15*1000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void LTASBookOnPageTurned(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // Every page turn, forward or back, rereads the page in LTAS_STATE_DISPLAY_PAGE.
            StateManager.GoToState(LTAS_STATE_DISPLAY_PAGE);
        }

        [State(LTAS_STATE_DISPLAY_PAGE)]
        public void ReadPageLTAS()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    StateManager.WaitFor(Book.ReadCurrentPage(AudioHighlightOption.HighlightAndWait));
                    break;
                case 1:
                    EnableUserInput(15*1000, false);
                    // For example, a beginning segment with Middle starting at page 6 has _endPage
                    // 5, so reaching page 5 ends the activity after that page is read.
                    if (Book.CurrentPage == _endPage)
                    {
                        StateManager.GoToState(STATE_LETS_GO);
                    }
                    else
                    {
                        AudioManager.SetLastInstruction(IsTouchScreen
                                                            ? InitializeAudio(_mediaSet, "emptyaudio",
                                                                              AudioType.Narration,
                                                                              AudioRequirement.Optional, true)
                                                            : AUDIO["DBS1"]);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// OnRecordPressed sets TooShort at each press. The two record timers change it to Ok or
        /// TooLong, and OnStopPressed and BadRecordREC branch on it.
        /// </summary>
        public enum TimeoutReason
        {
            TooShort,
            Ok,
            TooLong
        }

        #region RAS

        [State(RAS_STATE_COVER)]
        public void IntroReadableRAS()
        {
            if (StateManager.Interaction != 0)
            {
                StateManager.RepeatInteraction();
                return;
            }
            // This mirrors IntroReadableLTAS for the ReadStory flow. The tutorial's return handler
            // leads to RAS_STATE_INTRO, and a middle or end segment goes to
            // RAS_STATE_SEGMENTED_INTRO.
            LoadClickHereToTurnPageAudio();

            if (_bookSegment == BookSegment.Full || _bookSegment == BookSegment.Beginning)
            {
                if (IsFirstTimeEver && _bookNumber == FTW_STATE_INTRO)
                {
                    GlossaryTutorialReturnHandler = GoToCoverPageRAS;
                    StateManager.GoToState(DB_STATE_GLOSSARY_TUTORIAL_PART_1);
                }
                else
                {
                    StateManager.GoToState(RAS_STATE_INTRO);
                }
            }
            else
            {
                Book.PageTurned += RAS_MidSegmentOnPageTurned;
                Book.TurnToPage(_currentPage);
            }
        }

        private void RAS_MidSegmentOnPageTurned(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // The handler removes itself, so only the turn to the segment's start page enters the
            // segmented intro.
            Book.PageTurned -= RAS_MidSegmentOnPageTurned;
            StateManager.GoToState(RAS_STATE_SEGMENTED_INTRO);
        }

        [State(RAS_STATE_INTRO)]
        public void CoverRAS()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    // DBS2 is loaded only for decodable full book 1001, and DBS117 only for a
                    // beginning segment on a first run. Case 2 checks the same tests before
                    // playing them.
                    AUDIO.Add("DBS3", "DBS_3", AudioType.Narration);
                    if (_bookSegment == BookSegment.Beginning && IsFirstTimeEver)
                    {
                        AUDIO.Add("DBS117", "DBS_117", AudioType.Narration);
                    }
                    if (_bookType == BookType.Decodable)
                    {
                        if (_bookSegment == BookSegment.Full && _bookNumber == FTW_STATE_INTRO)
                        {
                            AUDIO.Add("DBS2", "DBS_2_intro1", AudioType.Narration);
                        }
                    }
                    
                    AUDIO.Add("thoughtModelling", "thought_mod", AudioType.Narration, _mediaSet);
                    break;
                case 1:
                    StateManager.WaitFor(Book.ReadCurrentPage(AudioHighlightOption.HighlightAndWait));
                    break;
                case 2:
                    // The first test needs a Full segment and the second a Beginning one, so at
                    // most one clip is waited on in this interaction.
                    if (_bookType == BookType.Decodable && _bookSegment == BookSegment.Full && _bookNumber == FTW_STATE_INTRO)
                    {
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS2"]));
                    }
                    if (_bookSegment == BookSegment.Beginning && IsFirstTimeEver)
                    {
                        StateManager.WaitFor(AudioManager.Play(AUDIO["DBS117"]));
                    }
                    break;
                case 3:
                    StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["thoughtModelling"]));
                    break;
                case 4:
                    // A readable beginning segment with an end page of 0 stops after the cover.
                    if (_bookType == BookType.Readable && _bookSegment == BookSegment.Beginning && _endPage == 0)
                    {
                        StateManager.GoToState(STATE_LETS_GO);
                    }
                    break;
                case 5:
                    if (IsTouchScreen)
                    {
                        Book.StartBlinkingPageTurnIndicators();
                        AudioManager.SetLastInstruction(InitializeAudio(_mediaSet, "emptyaudio", AudioType.Narration, AudioRequirement.Optional, true));
                    }
                    else
                    {
                        AUDIO["DBS3"].Started += (sender, args) => Book.StartBlinkingPageTurnIndicators();
                        AUDIO["DBS3"].Stopped += (sender, args) => Book.StopBlinkingPageTurnIndicators();
                        StateManager.WaitFor(AudioManager.PlayInstruction(AUDIO["DBS3"]));
                    }
                    break;

                case 6:
                    if (_bookType == BookType.Readable)
                    {
                        _glossaryComponent.EnableGlossary();
                        // These glossary subscriptions are removed in ReadPageRAS when the segment
                        // ends.
                        _glossaryComponent.DisplayCompleted += PauseTimer;
                        _glossaryComponent.GlossaryCloseButtonPressed += ResumeTimer;

                        // The timer is created here, and BookOnPageTurnedRAS starts it again on
                        // each newly reached page.
                        _minimumReadingTimer = InitializeActivityTimer(MIN_READING_TIME, ReadingTimerEndedEvent);
                    }

                    // From here each page turn goes through BookOnPageTurnedRAS, which raises
                    // _highestReadPage and enters RAS_STATE_DISPLAY_PAGE.
                    Book.PageTurned += BookOnPageTurnedRAS;
                    Book.Enable();
                    EnableUserInput(15*1000, false);
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(RAS_STATE_SEGMENTED_INTRO)]
        public void SegmentedIntroDecodableRAS()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    AUDIO.Add("DBS121", "DBS_121", AudioType.Narration);
                    break;
                case 1:
                    // DBS121 is waited on, and in the same interaction the readable glossary
                    // hooks, the reading timer and the page-turn handler are set up. Case 2 then
                    // enables the book.
                    StateManager.WaitFor(AudioManager.Play(AUDIO["DBS121"]));
                    
                    if (_bookType == BookType.Readable)
                    {
                        _glossaryComponent.EnableGlossary();
                        _glossaryComponent.DisplayCompleted += PauseTimer;
                        _glossaryComponent.GlossaryCloseButtonPressed += ResumeTimer;

                        _minimumReadingTimer = InitializeActivityTimer(MIN_READING_TIME, ReadingTimerEndedEvent);
                    }

                    Book.PageTurned += BookOnPageTurnedRAS;
                    break;
                case 2:
                    Book.Enable();
                    EnableUserInput(15*1000, false);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State(RAS_STATE_DISPLAY_PAGE)]
        public void ReadPageRAS()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    DisableUserInput();

                    // These clips are loaded only for beginning or full segments, and case 1 plays
                    // them under the same test.
                    if (_bookSegment == BookSegment.Beginning || _bookSegment == BookSegment.Full)
                    {
                        if (_bookType == BookType.Readable)
                        {
                            AUDIO.Add("DBS120", "DBS_120", AudioType.Narration);
                        }
                        else
                        {
                            AUDIO.Add("DBS124", "DBS_124", AudioType.Narration);
                            AUDIO.Add("DBS107", "DBS_107", AudioType.Narration);
                        }
                    }

                    // _highestReadPage has already been raised to the page just turned to, so this
                    // is true when that page is _endPage. For example, with _endPage 10, turning
                    // to page 10 ends the reading. The increment makes the check false on any
                    // later entry.
                    if (_highestReadPage + 1 == _endPage + 1)
                    {
                        _highestReadPage += 1;
                        if (_glossaryComponent != null)
                        {
                            _glossaryComponent.DisplayCompleted -= PauseTimer;
                            _glossaryComponent.GlossaryCloseButtonPressed -= ResumeTimer;
                        }
                        StateManager.GoToState(STATE_LETS_GO);
                    }
                    
                    break;
                case 1:
                    // Middle and end segments keep _isFirstPage true, but the segment test below
                    // lets nothing play for them.
                    if (!_isFirstPage)
                        break;
                    if (_bookSegment == BookSegment.Beginning || _bookSegment == BookSegment.Full)
                    {
                        _isFirstPage = false;
                        if (_bookType == BookType.Readable)
                        {
                            StateManager.WaitFor(AudioManager.Play(AUDIO["DBS120"]));
                        }
                        else
                        {
                            StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(AUDIO["DBS124"], AUDIO["DBS107"])));
                        }
                    }
                    break;

                case 2:
                    EnableUserInput(15*1000, false);
                    // On touch screens the empty clip becomes the last instruction, so a timeout
                    // stays silent. On other screens DBS1 is replayed.
                    AudioManager.SetLastInstruction(IsTouchScreen
                            ? InitializeAudio(_mediaSet, "emptyaudio", AudioType.Narration, AudioRequirement.Optional, true)
                            : AUDIO["DBS1"]);
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        private void GoToCoverPageRAS()
        {
            // The handler is subscribed before the turn, so it catches the turn to the cover.
            Book.PageTurned += BookOnPageTurnedToCoverRAS;
            Book.TurnToPage(0);
        }

        private void BookOnPageTurnedToCoverRAS(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // Page turning is re-enabled after the tutorial, and the handler removes itself before
            // moving to RAS_STATE_INTRO.
            Book.UserPageTurnEnabled = true;
            Book.PageTurned -= BookOnPageTurnedToCoverRAS;
            StateManager.GoToState(RAS_STATE_INTRO);
        }

        private void BookOnPageTurnedRAS(object sender, PageTurnedEventArgs pageTurnedEventArgs)
        {
            // Only a newly reached page on a readable book restarts the minimum reading time. The
            // turn indicators stay hidden until ReadingTimerEndedEvent shows them after 5000 ms.
            if (_highestReadPage < pageTurnedEventArgs.SelectedPage)
            {
                _highestReadPage = pageTurnedEventArgs.SelectedPage;

                if (_bookType == BookType.Readable)
                {
                    // Restart and then Start run the full minimum reading time again from zero for
                    // each new page.
                    _minimumReadingTimer.Restart();
                    _minimumReadingTimer.Start();

                    Book.HidePageTurnIndicators();
                }
            }

            // For example, with _highestReadPage 3, turning back to page 2 changes nothing and
            // starts no timer, but the page still goes through RAS_STATE_DISPLAY_PAGE.
            StateManager.GoToState(RAS_STATE_DISPLAY_PAGE);
        }

        private void ReadingTimerEndedEvent(object sender, ActivityTimerEventArgs e)
        {
            // This shows the indicators that BookOnPageTurnedRAS hid when the page was reached.
            Book.ShowPageTurnIndicators();
        }

        /// <summary>
        /// An open glossary pauses the minimum reading time, and closing it resumes the time.
        /// </summary>
        private void PauseTimer(object sender, EventArgs e)
        {
            _minimumReadingTimer.Pause();
        }

        private void ResumeTimer(object sender, EventArgs e)
        {
            // This is subscribed to GlossaryCloseButtonPressed and undoes PauseTimer. ReadPageRAS
            // removes both subscriptions together when the segment ends.
            _minimumReadingTimer.Resume();
        }

        #endregion
    }
}
