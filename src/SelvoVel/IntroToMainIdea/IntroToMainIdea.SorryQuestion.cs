/*
 * Runs three linked states of a two-choice question inside the activity. State 5 swaps in the
 * second topic bubble and answer boxes, narrates each item, then wires the answer boxes and the
 * check button. State 6 handles a wrong pick, and state 7 handles the right pick before moving to
 * state 8. Each state method switches on StateManager.Interaction, and a default case repeats the
 * current interaction. The fields _answerSelected and _isCorrectOnFirstAnswer are reset in state
 * 5, set by the press handlers and read again in state 7.
 */
using QuaviTix;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Manager;
using ValneRex.Sprites;


namespace SelvoVel.IntroToMainIdea
{
	public partial class IntroToMainIdea : Activity
	{
        [State(5)]
        public void State5()
        {
            switch (StateManager.Interaction)
            {
				case 0:
					// _answerSelected uses 0 for no pick, 1 for the first box and 2 for the second
					// box. The check button handler reads this value when it is pressed.
					_answerSelected = 0;
					_isCorrectOnFirstAnswer = true;
					// The previous question's box and bubble are disposed before their
					// replacements are created.
					_sorry1Box1.Dispose();
					_topicBubble1.Dispose();
					
					_topicBubble2 = InitializeGraphic("topicbubble2");
					_topicBubble2.HighlightSprite = InitializeGraphic("topicbubble2_hi", _topicBubble2);

					_sorry2Box1 = InitializeGraphic("Sorry2_box1");
					_sorry2Box1.HighlightSprite = InitializeGraphic("Sorry2_box1_hi", _sorry2Box1);
					_sorry2Box1.GraySprite = InitializeGraphic("Sorry2_box1_dim", _sorry2Box1);
					
					_sorry2Box2 = InitializeGraphic("Sorry2_box2");
					_sorry2Box2.HighlightSprite = InitializeGraphic("Sorry2_box2_hi", _sorry2Box2);

					_imiq21 = InitializeAudio("IMIQ_21", AudioType.Primary, AudioRequirement.Mandatory);
					_imiq22 = InitializeAudio("IMIQ_22", AudioType.Primary, AudioRequirement.Mandatory);
					_imiq23 = InitializeAudio("IMIQ_23", AudioType.Primary, AudioRequirement.Mandatory);
					_imiq24 = InitializeAudio("IMIQ_24", AudioType.Secondary, AudioRequirement.Mandatory);
					_imiq25 = InitializeAudio("IMIQ_25", AudioType.Secondary, AudioRequirement.Mandatory);
					_imiq26 = InitializeAudio("IMIQ_26", AudioType.Secondary, AudioRequirement.Mandatory);
					_imiq27 = InitializeAudio("IMIQ_27", AudioType.Secondary, AudioRequirement.Mandatory);
					_imiq28 = InitializeAudio("IMIQ_28", AudioType.Secondary, AudioRequirement.Mandatory);
					_imiq30 = InitializeAudio("IMIQ_30", AudioType.Secondary, AudioRequirement.Mandatory);
					_imiq31 = InitializeAudio("IMIQ_31", AudioType.Primary, AudioRequirement.Mandatory);
					_imiq32 = InitializeAudio("IMIQ_32", AudioType.Primary, AudioRequirement.Mandatory);
					_imiq33 = InitializeAudio("IMIQ_33", AudioType.Secondary, AudioRequirement.Mandatory);
					_imiq34 = InitializeAudio("IMIQ_34", AudioType.Secondary, AudioRequirement.Mandatory);
					_imiq35 = InitializeAudio("IMIQ_35", AudioType.Primary, AudioRequirement.Mandatory);

					break;
				
				case 1:
					_circleLarge = InitializeGraphic("circleLarge");
					_topicBubble2.Location = new Common.Point (110, 1);
					// While the bubble is held down it replays _imiq28 and stays highlighted.
					// Releasing it removes the highlight.
					_topicBubble2.PressBegan += (s, e) => {
						AudioManager.Play(_imiq28);
						_topicBubble2.Highlight();
					};
					_topicBubble2.PressEnded += (s, e) => _topicBubble2.Unhighlight();
					_topicBubble2.Enable();
					StateManager.WaitFor (AudioManager.Play(_imiq21));
					break;

				case 2:
					_circleSkinny = InitializeGraphic("circleSkinny");
					StateManager.WaitFor (AudioManager.Play(_imiq22));
					break;
				
				case 3:
					_circleLarge.Location = new Common.Point (0, 54);
					// Cases 3 and 5 only move a circle and play a sound effect, and unlike the
					// narrated cases they do not call WaitFor.
					AudioManager.PlaySfx(_circleTopicEff, 0.5f);
					break;
				
				case 4:
					StateManager.WaitFor (AudioManager.Play(_imiq23));
					break;
				
				case 5:
					_circleSkinny.Location = new Common.Point (0, 300);
					AudioManager.PlaySfx(_circleTopicEff, 0.5f);
					break;
				
				case 6:
					StateManager.WaitFor (AudioManager.Play(_imiq24));
					break;
				
				case 7:
					_circleLarge.Dispose();
					_circleSkinny.Dispose();

					// Both answer boxes are scaled by 0.9 and placed side by side at y 370, and
					// each is highlighted while its audio plays.
					_sorry2Box1.Resize(0.9, true);
					_sorry2Box1.Location = new Common.Point (78, 370);
					_sorry2Box1.Highlight();
					StateManager.WaitFor (AudioManager.Play(_imiq25));
					break;

				case 8:
					_sorry2Box1.Unhighlight();
					_sorry2Box2.Highlight();
					_sorry2Box2.Resize(0.9, true);
					_sorry2Box2.Location = new Common.Point (295, 370);
					StateManager.WaitFor (AudioManager.Play(_imiq26));
					break;

				case 9:
					_sorry2Box2.Unhighlight();
					
					// These handlers tie the boxes' flashing to the _imiq11 instruction: the boxes
					// flash while it plays, and the check button stops flashing and is disabled.
					// Either handler returns early when a box field is null.
					AudioEventHandler beg = (s, e) =>
					{
						if (_sorry2Box1 == null || _sorry2Box2 == null)
							return;

						_sorry2Box1.StartFlashing();
						_sorry2Box2.StartFlashing();
						_checkButton.StopFlashing();
						_checkButton.Disable(true);
					};


					AudioEventHandler end = (s, e) =>
					{
						if (_sorry2Box1 == null || _sorry2Box2 == null)
							return;
						_sorry2Box1.StopFlashing();
						_sorry2Box2.StopFlashing();
					};
					
					_imiq11.Started += beg;
					_imiq11.Stopped += end;
					
					_sorry2Box1.PressBegan += (s, e) => {
						AudioManager.Play(_imiq25);
						_sorry2Box1.StopFlashing();
						_sorry2Box1.Highlight();
					};
					_sorry2Box1.PressEnded += (s, e) => _sorry2Box1.Unhighlight();
					// Picking the first box always enables the check button and makes it flash, so
					// the choice is only judged when the check button is pressed.
					_sorry2Box1.Pressed += (s, e) => {
						_sorry2Box1.Highlight();
						_sorry2Box2.Unhighlight();
						_answerSelected = 1;
						_checkButton.Enable(true);
						_checkButton.StartFlashing();
					};
					
					_sorry2Box2.PressBegan += (s, e) => {
						AudioManager.Play(_imiq27);
						_sorry2Box2.StopFlashing();
						_sorry2Box2.Highlight();
					};
					_sorry2Box2.PressEnded += (s, e) => _sorry2Box2.Unhighlight();
					// On a retry the second box skips the check button. For example, if box 1 is
					// checked first, _isCorrectOnFirstAnswer becomes false and the state moves to
					// 6; a later press on box 2 then goes straight to state 7.
					_sorry2Box2.Pressed += (s, e) => {
						_sorry2Box1.Unhighlight();
						_sorry2Box2.Highlight();
						_answerSelected = 2;
						if (!_isCorrectOnFirstAnswer) {
							StateManager.GoToState(7);
						} else {
							_checkButton.Enable(true);
							_checkButton.StartFlashing();
						}
					};
					
					// When _answerSelected is 1, this plays the incorrect sound, clears the
					// first-try flag and moves to state 6. When it is 2, it moves to state 7. When
					// it is 0, the handler only disables the button.
					_checkButton.Pressed += (s, e) => {
						if (_answerSelected == 1) {
							AudioManager.PlaySfx(_incorrect, 0.5f);
							_isCorrectOnFirstAnswer = false;
							StateManager.GoToState(6);
						} else if (_answerSelected == 2) {
							StateManager.GoToState(7);
						}
						_checkButton.Disable(true);
					};
					
					_sorry2Box2.Enable();
					_sorry2Box1.Enable();
					EnableUserInput( 15000 );
					// The check button is shown but stays disabled until a box is pressed. The
					// instruction plays last, so the handlers on _imiq11 run after everything is
					// wired.
					_checkButton.Location = new Common.Point(276, 502);
					_checkButton.Visible = true;
					_checkButton.Disable(true);
					AudioManager.PlayInstruction(_imiq11);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
            }
        }

