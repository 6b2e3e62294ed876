/*
 * Two state handlers of one partial activity class. Each call runs one step, chosen by
 * StateManager.Interaction, and any index past the last step repeats the interaction. Steps that
 * start audio or a delay pass it to StateManager.WaitFor, and later steps use fields set in
 * earlier ones. SimileTextSelected presents "like" and "as", then builds a clickable sentence
 * wired to WhatWordClicked. DragWords plays answer feedback, disposes SimileTextSelected's scroll
 * and sentence, builds a drag layout from _data entries, and attaches drop handlers chosen by
 * _dataSet.
 */
using System.IO;
using QuaviTix;
using ValneRex.Attributes;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;

namespace SelvoVel.FigurativelySpeaking
{
	public partial class FigurativelySpeaking : Activity
	{
		#region Activity States

		/// <summary>
		/// Defines a set of similes and matching texts, so select words that create similes
		/// </summary>
		[State(131)]
		public void SimileTextSelected()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// Both narrations are loaded here because steps 1 and 2 attach cue-point
					// handlers to them before they play.
					_inSimilesThingsAreComparedUsingLikeAudio = InitializeAudio("InSimilesThingsAreComparedUsingLike", AudioType.Default);
					_orAsAudio = InitializeAudio("OrAs", AudioType.Default);

					_likeText = InitializeText("like", 88, _scrollGraphic);
					_asText = InitializeText("as", 88, _scrollGraphic);

					StateManager.WaitFor(AudioManager.Play(_clickSfxAudio));
					break;

				case 1:
					_likeText.Location = new Point(235, 280);
					_likeText.SetHighlightColor(_defaultHighlightColor);

					_asText.Location = new Point(475, 280);
					_asText.SetHighlightColor(_defaultHighlightColor);

					// The handler is attached one step before this narration plays, so its cue
					// point can highlight "like" during playback.
					_inSimilesThingsAreComparedUsingLikeAudio.CuePointReached += (sender, args) => _likeText.Highlight();
					break;

				case 2:
					StateManager.WaitFor(AudioManager.Play(_inSimilesThingsAreComparedUsingLikeAudio));

					// This handler is attached while the first narration plays, ahead of step 4,
					// where _orAsAudio starts.
					_orAsAudio.CuePointReached += (sender, args) => _asText.Highlight();
					break;

				case 3:
					// "like" stays highlighted for these 750 ms and is cleared only in step 4.
					StateManager.WaitFor(Delay(750, true));
					break;

				case 4:
					_likeText.Unhighlight();
					StateManager.WaitFor(AudioManager.Play(_orAsAudio));
					break;

				case 5:
					// "as" stays highlighted for 1250 ms before step 6 clears it and disposes the
					// intro texts.
					StateManager.WaitFor(Delay(1250, true));
					break;

				case 6:
					_asText.Unhighlight();

					_simileSelectText.Dispose();
					_likeText.Dispose();
					_asText.Dispose();

					var letsReadThisSimileAudio = InitializeAudio("LetsReadThisSimile", AudioType.Default);
					// This audio is not played in this state; DragWords plays it as the feedback
					// narration when _dataSet is 1.
					_theWordsLikeOrAsUsedInSimilesAudio = InitializeAudio("TheWordsLikeOrAsUsedInSimiles", AudioType.Default);

					_selectWhatWordText = _paragraphTextFactory.Create("The pond was like a mirror.");
					// "like" is registered as the word that can be chosen in the sentence.
					_selectWhatWordText.AddChoice("like", 1);
					_selectWhatWordText.TextObject.ChangeParentTo(_scrollGraphic);
					_selectWhatWordText.TextObject.FontSize = 76;
					_selectWhatWordText.TextObject.Width = 650;
					_selectWhatWordText.Location = new Point(150, 170);
					_selectWhatWordText.HighlightColor = _defaultHighlightColor;
					StateManager.WaitFor(AudioManager.Play(letsReadThisSimileAudio));
					break;

				case 7:
					var pondLikeMirrorAudio = InitializeAudio("PondLikeMirror", AudioType.Default);
					// The highlighter follows the pond narration over the sentence text and stays
					// alive until step 9 disposes it.
					_highlighter = _audioSyncHighlighterFactory.Create(pondLikeMirrorAudio, _selectWhatWordText.TextObject, false);
					StateManager.WaitFor(AudioManager.Play(pondLikeMirrorAudio));
					break;

				case 8:
					var tellsThatComparisonIsSimileAudio = InitializeAudio("TellsThatComparisonIsSimile", AudioType.Default);
					// Highlighting left on the sentence by the read-aloud is cleared before the
					// instruction plays.
					_selectWhatWordText.TextObject.Unhighlight();
					StateManager.WaitFor(AudioManager.PlayInstruction(tellsThatComparisonIsSimileAudio));
					break;

