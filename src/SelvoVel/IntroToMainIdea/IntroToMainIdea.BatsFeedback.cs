/*
 * Three consecutive states of the activity, each a switch on StateManager.Interaction in which
 * every case is one step, usually ending by having the StateManager wait on an audio clip. State17
 * and State18 start from the choice held in _answerSelected: they pick the matching answer box and
 * text, gray it out and play that answer's audio. They then branch on DataSet to play
 * book-specific clips or jump to numbered sub-paths (20s, 30s, 40s) that rejoin the main sequence.
 * State19 places the main-text graphic, plays closing audio, disposes the activity's graphics and
 * moves to state 20. The fields answeredBox and answeredText are set in case 0 and read in later
 * cases, so case 0 must run first.
 */
using QuaviTix;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;
using ValneRex.Attributes;
using ValneRex.Enum;

namespace SelvoVel.IntroToMainIdea
{
    public partial class IntroToMainIdea : Activity
    {

        #region States

        /// <summary>
        /// Step 0 disables the chosen answer. Steps 1 to 3 play book-specific feedback and
        /// highlight map parts. Step 4 replays the question while tinting those parts, and step 5
        /// reopens input.
        /// </summary>
        [State(17)]
        public void State17()
        {


            // Interaction numbers with no case here fall to the default branch, which repeats the
            // current interaction.
            switch (StateManager.Interaction)
            {
                case 0:
                    {


                        // Any value other than 1 or 2, including 0, selects the third box. For
                        // example, _answerSelected = 3 and _answerSelected = 5 both use
                        // _answerBox3 and _answerText3.
                        if (_answerSelected == 1)
                        {

                            answeredBox = _answerBox1;
                            answeredText = _answerText1;
                        }

                        else if (_answerSelected == 2)
                        {

                            answeredBox = _answerBox2;
                            answeredText = _answerText2;
                        }

                        else
                        {
                            answeredBox = _answerBox3;
                            answeredText = _answerText3;

                        }



                        // Disabling and graying the chosen box keeps it from being picked again on
                        // the retry that follows. The same box stays stored in answeredBox and
                        // answeredText for case 1.
                        answeredBox.Unhighlight();
                        answeredBox.Disable(true);
                        answeredText.Gray();


                        // The clip comes from GetAnswerAudio using the same number that chose the
                        // box, so the box and the sound always match.
                        StateManager.WaitFor(AudioManager.Play(GetAnswerAudio(_answerSelected), false));
                        break;
                    }
                case 1:
                    {
                        // For PPE this step does nothing, so it ends at once without waiting on
                        // audio.
                        switch (DataSet)
                        {
                            case (int)Books.PPE:
                                break;

                            case (int)Books.Maya:

                                // The text of the chosen answer is compared with element 1 of the
                                // array. A match plays _imiq174, and anything else plays _imiq163.
                                if (answeredText.GetText() == PPE_ANSWERS[1])
                                {
                                    StateManager.WaitFor(AudioManager.Play(_imiq174, false));
                                    break;
                                }
                                else
                                {
                                    StateManager.WaitFor(AudioManager.Play(_imiq163, false));
                                    break;
                                }

                            case (int)Books.Hawaii:
                                // Here a match against element 1 of MAYA_ANSWERS selects _imiq173,
                                // and any other text selects _imiq169.
                                if (answeredText.GetText() == MAYA_ANSWERS[1])
                                {
                                    StateManager.WaitFor(AudioManager.Play(_imiq173, false));
                                    break;
                                }
                                else
                                {
                                    StateManager.WaitFor(AudioManager.Play(_imiq169, false));
                                    break;
                                }




                            default: //Bats introToMainIdea
                                StateManager.WaitFor(AudioManager.Play(_imiq79, false));
                                break;
                        }

                        break;
                    }
                case 2:
                    {

                        switch (DataSet)
                        {
                            // Only PPE highlights the empty main-idea box here. The default path
                            // highlights the two filled detail boxes instead.
                            case (int)Books.PPE:

                                _batsMapMainEmpty.Highlight();

                                StateManager.WaitFor(AudioManager.Play(_imiq153, false));
                                break;

                            // Maya and Hawaii add nothing at this step.
                            case (int)Books.Maya:
                            case (int)Books.Hawaii:

                                break;

                            default: //Bats introToMainIdea
                                // multi-select: highlights details
                                _batsMapDetails1Full.Highlight();
                                _batsMapDetails2Full.Highlight();



                                //gives Bats introToMainIdea
                                StateManager.WaitFor(AudioManager.Play(_imiq81, false));
                                break;
                        }
                        break;
                    }

                case 3:
                    {

                        // Clears the highlights set in case 2 before the next clip plays.
                        UnhighlightAll();
                        StateManager.WaitFor(AudioManager.Play(_imiq82, false));
                        break;
                    }

                case 4:
                    {
                        switch (DataSet)
                        {
                            case (int)Books.PPE:
                                // The handlers are attached before the question audio is played
                                // below, so the Started handler can catch this playback.
                                GetQuestionAudio().Started += (s, e) =>
                                {
                                    // While the question plays, the graphic becomes translucent
                                    // and takes on a tint.
                                    _batsMapMainEmpty.Alpha = .6;
                                    _batsMapMainEmpty.Blue = .21;
                                    _batsMapMainEmpty.Cyan = .23;
                                    _batsMapMainEmpty.Magenta = .98;
                                    _batsMapMainEmpty.Yellow = .25;

                                };

                                GetQuestionAudio().Stopped += (s, e) =>
                                {
                                    // When playback stops, Alpha goes back to 1 and every color
                                    // channel back to 0, which undoes the tint set on Started.
                                    _batsMapMainEmpty.Alpha = 1;
                                    _batsMapMainEmpty.Blue = 0;
                                    _batsMapMainEmpty.Cyan = 0;
                                    _batsMapMainEmpty.Magenta = 0;
                                    _batsMapMainEmpty.Yellow = 0;

                                };
                                break;

                            case (int)Books.Maya:

                                    GetQuestionAudio().Started += (s, e) =>
                                    {
                                        _batsMapMainEmpty.Alpha = .6;
                                        _batsMapMainEmpty.Blue = .21;
                                        _batsMapMainEmpty.Cyan = .23;
                                        _batsMapMainEmpty.Magenta = .98;
                                        _batsMapMainEmpty.Yellow = .25;

                                    };

                                    GetQuestionAudio().Stopped += (s, e) =>
                                    {
                                        _batsMapMainEmpty.Alpha = 1;
                                        _batsMapMainEmpty.Blue = 0;
                                        _batsMapMainEmpty.Cyan = 0;
                                        _batsMapMainEmpty.Magenta = 0;
                                        _batsMapMainEmpty.Yellow = 0;

                                    };
                                    break;

                            // Hawaii and every other book land here and tint both detail boxes,
                            // not the main box.
                            default:

                                GetQuestionAudio().Started += (s, e) =>
                                {
                                    _batsMapDetails1Full.Alpha = .6;
                                    _batsMapDetails1Full.Blue = .21;
                                    _batsMapDetails1Full.Cyan = .23;
                                    _batsMapDetails1Full.Magenta = .98;
                                    _batsMapDetails1Full.Yellow = .25;
                                    _batsMapDetails2Full.Alpha = .6;
                                    _batsMapDetails2Full.Blue = .21;
                                    _batsMapDetails2Full.Cyan = .23;
                                    _batsMapDetails2Full.Magenta = .98;
                                    _batsMapDetails2Full.Yellow = .25;

                                };

                                GetQuestionAudio().Stopped += (s, e) =>
                                {
                                    _batsMapDetails1Full.Alpha = 1;
                                    _batsMapDetails1Full.Blue = 0;
                                    _batsMapDetails1Full.Cyan = 0;
                                    _batsMapDetails1Full.Magenta = 0;
                                    _batsMapDetails1Full.Yellow = 0;

                                    _batsMapDetails2Full.Alpha = 1;
                                    _batsMapDetails2Full.Blue = 0;
                                    _batsMapDetails2Full.Cyan = 0;
                                    _batsMapDetails2Full.Magenta = 0;
                                    _batsMapDetails2Full.Yellow = 0;

                                };
                                break;
                        }



                        // play the task audio again, before the 15 second timer starts
                        StateManager.WaitFor(AudioManager.PlayInstruction(GetQuestionAudio(), false));
                        break;
                    }
                case 5:
                    {
                        // start the inactivity timer                  
                        EnableUserInput(15000, false);
                        break;
                    }
                default:
                    {
                        // Catches interaction numbers above 5 and repeats the current step.
                        StateManager.RepeatInteraction();
                        break;
                    }
            }

        }





