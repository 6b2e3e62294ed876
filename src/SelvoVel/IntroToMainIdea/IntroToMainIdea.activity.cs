using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel.IntroToMainIdea
{
	/// <summary>
	/// Activity main functionality.
	/// </summary>
    public partial class IntroToMainIdea : Activity
    {
        private IVisibleComponent _storyBullet1;

		/// <summary>
		/// Handle State 2.  Initialize Assets for State 3
		/// </summary>
		[State(2)]
		public void State2()
		{
			/// <summary>
			/// Switch between the various Interactions.
			/// </summary>
			switch (StateManager.Interaction)
			{
				// Interaction 0 stops audio in progress, blocks input and loads the sprites and
				// clips that later interactions and States 3 and 4 refer to, so those steps only
				// place, show or play them.
				case 0:
                AudioManager.InterruptAudio();
                DisableUserInput(true);

                // _textMainIdea is disposed here, so no later step may touch it.
                _textMainIdea.Dispose();

                _sorryTextBox = InitializeGraphic("sorry_textbox");
                _sorryIcon = InitializeGraphic("Sorry_icon");
                _topicBubble1 = InitializeGraphic("topicbubble1");
                _topicBubble1.HighlightSprite = InitializeGraphic("topicbubble1_hi", (ISprite)_topicBubble1);

                _sorry1Box1 = InitializeGraphic("Sorry1_box1");
                _sorry1Box2 = InitializeGraphic("Sorry1_box2");
                _sorry1Box3 = InitializeGraphic("Sorry1_box3");
                _sorry1Box1.HighlightSprite = InitializeGraphic("Sorry1_box1_hi", (ISprite)_sorry1Box1);
                _sorry1Box2.HighlightSprite = InitializeGraphic("Sorry1_box2_hi", (ISprite)_sorry1Box2);
                _sorry1Box3.HighlightSprite = InitializeGraphic("Sorry1_box3_hi", (ISprite)_sorry1Box3);
                // Only boxes 2 and 3 get a gray sprite, which matches State 3 disabling only those
                // two.
                _sorry1Box2.GraySprite = InitializeGraphic("Sorry1_box2_dim", (ISprite)_sorry1Box2);
                _sorry1Box3.GraySprite = InitializeGraphic("Sorry1_box3_dim", (ISprite)_sorry1Box3);

                _checkButton = InitializeButtonSprite("check_button", "check_button_hi", "check_button_mousedown");
                _checkButton.GraySprite = InitializeGraphic("check_button_dim", (ISprite)_checkButton);

                // The clips marked Negotiable are the opening and closing instructions of the
                // option and hint sequences (6/6b, 16/16b, 19/19b); the rest are Required.
                _imiq2 = InitializeAudio("IMIQ_2", AudioType.Instruction, AudioRequirement.Required);
                _imiq3 = InitializeAudio("IMIQ_3", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq4 = InitializeAudio("IMIQ_4", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq5 = InitializeAudio("IMIQ_5", AudioType.Instruction, AudioRequirement.Required);
                _imiq6 = InitializeAudio("IMIQ_6", AudioType.Instruction, AudioRequirement.Negotiable);
                _imiq6b = InitializeAudio("IMIQ_6b", AudioType.Instruction, AudioRequirement.Negotiable);
                _imiq8 = InitializeAudio("IMIQ_8", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq9 = InitializeAudio("IMIQ_9", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq10 = InitializeAudio("IMIQ_10", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq11 = InitializeAudio("IMIQ_11", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq12 = InitializeAudio("IMIQ_12", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq13 = InitializeAudio("IMIQ_13", AudioType.Instruction, AudioRequirement.Required);
                _imiq14 = InitializeAudio("IMIQ_14", AudioType.Instruction, AudioRequirement.Required);
                _imiq15 = InitializeAudio("IMIQ_15", AudioType.Instruction, AudioRequirement.Required);
                _imiq16 = InitializeAudio("IMIQ_16", AudioType.Instruction, AudioRequirement.Negotiable);
                _imiq16b = InitializeAudio("IMIQ_16b", AudioType.Instruction, AudioRequirement.Negotiable);
                _imiq17 = InitializeAudio("IMIQ_17", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq18 = InitializeAudio("IMIQ_18", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq19 = InitializeAudio("IMIQ_19", AudioType.Instruction, AudioRequirement.Negotiable);
                _imiq19b = InitializeAudio("IMIQ_19b", AudioType.Instruction, AudioRequirement.Negotiable);
                _imiq20 = InitializeAudio("IMIQ_20", AudioType.Instruction, AudioRequirement.Required);
                _imiq29 = InitializeAudio("IMIQ_29", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq90 = InitializeAudio("IMIQ_90", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiq91 = InitializeAudio("IMIQ_91", AudioType.Dialogue_II, AudioRequirement.Required);
                _circleTopicEff = InitializeAudio("Circletopic", AudioType.SFX, AudioRequirement.Required);
                _imiqSorryTitle = InitializeAudio("IMIQ_sorry_title", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiqSorryLine1 = InitializeAudio("IMIQ_sorry_line1", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiqSorryLine2 = InitializeAudio("IMIQ_sorry_line2", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiqSorryLine3 = InitializeAudio("IMIQ_sorry_line3", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiqSorryLine4 = InitializeAudio("IMIQ_sorry_line4", AudioType.Dialogue_II, AudioRequirement.Required);
                _imiqSorryLine5 = InitializeAudio("IMIQ_sorry_line5", AudioType.Dialogue_II, AudioRequirement.Required);
                _incorrect = InitializeAudio("Incorrect", AudioType.SFX, AudioRequirement.Required);
				break;

				case 1:
                _sorryIcon.Location = new Point(540, 347);
                _sorryTextBox.Location = new Point(20, 20);
                _storyTitle = InitializeText("Two Amazing Words: I'm Sorry", 24);
                _storyTitle.BoldAllText();
                // The title is centered within an 800-wide span: a 300-wide title gives x = (800 -
                // 300) / 2 = 250. The topic bubble in interaction 9 is centered the same way.
                _storyTitle.Location = new Point((800 - _storyTitle.Width) / 2, 75);
                // One above the icon's z-index, so the title draws over the icon where they
                // overlap.
                _storyTitle.ZIndex = _sorryIcon.ZIndex + 1;
                _storyLine1 = InitializeText("You use a lot of phrases, but you might have noticed that some have more power than others. One of these is the phrase \"I'm sorry.\" It's the best thing to say when you've hurt a friend's feelings. What can this magical phrase do? It can:", 18);
                _storyLine1.WordWrap = true;
                _storyLine1.Width = 674;
                _storyLine1.Location = new Point(60, 113);
                _storyLine2 = InitializeText("Help you feel better the minute the words \"I'm sorry\" leave your mouth.", 18);
                _storyLine2.Location = new Point(98, 212);
                _storyBullet2 = InitializeText(".", 38);
                _storyBullet2.Location = new Point(80, 189);
                _storyLine3 = InitializeText("Help your friend feel better too. She will probably smile.", 18);
                _storyLine3.Location = new Point(98, 250);
                _storyBullet3 = InitializeText(".", 38);
                _storyBullet3.Location = new Point(80, 227);
                _storyLine4 = InitializeText("Make your friendships stronger.", 18);
                _storyLine4.Location = new Point(98, 288);
                _storyBullet4 = InitializeText(".", 38);
                _storyBullet4.Location = new Point(80, 265);
                _storyLine5 = InitializeText("So the next time you've hurt someone, try it. See how powerful the phrase \"I'm sorry\" can be.", 18);
                _storyLine5.WordWrap = true;
                _storyLine5.Width = 655;
                _storyLine5.Location = new Point(60, 326);
				break;

				case 2:
                // Interactions 3 to 8 then read the title and the five story lines in order,
                // lighting each text in step with its own clip.
                StateManager.WaitFor(AudioManager.Play(_imiq2));
				break;

				case 3:
                StateManager.WaitFor(SyncHighlight(_storyTitle, _imiqSorryTitle));
				break;

				case 4:
				// _circleTopic is created only when L1 differs from L2, and interactions 10 and 11
				// test the same condition. This guard must stay in step with theirs, or
				// interaction 10 would reach a null field.
				if (Student.L1 != Student.L2)
                    _circleTopic = InitializeGraphic("circleTopic");
                StateManager.WaitFor(SyncHighlight(_storyLine1, _imiqSorryLine1));
				break;

				case 5:
                StateManager.WaitFor(SyncHighlight(_storyLine2, _imiqSorryLine2));
				break;

				case 6:
                StateManager.WaitFor(SyncHighlight(_storyLine3, _imiqSorryLine3));
				break;

				case 7:
                StateManager.WaitFor(SyncHighlight(_storyLine4, _imiqSorryLine4));
				break;

				case 8:
                StateManager.WaitFor(SyncHighlight(_storyLine5, _imiqSorryLine5));
				break;

				case 9:
                // Clears the highlighting left by the reading steps before the topic bubble is
                // centered at the top edge.
                SyncHighlightCleanUp();
                _topicBubble1.Location = new Point((800 - _topicBubble1.Width) / 2, 0);
                StateManager.WaitFor(AudioManager.Play(_imiq3));
				break;

				case 10:
				if (Student.L1 != Student.L2)
				{
                    // The circle is shown over the bubble only on this path, with the sound effect
                    // started at 0.5 alongside the _imiq4 narration that the step waits on.
                    _circleTopic.Location = new Point(452, 2);
                    _circleTopic.ZIndex = 99;
                    AudioManager.PlaySfx(_circleTopicEff, 0.5f, false);
                    StateManager.WaitFor(AudioManager.Play(_imiq4));
				}
				break;

				case 11:
				if (Student.L1 != Student.L2)
                    StateManager.WaitFor(AudioManager.Play(_imiq5));
				break;

				case 12:
				// The circle graphic is disposed and let go before the handlers below test it for
				// null, so those tests skip it both when it was released here and when it was never
				// created, when L1 equals L2.
				if (_circleTopic != null) _circleTopic.Dispose();
				_circleTopic = null;
                _topicBubble1.PressBegan += delegate { _topicBubble1.Unhighlight(); if (_circleTopic != null) _circleTopic.Visible = false; };
                _topicBubble1.PressEnded += delegate { _topicBubble1.Unhighlight(); if (_circleTopic != null) _circleTopic.Visible = true; };
                _topicBubble1.Enable();
                _sorry1Box1.PressBegan += delegate { _sorry1Box1.Highlight(); };
                _sorry1Box1.PressEnded += delegate { _sorry1Box1.Unhighlight(); };
                // A pick is taken by the box's own handler (Events region): it sets
                // _answerSelected and arms the check button, or after a wrong check box 1 goes
                // straight on to State 4.
                _sorry1Box1.Pressed += _sorry1Box1_Clicked;
                _sorry1Box1.Enable();
                _sorry1Box2.PressBegan += delegate { _sorry1Box2.Highlight(); };
                _sorry1Box2.PressEnded += delegate { _sorry1Box2.Unhighlight(); };
                _sorry1Box2.Pressed += _sorry1Box2_Clicked;
                _sorry1Box2.Enable();
                _sorry1Box3.PressBegan += delegate { _sorry1Box3.Highlight(); };
                _sorry1Box3.PressEnded += delegate { _sorry1Box3.Unhighlight(); };
                _sorry1Box3.Pressed += _sorry1Box3_Clicked;
                _sorry1Box3.Enable();
                // Set true here, before any check can be pressed, so State 4 sees false only after
                // a wrong check in this run.
                _isCorrectOnFirstAnswer = true;
                // Pressing the check clears any box highlight left by the boxes' PressBegan
                // handlers.
                _checkButton.PressBegan += (s, e) => { _sorry1Box1.Unhighlight(); _sorry1Box2.Unhighlight(); _sorry1Box3.Unhighlight(); };
                // The check sends a pick of box 1 to State 4 and any other, with the incorrect
                // sound, to State 3, which routes on _answerSelected; a wrong check clears the
                // first-try flag that State 4 reads to decide whether the praise plays.
                _checkButton.Pressed += _checkButton_Clicked;
                // PopoutMomet and DropMomet bracket each option prompt, _imiq8 to _imiq10;
                // interaction 13 does the same for _imiq11.
                _imiq8.Started += (s, e) => AudioManager.PopoutMomet();
                _imiq8.Stopped += (s, e) => AudioManager.DropMomet();
                _imiq9.Started += (s, e) => AudioManager.PopoutMomet();
                _imiq9.Stopped += (s, e) => AudioManager.DropMomet();
                _imiq10.Started += (s, e) => AudioManager.PopoutMomet();
                _imiq10.Stopped += (s, e) => AudioManager.DropMomet();
                // Each option prompt brings its box out, a tenth smaller, onto the row under the
                // story, lit while it plays.
                _imiq8.Started += _imiq53_Started;
                _imiq8.Stopped += _imiq53_Stopped;
                _imiq9.Started += _sorry1Box2_Started;
                _imiq9.Stopped += _sorry1Box2_Stopped;
                _imiq10.Started += _sorry1Box3_Started;
                _imiq10.Stopped += _sorry1Box3_Stopped;
                // All handlers are attached before this sequence is built, so the Started events
                // of _imiq8 to _imiq10 are already wired when they fire. The sequence plays the
                // opening instruction, the three prompts in box order, then the closing
                // instruction.
                StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_imiq6, _imiq8, _imiq9, _imiq10, _imiq6b)));
				break;

				case 13:
                _imiq11.Started += (s, e) => AudioManager.PopoutMomet();
                _imiq11.Stopped += (s, e) => AudioManager.DropMomet();
                // The check button is placed and disabled before input opens, so it stays off
                // until a box handler arms it.
                _checkButton.Location = new Point(276, 483);
                _checkButton.Disable(true);
                AudioManager.PlayInstruction(_imiq11);
                // This is the last step of State 2, reached after _imiq11 is started without a
                // wait.
                EnableUserInput(15000, false);
				break;

				default:
                // No case in State 2 changes state, so leaving it depends on the box and check
                // handlers wired in interaction 12.
                StateManager.RepeatInteraction();
				break;
			}
		}

		/// <summary>
		/// State 3
		/// </summary>
		[State(3)]
		public void State3()
		{
			/// <summary>
			/// Switch between the various Interactions.
			/// </summary>
			switch (StateManager.Interaction)
			{
				case 0:
				DisableUserInput(true);
                StateManager.WaitFor(AudioManager.Play(_imiq13));
				break;

				case 1:
				// Routes on the picked box: 2 jumps to the hint at 100 and 3 to the hint at 200,
				// while any other value makes no jump. Both hints jump back to interaction 2, so
				// each routed path reaches the narrowed choice.
				if (_answerSelected == 2) StateManager.GoToInteraction(100); else if (_answerSelected == 3) StateManager.GoToInteraction(200);
				break;

				case 2:
                // Narrows the choice to box 1: boxes 2 and 3 lose their highlight and are
                // disabled, and the check button is hidden.
                _sorry1Box2.Unhighlight(); _sorry1Box3.Unhighlight();
                _sorry1Box2.Disable(true); _sorry1Box3.Disable(true);
                _checkButton.Visible = false;
                AudioSequence seq = InitializeAudioSequence(_imiq16, _imiq17, _imiq16b);
                // Box 1 flashes for as long as the hint sequence plays. State 4 stops the flashing
                // again in case it is still running.
                seq.Started += (s, e) => _sorry1Box1.StartFlashing();
                seq.Stopped += (s, e) => _sorry1Box1.StopFlashing();
                StateManager.WaitFor(AudioManager.PlayInstruction(seq));
				break;

				case 3:
                EnableUserInput(15000, false);
				break;

                case 100:
                    _storyLine3.SetHighlightColor(172, 120, 255);
                    _storyLine3.HighlightText("smile", 1, false, true, true);
                    StateManager.WaitFor(AudioManager.Play(_imiq14));
                    break;

                case 101:
                    _storyLine3.UnHighlightText("smile", 1);
                    StateManager.GoToInteraction(2);
                    break;

                case 200:
                    _storyLine1.SetHighlightColor(243, 85, 18);
                    _storyLine1.HighlightText("power", 1, false, true, true);
                    _storyLine5.SetHighlightColor(243, 85, 18);
                    _storyLine5.HighlightText("powerful", 1, false, true, true);
                    StateManager.WaitFor(AudioManager.Play(_imiq15));
                    break;

                case 201:
                    _storyLine1.UnHighlightText("power", 1);
                    _storyLine5.UnHighlightText("powerful", 1);
                    StateManager.GoToInteraction(2);
                    break;

				default:
                StateManager.RepeatInteraction();
				break;
			}
		}

		/// <summary>
		/// State 4
		/// </summary>
		[State(4)]
		public void State4()
		{
			/// <summary>
			/// Switch between the various Interactions.
			/// </summary>
			switch (StateManager.Interaction)
			{
				case 0:
                DisableUserInput(true);
                // Boxes 2 and 3 are disposed whether or not State 3 disabled them first. Box 1 is
                // stopped and lit because it may arrive still flashing from State 3's hint.
                _sorry1Box2.Dispose(); _sorry1Box3.Dispose();
                _checkButton.Visible = false;
                _sorry1Box1.StopFlashing();
                _sorry1Box1.Highlight();
				break;

				case 1:
				// Praise plays only when the first check was right, reusing _imiq17 from the hint
				// sequence; otherwise this interaction starts nothing to wait on.
				if (_isCorrectOnFirstAnswer)
                    StateManager.WaitFor(AudioManager.Play(InitializeAudioSequence(_imiq18, _imiq19, _imiq17, _imiq19b)));
				break;

				case 2:
                _storyLine1.SetHighlightColor(41, 186, 135);
                _storyLine1.HighlightText("I'm sorry", 1, false, true, true);
                _storyLine2.SetHighlightColor(41, 186, 135);
                _storyLine2.HighlightText("I'm sorry", 1, false, true, true);
                _storyLine5.SetHighlightColor(41, 186, 135);
                _storyLine5.HighlightText("I'm sorry", 1, false, true, true);
                StateManager.WaitFor(AudioManager.Play(_imiq20));
				break;

				case 3:
                // Each highlight is removed with the same text and count it was set with, before
                // the move to State 5.
                _storyLine1.UnHighlightText("I'm sorry", 1);
                _storyLine2.UnHighlightText("I'm sorry", 1);
                _storyLine5.UnHighlightText("I'm sorry", 1);
                StateManager.GoToState(5);
				break;

				default:
                StateManager.RepeatInteraction();
				break;
			}
		}
	}
}