				case 9:
					_highlighter.Dispose();
					// Clicks are routed to WhatWordClicked only after the highlighter is gone;
					// input is then enabled with the values 15000 and false.
					_selectWhatWordText.TextObject.Pressed += WhatWordClicked;
					_selectWhatWordText.Enable();
					EnableUserInput(15000, false);
					break;

				default:
					StateManager.RepeatInteraction();
					break;
			}
		}

		/// <summary>
		/// Defines a give given drag words appropriate for given phrase
		/// </summary>
		[State(141)]
		public void DragWords()
		{
			switch (StateManager.Interaction)
			{
				case 0:
					// _correctAnswer picks which response-audio key is read from _data.
					var clickSfx = InitializeAudio(_correctAnswer ? _data["CorrectResponseAudio"] : _data["IncorrectResponseAudio"], AudioType.Default);
					// Data set 1 reuses the narration loaded in SimileTextSelected; every other
					// data set loads the clown narration.
					var paulaComparedAudio = _dataSet == 1 ? _theWordsLikeOrAsUsedInSimilesAudio : InitializeAudio("PaulaComparedToClown", AudioType.Default);
					var whatDoAudio = InitializeAudio(_data["WhatDoesThisMeanAudio"], AudioType.Default);

					if (_correctAnswer)
					{
						var sequence = InitializeAudioSequence(_correctSfxAudio, 
							                                   clickSfx, 
															   paulaComparedAudio, 
															   whatDoAudio);
						StateManager.WaitFor(AudioManager.Play(sequence));
					}
					else
					{
						// On a wrong answer, only data sets 1 and 3 build a sequence, and only set
						// 1 adds _rememberAudio; for any other value this step waits on nothing.
						if (_dataSet == 1)
						{
							var sequence = InitializeAudioSequence(_incorrectSfx2Audio, 
							                                       _oopsAudio, 
																   clickSfx, 
																   _rememberAudio,
																   paulaComparedAudio, 
																   whatDoAudio);
							StateManager.WaitFor(AudioManager.Play(sequence));
						}
						else if (_dataSet == 3)
						{
							var sequence = InitializeAudioSequence(_incorrectSfx2Audio, 
							                                       _oopsAudio, 
																   clickSfx, 
																   paulaComparedAudio, 
																   whatDoAudio);
							StateManager.WaitFor(AudioManager.Play(sequence));
							
						}
					}
					break;

				case 1:
					// The simile scroll and sentence from SimileTextSelected are removed before
					// the drag layout is built.
					_scrollGraphic.Dispose();
					_selectWhatWordText.Dispose();

					// Holds one placeholder for each of the three blanks in _dragDropText.
					_blankText = new [] { BlankLine, BlankLine, BlankLine };

					_topScrollGraphic = InitializeGraphic("TopScroll", _backgroundGraphic);

					_bannerGraphic = InitializeGraphic("Banner", _backgroundGraphic);

					// Three banner rectangles, one per blank; their sizes and positions are set
					// just below.
					_recBlankTextSprites = new [] { InitializeRectangleSprite(_bannerGraphic),
													InitializeRectangleSprite(_bannerGraphic),
													InitializeRectangleSprite(_bannerGraphic) };
					
					foreach (var sprite in _recBlankTextSprites)
						sprite.Height = 35;

					_recBlankTextSprites[0].Width = 165;
					_recBlankTextSprites[0].Location = new Point(200, 95);

					_recBlankTextSprites[1].Width = 350;
					_recBlankTextSprites[1].Location = new Point(400, 95);

					_recBlankTextSprites[2].Width = 260;
					_recBlankTextSprites[2].Location = new Point(100, 135);

					// This offset shifts the top scroll and the option column; it is 20 for data
					// set 1 and 0 otherwise.
					var firstScrollYCoordinate = 0;

					var letsFirstThinkAudio = InitializeAudio(_data["LetsFirstThinkAudio"], AudioType.Default);
					StateManager.WaitFor(AudioManager.Play(letsFirstThinkAudio));
					_totheSentenceAudio = InitializeAudio("ToTheSentence", AudioType.Default);

					_graphic = InitializeGraphic(_data["Graphic"], _backgroundGraphic);

					// The order of the options matters, because step 4 attaches drop handlers by
					// index.
					_dragOptions = new [] { InitializeText(_data["DragOption1"], 32, _backgroundGraphic),
											InitializeText(_data["DragOption2"], 32, _backgroundGraphic),
											InitializeText(_data["DragOption3"], 32, _backgroundGraphic),
											InitializeText(_data["DragOption4"], 32, _backgroundGraphic),
											InitializeText(_data["DragOption5"], 32, _backgroundGraphic) };

					_choicesAudioArray = new [] { InitializeAudio(_data["CunstructionAudio1"], AudioType.Default),
												  InitializeAudio(_data["CunstructionAudio2"], AudioType.Default),
												  InitializeAudio(_data["CunstructionAudio3"], AudioType.Default),
												  InitializeAudio(_data["CunstructionAudio4"], AudioType.Default),
												  InitializeAudio(_data["CunstructionAudio5"], AudioType.Default) };

					_nounAudio = InitializeAudio(_data["NounAudio"], AudioType.Default);

					// Only data sets 1 and 3 resize and place the graphic; any other value leaves
					// it as loaded.
					if (_dataSet == 1)
					{
						firstScrollYCoordinate = 20;
						_graphic.Resize(233.5, 227.5);
						_graphic.Location = new Point(90, 50);
					}
					else if (_dataSet == 3)
					{
						_graphic.Resize(211, 226);
						_graphic.Location = new Point(115, 55);
					}

					// For data set 1 the text is "Mirrors " + blank + ", " + blank + " , and " +
					// blank + " .", so it has three blanks.
					_dragDropText = InitializeText((_dataSet == 1 ? "Mirrors " : "Clowns ") + BlankLine + ", " + BlankLine + " , and " + BlankLine + " .", 32, _bannerGraphic);

					for (var i = 0; i < _dragOptions.Length; i++)
					{
						_dragOptions[i].SetHighlightColor(_defaultHighlightColor);
						// The options stack at x 400, 50 apart: for data set 1 y is 70, 120, 170,
						// 220, 270, and otherwise 50 through 250.
						_dragOptions[i].Location = new Point(400, 50 * (i + 1) + firstScrollYCoordinate);
					}

					_topScrollGraphic.Location = new Point(0, firstScrollYCoordinate);
					_bannerGraphic.Location = new Point(-10, 310);

					// This 380 by 450 rectangle at x 400 spans the whole option column.
					_recDragAreaSprite = InitializeRectangleSprite(_backgroundGraphic);
					_recDragAreaSprite.Width = 380;
					_recDragAreaSprite.Height = 450;
					_recDragAreaSprite.Location = new Point(400, 0);
					break;

				case 2:
					var dragThreePhaseAudio = InitializeAudio(_data["DragThreePhaseAudio"], AudioType.Default);
					StateManager.WaitFor(AudioManager.Play(dragThreePhaseAudio));

					_dragDropText.Width = 640;
					_dragDropText.Location = new Point(100, 95);
					_dragDropText.SetHighlightColor(_defaultHighlightColor);
					// The options stay highlighted during this narration and are unhighlighted at
					// the start of step 3.
					HighlightDragOptions();
					break;

				case 3:
					UnhighlightDragOptions();

					// HighlightText is called once per blank, with i running 1, 2, 3.
					for (var i = 1; i < 4; i++)
					{
						_dragDropText.HighlightText(BlankLine, i, false, true);
					}
					StateManager.WaitFor(AudioManager.Play(_totheSentenceAudio));
					break;

				case 4:
					// One slot per blank in the sentence.
					_dragSentenceAudioArray = new IAudio[3];

					_dragDropText.Unhighlight();

					foreach (var dragOption in _dragOptions)
					{
						// Every option becomes draggable and reports pickups to OnItemPickedUp.
						dragOption.Dragging.IsEnabled = true;
						dragOption.PressBegan += OnItemPickedUp;
						dragOption.Enable();
					}

					// In data set 1 options 0 and 2 drop as correct, and in set 3 options 1 and 3
					// do. Option 4 is correct in both, giving three correct words, one per blank.
					// For other data sets only option 4 gets a drop handler.
					if (_dataSet == 1)
					{
						_dragOptions[0].PressEnded += DropCorrectWord;
						_dragOptions[1].PressEnded += DropIncorrectWord;
						_dragOptions[2].PressEnded += DropCorrectWord;
						_dragOptions[3].PressEnded += DropIncorrectWord;
					}
					else if (_dataSet == 3)
					{
						_dragOptions[0].PressEnded += DropIncorrectWord;
						_dragOptions[1].PressEnded += DropCorrectWord;
						_dragOptions[2].PressEnded += DropIncorrectWord;
						_dragOptions[3].PressEnded += DropCorrectWord;
					}

					_dragOptions[4].PressEnded += DropCorrectWord;

					EnableUserInput(15000, false);
					break;

				default:
					// Any index past the last step repeats the interaction.
					StateManager.RepeatInteraction();
					break;
			}
		}

		#endregion
	}
}
