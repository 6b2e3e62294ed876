/*
 * Builds a reading-comprehension question: the passage text is split into per-passage lists of
 * text and image sprites, each passage is shown in its own vertical scroll pane, and selection
 * marks are placed beside the answer options. Initialize creates the media and returns the
 * download waits. SetUp styles the text, builds the scroll panes, extends the intro and question
 * audio sequences and subscribes the handlers. PlayQuestionPart swaps the passage view for the
 * question view and lays out the options. Audio events drive the highlighting and the check-button
 * flashing, and Dispose removes the handlers under the same conditions SetUp used to add them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel.Framework;
using QuaviTix;
using ValneRex.Components;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;
using ValneRex.Enum;
using ValneRex.WireEntities;

namespace SelvoVel.PreAndPlacementTest
{
    class PassageComprehensionPlayer : BookQuestionPlayer
    {
        /// <summary>
        /// Unselected marks, one per option in option order; each stores its option index under
        /// KEY_OPTION so press handlers can map a mark back to Options[i].
        /// </summary>
        protected List<IGraphic> _radioButtons;
        /// <summary>
        /// Keyed 0..n-1 by passage order from CreateThePassages; each list holds that passage's
        /// text and graphic sprites in the order they appear in the source text.
        /// </summary>
        protected Dictionary<int, List<ISprite>> ThePassages;
        /// <summary>
        /// One pane per passage, at the same index as ThePassages; SetUpScrollPanes leaves only
        /// index 0 visible.
        /// </summary>
        protected List<IVerticalScrollPane> ScrollPanes;
        protected readonly IVerticalScrollPaneFactory _paneFactory;
        protected IAudio ClickHereAudio;
        protected IAudio ClickHereToSubmit;

        /// <summary>
        /// An option's read-aloud audio is fetched from its Vars under this key; the read-aloud
        /// wiring casts it to IAudio for every option, so it must be present whenever question
        /// audio exists.
        /// </summary>
        const string KEY_AUDIO = "PressAudio";
        const string KEY_OPTION = "Button_Option";

        IAudio _clickHereToSeeMore;
        IGraphic _questionBkgd, _passageOverlay, _questionOverlay;
        IGraphic _sliderBarA, _graphicOrganizer, _sliderBarB;
        IButtonSprite _upArrowA, _downArrowA, _sliderButtonA, _upArrowB, _downArrowB, _sliderButtonB;
        /// <summary>
        /// Selected-state marks, index-aligned with _radioButtons; PlaceRadioButtons makes each one
        /// the child and HighlightSprite of its mark.
        /// </summary>
        List<IGraphic> _radioHis;
        /// <summary>
        /// _havePressedAnswer turns true on the first answer press, so the submit prompt plays at
        /// most once; _questionIsRead is true when question audio exists and switches on all
        /// read-aloud wiring.
        /// </summary>
        bool _havePressedAnswer, _questionIsRead;

        public PassageComprehensionPlayer(QuestionPlayerDependencies dependencies, IVerticalScrollPaneFactory scrollPaneFactory) : base(dependencies)
        {
            UnitTestPassageComp = true;
            _paneFactory = scrollPaneFactory;

            // Attached audio starts off on a first-time question and is turned back on by the
            // first answer press in OnOptionPressed or RadioButtonPressed.
            if (IsFirstTime)
            {
                PlayTheAttachedAudio = false;
            }
        }

        /// <summary>
        /// Every download started here adds a wait event to the returned array. ThePassages must be
        /// built before DownloadThePaneGraphics, because the passage count decides whether the
        /// second set of scroll controls is created.
        /// </summary>
        public override WaitEvent[] Initialize()
        {
            List<WaitEvent> events = new List<WaitEvent>(base.Initialize());

            if (QuestionAudios.Count > 0)
            {
                _questionIsRead = true;
            }

            _radioButtons = new List<IGraphic>();
            _radioHis = new List<IGraphic>();

            // Each option gets an unselected and a selected mark; which asset pair is used depends
            // only on AllowsMultipleCorrects.
            for (int i = 0; i < Data.TestQuestionTestOptions.Count; i++)
            {
                IGraphic radioButton = null, highlightedRadioButton = null;
                radioButton = Factory.GraphicFactory.Create(MediaSet, AllowsMultipleCorrects == false ? "LT_emptyMark" : "PPT_emptybox");
                highlightedRadioButton = Factory.GraphicFactory.Create(MediaSet, AllowsMultipleCorrects == false ? "LT_selectedMark" : "PPT_selectedbox");
                // Storing the index lets RadioButtonPressed and OnOptionPressed find the matching
                // option without searching.
                radioButton.Vars[KEY_OPTION] = i;

                _radioButtons.Add(radioButton);
                _radioHis.Add(highlightedRadioButton);

                QuestionDisposables.Add(radioButton);
                events.Add(radioButton.Download());

                QuestionDisposables.Add(highlightedRadioButton);
                events.Add(highlightedRadioButton.Download());
            }

            _clickHereToSeeMore = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickseemore_audio", GetAudioTypeByAudioName("PPT_instruction_clickseemore_audio"));
            ClickHereAudio = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clickhere_audio",
                GetAudioTypeByAudioName("PPT_instruction_clickhere_audio"));

            // The submit prompt is created only before any question has been answered, so
            // ClickHereToSubmit stays null afterwards; every later use checks it for null.
            if (TestResults.AnsweredQuestionIds.Count == 0)
            {
                ClickHereToSubmit = Factory.AudioFactory.Create(MediaSet, "PPT_instruction_clicksubmit_audio",
                    GetAudioTypeByAudioName("PPT_instruction_clicksubmit_audio"));
                events.Add(ClickHereToSubmit.Download());
            }

            _passageOverlay = Factory.GraphicFactory.Create(MediaSet, "PPT_single_overlay");
            _questionOverlay = Factory.GraphicFactory.Create(MediaSet, "PPT_double_overlay");

            // Must come before DownloadThePaneGraphics and the downloads below, which read
            // ThePassages.Count and its sprites.
            ThePassages = CreateThePassages();

            DownloadThePaneGraphics();

            _questionBkgd = Factory.GraphicFactory.Create(MediaSet, "PPT_passage_background");

            // Only the first graphic name in the media items is used, and it is created with
            // _questionBkgd passed to the factory.
            if (Data.MediaItems.GetGraphicNames().Count != 0)
            {
                _graphicOrganizer = Factory.GraphicFactory.Create(MediaSet, Data.MediaItems.GetGraphicNames().ToList().First(), _questionBkgd);
                QuestionDisposables.Add(_graphicOrganizer);

                events.Add(_graphicOrganizer.Download());
            }

            // Every passage sprite is disposed with the question, but only the graphic sprites
            // have downloads to wait for.
            foreach (ISprite sprite in ThePassages.Values.SelectMany(list => list))
            {
                QuestionDisposables.Add(sprite);
                var graphic = sprite as IGraphic;
                if (graphic != null)
                    events.Add(graphic.Download());
            }

            QuestionDisposables.Add(_passageOverlay);
            QuestionDisposables.Add(_questionOverlay);
            QuestionDisposables.Add(_questionBkgd);

            events.Add(_clickHereToSeeMore.Download());
            events.Add(ClickHereAudio.Download());
            // The A controls always exist; the B controls are downloaded only when there is more
            // than one passage, matching the condition under which DownloadThePaneGraphics created
            // them.
            events.Add(_upArrowA.Download());
            events.Add(_downArrowA.Download());
            events.Add(_sliderBarA.Download());
            events.Add(_sliderButtonA.Download());

            if (ThePassages.Count > 1)
            {
                events.Add(_upArrowB.Download());
                events.Add(_downArrowB.Download());
                events.Add(_sliderBarB.Download());
                events.Add(_sliderButtonB.Download());
            }

            events.Add(_questionOverlay.Download());
            events.Add(_passageOverlay.Download());
            events.Add(_questionBkgd.Download());
            return events.ToArray();
        }

        public override void SetUp()
        {
            base.SetUp();

            // Passage text uses the same font and highlight color as the question and answers, so
            // the highlight during the first intro audio matches the rest.
            foreach (IText passageText in ThePassages.Values.SelectMany(list => list).OfType<IText>())
            {
                passageText.FontFamily = FontFamily.TheSansBlack;
                passageText.SetHighlightColor(255, 140, 0);
            }

            // Must run before the check below, which reads ScrollPanes[0] and so requires at least
            // one passage.
            SetUpScrollPanes();

            // When the first passage overflows its pane, the see-more prompt is inserted at index
            // 1, so it plays right after the first intro audio; this needs at least one intro
            // audio to be present already.
            if (ScrollPanes[0].IsScrollbarVisible)
            {
                IntroAudioSequence.Audios.Insert(1, _clickHereToSeeMore);

                _clickHereToSeeMore.Started += ClickHereToSeeMoreStarted;
                _clickHereToSeeMore.Stopped += ClickHereToSeeMoreStopped;
            }
            QuestionText.FontFamily = FontFamily.TheSansBlack;
            foreach (IText answer in Options.Cast<IText>())
            {
                answer.FontFamily = FontFamily.TheSansBlack;
                answer.SetHighlightColor(new Color(255, 140, 0));
            }
            // Without question audio the sequence is just the answer prompt. With it, the sequence
            // is the question audio, then each option's audio in option order, then the prompt
            // only on a first-time question: for example, four options on a first time give six
            // audios.
            if (!_questionIsRead)
            {
                QuestionAudioSequence.Audios.Add(ClickRightAnswer);
            }
            else
            {
                QuestionAudioSequence.Audios.Add(QuestionAudios[0]);

                AddReadAudiosToQuestionAudioSequence();

                if (IsFirstTime)
                {
                    QuestionAudioSequence.Audios.Add(ClickRightAnswer);
                }
            }

            if (_graphicOrganizer != null)
            {
                _graphicOrganizer.Location = new Point();
            }

            // If the intro has a single audio, both handler pairs attach to that same audio.
            IntroAudioSequence.Audios.Last().Started += MoveOnAudioStarted;
            IntroAudioSequence.Audios.Last().Stopped += MoveOnAudioStopped;

            IntroAudioSequence.Audios[0].Started += OnFirstAudioStarted;
            IntroAudioSequence.Audios[0].Stopped += OnFirstAudioStopped;

            // Marks are placed each time the question sequence starts, as long as SetUpAnswers is
            // true.
            QuestionAudioSequence.Started += QuestionAudioSequenceStarted;

            ClickHereAudio.Started += ClickHereAudioStarted;
            ClickHereAudio.Stopped += ClickHereAudioStopped;

            // The question text becomes pressable to replay its audio only when it has audio; the
            // option handlers highlight each option while its own audio plays.
            if (_questionIsRead)
            {
                QuestionText.Enable();
                QuestionText.Pressed += QuestionSpeakerPressed;

                QuestionAudios[0].Started += OnStarted;
                QuestionAudios[0].Stopped += OnStopped;

                foreach (var option in Options)
                {
                    var audio = (IAudio)option.Vars[KEY_AUDIO];
                    audio.Started += MyAudioStarted;
                    audio.Stopped += MyAudioStopped;
                }
            }
            // The submit prompt flashes the check button in the same way as ClickHereAudio.
            if (ClickHereToSubmit != null)
            {
                ClickHereToSubmit.Started += ClickHereAudioStarted;
                ClickHereToSubmit.Stopped += ClickHereAudioStopped;
            }

            _questionOverlay.Location = new Point(0, 0);
            _questionBkgd.Location = new Point(402, 20);
        }

        /// <summary>
        /// Each removal mirrors a subscription in SetUp or PlaceRadioButtons and checks the same
        /// condition (scrollbar visibility, _questionIsRead, a non-null ClickHereToSubmit), so
        /// every handler that was added is taken off before base disposal.
        /// </summary>
        public override void Dispose()
        {
            IntroAudioSequence.Audios.Last().Started -= MoveOnAudioStarted;
            IntroAudioSequence.Audios.Last().Stopped -= MoveOnAudioStopped;

            IntroAudioSequence.Audios[0].Started -= OnFirstAudioStarted;
            IntroAudioSequence.Audios[0].Stopped -= OnFirstAudioStopped;

            ClickHereAudio.Started -= ClickHereAudioStarted;
            ClickHereAudio.Stopped -= ClickHereAudioStopped;

            if (ScrollPanes[0].IsScrollbarVisible)
            {
                _clickHereToSeeMore.Started -= ClickHereToSeeMoreStarted;
                _clickHereToSeeMore.Stopped -= ClickHereToSeeMoreStopped;
            }

            QuestionAudioSequence.Started -= QuestionAudioSequenceStarted;

            if (_questionIsRead)
            {
                QuestionText.Pressed -= QuestionSpeakerPressed;

                QuestionAudios[0].Started -= OnStarted;
                QuestionAudios[0].Stopped -= OnStopped;

                foreach (var audio in Options.Select(option => (IAudio)option.Vars[KEY_AUDIO]))
                {
                    audio.Started -= MyAudioStarted;
                    audio.Stopped -= MyAudioStopped;
                }
            }
            if (ClickHereToSubmit != null)
            {
                ClickHereToSubmit.Started -= ClickHereAudioStarted;
                ClickHereToSubmit.Stopped -= ClickHereAudioStopped;
            }

            foreach (var option in Options)
            {
                option.Pressed -= OnOptionPressed;
            }
            base.Dispose();
        }

        /// <summary>
        /// The question overlay takes the passage overlay's z-index and replaces it on screen,
        /// switching from the passage view to the question view.
        /// </summary>
        public override void PlayQuestionPart()
        {
            _questionOverlay.ZIndex = _passageOverlay.ZIndex;
            _passageOverlay.Visible = false;
            _questionBkgd.Visible = true;
            _questionOverlay.Visible = true;

            // The organizer is centred across the background and placed 40 below the question
            // text; for example, a background width of 500 and an organizer width of 200 give X =
            // 250 - 100 = 150. The options are then spread between 30 and 300 below the
            // organizer's bottom edge, keeping their current X.
            if (_graphicOrganizer != null)
            {
                _graphicOrganizer.Location = new Point((_questionBkgd.Width / 2 - _graphicOrganizer.Width / 2),
                    QuestionText.Location.Y + 40);

                Options.EvenlyDistribute(
                    new Point(Options[0].Location.X, _graphicOrganizer.Location.Y + _graphicOrganizer.Height + 30),
                    new Point(Options[0].Location.X, _graphicOrganizer.Y + _graphicOrganizer.Height + 300));
            }

            // Keeps the check button above the passage overlay.
            CheckButton.ZIndex = _passageOverlay.ZIndex + 1;
            // After an earlier answer, the marks are placed here. Otherwise
            // QuestionAudioSequenceStarted places them, and PlaceRadioButtons tolerates being
            // called twice.
            if (SetUpAnswers && (TestResults.AnsweredQuestionIds.Count > 0))
            {
                PlaceRadioButtons();
            }

            base.PlayQuestionPart();
        }

        /// <summary>
        /// Clears the highlight that OnFirstAudioStarted put on visible passage text.
        /// </summary>
        void OnFirstAudioStopped(object sender, AudioEventArgs audioEventArgs)
        {
            foreach (IHighlightable passageText in ThePassages.Values.SelectMany(list => list).OfType<IText>().Where(myItem => myItem.Visible))
            {
                passageText.Unhighlight();
            }
        }

        /// <summary>
        /// Visible passage text is highlighted while the first intro audio plays; hidden panes'
        /// text is skipped.
        /// </summary>
        void OnFirstAudioStarted(object sender, AudioEventArgs audioEventArgs)
        {
            foreach (IHighlightable passageText in ThePassages.Values.SelectMany(list => list).OfType<IText>().Where(myItem => myItem.Visible))
            {
                passageText.Highlight();
            }
        }

        void ClickHereAudioStopped(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.StopFlashing();
        }

        void ClickHereAudioStarted(object sender, AudioEventArgs audioEventArgs)
        {
            CheckButton.StartFlashing();
        }

        void QuestionAudioSequenceStarted(object sender, AudioSequenceEventArgs audioSequenceEventArgs)
        {
            if (SetUpAnswers)
            {
                PlaceRadioButtons();
            }
        }

        /// <summary>
        /// The option's highlight is cleared only while user input is disabled, that is, during the
        /// read-aloud; once input is enabled the highlight is left alone. The option is found by
        /// matching its stored audio against the one that stopped.
        /// </summary>
        void MyAudioStopped(object sender, AudioEventArgs e)
        {
            if (!UserInput.IsEnabled)
            {
                IHighlightable answerToUnHighlight =
                    (IHighlightable)
                        Options.FirstOrDefault(option => option.Vars[KEY_AUDIO] == e.Audio);
                answerToUnHighlight.Unhighlight();
            }
        }

        /// <summary>
        /// Finds the option whose stored audio is the one starting and highlights it, so each
        /// option lights up while it is read.
        /// </summary>
        void MyAudioStarted(object sender, AudioEventArgs e)
        {
            IHighlightable answerToHighlight =
                (IHighlightable)
                    Options.FirstOrDefault(option => option.Vars[KEY_AUDIO] == e.Audio);
            answerToHighlight.Highlight();
        }

        void OnStopped(object sender, AudioEventArgs e)
        {
            QuestionText.Unhighlight();
        }

        void OnStarted(object sender, AudioEventArgs audioEventArgs)
        {
            QuestionText.Highlight();
        }

        /// <summary>
        /// In single-answer mode, pressing an option highlights only its mark and clears the
        /// others. The first press before any question has been answered plays the option's audio
        /// (if it has one) followed by the submit prompt, and turns attached audio on. Every press
        /// sets the repeat instruction to ClickHereAudio.
        /// </summary>
        void OnOptionPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
        {
            var thePressed = (ISprite)sender;

            if (!AllowsMultipleCorrects)
            {
                foreach (var radioButton in _radioButtons)
                {
                    if (Options[(int)radioButton.Vars[KEY_OPTION]] == thePressed)
                    {
                        radioButton.Highlight();
                    }
                    else
                    {
                        radioButton.Unhighlight();
                    }
                }
            }

            if (ClickHereToSubmit != null && _havePressedAnswer == false)
            {
                if (thePressed.Vars.ContainsKey(KEY_AUDIO))
                {
                    AudioManager.Play(new AudioSequence((IAudio)thePressed.Vars[KEY_AUDIO], ClickHereToSubmit));
                }
                else
                {
                    AudioManager.Play(ClickHereToSubmit);
                }

                AudioManager.SetLastInstruction(ClickHereAudio);
                _havePressedAnswer = true;
                PlayTheAttachedAudio = true;
            }
            else
            {
                AudioManager.SetLastInstruction(ClickHereAudio);
            }
        }

        /// <summary>
        /// Pressing a mark sends the same selection to the option it belongs to, so pressing a mark
        /// and pressing the option give the same result.
        /// </summary>
        void RadioButtonPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
        {
            var upperSender = (IGraphic)sender;
            IHighlightable correspondingAnswer;
            // unselect all selections for non-multiple corrects
            if (!AllowsMultipleCorrects)
            {
                // After the base selection logic runs, every mark is synced to its option's
                // highlight state, so exactly the highlighted options show a selected mark.
                SingleSelectionAnswerPressed(Options[(int)upperSender.Vars[KEY_OPTION]], new Interface.Manager.PressEventArgs());

                foreach (var radioButton in _radioButtons)
                {
                    correspondingAnswer = (IHighlightable)Options[(int)radioButton.Vars[KEY_OPTION]];
                    if (correspondingAnswer.IsHighlighted)
                    {
                        radioButton.Highlight();
                    }
                    else
                    {
                        radioButton.Unhighlight();
                    }
                }

                // Same first-press behaviour as OnOptionPressed: the option's audio and then the
                // submit prompt, played once per test start.
                if (ClickHereToSubmit != null && _havePressedAnswer == false)
                {
                    ISprite correctOption = Options[(int)upperSender.Vars[KEY_OPTION]];
                    if (correctOption.Vars.ContainsKey(KEY_AUDIO))
                    {
                        AudioManager.Play(new AudioSequence((IAudio)correctOption.Vars[KEY_AUDIO], ClickHereToSubmit));
                    }
                    else
                    {
                        AudioManager.Play(ClickHereToSubmit);
                    }

                    AudioManager.SetLastInstruction(ClickHereAudio);
                    _havePressedAnswer = true;
                    PlayTheAttachedAudio = true;
                }
                else
                {
                    AudioManager.SetLastInstruction(ClickHereAudio);
                }
            }
            else
            {
                // In multiple-answer mode the mark toggles on its own state, separately from the
                // base selection call.
                MultipleSelectionAnswerPressed(Options[(int)upperSender.Vars[KEY_OPTION]], new Interface.Manager.PressEventArgs());

                if (upperSender.IsHighlighted)
                {
                    upperSender.Unhighlight();
                    // When the last selection is removed, the repeat instruction goes back to the
                    // first question audio. For example, with two options selected, removing one
                    // keeps ClickHereAudio, and removing the second reverts it.
                    if (!Options.Where(opt => opt is IHighlightable && (opt as IHighlightable).IsHighlighted).ToArray().Any())
                    {
                        AudioManager.SetLastInstruction(QuestionAudioSequence.Audios[0]);
                    }
                }
                else
                {
                    AudioManager.SetLastInstruction(ClickHereAudio);
                    upperSender.Highlight();
                }
            }
        }

        void QuestionSpeakerPressed(object sender, Interface.Manager.PressEventArgs pressEventArgs)
        {
            AudioManager.Play(QuestionAudios[0]);
        }

        /// <summary>
        /// Clears the slider-button highlight set by ClickHereToSeeMoreStarted on the visible
        /// panes.
        /// </summary>
        void ClickHereToSeeMoreStopped(object sender, AudioEventArgs audioEventArgs)
        {
            foreach (IHighlightable scrollPane in ScrollPanes.Where(scrollPane => scrollPane.Visible).Select(scrollPane => (IHighlightable)scrollPane.SliderButton))
            {
                scrollPane.Unhighlight();
            }
        }

        /// <summary>
        /// While the see-more prompt plays, the slider buttons of the visible panes are highlighted
        /// to point out the scroll control.
        /// </summary>
        void ClickHereToSeeMoreStarted(object sender, AudioEventArgs audioEventArgs)
        {
            foreach (IHighlightable scrollPane in ScrollPanes.Where(scrollPane => scrollPane.Visible).Select(scrollPane => (IHighlightable)scrollPane.SliderButton))
            {
                scrollPane.Highlight();
            }
        }

        /// <summary>
        /// Appends the options' audios in option order; each option must have an audio under
        /// KEY_AUDIO or the cast fails.
        /// </summary>
        void AddReadAudiosToQuestionAudioSequence()
        {
            foreach (var option in Options)
            {
                QuestionAudioSequence.Audios.Add((IAudio)option.Vars[KEY_AUDIO]);
            }
        }

        /// <summary>
        /// Each mark is sized 27x27 and placed 33 to the left of its option at the same Y; an
        /// option at (100, 200) gets its mark at (67, 200). The selected mark sits at (0, 0) inside
        /// it as its HighlightSprite, so highlighting the mark shows the selected state.
        /// </summary>
        void PlaceRadioButtons()
        {
            for (var index = 0; index < _radioButtons.Count; index++)
            {
                _radioHis[index].ChangeParentTo(_radioButtons[index]);
                _radioButtons[index].Resize(27, 27);
                _radioButtons[index].ZIndex = 3;
                _radioButtons[index].Location = new Point(Options[index].Location.X - 33, Options[index].Location.Y);
                _radioHis[index].Location = new Point();
                _radioButtons[index].HighlightSprite = _radioHis[index];
                // Handlers are removed before being added, so repeated calls leave exactly one
                // copy of each for Dispose to remove.
                Options[index].Pressed -= OnOptionPressed;
                Options[index].Pressed += OnOptionPressed;
                _radioButtons[index].Pressed -= RadioButtonPressed;
                _radioButtons[index].Pressed += RadioButtonPressed;
                _radioButtons[index].Enable();
            }
        }

        /// <summary>
        /// The pane size is the frame size minus a fixed fraction: a width of 376 gives 376 - 40 =
        /// 336, and a height of 399 gives 399 - 50 = 349. Pane 0 uses the A controls, and every
        /// later pane shares the single B set.
        /// </summary>
        public virtual void SetUpScrollPanes()
        {
            ScrollPanes = new List<IVerticalScrollPane>();

            for (int i = 0; i < ThePassages.Count; i++)
            {
                if (i == 0)
                {
                    ScrollPanes.Add(_paneFactory.Create(PassageTextFrame.Width - (PassageTextFrame.Width / 9.4), PassageTextFrame.Height - (PassageTextFrame.Height / 7.98), _upArrowA, _downArrowA, _sliderButtonA, _sliderBarA, false));
                }
                else
                {
                    ScrollPanes.Add(_paneFactory.Create(PassageTextFrame.Width - (PassageTextFrame.Width / 9.4), PassageTextFrame.Height - (PassageTextFrame.Height / 7.98), _upArrowB, _downArrowB, _sliderButtonB, _sliderBarB, false));
                }
            }

            for (int i = 0; i < ScrollPanes.Count; i++)
            {
                // All panes share one location at the frame's offset; only visibility tells them
                // apart.
                ScrollPanes[i].Location = new Point(PassageTextFrame.Location.X + 10, PassageTextFrame.Location.Y + 35);

                AddItemsToScrollPane(i);

                // Transparent pane background and mask let the overlay and background graphics
                // show through.
                ScrollPanes[i].PaneBackgroundColor = new Color(0, 0, 0, 0);
                ScrollPanes[i].MaskColor = new Color(0, 0, 0, 0);
                ScrollPanes[i].ZIndex += 5;

                // Scroll controls are moved to fixed X positions, keeping the Y that the factory
                // gave the down and slider buttons, and raised one z-step above the pane.
                ScrollPanes[i].UpButton.Location = new Point(335, 0);
                ScrollPanes[i].DownButton.Location = new Point(335, ScrollPanes[i].DownButton.Y);
                ScrollPanes[i].SliderButton.Location = new Point(338, ScrollPanes[i].SliderButton.Y);
                QuestionDisposables.Add(ScrollPanes[i]);
                ScrollPanes[i].UpButton.ZIndex += 1;
                ScrollPanes[i].DownButton.ZIndex += 1;
                ScrollPanes[i].SliderButton.ZIndex += 1;
                // Only the first passage starts visible.
                if (i > 0)
                {
                    ScrollPanes[i].Visible = false;
                }
            }

            _sliderBarA.Location = new Point(349, -15);
            // _upArrowB serves as the test for the B set, since all four B controls are created
            // together.
            if (_upArrowB != null)
            {
                _sliderBarB.Location = new Point(349, -15);
            }

            _passageOverlay.Location = new Point(0, 0);
            _passageOverlay.ZIndex += 10;

            // For a question that is not a new passage, the question view is shown straight away
            // instead of the passage overlay.
            if (IsNewPassage == false)
            {
                _passageOverlay.Visible = false;
                _questionOverlay.Visible = true;
                _questionBkgd.Visible = true;
            }
        }

        /// <summary>
        /// Creates the scroll controls and registers them for disposal; their downloads are started
        /// in Initialize.
        /// </summary>
        void DownloadThePaneGraphics()
        {
            _upArrowA = Factory.ButtonFactory.Create(MediaSet, "PPT_slider_arrow_button", null, "PPT_slider_arrow_button_hi");
            _downArrowA = Factory.ButtonFactory.Create(MediaSet, "PPT_slider_arrow_button_down", null, "PPT_slider_arrow_button_down_hi");

            _sliderBarA = Factory.GraphicFactory.Create(MediaSet, "PPT_slider_bar");
            _sliderButtonA = Factory.ButtonFactory.Create(MediaSet, "PPT_slider_button", null, "PPT_slider_button_hi");

            QuestionDisposables.Add(_upArrowA);
            QuestionDisposables.Add(_downArrowA);
            QuestionDisposables.Add(_sliderBarA);
            QuestionDisposables.Add(_sliderButtonA);

            if (ThePassages.Count > 1)
            {
                _upArrowB = Factory.ButtonFactory.Create(MediaSet, "PPT_slider_arrow_button", null, "PPT_slider_arrow_button_hi");
                _downArrowB = Factory.ButtonFactory.Create(MediaSet, "PPT_slider_arrow_button_down", null, "PPT_slider_arrow_button_down_hi");

                _sliderBarB = Factory.GraphicFactory.Create(MediaSet, "PPT_slider_bar");
                _sliderButtonB = Factory.ButtonFactory.Create(MediaSet, "PPT_slider_button", null, "PPT_slider_button_hi");

                QuestionDisposables.Add(_upArrowB);
                QuestionDisposables.Add(_downArrowB);
                QuestionDisposables.Add(_sliderBarB);
                QuestionDisposables.Add(_sliderButtonB);
            }
        }

        /// <summary>
        /// The text is split on "|" into passages and each passage on "[INLINE]" into pieces, with
        /// empty pieces dropped. A piece containing "PPT" becomes a graphic named by the trimmed
        /// piece, and any other piece becomes text. For example,
        /// "Intro[INLINE]PPT_a[INLINE]More|Next" gives 0: [text, graphic, text] and 1: [text].
        /// </summary>
        Dictionary<int, List<ISprite>> CreateThePassages()
        {
            var passages = Data.TestPassage.Text.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var passageSpritesDictionary = new Dictionary<int, List<ISprite>>();

            List<List<string>> pieces = passages.Select(passagePiece => passagePiece.Split(new[] { "[INLINE]" }, StringSplitOptions.RemoveEmptyEntries).ToList()).ToList();

            for (int i = 0; i < passages.Count; i++)
            {
                var nextPassageSprites = new List<ISprite>();
                foreach (var passagePiece in pieces[i])
                {
                    if (passagePiece.Contains("PPT"))
                    {
                        nextPassageSprites.Add(Factory.GraphicFactory.Create(MediaSet, passagePiece.Trim()));
                    }
                    else
                    {
                        nextPassageSprites.Add(Factory.TextFactory.Create(passagePiece.Trim()));
                    }
                }
                passageSpritesDictionary.Add(i, nextPassageSprites);
            }

            return passageSpritesDictionary;
        }

        /// <summary>
        /// A piece that follows a graphic must be text: its font is reduced by 4 and it is added
        /// with 0 instead of 30 as the last argument. The scroll step is 1.25 times the largest
        /// text font size, truncated; a largest size of 24 gives 30. Max needs at least one text
        /// piece per passage.
        /// </summary>
        void AddItemsToScrollPane(int theIndex)
        {
            var passageToCreate = ThePassages[theIndex];
            for (int i = 0; i < passageToCreate.Count; i++)
            {
                if (i > 0 && passageToCreate[i - 1] as IGraphic != null)
                {
                    var text = (IText)passageToCreate[i];
                    text.FontSize -= 4;
                    ScrollPanes[theIndex].AddItem(passageToCreate[i], 22, 0);
                }
                else
                {
                    ScrollPanes[theIndex].AddItem(passageToCreate[i], 22, 30);
                }
            }
            ScrollPanes[theIndex].ScrollIncrement = (int)(passageToCreate.Select(list => list).OfType<IText>().Select(font => font.FontSize).Max() * 1.25);
        }
    }
}
