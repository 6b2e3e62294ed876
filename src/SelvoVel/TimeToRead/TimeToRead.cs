/*
 * Runs a passage-reading activity as numbered states, each switching on StateManager.Interaction,
 * with default cases repeating the current step. State 1 loads shared media, builds the book and
 * plays the intro, then picks state 2, 3 or 4 from the DataSet range. Those states play a
 * passage-type instruction and the question, then enable the book and start the timeout. States 5
 * and 8 to 12 read paragraphs aloud, read glossary entries, run the Let's Go prompt and replay the
 * page-turn prompt. Every state uses _book, so State1's first steps must run first. Shared flags
 * let the page-turn prompt play at most once, and the timeout overrides choose intervals from the
 * book's view.
 */
using System;
using SelvoVel.Passage;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.TimeToRead
{
    [ProductFeature( Product.LanvaniaReadingBootcampPF )]
    [ActivityVisibility( ReleaseLevel.None, ReleaseVisibility.Hidden )]
    public class TimeToRead : Activity
    {
        /// <summary>
        /// The DataSet ranges are exclusive at both ends: 1 to 999 is informational text 1, 1001 to
        /// 1999 is texts 2 to 6, and 2001 to 3999 is compare/contrast. Values of exactly 1000 or
        /// 2000, and values of 4000 or more, match no range in State1.
        /// </summary>
        private const int INFORMATIONAL_1_LOW = 0;
        private const int INFORMATIONAL_1_HIGH = 1000;
        private const int INFORMATIONAL_2_6_LOW = 1000;
        private const int INFORMATIONAL_2_6_HIGH = 2000;
        private const int COMPARE_CONTRAST_LOW = 2000;
        private const int COMPARE_CONTRAST_HIGH = 4000;
        private const int TEN_SECONDS = 10000;
        private const int ONE_MINUTE = 60000;
        private const int TWO_MINUTES = 120000;
        private const int THREE_MINUTES = 180000;
        /// <summary>
        /// These numbers are used both in the [State] attributes and in GoToState, so changing one
        /// moves both.
        /// </summary>
        private const int STATE_INFORMATIONAL_TEXT_1 = 2;
        private const int STATE_INFORMATIONAL_TEXT_2_6 = 3;
        private const int STATE_COMPARE_CONTRAST = 4;

        private ReadablePassageGraphics _bookGraphics;
        private GlossaryBoxPassageGraphics _glossaryBoxGraphics;
        private PassageData _data;
        private ReadablePassageBook _book;
        private IAudio _instruct1;

        /// <summary>
        /// Multiplies the current page's word count by 1000/10, which is 100 ms per word, then adds
        /// 1000 ms: a 40-word page gives 5000 ms. It reads _book, so it is only valid after State1
        /// has built the book.
        /// </summary>
        public int DelayTime { get { return _book.GetCurrentPageWordCount() * 1000 / 10 + 1000; } } // 0.1s per word + 1s

        protected ReadablePassageBook Book { get { return _book; } }
        protected PassageData Data { get { return _data; } }

        /// <summary>
        /// The first flag is set either at once or by the one-shot timer. The second flag stops the
        /// page-turn prompt from playing more than once per activity.
        /// </summary>
        private bool _isOkToPlayPageTurnAudio;
        private bool _pageTurnAudioPlayed;
        /// <summary>
        /// Set once ClickLetsGo is queued, so a return to State9 skips its instructions.
        /// </summary>
        private bool _letsGoAudioPlayed;
        private readonly TimeToReadDataProvider _dynamicDataProvider;
        private IAudio _instruct29;
        private IAudio _instruct3;
        private IAudio _instruct30;
        private IAudio _instruct28;
        private IAudio _instruct4;
        private IAudio _instruct10;
        private IAudio _instruct5;
        private IAudio _instruct6;
        private IAudio _instruct11;

        /// <summary>
        /// Created only in State5 when DataSet is above 1000, and released either by its own
        /// handler or by Dispose.
        /// </summary>
        private IActivityTimer _pageTurnAudioFlagTimer;
        private IAudio _instruct8;
        /// <summary>
        /// Starts true in Init. After the first glossary visit, instruct8 is only recorded, not
        /// played.
        /// </summary>
        private bool _isFirstTimeInGlossary;
        private IAudio _instruct9;
        private IAudio _clickLetsGo;

        public TimeToRead( ActivityDependencies dependencies )
            : base( dependencies )
        {
            // Wraps the base activity's DynamicDataProvider to fetch this activity's passage data.
            _dynamicDataProvider = new TimeToReadDataProvider( DynamicDataProvider );
        }

        protected override void Init()
        {
            _isFirstTimeInGlossary = true;
        }

        [State( 1 )]
        public void State1()
        {
            switch ( StateManager.Interaction )
            {
                case 0:
                    // Steps run in order: media is fetched in 0, the book is built from it in 1
                    // and initialized in 2. SetUpEvents waits until step 4, after the intro music.
                    State1_DownloadMedia();
                    break;
                case 1:
                    State1_InitializeMedia();
                    break;
                case 2:
                    State1_InitializeBook();
                    break;
                case 3:
                    StateManager.WaitFor( AudioManager.PlayInstruction( _instruct1 ) );
                    break;
                case 4:
                    _book.SetUpEvents();
                    break;
                case 5:
                    // If DataSet fits no range, no state change happens, and the next steps fall
                    // to default and repeat.
                    if ( DataSet > INFORMATIONAL_1_LOW && DataSet < INFORMATIONAL_1_HIGH )
                    {
                        StateManager.GoToState( STATE_INFORMATIONAL_TEXT_1 );
                    }
                    else if ( DataSet > INFORMATIONAL_2_6_LOW && DataSet < INFORMATIONAL_2_6_HIGH )
                    {
                        StateManager.GoToState( STATE_INFORMATIONAL_TEXT_2_6 );
                    }
                    else if ( DataSet > COMPARE_CONTRAST_LOW && DataSet < COMPARE_CONTRAST_HIGH )
                    {
                        StateManager.GoToState( STATE_COMPARE_CONTRAST );
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State( STATE_INFORMATIONAL_TEXT_1 )]
        public void State2()
        {
            switch ( StateManager.Interaction )
            {
                case 0:
                    // The book is disabled and the timeout stopped before the instructions play.
                    // Step 6 turns both back on.
                    _book.Disable();
                    TimeOutManager.Stop();
                    State2_DownloadMedia();
                    break;
                case 1:
                    State2_InitializeMedia();
                    break;
                case 2:
                    var titleAudio = _book.PlayTitleAudio();
                    // The title audio may be null. In that case the step does not wait on it and
                    // moves on.
                    if ( titleAudio != null )
                    {
                        StateManager.WaitFor( titleAudio );
                    }
                    break;
                case 3:
                    StateManager.WaitFor( AudioManager.PlayInstruction( _instruct29 ) );
                    break;
                case 4:
                    _book.PlayQuestionAudio();
                    break;
                case 5:
                    // Not waited on. Its start and stop events flash the right corner through
                    // AudioManager_AudioStarted and AudioManager_AudioStopped.
                    AudioManager.PlayInstruction( _instruct3 );
                    break;
                case 6:
                    _book.Enable();
                    StartTimeOut();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State( STATE_INFORMATIONAL_TEXT_2_6 )]
        public void State3()
        {
            switch ( StateManager.Interaction )
            {
                // Same flow as State2 without the title audio, so enabling happens one step
                // earlier, at step 5.
                case 0:
                    _book.Disable();
                    TimeOutManager.Stop();
                    State3_DownloadMedia();
                    break;
                case 1:
                    State3_InitializeMedia();
                    break;
                case 2:
                    StateManager.WaitFor( AudioManager.PlayInstruction( _instruct29 ) );
                    break;
                case 3:
                    _book.PlayQuestionAudio();
                    break;
                case 4:
                    AudioManager.PlayInstruction( _instruct3 );
                    break;
                case 5:
                    _book.Enable();
                    StartTimeOut();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State( STATE_COMPARE_CONTRAST )]
        public void State4()
        {
            switch ( StateManager.Interaction )
            {
                case 0:
                    _book.Disable();
                    TimeOutManager.Stop();
                    State4_DownloadMedia();
                    break;
                case 1:
                    State4_InitializeMedia();
                    break;
                case 2:
                    // Compare/contrast passages get instruct30 in place of instruct29. The
                    // remaining steps match State3.
                    StateManager.WaitFor( AudioManager.PlayInstruction( _instruct30 ) );
                    break;
                case 3:
                    _book.PlayQuestionAudio();
                    break;
                case 4:
                    AudioManager.PlayInstruction( _instruct3 );
                    break;
                case 5:
                    _book.Enable();
                    StartTimeOut();
                    break;

                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State( 5 )]
        public void State5()
        {
            switch ( StateManager.Interaction )
            {
                case 0:
                    // Input stays off through the instructions and the paragraph reading, and
                    // comes back on at step 7.
                    TimeOutManager.Stop();
                    UserInput.Disable();
                    State5_DownloadMedia();
                    break;
                case 1:
                    break;
                case 2:
                    // These tests include the lower bounds: DataSet 1000 plays instruct4, because
                    // 1000 < 1000 fails and 1000 < 2000 holds. DataSet 2000 and anything above
                    // play instruct10.
                    if ( DataSet < INFORMATIONAL_1_HIGH )
                    {
                        StateManager.WaitFor( AudioManager.PlayInstruction( _instruct28 ) );
                    }
                    else if ( DataSet < INFORMATIONAL_2_6_HIGH )
                    {
                        StateManager.WaitFor( AudioManager.PlayInstruction( _instruct4 ) );
                    }
                    else
                    {
                        StateManager.WaitFor( AudioManager.PlayInstruction( _instruct10 ) );
                    }
                    break;
                case 3:
                    // Bold words flash only while instruct5 plays, and step 4 stops them before
                    // the paragraphs are read.
                    _book.StartFlashingBoldWords();
                    StateManager.WaitFor( AudioManager.PlayInstruction( _instruct5 ) );
                    break;
                case 4:
                    _book.StopFlashingBoldWords();
                    // PlayParagraphs may return null. In that case there is nothing to wait on.
                    var audioWaitEvent = _book.PlayParagraphs();
                    if ( audioWaitEvent != null )
                    {
                        StateManager.WaitFor( audioWaitEvent );
                    }
                    break;
                case 5:
                    // For DataSet above 1000, the page-turn prompt is held back until the timer
                    // fires after DelayTime: a 30-word page gives 4000 ms. Lower DataSets allow it
                    // at once.
                    if ( DataSet > INFORMATIONAL_2_6_LOW )
                    {
                        _pageTurnAudioFlagTimer = Factory.ActivityTimerFactory.Create( DelayTime, PageTurnAudioTimerEvent );
                        _pageTurnAudioFlagTimer.Start();
                    }
                    else
                    {
                        _isOkToPlayPageTurnAudio = true;
                    }
                    break;
                case 6:
                    // The prompt needs permission, no earlier play and a page past the first. The
                    // played flag is set before playing, so the prompt cannot start twice.
                    if ( _isOkToPlayPageTurnAudio && !_pageTurnAudioPlayed && !_book.IsOnFirstPage )
                    {
                        _pageTurnAudioPlayed = true;
                        AudioManager.PlayInstruction( new AudioSequence( _instruct6, _instruct11 ) );
                        _book.EnablePageCurls();
                    }
                    break;
                case 7:
                    StartTimeOut();
                    UserInput.Enable();
                    break;
                case 8:
                    break;
                default:
                    // Once the steps run out, every repeat checks again, so the prompt plays as
                    // soon as the timer has fired and the reader has left the first page.
                    if ( _isOkToPlayPageTurnAudio && !_pageTurnAudioPlayed && !_book.IsOnFirstPage )
                    {
                        _pageTurnAudioPlayed = true;
                        AudioManager.PlayInstruction( new AudioSequence( _instruct6, _instruct11 ) );
                        _book.EnablePageCurls();
                    }

                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State( 8 )]
        public void State8()
        {
            switch ( StateManager.Interaction )
            {
                case 0:
                    // Stops the timeout and input while the glossary word and then its definition
                    // are highlighted and read in steps 1 and 2.
                    TimeOutManager.Stop();
                    State8_DownloadMedia();
                    UserInput.Disable();
                    break;
                case 1:
                    _book.Glossary.HighlightWord();
                    _book.Glossary.PlayWord();
                    break;
                case 2:
                    _book.Glossary.UnhighlightWord();
                    _book.Glossary.HighlightDefinition();
                    _book.Glossary.PlayDefinition();
                    break;
                case 3:
                    _book.Glossary.UnhighlightDefinition();
                    // Only the first glossary visit plays instruct8 aloud. Later visits just
                    // record it as the last instruction.
                    if ( _isFirstTimeInGlossary )
                    {
                        AudioManager.PlayInstruction( _instruct8 );
                        _isFirstTimeInGlossary = false;
                    }
                    else
                    {
                        AudioManager.SetLastInstruction( _instruct8 );
                    }
                    break;
                case 4:
                    UserInput.Enable();
                    _book.Glossary.Enable();
                    break;
                case 6:
                    StartTimeOut();
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State( 9 )]
        public void State9()
        {
            switch ( StateManager.Interaction )
            {
                case 0:
                    // if we've finished this state before
                    if ( _letsGoAudioPlayed )
                    {
                        // jump through all the instructions to make sure we don't replay this state's instruction,
                        // and we go to the interaction after the clickLetsGo instruction
                        AudioManager.SetLastInstruction( _clickLetsGo );
                        StateManager.GoToInteraction( 5 );
                    }
                    break;
                case 1:
                    // Stops corner flashing and page curls and turns off input before this state's
                    // instructions.
                    _book.StopFlashingEnabledCorners();
                    _book.DisablePageCurls();
                    DisableUserInput( true );
                    State9_DownloadMedia();
                    break;
                case 2:
                    StateManager.WaitFor( AudioManager.PlayInstruction( _instruct9 ) );
                    break;
                case 3:
                    NavBar.EnableButton( NavBarButton.LetsGo, false );
                    NavBar.LegacyShow( false, false );
                    break;
                case 4:
                    // These handlers are added each time step 4 runs; the Let's Go button is
                    // highlighted only while ClickLetsGo plays.
                    _clickLetsGo.Started += ( s, e ) => NavBar.Highlight( NavBarButton.LetsGo );
                    _clickLetsGo.Stopped += ( s, e ) => NavBar.Unhighlight( NavBarButton.LetsGo );
                    StateManager.WaitFor( AudioManager.PlayInstruction( _clickLetsGo ) );
                    // The flag is set as soon as the wait is requested, so re-entering State9 goes
                    // straight to step 5.
                    _letsGoAudioPlayed = true;
                    break;
                case 5:
                    _book.EnablePageCurls();
                    EnableUserInput( 15000, false );  //15s for next button to be highlighted.
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        [State( 10 )]
        public void State10()
        {
            switch ( StateManager.Interaction )
            {
                case 0:
                    // Reads the current page's paragraphs again with input off. Step 1 restores
                    // input and holds page curls off for DelayTime plus 1 ms.
                    UserInput.Disable();
                    var audioWaitEvent = _book.PlayParagraphs();
                    if ( audioWaitEvent != null )
                    {
                        StateManager.WaitFor( audioWaitEvent );
                    }
                    break;
                case 1:
                    StartTimeOut();
                    UserInput.Enable();
                    _book.DisablePageCurls();
                    StateManager.WaitFor( Delay( DelayTime + 1 ) ); // need extra delay after last paragraph has stopped
                    break;
                case 2:
                    // Page curls come back only after the delay, so the reader cannot turn the
                    // page while a paragraph may still be ending.
                    _book.EnablePageCurls();
                    break;
                case 3:
                    // dummy state, wait until StartTimeOut() is processed.
                    StateManager.GoToState( 11 );
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //Dummy state to wait for page turn audio to stop elegantly
        [State( 11 )]
        public void State11()
        {
            
            switch ( StateManager.Interaction )
            {
                case 0:
                    // Flashes the enabled corners once, then idles through two empty steps. After
                    // that, default keeps repeating, so the activity stays here.
                    _book.StartFlashingEnabledCorners();
                    break;
                case 1:
                    break;
                case 2:
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        //Dummy state to force repeat StartTimeOut() after the page turn audio has finished
        [State( 12 )]
        public void State12()
        {
            switch ( StateManager.Interaction )
            {
                case 0:
                    // Restarts the timeout, then keeps polling for the page-turn prompt like
                    // State5's default, but without enabling page curls.
                    StartTimeOut();
                    break;
                default:
                    if ( _isOkToPlayPageTurnAudio && !_pageTurnAudioPlayed && !_book.IsOnFirstPage )
                    {
                        _pageTurnAudioPlayed = true;
                        AudioManager.PlayInstruction( new AudioSequence( _instruct6, _instruct11 ) );
                    }

                    StateManager.RepeatInteraction();
                    break;
            }
        }

        #region Download/Init

        void State1_DownloadMedia()
        {
            // Everything the book needs is loaded here, before State1_InitializeMedia builds it.
            // That includes instruct3, instruct6 and instruct11, which StartTimeOut and the
            // flashing handlers refer to.
            _bookGraphics = new ReadablePassageGraphics
                {
                    FirstPageBkgd = InitializeGraphic( "endpage" ),
                    TwoPageBkgd = InitializeGraphic( "book" ),
                    LeftCornerCurl = InitializeGraphic( "pagecurl_left" ),
                    LeftCornerHighlight = InitializeGraphic( "pagecurl_left_hi" ),
                    RightCornerCurl = InitializeGraphic( "pagecurl_right" ),
                    RightCornerHighlight = InitializeGraphic( "pagecurl_right_hi" )
                };
            _glossaryBoxGraphics = new GlossaryBoxPassageGraphics
                {
                    Glossary = InitializeGraphic( "glossary" ),
                    CloseGlossary = InitializeGraphic( "close_glossary" ),
                    CloseGlossaryHighlight = InitializeGraphic( "close_glossary_hi" )
                };
            _data = _dynamicDataProvider.GetPassageData( DataSet );
            // instruct1 is loaded as AudioType.Music, like ClickLetsGo.
            _instruct1 = InitializeAudio( "instruct1", AudioType.Music );
            _instruct3 = InitializeAudio( "instruct3" );
            _instruct6 = InitializeAudio( "instruct6" );
            _instruct11 = InitializeAudio( "instruct11" );
        }

        void State1_InitializeMedia()
        {
            // The book gets the first-page prompt and the page-turn sequence as its own audio.
            _book = new ReadablePassageBook( this, _bookGraphics, _glossaryBoxGraphics, _data, new AudioSequence( _instruct3 ), new AudioSequence( _instruct6, _instruct11 ) );
        }

        void State1_InitializeBook()
        {
            _book.Initialize();
        }

        void State2_DownloadMedia()
        {
            _instruct29 = InitializeAudio( "instruct29" );
        }

        void State2_InitializeMedia()
        {
        }

        void State3_DownloadMedia()
        {
            // State3 plays the same instruct29 as State2, so it reuses State2's loader.
            State2_DownloadMedia();
        }

        void State3_InitializeMedia()
        {
        }

        void State4_DownloadMedia()
        {
            _instruct30 = InitializeAudio( "instruct30" );
        }

        void State4_InitializeMedia()
        {
        }

        void State5_DownloadMedia()
        {
            _instruct28 = InitializeAudio( "instruct28" );
            _instruct4 = InitializeAudio( "instruct4" );
            _instruct10 = InitializeAudio( "instruct10" );
            _instruct5 = InitializeAudio( "instruct5" );
        }

        void State8_DownloadMedia()
        {
            _instruct8 = InitializeAudio( "instruct8" );
            // Loading glossary word media goes through _book, so it depends on State1 having built
            // the book.
            _book.Glossary.DownloadGlossaryWordMedia();
        }

        void State9_DownloadMedia()
        {
            _instruct9 = InitializeAudio( "instruct9" );
            _clickLetsGo = InitializeAudio( "ClickLetsGo", AudioType.Music );

        }
        #endregion

        #region ClassFunctions


        protected override void Dispose( bool disposing )
        {
            // The timer handler may already have disposed and cleared this timer, hence the null
            // check.
            if ( _pageTurnAudioFlagTimer != null )
            {
                _pageTurnAudioFlagTimer.Dispose();
                _pageTurnAudioFlagTimer = null;
            }

            base.Dispose( disposing );
        }

        private void PageTurnAudioTimerEvent( object sender, EventArgs e )
        {
            // One-shot: on its first tick the handler allows the prompt, unsubscribes itself and
            // disposes the timer. The polling in State5 and State12 then sees the flag.
            _isOkToPlayPageTurnAudio = true;
            _pageTurnAudioFlagTimer.ActivityTimerEventHandler -= PageTurnAudioTimerEvent;
            _pageTurnAudioFlagTimer.Dispose();
            _pageTurnAudioFlagTimer = null;
        }

        public void StartTimeOut()
        {
            // The interval and the recorded last instruction depend on the view. An open glossary
            // gets 15 s with instruct8, the first page gets 60 s with instruct3, and later pages
            // get 3 minutes with the page-turn sequence.
            if ( _book.Glossary.IsOpen )
            {
                //Record that the last instruction was in glossary even if instruct has finished playing
                AudioManager.SetLastInstruction( _instruct8 );
                TimeOutManager.Start( 15000 );
            }
            else
            {
                if ( _book.IsOnFirstPage )
                {
                    //Record that the last instruction was in first page even if the instruct has finished playing
                    AudioManager.SetLastInstruction( _instruct3 );
                    TimeOutManager.Start( ONE_MINUTE );
                }
                else
                {
                    //Record that the last instruction was in next page audio even if the instruct has finished playing
                    AudioManager.SetLastInstruction( new AudioSequence( _instruct6, _instruct11 ) );
                    TimeOutManager.Start( THREE_MINUTES );
                }
            }
            // Shows the nav bar each time the timeout starts, whatever the view.
            NavBar.LegacyShow( true, false );
        }

        //Override the timeout function
        public override void TimedOut( int timedOutTimes )
        {
            //If the glossary is shown, only timeout twice
            //If on the first page of the book, only timeout twice
            if ( _book.Glossary.IsOpen || _book.IsOnFirstPage )
            {
                base.TimedOut( timedOutTimes );
            }
            else
            {
                // Past the first page with the glossary closed, a count below 2 changes the
                // interval to 2 minutes and moves to State11. Once the count reaches 2, the base
                // handler gets 3 whatever the real count is.
                if ( timedOutTimes < 2 )
                {
                    TimeOutManager.ChangeInterval( TWO_MINUTES );
                    StateManager.GoToState( 11 );
                }
                else
                {
                    base.TimedOut( 3 );
                }
            }
        }

        public override void TimedIn()
        {
            // States 1 to 4 and State8 use the base handling. Any other state just resets the
            // interval to 3 minutes.
            if ( StateManager.State < 5 || StateManager.State == 8 )
            {
                base.TimedIn();
            }
            else
            {
                TimeOutManager.ChangeInterval( THREE_MINUTES );
            }
        }

        public override void AudioManager_AudioStarted( object sender, AudioEventArgs e )
        {
            // Corner flashing follows audio names by exact string match: instruct3 and instruct6
            // flash the right corner, instruct11 the left corner, and instruct8 the glossary close
            // button.
            if ( e.AudioRecord.Name == "instruct3" )
            {
                _book.StartFlashingRightCorner();
            }
            if ( e.AudioRecord.Name == "instruct8" )
            {
                _book.Glossary.StartFlashingClose();
            }
            if ( e.AudioRecord.Name == "instruct6" )
            {
                _book.StartFlashingRightCorner();
            }
            if ( e.AudioRecord.Name == "instruct11" )
            {
                _book.StartFlashingLeftCorner();
            }
        }

        public override void AudioManager_AudioStopped( object sender, AudioEventArgs e )
        {
            // Mirrors AudioManager_AudioStarted, so each flash ends when its audio stops.
            if ( e.AudioRecord.Name == "instruct3" )
            {
                _book.StopFlashingRightCorner();
            }
            if ( e.AudioRecord.Name == "instruct8" )
            {
                _book.Glossary.StopFlashingClose();
            }
            if ( e.AudioRecord.Name == "instruct6" )
            {
                _book.StopFlashingRightCorner();
            }
            if ( e.AudioRecord.Name == "instruct11" )
            {
                _book.StopFlashingLeftCorner();
            }
        }
        #endregion
    }
}