        /// <summary>
        /// Step 0 matches State17. After it, PPE and Maya jump into their own sub-sequences (20 to
        /// 22 and 30 to 32), while the other books go through steps 1 and 2. Every path ends at
        /// step 3, which tears down the page graphics.
        /// </summary>
        [State(18)]
        public void State18()
        {


            switch (StateManager.Interaction)
            {
                case 0:
                    {


                        if (_answerSelected == 1)
                        {

                            answeredBox = _answerBox1;
                            answeredText = _answerText1;
                        }

                        else if (_answerSelected == 2)
                        {

                            answeredBox = _answerBox2;
                            answeredText = _answerText2;
                        }

                        else
                        {
                            answeredBox = _answerBox3;
                            answeredText = _answerText3;

                        }




                        answeredBox.Unhighlight();
                        answeredBox.Disable(true);
                        answeredText.Gray();


                        StateManager.WaitFor(AudioManager.Play(GetAnswerAudio(_answerSelected), false));
                        break;
                    }

                case 1:
                    {
                        // PPE and Maya leave the main sequence here. Their sub-paths each end by
                        // jumping back to step 3.
                        switch (DataSet)
                        {
                            case (int)Books.PPE:

                                StateManager.GoToInteraction(20);
                                break;

                            case (int)Books.Maya:

                                StateManager.GoToInteraction(30);
                                break;

                            // Hawaii plays its own clip and then continues through step 2, which
                            // adds nothing for it.
                            case (int)Books.Hawaii:
                                StateManager.WaitFor(AudioManager.Play(_imiq170, false));
                                break;


                            default:
                                StateManager.WaitFor(AudioManager.Play(_imiq83, false));
                                break;
                        }

                        break;
                    }



                case 2:
                    {


                        // Only Adapting plays audio at this step, and every other book passes
                        // through with no action.
                        switch (DataSet)
                        {
                            case (int)Books.Adapting:
                                StateManager.WaitFor(AudioManager.Play(_imiq84, false));
                                break;
                        }

                        break;
                    }

                case 3:
                    {

                        // The check button is hidden at once, before the clip starts, and is
                        // disposed later in the Stopped handler.
                        _checkButton.Visible = false;


                        // Disposal is split around _imiq33. The map, question and answer graphics
                        // are removed when the clip starts.
                        _imiq33.Started += (s, e) =>
                        {
                            _batsMapMainEmpty.Dispose();
                            _batsMapMainText.Dispose();
                            _batsMapDetails1Full.Dispose();
                            _batsMapDetails2Full.Dispose();
                            _batsMapDetails3Full.Dispose();
                            _batsMapDetails4Full.Dispose();
                            _batsMapDetails5Full.Dispose();
                            _batsMapDetailsEmpty.Dispose();
                            _questionBox.Dispose();
                            _questionText.Dispose();
                            _answerBox1.Dispose();
                            _answerBox2.Dispose();
                            _answerBox3.Dispose();

                        };

                        // The check button, page, bats and close-button graphics are removed only
                        // when the clip stops, so they stay on screen while it plays.
                        _imiq33.Stopped += (s, e) =>
                        {

                            _checkButton.Dispose();
                            _bats.Dispose();
                            _page1.Dispose();
                            _page2.Dispose();
                            _page3.Dispose();
                            _closeButton.Dispose();

                        };

                        // The handlers must be attached before this call so that both Started and
                        // Stopped fire for this playback.
                        StateManager.WaitFor(AudioManager.PlayInstruction(_imiq33, false));



                        // start the 15 second timer
                        EnableUserInput(15000, false);
                        break;
                    }

                // Cases 20 to 22 form the PPE path entered from step 1.
                case 20:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq154, false));
                        break;
                    }

