/*
 * Runs a map step across two states. State8 clears the story text, loads the map, box graphics and
 * narration, lays them out, and then turns three yellow boxes into press targets. Both methods
 * branch on StateManager.Interaction, so each case is one step. Pressing a yellow box swaps it for
 * its full graphic, stores the matching audio in _state9Audio and jumps to State9. State9 plays
 * that audio and waits for more presses until every yellow box is disposed, then plays _imiq44,
 * disposes the map graphics and moves to state 20.
 */
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace SelvoVel.IntroToMainIdea
{
    partial class IntroToMainIdea
    {
        [State(8)]
        public void State8()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // The bubble and story text from the previous step are released before the
                        // map is loaded, and these two states do not use them again.
                        _topicBubble2.Dispose();
                        _sorry2Box2.Dispose();
                        _storyTitle.Dispose();
                        _storyBullet2.Dispose();
                        _storyBullet3.Dispose();
                        _storyBullet4.Dispose();
                        _storyLine1.Dispose();
                        _storyLine2.Dispose();
                        _storyLine3.Dispose();
                        _storyLine4.Dispose();
                        _storyLine5.Dispose();

                        _sorryMapMain = InitializeGraphic("sorry_mapmain");
                        _sorryMapMain.HighlightSprite = InitializeGraphic("sorry_mapmain_hi", _sorryMapMain);
                        // All box graphics are created here but get a location only later: the
                        // empty boxes in case 1, the yellow boxes in case 4, and each full box
                        // only when its yellow box is pressed.
                        _sorryMapBox1Empty = InitializeGraphic("sorry_mapbox1_empty");
                        _sorryMapBox2Empty = InitializeGraphic("sorry_mapbox2_empty");
                        _sorryMapBox3Empty = InitializeGraphic("sorry_mapbox3_empty");

                        // Full Box visuals
                        _sorryMapBox1Full = InitializeGraphic("sorry_mapbox1_full");
                        _sorryMapBox2Full = InitializeGraphic("sorry_mapbox2_full");
                        _sorryMapBox3Full = InitializeGraphic("sorry_mapbox3_full");

                        _sorryMapBox1Yellow = InitializeGraphic("sorry_mapbox1_hi");
                        _sorryMapBox2Yellow = InitializeGraphic("sorry_mapbox2_hi");
                        _sorryMapBox3Yellow = InitializeGraphic("sorry_mapbox3_hi");

                        // _imiq36 is loaded as instruction audio and the rest as narrative.
                        // _imiq40 is played through PlayInstruction in case 5, while _imiq41 to
                        // _imiq43 are not played here but kept for State9.
                        _imiq36 = InitializeAudio("IMIQ_36", AudioType.InstructionVO);
                        _imiq37 = InitializeAudio("IMIQ_37", AudioType.NarrativeVO);
                        _imiq38 = InitializeAudio("IMIQ_38", AudioType.NarrativeVO);
                        _imiq39 = InitializeAudio("IMIQ_39", AudioType.NarrativeVO);
                        _imiq40 = InitializeAudio("IMIQ_40", AudioType.NarrativeVO);
                        _imiq41 = InitializeAudio("IMIQ_41", AudioType.NarrativeVO);
                        _imiq42 = InitializeAudio("IMIQ_42", AudioType.NarrativeVO);
                        _imiq43 = InitializeAudio("IMIQ_43", AudioType.NarrativeVO);
                    }
                    break;
                // These are the only positions the boxes ever get from numbers. The empty boxes
                // share y 225 and sit at x 50, 298 and 545, and those points pass on to the yellow
                // boxes and then to the full boxes.
                case 1:
                    {
                        // Arrange objects
                        _sorryMapMain.Location = new Point(201, 82);

                        // Arrange empty boxes
                        _sorryMapBox1Empty.Location = new Point(50, 225);
                        _sorryMapBox2Empty.Location = new Point(298, 225);
                        _sorryMapBox3Empty.Location = new Point(545, 225);

                        // Voice Over IMIQ_36
                        StateManager.WaitFor(AudioManager.Play(_imiq36));
                    }
                    break;
                case 2:
                    {
                        // Voice Over IMIQ_37
                        StateManager.WaitFor(AudioManager.Play(_imiq37));
                    }
                    break;
                case 3:
                    {
                        // Voice Over : IMIQ_38
                        _sorryMapMain.Highlight();
                        StateManager.WaitFor(AudioManager.Play(_imiq38));
                    }
                    break;
                case 4:
                    {
                        // Voice Over : IMIQ_39
                        _sorryMapMain.Unhighlight();
                        // Each yellow box takes its empty box's location, so these reads must come
                        // before the empties are disposed below. For example, yellow box 2 lands
                        // at (298, 225).
                        _sorryMapBox1Yellow.Location = _sorryMapBox1Empty.Location;
                        _sorryMapBox2Yellow.Location = _sorryMapBox2Empty.Location;
                        _sorryMapBox3Yellow.Location = _sorryMapBox3Empty.Location;

                        _sorryMapBox1Empty.Dispose();
                        _sorryMapBox2Empty.Dispose();
                        _sorryMapBox3Empty.Dispose();

                        StateManager.WaitFor(AudioManager.Play(_imiq39));
                    }
                    break;
                // Every handler is attached before Enable is called. Each Pressed handler follows
                // the same order: place the full box where the yellow box is, dispose the yellow
                // box, choose the narration for State9, then jump to state 9.
                case 5:
                    {
                        // Enable Hotspots
                        _sorryMapBox1Yellow.PressBegan += (s, e) => _sorryMapBox1Yellow.Highlight();
                        _sorryMapBox2Yellow.PressBegan += (s, e) => _sorryMapBox2Yellow.Highlight();
                        _sorryMapBox3Yellow.PressBegan += (s, e) => _sorryMapBox3Yellow.Highlight();

                        _sorryMapBox1Yellow.PressEnded += (s, e) => _sorryMapBox1Yellow.Unhighlight();
                        _sorryMapBox2Yellow.PressEnded += (s, e) => _sorryMapBox2Yellow.Unhighlight();
                        _sorryMapBox3Yellow.PressEnded += (s, e) => _sorryMapBox3Yellow.Unhighlight();

                        // Clicking on a Post-it note replaces the Yellow Map Box with a full Map Box
                        _sorryMapBox1Yellow.Pressed += (s, e) =>
                        {
                            // The location is copied before Dispose because, once the empty box is
                            // gone, the yellow box is the only holder of this position.
                            _sorryMapBox1Full.Location = _sorryMapBox1Yellow.Location;
                            _sorryMapBox1Yellow.Dispose();
                            // Box 1 maps to _imiq41, box 2 to _imiq42 and box 3 to _imiq43, and
                            // State9 plays whichever was stored by the latest press.
                            _state9Audio = _imiq41;
                            StateManager.GoToState(9);
                        };
                        _sorryMapBox2Yellow.Pressed += (s, e) =>
                        {
                            _sorryMapBox2Full.Location = _sorryMapBox2Yellow.Location;
                            _sorryMapBox2Yellow.Dispose();
                            _state9Audio = _imiq42;
                            StateManager.GoToState(9);
                        };
                        _sorryMapBox3Yellow.Pressed += (s, e) =>
                        {
                            _sorryMapBox3Full.Location = _sorryMapBox3Yellow.Location;
                            _sorryMapBox3Yellow.Dispose();
                            _state9Audio = _imiq43;
                            StateManager.GoToState(9);
                        };

                        // Enabling comes after all three handler sets are in place, so a box can
                        // never be pressed before it has its Pressed handler.
                        _sorryMapBox1Yellow.Enable();
                        _sorryMapBox2Yellow.Enable();
                        _sorryMapBox3Yellow.Enable();
                    }
                    {
                        // Voice Over : IMIQ_40
                        _imiq40.Started += (s, e) =>
                        {
                            // The IsDisposed checks skip any box that has already been pressed and
                            // disposed, so only boxes still waiting start flashing.
                            if (!_sorryMapBox1Yellow.IsDisposed) _sorryMapBox1Yellow.StartFlashing();
                            if (!_sorryMapBox2Yellow.IsDisposed) _sorryMapBox2Yellow.StartFlashing();
                            if (!_sorryMapBox3Yellow.IsDisposed) _sorryMapBox3Yellow.StartFlashing();
                        };
                        _imiq40.Stopped += (s, e) =>
                        {
                            // The same checks apply when the narration stops, so StopFlashing is
                            // never called on a disposed box.
                            if (!_sorryMapBox1Yellow.IsDisposed) _sorryMapBox1Yellow.StopFlashing();
                            if (!_sorryMapBox2Yellow.IsDisposed) _sorryMapBox2Yellow.StopFlashing();
                            if (!_sorryMapBox3Yellow.IsDisposed) _sorryMapBox3Yellow.StopFlashing();
                        };
                        AudioManager.PlayInstruction(_imiq40);
                        // 15000 is the same value State9 passes when it waits for the next press.
                        EnableUserInput(15000);
                    }
                    break;
                default:
                    StateManager.RepeatInteraction();
                    break;
            }
        }

        /// <summary>
        /// State9 is entered only from a Pressed handler in State8. Each entry plays the pressed
        /// box's narration, and then the method checks whether any boxes are left.
        /// </summary>
        [State(9)]
        public void State9()
        {
            switch (StateManager.Interaction)
            {
                case 0:
                    {
                        // Input is turned off before the chosen narration plays. _state9Audio was
                        // set by the handler that sent control here, so it always matches the box
                        // just pressed.
                        DisableUserInput(true);
                        StateManager.WaitFor(AudioManager.Play(_state9Audio));
                    }
                    break;
                case 1:
                    {
                        // Input comes back for the remaining boxes. A press on one of them goes
                        // through its Pressed handler and lands in state 9 again with new audio.
                        EnableUserInput(15000);
                    }
                    break;
                case 2:
                    {
                        // Worked case: after boxes 1 and 3 are pressed, yellow box 2 is not
                        // disposed, so the interaction repeats. Once box 2 is pressed, all three
                        // are disposed and control jumps to interaction 100.
                        if (_sorryMapBox1Yellow.IsDisposed && _sorryMapBox2Yellow.IsDisposed && _sorryMapBox3Yellow.IsDisposed)
                        {
                            StateManager.GoToInteraction(100);
                        }
                        else
                        {
                            StateManager.RepeatInteraction();
                        }
                    }
                    break;
                case 100:
                    {
                        // Interactions 100 and 101 are reached only through case 2's jump, so they
                        // run once, after all three boxes have been pressed.
                        DisableUserInput(true);
                        StateManager.WaitFor(AudioManager.Play(_imiq44));
                    }
                    break;
                case 101:
                    {
                        // Every map graphic is disposed here, including empty and yellow boxes
                        // that earlier steps already disposed, and only then does control move to
                        // state 20.
                        _sorryIcon.Dispose();
                        _sorryTextBox.Dispose();

                        _sorryMapMain.Dispose();
                        _sorryMapBox1Empty.Dispose();
                        _sorryMapBox2Empty.Dispose();
                        _sorryMapBox3Empty.Dispose();
                        _sorryMapBox1Full.Dispose();
                        _sorryMapBox2Full.Dispose();
                        _sorryMapBox3Full.Dispose();
                        _sorryMapBox1Yellow.Dispose();
                        _sorryMapBox2Yellow.Dispose();
                        _sorryMapBox3Yellow.Dispose();

                        StateManager.GoToState(20);
                    }
                    break;
                default:
                    // Any interaction outside 0 to 2 and 100 to 101 is simply repeated.
                    StateManager.RepeatInteraction();
                    break;
            }
        }
    }
}
