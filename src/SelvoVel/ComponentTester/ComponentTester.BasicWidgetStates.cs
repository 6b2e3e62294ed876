/*
 * Runs a component test activity one step at a time: each [State(n)] method is a step function
 * that switches on StateManager.Interaction and handles only the step for the current interaction
 * number. Because a method returns after every step, the objects it builds are kept in fields so
 * later steps can reach them, and the protected test_ accessors expose those fields to derived
 * test classes. Cases that start asynchronous work hand the returned task or wait event to
 * StateManager.WaitFor, and the following interaction reads the result. Unmatched interaction
 * values fall to RepeatInteraction, and most states end with ShowLetsGo.
 */
using System;
using System.Collections.Generic;
using SelvoVel.ComponentTester;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using UnityEngine;
using Point = QuaviTix.Point;
using Rect = QuaviTix.Rect;
using FontFamily = QuaviTix.FontFamily;
using static SelvoVel.Interactions;



namespace SelvoVel.ComponentTester
{
    public partial class ComponentTester : Activity
    {   
        /// <summary>
        /// This state tests the ScrollPaneComponent.
        /// </summary>
        [State(1)]
        public void State1_VerticalScroll()
        {
            // Objects created in one case are stored in fields because this method runs again,
            // from the top, for each later interaction.
            switch (StateManager.Interaction)
            {
                case 0:
                {
                    break;
                }
                case 1:
                {
                    // A DataSet above 1 hands control to GoToState with that value, so DataSet 3
                    // calls GoToState(3); a DataSet of 0 or 1 moves to the ResizableBoxState
                    // interaction instead.
                    if (DataSet > 1)
                        StateManager.GoToState(DataSet);
                    else
                        StateManager.GoToInteraction(ResizableBoxState);
                    break;
                }
                case Interaction11:
                {
                    // Both size arguments are SCROLL_PANE_WIDTH, so the pane is square; the
                    // remaining four arguments are passed as null.
                    _scroll = _scrollFactory.Create(SCROLL_PANE_WIDTH, SCROLL_PANE_WIDTH,
                                                    null, null, null, null);

                    // Both texts are built with the same second argument, 14; the two graphics are
                    // loaded by media name.
                    _scrollTxt1 = InitializeText(loremipsum1, 14);
                    _scrollTxt2 = InitializeText(loremipsum2, 14);
                    _scrollGraphic1 = InitializeGraphic("VSP_graphicSmall");
                    _scrollGraphic2 = InitializeGraphic("VSP_graphicLarge");

                    // The pane's reported VisibleWidth is copied out right after creation, so
                    // later code works from the pane's actual visible width rather than from the
                    // constant it was created with.
                    VISIBLE_PANE_WIDTH = _scroll.VisibleWidth;
                    break;
                }
                case Interaction12:
                {
                    // Position, visibility, mask colour and graphic widths are all set in this
                    // step, before the items are added to the pane in Interaction14.
                    _scroll.Location = PANE_LOC;
                    _scroll.Visible = true;
                    _scrollTxt1.Visible = true;
                    _scrollTxt1.Visible = true;
                    _scrollTxt2.Visible = true;
                    _scrollTxt2.Visible = true;
                    _scrollGraphic1.Visible = true;
                    _scrollGraphic2.Visible = true;



                    _scroll.MaskColor = Colors.Black;
                    _scrollGraphic1.Width = SMALL_GRAPHIC_WIDTH;
                    _scrollGraphic2.Width = LARGE_GRAPHIC_WIDTH;
                    break;
                }
                case Interaction13:
                {
                    break;
                }
                case Interaction14:
                {
                    // Items go into the pane in this order: text, small graphic, text, large
                    // graphic. Only the small graphic gets a non-zero x offset (GRAPHIC_X_OFFSET);
                    // every other item is added at (0, 0).
                    _scroll.AddItem(_scrollTxt1, 0, 0);
                    _scroll.AddItem(_scrollGraphic1, GRAPHIC_X_OFFSET, 0);
                    _scroll.AddItem(_scrollTxt2, 0, 0);
                    _scroll.AddItem(_scrollGraphic2, 0, 0);


                    break;
                }
                case Interaction15:
                {
                    break;
                }
                case Interaction16:
                {
                    // Every state in this file passes the same value, 15000, to EnableUserInput.
                    EnableUserInput(15000);

                    break;
                }
                case Interaction17:
                {
                    // ShowLetsGo is the closing step of the state.
                    ShowLetsGo();
                    break;
                }
                default:
                    // Any interaction value without its own case repeats the current interaction.
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// This state tests the SelectableText animation.
        /// </summary>
        [State(2)]
        public void State2_SelectableText()
        {
            switch (StateManager.Interaction)
            {
                case Interaction0:
                {
                    // The "graphicStub" graphic is stored in _scrollGraphic1, reusing the field
                    // from the scroll state.
                    _scrollGraphic1 = InitializeGraphic("graphicStub");
                    break;
                }
                case Interaction1:
                {
                    // The component is created, configured, given its choices and only then
                    // enabled, each in its own interaction, so Enable sees both choices.
                    _selText = _selectableTextFactory.Create("The quick brown fox jumped over the lazy dogs.");
                    break;
                }
                case Interaction2:
                {
                    _selText.Visible = true;
                    _selText.TextColor = Colors.White;
                    _selText.HighlightColor = Colors.Blue;
                    _selText.Location = Point.Origin;
                    _selText.Width = 400;
                    break;
                }
                case Interaction3:
                {
                    // Both choices use identical flag arguments, and both words occur in the
                    // sentence passed to the factory.
                    _selText.AddChoice("fox", 1, true, false, false, true);
                    _selText.AddChoice("dogs", 1, true, false, false, true);
                    break;
                }
                case Interaction4:
                {
                    // Enabling comes after AddChoice, so the choices exist before the component
                    // starts taking input.
                    _selText.Enable();
                    EnableUserInput(15000);
                    break;
                }
                case Interaction5:
                {
                    ShowLetsGo();
                    break;
                }
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// Read-only accessors let derived test classes inspect the timers this state creates.
        /// </summary>
        protected IProgressTimer test_verticalProgressTimer
        {
            get { return _verticalProgressTimer; }
        }
        protected IProgressTimer test_horizontalProgressTimer
        {
            get { return _horizontalProgressTimer; }
        }
        /// <summary>
        /// This state tests the ProgressTimer.
        /// </summary>
        [State(3)]
        public void State3_ProgressTimer()
        {
            switch (StateManager.Interaction)
            {
                case Interaction0:
                {
                    // Both timers come from the same MediaSet; the boolean is true for the timer
                    // stored as vertical and false for the one stored as horizontal.
                    _verticalProgressTimer = _progressTimerFactory.Create(MediaSet, true);
                    _horizontalProgressTimer = _progressTimerFactory.Create(MediaSet, false);
                    
                    break;
                }
                case Interaction1:
                {
                    // The two downloads are waited on in separate interactions, so the second
                    // download starts only after the first wait completes.
                    StateManager.WaitFor(_verticalProgressTimer.Download());
                    break;
                }
                case Interaction2:
                {
                    StateManager.WaitFor(_horizontalProgressTimer.Download());
                    break;
                }
                case Interaction3:
                {
                    // Location is called as a method here, with a new Point for each timer.
                    _verticalProgressTimer.Location(new Point(X_COORD, Y_COORD));
                    _horizontalProgressTimer.Location(new Point(X_COORD_2, Y_COORD_2));
                    break;
                }
                case Interaction4:
                {
                    // The state waits on whatever Start returns for the vertical timer, so the
                    // horizontal timer's flashing and start come after that wait.
                    StateManager.WaitFor(_verticalProgressTimer.Start(PROGRESSTIMERTIME));

                    break;
                }
                case Interaction5:
                {
                    // Flashing is started in its own step before the horizontal timer's Start
                    // call, using the same PROGRESSTIMERTIME duration as the vertical timer.
                    _horizontalProgressTimer.StartFlashing();

                    break;
                }
                case Interaction6:
                {
                    StateManager.WaitFor(_horizontalProgressTimer.Start(PROGRESSTIMERTIME));

                    break;
                }
                case Interaction7:
                {
                    ShowLetsGo();
                    break;
                }
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// Accessors expose both correct-answer counts and the current screen to derived test
        /// classes.
        /// </summary>
        protected int test_spanishRewardNumCorrectPart1
        {
            get { return _spanishRewardNumCorrectPart1; }
        }
        protected int test_spanishRewardNumCorrectPart2
        {
            get { return _spanishRewardNumCorrectPart2; }
        }
        protected ISpanishRewardScreen test_spanishRewardScreen
        {
            get { return _spanishRewardScreen; }
        }
        /// <summary>
        /// This state tests the SpanishRewardScreen Component.
        /// </summary>
        [State(4)]
        public void State4_SpanishRewardScreen()
        {

            switch (StateManager.Interaction)
            {
                case Interaction0:
                {
                    EnableUserInput(15000);
                    // User input is enabled before the first screen is built. This screen uses the
                    // part-one count and true; the second screen, created in Interaction3, uses
                    // the part-two count and false, and both pass 10.
                    _spanishRewardScreen = _spanishRewardScreenFactory.Create(MediaSet, _spanishRewardNumCorrectPart1, 10, true);

                    StateManager.WaitFor(_spanishRewardScreen.Download());
                    break;
                }
                case Interaction1:
                {
                    // Show comes before the audio, and the state waits on the AudioManager.Play
                    // event for the screen's audio.
                    _spanishRewardScreen.Show();

                    StateManager.WaitFor(AudioManager.Play(_spanishRewardScreen.PlayAudio()));
                    break;
                }
                case Interaction2:
                {
                    // The first screen is disposed before the field is reassigned in Interaction3.
                    // After the arrow and nav bar calls, the state pauses.
                    _spanishRewardScreen.Dispose();
                    NavBar.EnableButton(NavBarButton.ArrowRight, false);
                    NavBar.LegacyShow(false);
                    StateManager.Pause();
                    break;
                }
                case Interaction3:
                {
                    // A new screen replaces the disposed one in the same field and must finish
                    // downloading before Interaction4 shows it.
                    _spanishRewardScreen = _spanishRewardScreenFactory.Create(MediaSet, _spanishRewardNumCorrectPart2, 10, false);
                    StateManager.WaitFor(_spanishRewardScreen.Download());
                    break;
                }
                case Interaction4:
                {
                    _spanishRewardScreen.Show();
                    StateManager.WaitFor(AudioManager.Play(_spanishRewardScreen.PlayAudio()));
                    break;
                }
                case Interaction5:
                {
                    _spanishRewardScreen.Dispose();
                    NavBar.EnableButton(NavBarButton.ArrowRight, false);
                    NavBar.LegacyShow(false);
                    StateManager.Pause();
                    break;
                }
                case Interaction6:
                {
                    // DisableButton on the right arrow runs just before the closing ShowLetsGo.
                    NavBar.DisableButton(NavBarButton.ArrowRight);
                    ShowLetsGo();
                    break;
                }
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }


        /// <summary>
        /// This state tests the ParagraphWithBoxes Component.
        /// </summary>
        [State(5)]
        public void State5_ParagraphWithBoxes()
        {
            switch (StateManager.Interaction)
            {
                case Interaction0:
                {
                    _scrollGraphic1 = InitializeGraphic("graphicStub");
                    // The verbatim string keeps the line breaks and leading tabs inside the text.
                    // It contains six underscores, and the answer list below also has six words,
                    // listed in the same order as the underscores appear.
                    String text =
                        @"I am the very model of a _ Major-General,
						I've information vegetable, animal, and _,
						I know the kings of England, and I quote the fights historical
						From Marathon to Waterloo, in order categorical;
						I'm very well _, too, with matters mathematical,
						I understand equations, both the simple and quadratical,
						About binomial theorem I'm _ with a lot o' news,
						With many cheerful facts about the square of the hypotenuse.
						I'm very good at integral and _ calculus;
						I know the scientific names of beings animalculous:
						In short, in matters _, animal, and mineral,
						I am the very model of a modern Major-General.";
                    _answerStrings = new List<string>
                                                 {
                                                     "modern", "mineral", "acquainted","teeming", "differential", "vegetable"
                                                 };

                    EnableUserInput(15000);

                    // The paragraph component receives the text, HiddenObjectsComponentState, 600
                    // and 600, and the answer list; its position is set in the next interaction.
                    _pgraphWBoxes = _boxesFactory.Create(text, HiddenObjectsComponentState, 600, 600, _answerStrings);

                    _answerList = new List<IText>();

                    // The white rectangle gets ZIndex 1, while the paragraph and the answer texts
                    // get ZIndex 2.
                    _bg = InitializeRectangleSprite(new Rect(0, 0, LARGE_GRAPHIC_WIDTH, 600));

                    _bg.SetColor(Colors.White);
                    _bg.ZIndex = 1;
                    break;
                }
                case Interaction1:
                {
                    // One text per answer string is created with size argument 22. The texts are
                    // positioned in the next step, so _answerList must be filled before
                    // Interaction2 runs.
                    foreach (string str in _answerStrings)
                    {
                        _answerList.Add(InitializeText(str, 22));
                    }

                    _pgraphWBoxes.Location = new Point(GRAPHIC_X_OFFSET, GRAPHIC_X_OFFSET);
                    _pgraphWBoxes.ZIndex = 2;
                    break;
                }
                case Interaction2:
                {
                    // The answers form a column at x 625 with y = i*25 + 25, so the first sits at
                    // 25, the second at 50 and the sixth at 150. Each text is wired to
                    // TextOnPressed before it is enabled.
                    for (int i = 0; i < _answerList.Count; i++)
                    {
                        var txt = _answerList[i];
                        txt.ZIndex = 2;
                        txt.X = 625;
                        txt.Y = i*25 + 25;
                        txt.Pressed += TextOnPressed;
                        txt.Enable();
                    }
                    break;
                }
                case Interaction3:
                {
                    ShowLetsGo();
                    break;
                }
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Called when an answer text is pressed; the component decides which box counts as
        /// selected.
        /// </summary>
        private void TextOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            // A sender that is not an IText is ignored; otherwise the pressed word's text is
            // passed to the paragraph component.
            var txt = sender as IText;
            if (txt == null)
                return;
            _pgraphWBoxes.DropWordOnSelectedBox(txt.GetText());
        }

        /// <summary>
        /// Exposes the current multiple-choice component to derived test classes.
        /// </summary>
        protected IMultipleChoice test_multipleChoice
        {
            get { return _multipleChoice; }
        }


        /// <summary>
        /// Runs six questions in a loop: Interaction15 sends control back to Interaction0 until
        /// every question has been shown. Media lookup and creation therefore repeat for each
        /// question.
        /// </summary>
        [State(6)]
        public void MultipleChoiceDeprecated()
        {
            // These locals are rebuilt inside Interaction4 on every call, because local values do
            // not survive from one interaction to the next.
            List<Dictionary<string, Question>> sentenceQuestions;
            List<Question> wordQuestions;

            switch (StateManager.Interaction)
            {
                case Interaction0:
                {
                    // The lookup is wrapped in a TaskWaitEvent so StateManager can wait for it;
                    // the next interaction reads the loaded set from Value.
                    _mediaSetWaitEvent = new TaskWaitEvent<IMediaSet>(_mediaSetFactory.LookupMedia("VowelExplorer", 6,
                                                                                                   false));
                    StateManager.WaitFor(_mediaSetWaitEvent);
                    break;
                }
                case Interaction1:
                {
                    // The set is loaded before its named animation and graphic records are read
                    // out into _mediaRecords.
                    _mediaSet = _mediaSetWaitEvent.Value;
                    _mediaSet.Load();
                    _dummyMediaSet = _mediaSet;
                    _mediaRecords.Add(_dummyMediaSet.Animations["Instruct42s"]);
                    _mediaRecords.Add(_dummyMediaSet.Animations["Instruct2s"]);
                    _mediaRecords.Add(_dummyMediaSet.Graphics["DummyGraphic"]);
                    break;
                }
                case Interaction2:
                {
                    // The second lookup reuses the same wait-event field, so the first set's Value
                    // must already have been read in Interaction1.
                    _mediaSetWaitEvent = new TaskWaitEvent<IMediaSet>(_mediaSetFactory.LookupMedia("WordMaze", 1, false));


                    StateManager.WaitFor(_mediaSetWaitEvent);
                    break;
                }
                case Interaction3:
                {
                    _mediaSet = _mediaSetWaitEvent.Value;
                    _mediaSet.Load();
                    _mediaRecords.Add(_mediaSet.Graphics["Sentence_Panel1"]);
                    _mediaRecords.Add(_mediaSet.Graphics["Sentence_Panel2"]);
                    _mediaRecords.Add(_mediaSet.Graphics["TargetSentenceGraphic1"]);


                    // The collected records are added to the activity's MediaSet. The questions
                    // below refer to these record names and pass MediaSet into MultChoiceData.
                    MediaSet.AddMediaRecords(_mediaRecords);

                    break;
                }
                case Interaction4:
                {
                    // There are three sentence questions and three word questions, so
                    // _questionsTotal is 6.
                    sentenceQuestions = new List<Dictionary<string, Question>>
                                            {
                                                new Dictionary<string, Question>
                                                    {
                                                        {"Question1", new Question(audioMediaName: "question1")}
                                                    },
                                                new Dictionary<string, Question>
                                                    {
                                                        {"Question2", new Question(graphicMediaName: "DummyGraphic")}
                                                    },
                                                new Dictionary<string, Question>
                                                    {
                                                        {"Question3", new Question(animationMediaName: "Instruct2s")}
                                                    }
                                            };
                    wordQuestions = new List<Question>
                                        {
                                            new Question(audioMediaName: "question1"),
                                            new Question(graphicMediaName: "TargetSentenceGraphic1"),
                                            new Question(animationMediaName: "Instruct2s")
                                        };
                    _questionsTotal = sentenceQuestions.Count + wordQuestions.Count;

                    // Question numbers below the sentence count (0 to 2) use a one-entry sentence
                    // dictionary and _answers at the same index. Higher numbers subtract the
                    // sentence count: number 4 gives num 1, which selects the
                    // "TargetSentenceGraphic1" question, _questionNames[1] and _answers[1].
                    if (_currentQuestionNumber < sentenceQuestions.Count)
                    {
                        // Sentence questions use the two sentence-panel records as their boxes;
                        // word questions use "QuestionBox" and "AnswerBox".
                        _multipleChoiceWaitEvent = _multipleChoiceFactory.Create(new MultChoiceData(sentenceQuestions[_currentQuestionNumber], _answers[_currentQuestionNumber]) {MediaSet = MediaSet, QuestionBoxName = "Sentence_Panel2", AnswerBoxName = "Sentence_Panel1"});
                        _usingQuestionParts = true;
                    }
                    else
                    {
                        int num = _currentQuestionNumber - sentenceQuestions.Count;
                        _multipleChoiceWaitEvent = _multipleChoiceFactory.Create(new MultChoiceData(new Dictionary<string, Question> {{_questionNames[num], wordQuestions[num]}}, _answers[num]) {MediaSet = MediaSet, QuestionBoxName = "QuestionBox", AnswerBoxName = "AnswerBox"});
                        _usingQuestionParts = false;
                    }
                    // _usingQuestionParts records which branch was taken, so Interaction14 knows
                    // whether to call ShowQuestionPart.
                    StateManager.WaitFor(_multipleChoiceWaitEvent);
                    
                    break;
                }
                case Interaction5:
                {
                    // The created component is read from the wait event, and its Download is
                    // waited on before any layout is set.
                    _multipleChoice = _multipleChoiceWaitEvent.Value;
                    StateManager.WaitFor(_multipleChoice.Download());
                    break;
                }
                case Interaction6:
                {
                    // The question area sits at the origin and the answer area 150 units below it,
                    // in a single row.
                    _multipleChoice.QuestionAreaLocation = Point.Origin;
                    _multipleChoice.AnswerAreaLocation = new Point(0, 150);
                    _multipleChoice.Rows = 1;
                    _multipleChoice.TextFontSize = TEST_ANIMAL_FONT_SIZE;
                    break;
                }
                case Interaction7:
                {
                    // Layout runs before Show. The AnswerSelected handler attached here has an
                    // empty body.
                    _multipleChoice.LayoutQuestionAndAnswers();
                    _multipleChoice.Show();
                    _multipleChoice.AnswerSelected += delegate
                    {
                    };
                    break;
                }
                case Interaction8:
                {
                    break;
                }
                case Interaction9:
                {
                    // Successive interactions switch the orientation to vertical, then back to
                    // horizontal with two rows.
                    _multipleChoice.Orientation = Orientation.Vertical;
                    break;
                }
                case Interaction10:
                {
                    _multipleChoice.Orientation = Orientation.Horizontal;
                    _multipleChoice.Rows = 2;     
                    break;
                }
                case Interaction11:
                {
                    // Both areas are hidden in two separate steps, and Show in Interaction13
                    // brings them back.
                    _multipleChoice.HideAnswerArea();
                    break;
                }
                case Interaction12:
                {
                    _multipleChoice.HideQuestionArea();
                    break;
                }
                case Interaction13:
                {
                    _multipleChoice.Show();
                    break;
                }
                case Interaction14:
                {
                    //This additional step is only neccesary when we are displaying the multiple part question together 
                    if (_usingQuestionParts)
                    {
                        _multipleChoice.ShowQuestionPart(_questionNames[_currentQuestionNumber]);
                    }

                    // The state waits on the question media's playback event before moving on.
                    StateManager.WaitFor(_multipleChoice.PlayQuestionMedia());
                    break;
                }
                case Interaction15:
                {
                    // The counter is incremented before the check. After the sixth question it
                    // reaches 6, which equals _questionsTotal, so control goes to
                    // DummyInteraction; otherwise it returns to Interaction0 to build the next
                    // question.
                    _currentQuestionNumber++;
                    _multipleChoice.Dispose();
                    StateManager.GoToInteraction(_currentQuestionNumber >= _questionsTotal ? DummyInteraction : Interaction0);
                    break;
                }
                case Interaction19:
                {
                    ShowLetsGo();
                    break;
                }
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        
        /// <summary>
        /// Accessors expose the table and the submit button graphic to derived test classes.
        /// </summary>
        protected ISelectableTable test_selectableTable
        {
            get { return _selectableTable; }
        }
        protected IGraphic test_submitButton
        {
            get { return _submitButton; }
        }

        [State(7)]
        public void SelectableTable()
        {
            switch (StateManager.Interaction)
            {
                case Interaction0:
                {
                    // The submit button graphic is loaded under the name held in
                    // _correctGraphicName.
                    _submitButton = InitializeGraphic(_correctGraphicName);

                    // The factory returns a wait event. The table is read from its Value in the
                    // next interaction and then downloaded.
                    _selectableTableWaitEvent = _selectableTableFactory.Create(_tableLocation, _rowLabels, _columnLabels, TABLE_WIDTH,
                                                                               TABLE_HEIGHT, TABLE_FONT_SIZE);

                    StateManager.WaitFor(_selectableTableWaitEvent);
                    break;
                }
                case Interaction1:
                {
                    _selectableTable = _selectableTableWaitEvent.Value;
                    StateManager.WaitFor(_selectableTable.Download());
                    break;
                }
                case Interaction2:
                {
                    // Cells are laid out before selection is enabled. The button is sized, placed
                    // at (50, 500), wired to its handler and then enabled.
                    _selectableTable.LayoutCells();
                    _selectableTable.EnableSelectableCells();

                    _submitButton.Resize(SUBMITBUTTON_WIDTH, SUBMITBUTTON_HEIGHT);
                    _submitButton.Location = new Point(50, 500);
                    _submitButton.Pressed += SubmitButtonOnPressed;
                    _submitButton.Enable();
                    EnableUserInput(15000);

                    break;
                }
                case Interaction3:
                {
                    ShowLetsGo();
                    break;
                }
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// The count is checked before it is incremented, so the first two presses (counts 0 and 1)
        /// only show feedback. The third and every later press show the correct answers and disable
        /// the cells.
        /// </summary>
        private void SubmitButtonOnPressed(object sender, PressEventArgs pressEventArgs)
        {
            if (_submitButtonCounter < 2)
                _selectableTable.ShowAnswerFeedback(_correctAnswers);
            else
            {
                _selectableTable.ShowCorrectAnswers(_correctAnswers);
                _selectableTable.DisableSelectableCells();
            }

            _submitButtonCounter++;
        }

        /// <summary>
        /// A test sets this to true to let exactly one gated DragToOrder step advance; the step
        /// clears it again after moving on.
        /// </summary>
        public bool test_MoveNext { get; set; }

        /// <summary>
        /// Set this to true if you are writing tests that don't have NavigationArrows so that you don't have to manually move on in the test 
        /// </summary>
        public bool test_setAutomation { get; set; }

        protected IDragToOrder test_dragToOrder
        {
            get { return _dragToOrder; }
        }

        [State(8)]
        public void DragToOrder()
        {
            switch (StateManager.Interaction)
            {
                case Interaction0:
                {
                    // Each word is paired with its target position: Hello 0, There 1, How 2, Are 3
                    // and You 4, so the correct order reads "Hello There How Are You". The words
                    // are listed in a different order.
                    _dragToOrder = _dragToOrderFactory.CreateWithMediaset(MediaSet, "CorrectMark", "IncorectMark",
                                                                          new List<StringOrderPair>
                                                                              {
                                                                                  new StringOrderPair("You", 4),
                                                                                  new StringOrderPair("Hello", 0),
                                                                                  new StringOrderPair("How", 2),
                                                                                  new StringOrderPair("There", 1),
                                                                                  new StringOrderPair("Are", 3)
                                                                              }, new Point(50, 50),
                                                                          DRAG_TO_ORDER_WIDTH, DRAG_TO_ORDER_FONT_SIZE);
                    break;
                }
                case Interaction1:
                {
                    // Download must finish before Layout is called in the next interaction.
                    StateManager.WaitFor(_dragToOrder.Download());
                    break;
                }
                case Interaction2:
                {
                    _dragToOrder.Layout();
                    EnableUserInput(15000);
                    break;
                }
                case Interaction3:
                {
                    // These two nav bar calls run before the automation check, so they also run in
                    // automation mode. In automation mode the step repeats until test_MoveNext is
                    // true; it then advances once and clears the flag, so the next step waits
                    // again.
                    NavBar.EnableButton(NavBarButton.ArrowRight, false);
                    NavBar.LegacyShow(false);
                    if (test_setAutomation)
                    {
                        if (test_MoveNext)
                        {
                            StateManager.GoToNextInteraction();
                            test_MoveNext = false;
                        }
                        else
                        {
                            StateManager.RepeatInteraction();
                        }
                    }
                    else
                    {
                        NavBar.EnableButton(NavBarButton.ArrowRight, false);
                        NavBar.LegacyShow(false);
                        StateManager.Pause();
                    }
                    break;
                }
                case Interaction4:
                {
                    // Each gated step from here on performs its action before the automation
                    // check. While a step repeats and waits for test_MoveNext, its action runs
                    // again on every repeat; here, that means Shuffle runs on every repeat.
                    _dragToOrder.Shuffle();
                    if (test_setAutomation)
                    {
                        if (test_MoveNext)
                        {
                            StateManager.GoToNextInteraction();
                            test_MoveNext = false;
                        }
                        else
                        {
                            StateManager.RepeatInteraction();
                        }
                    }
                    else
                    {
                        NavBar.EnableButton(NavBarButton.ArrowRight, false);
                        NavBar.LegacyShow(false);
                        StateManager.Pause();
                    }
                    break;
                }
                case Interaction5:
                {
                    // This step calls CheckAnswers with (true, true); the next step calls it with
                    // (true, false). Both are gated in the same way.
                    _dragToOrder.CheckAnswers(true, true);
                    if (test_setAutomation)
                    {
                        if (test_MoveNext)
                        {
                            StateManager.GoToNextInteraction();
                            test_MoveNext = false;
                        }
                        else
                        {
                            StateManager.RepeatInteraction();
                        }
                    }
                    else
                    {
                        NavBar.EnableButton(NavBarButton.ArrowRight, false);
                        NavBar.LegacyShow(false);
                        StateManager.Pause();
                    }
                    break;
                }
                case Interaction6:
                {
                    _dragToOrder.CheckAnswers(true, false);
                    if (test_setAutomation)
                    {
                        if (test_MoveNext)
                        {
                            StateManager.GoToNextInteraction();
                            test_MoveNext = false;

                        }
                        else
                        {
                            StateManager.RepeatInteraction();
                        }
                    }
                    else
                    {
                        NavBar.EnableButton(NavBarButton.ArrowRight, false);
                        NavBar.LegacyShow(false);
                        StateManager.Pause();
                    }
                    

                    break;
                }
                case Interaction7:
                {
                    // All items are moved into their target order, and then the same gate controls
                    // moving on to ShowLetsGo.
                    _dragToOrder.MoveAllToCorrectOrder();
                    if (test_setAutomation)
                    {
                        if (test_MoveNext)
                        {
                            StateManager.GoToNextInteraction();
                            test_MoveNext = false;

                        }
                        else
                        {
                            StateManager.RepeatInteraction();
                        }
                    }
                    else
                    {
                        NavBar.EnableButton(NavBarButton.ArrowRight, false);
                        NavBar.LegacyShow(false);
                        StateManager.Pause();
                    }
                    break;
                }
                case Interaction8:
                {
                    ShowLetsGo();
                    break;
                }
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// Exposes _fallingItems to derived test classes.
        /// </summary>
        protected IFallingItemsComponent Test_FallingItems
        {
            get { return _fallingItems; }
        }

    }
}