                case 21:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq150, false));
                        break;
                    }

                case 22:
                    {
                        // Rejoins the main sequence at the teardown step.
                        StateManager.GoToInteraction(3);
                        break;
                    }

                // Cases 30 to 32 form the Maya path, which also reuses _imiq159 as State19's Maya
                // path does.
                case 30:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq164, false));

                        break;
                    }

                case 31:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq159, false));
                        break;
                    }

                case 32:
                    {

                        // Rejoins the main sequence at the teardown step.
                        StateManager.GoToInteraction(3);
                        break;
                    }

                default:
                    {
                        StateManager.RepeatInteraction();
                        break;
                    }
            }
        }



        /// <summary>
        /// Prepares and plays the main-idea-statement audio, sends PPE, Maya and Hawaii to
        /// sub-paths that rejoin at step 4, and at step 4 disposes every graphic and moves to state
        /// 20.
        /// </summary>
        [State(19)]
        public void State19()
        {


            switch (StateManager.Interaction)
            {
                case 0:
                    {


                        // Only the Groups book creates _batsMapMainText here. For other books the
                        // field keeps whatever value it already had, and that value is used again
                        // in step 4.
                        if (DataSet == (int)Books.Groups)
                        {
                            _batsMapMainText = InitializeGraphic("batsmap_maintext", null, false, true);
                        }

                        break;
                    }

                case 1:
                    {
                        //Move main text lower depending on where the text is in the book

                        if (DataSet == (int)Books.Groups)
                        {
                            _batsMapMainText.Location = new QuaviTix.Point(310, 266);

                        }

                        //playes audio for picking out the main idea statement
                        StateManager.WaitFor(AudioManager.Play(_imiq18, false));

                        break;
                    }


                case 2:
                    {


                        // PPE, Maya and Hawaii skip steps 3 and go to their sub-paths, which each
                        // jump straight to step 4.
                        switch (DataSet)
                        {
                            case (int)Books.PPE:
                                StateManager.GoToInteraction(20);
                                break;
                            case (int)Books.Maya:
                                StateManager.GoToInteraction(30);
                                break;

                            case (int)Books.Hawaii:
                                StateManager.GoToInteraction(40);
                                break;

                            default:
                                StateManager.WaitFor(AudioManager.Play(_imiq85, false));
                                break;
                        }

                        break;
                    }

                case 3:                                  // last line of "now you have the main idea statement"
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq86, false));
                        break;
                    }

                case 4:
                    {

                        // The map graphics are checked for null before disposal, since some of
                        // them may never have been created for the current book.
                        if (_batsMapMainEmpty != null)
                            _batsMapMainEmpty.Dispose();
                        if (_batsMapMainText != null)
                            _batsMapMainText.Dispose();
                        if (_batsMapDetails1Full != null)
                            _batsMapDetails1Full.Dispose();
                        if (_batsMapDetails2Full != null)
                            _batsMapDetails2Full.Dispose();
                        if (_batsMapDetails3Full != null)
                            _batsMapDetails3Full.Dispose();
                        if (_batsMapDetails4Full != null)
                            _batsMapDetails4Full.Dispose();
                        if (_batsMapDetails5Full != null)
                            _batsMapDetails5Full.Dispose();
                        if (_batsMapDetailsEmpty != null)
                            _batsMapDetailsEmpty.Dispose();

                        // These graphics are disposed with no null check, so they must still exist
                        // when this step runs.
                        _questionBox.Dispose();
                        _questionText.Dispose();

                        _answerBox1.Dispose();
                        _answerBox2.Dispose();
                        _answerBox3.Dispose();

                        _checkButton.Dispose();
                        _bats.Dispose();
                        _page1.Dispose();
                        _page2.Dispose();
                        _page3.Dispose();
                        _closeButton.Dispose();


                        // After cleanup, control passes to state 20 rather than to the next
                        // interaction of this state.
                        StateManager.GoToState(20);
                        break;
                    }




                // PPE path: two clips, then a jump to the cleanup step.
                case 20:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq150, false));

                        break;
                    }

                case 21:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq155, false));
                        break;
                    }

                case 22:
                    {

                        // Bypasses step 3, so PPE never hears _imiq86.
                        StateManager.GoToInteraction(4);
                        break;
                    }

                case 30:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq165, false));
                        break;
                    }

                case 31:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq159, false));
                        break;
                    }

                case 32:
                    {

                        StateManager.GoToInteraction(4);
                        break;
                    }

                // Hawaii path: plays _imiq170 and _imiq171, then goes to cleanup.
                case 40:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq170, false));
                        break;
                    }

                case 41:
                    {
                        StateManager.WaitFor(AudioManager.Play(_imiq171, false));
                        break;
                    }

                case 42:
                    {

                        // Jumps to the cleanup step, skipping step 3 for Hawaii as well.
                        StateManager.GoToInteraction(4);
                        break;
                    }

                default:
                    {
                        // Catches interaction numbers with no case, such as 5 to 19, and repeats
                        // the current step.
                        StateManager.RepeatInteraction();
                        break;
                    }
            }

        }

        #endregion States
    }
}