		[State(6)]
        public void State6()
        {
            switch (StateManager.Interaction)
            {
				case 0:
					// Box 1 is disabled here, so after a wrong pick only box 2 can still be
					// chosen, and case 2 also hides the check button.
					DisableUserInput( true );
					_sorry2Box1.Unhighlight();
					_sorry2Box1.Disable(true);
					StateManager.WaitFor (AudioManager.Play(InitializeAudioSequence(_imiq30, _imiq31)));
					break;
				case 1:
					StateManager.WaitFor (AudioManager.PlayInstruction(_imiq32));
					break;
				case 2:
					_checkButton.Visible = false;
					_imiq33.Started += bet;
					_imiq33.Stopped += beu;
					StateManager.WaitFor (AudioManager.PlayInstruction(_imiq33));
					break;
				case 3:
					EnableUserInput( 15000 );
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
		
		[State(7)]
        public void State7()
        {
			switch (StateManager.Interaction)
            {
				case 0:
					DisableUserInput( true );
					_sorry2Box1.Dispose();
					_checkButton.Dispose();
					AudioManager.InterruptAudio();
					_sorry2Box2.StopFlashing();
					
					// After a wrong first answer, this jumps to interaction 2 and skips the
					// _imiq18 and _imiq34 sequence. Both paths then play _imiq35 before going to
					// state 8.
					if (!_isCorrectOnFirstAnswer) StateManager.GoToInteraction(2);
					break;
				case 1:
					StateManager.WaitFor (AudioManager.Play(InitializeAudioSequence(_imiq18, _imiq34)));
					break;
				case 2:
					StateManager.WaitFor (AudioManager.Play(_imiq35));
					break;
				case 3:
					StateManager.GoToState(8);
					break;
				default:
					StateManager.RepeatInteraction();
					break;
			}
		}
	}
}
