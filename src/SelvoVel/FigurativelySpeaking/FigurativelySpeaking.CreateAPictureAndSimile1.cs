/*
 * Runs four numbered states of the activity as step-by-step scripts: each state method switches on
 * StateManager.Interaction, and each case builds or tears down sprites and audio, then usually
 * hands the playback or motion it started to StateManager.WaitFor. CreateAPicture plays the
 * sentence built from the drag choices, swaps in a banner prompt, then slides in a side scroll
 * holding two columns of three choice buttons before enabling input. DoneCreateAPicture replaces
 * that scene with the scroll, swaps a graphic for a final graphic, plays an Alert video, and jumps
 * to the simile or metaphor state depending on _dataSet. WhichSentenceIsSimile1 and its Results
 * state read two sentences aloud, let the learner press one, give feedback, then load a second
 * pair. Fields carry sprites and audio from one state to the next, so creation and disposal order
 * across states matters.
 */
namespace SelvoVel.FigurativelySpeaking
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValneRex;
    using ValneRex.Manager;
    using ValneRex.Sprites;
    using QuaviTix;
    using ValneRex.Event;
    using ValneRex.Media;
    using ValneRex.Attributes;
    using ValneRex.Enum;
    using SelvoVel.EvidenceNeeded;

    public partial class FigurativelySpeaking : Activity
    {
        #region State Machine

        #region " Create A Picture "
        [State(151)]
        public void CreateAPicture()
        {
            // Each case is one step of the state; the rest of a case keeps running after WaitFor
            // is called, because WaitFor is an ordinary call.
            switch (this.StateManager.Interaction)
            {
                case 0:
                    // The clips play as drag item 0, item 1, the "and" clip, then item 2, so
                    // _dragSentenceAudioArray must hold at least three entries.
                    AudioSequence introSeq = InitializeAudioSequence(_correctSfxAudio, _nounAudio, _dragSentenceAudioArray[0],
                        _dragSentenceAudioArray[1], _andAudio, _dragSentenceAudioArray[2]);
                    this.StateManager.WaitFor(this.AudioManager.Play(introSeq, false));
                    break;
                case 1: // Initialize Components.
                    // Only drag options 1 and 3 are disposed here, so _dragOptions needs at least
                    // four entries.
                    this._dragOptions[1].Dispose();
                    this._dragOptions[3].Dispose();
                    this._dragDropText.Dispose();
                    // Background2 must exist before the castle below, because the castle is
                    // created as its child.
                    this._background2Graphic = InitializeGraphic(_data["CreateImageBackground"]);
                    this._selectWhatWordText = _paragraphTextFactory.Create(_data["SelectWhatWordText"]);
                    this._simileMetaphorAudio = this.InitializeAudio(this._data["SelectWhatWordAudio"], AudioType.UI, AudioRequirement.Required, true);
                    IAudio createAudio = this.InitializeAudio(this._data["CreateAPictureAudio"],
                        AudioType.UI, AudioRequirement.Required, true);
                    // The create clip is handed to WaitFor first, and the layout code after it in
                    // this case still runs in the same call.
                    this.StateManager.WaitFor(this.AudioManager.Play(createAudio, false));

                    // Only data set 1 gets the castle overlay; its ZIndex of 15 puts it above the
                    // background, which is set to 0 just below.
                    if (this._dataSet == 1)
                    {
                        this._castleGraphic = this.InitializeGraphic(Convert.ToString("PondScene_Castle"), this._background2Graphic);
                        _castleGraphic.Location = new Point(0, 0);
                        _castleGraphic.ZIndex = 15;
                    }
                    this._background2Graphic.Location = new Point(0, 0);
                    this._background2Graphic.ZIndex = 0;
                    this._bannerGraphic = this.InitializeGraphic("Banner");
                    this._bannerGraphic.Location = new Point(-10, 290);
                    this._bannerGraphic.ZIndex = 0;
                    // The prompt text is moved under the banner before its font size, location and
                    // highlight color are set.
                    this._selectWhatWordText.ChangeParentTo(this._bannerGraphic);
                    this._selectWhatWordText.TextObject.FontSize = 45;
                    this._selectWhatWordText.Location = new Point(115, 100);
                    // The highlight color is set here so the Highlight call in case 2 uses the
                    // activity's default color.
                    this._selectWhatWordText.TextObject.SetHighlightColor(this._defaultHighlightColor);

                    break;
                case 2: // When you click on a noun or a verb should highlight.
                    // The whole prompt stays highlighted while the select-word clip plays, and
                    // case 3 removes the highlight.
                    this._selectWhatWordText.TextObject.Highlight();
                    this.StateManager.WaitFor(this.AudioManager.Play(this._simileMetaphorAudio, false));
                    break;
                case 3:// Opening of the scroll.
                    // The first background is disposed here; DoneCreateAPicture case 1 creates a
                    // new one under the same field.
                    this._backgroundGraphic.Dispose();
                    // These two clips are created now because the instruction sequences in cases 4
                    // and 5 need them.
                    this._chooseTheAudio = this.InitializeAudio("ChooseThe", AudioType.UI, AudioRequirement.Required, true);
                    this._makeImageAuthorWantsAudio = this.InitializeAudio("MakeImageAuthorWants", AudioType.UI, AudioRequirement.Required, true);
                    this._selectWhatWordText.TextObject.Unhighlight();

                    this._sideScrollGraphic = this.InitializeGraphic("SideScroll");
                    this._dividerGraphic = this.InitializeGraphic("Divider", this._sideScrollGraphic);
                    this._dividerGraphic.Resize(22, 204);
                    this._dividerGraphic.Location = new Point(174, 193);
                    this._smallThoughtGraphic = this.InitializeGraphic("SmallThoughtBubble", this._sideScrollGraphic);
                    // This _graphic sits inside the small thought bubble; DoneCreateAPicture later
                    // points the field at a new sprite on the scroll.
                    this._graphic = this.InitializeGraphic(_data["Graphic"], this._smallThoughtGraphic);
                    this._graphic.Resize(70.05, 68.25);
                    this._graphic.Location = new Point(56, 23);

                    this._itemOneAudio = this.InitializeAudio(this._data["ItemOneAudio"],
                        AudioType.UI, AudioRequirement.Required, true);
                    this._itemTwoAudio = this.InitializeAudio(this._data["ItemTwoAudio"],
                        AudioType.UI, AudioRequirement.Required, true);

                    // The row index sets each button's height as 160 + 90 * i, so three buttons
                    // land at y 160, 250 and 340.
                    var i = 0;
                    this._leftChoicesGraphics = new[] { this.InitButtonHelper(_data["LeftButtonOne"]),
                        this.InitButtonHelper(this._data["LeftButtonTwo"]), this.InitButtonHelper(this._data["LeftButtonThree"]) };
                    foreach (var graphic in this._leftChoicesGraphics)
                    {
                        AudioEventHandler started = null, stopped = null;

                        graphic.Location = new Point(55, 160 + (90 * i));
                        var hiddenChildren = new List<ISprite>();
                        // While _itemOneAudio plays, this button's visible children are hidden.
                        // hiddenChildren records only the ones that were visible, so Stopped
                        // restores just those, leaving already-hidden children hidden. Clear then
                        // empties the list for the next play. Each button gets its own list
                        // through the closure.
                        this._itemOneAudio.Started += started = (s, e) =>
                        {
                            hiddenChildren.AddRange(graphic.Children.Where(child => child.Visible));
                            foreach (var visibleComponent in hiddenChildren)
                            {
                                visibleComponent.Visible = false;
                            }
                        };
                        this._itemOneAudio.Stopped += stopped = (s, e) =>
                        {
                            foreach (var visibleComponent in hiddenChildren)
                                visibleComponent.Visible = true;
                            hiddenChildren.Clear();
                        };
                        // Every choice button's press goes to BannerChoiceclicked, and Enable is
                        // called after the handler is attached.
                        graphic.Pressed += new EventHandler<PressEventArgs>(BannerChoiceclicked);
                        graphic.Enable();
                        i++;
                    }

                    // The counter is reset so the right column also starts at y 160, at x 200
                    // instead of 55.
                    i = 0;
                    this._rightChoicesGraphics = new[] { this.InitButtonHelper(_data["RightButtonOne"]),
                        this.InitButtonHelper(this._data["RightButtonTwo"]), this.InitButtonHelper(this._data["RightButtonThree"]) };
                    foreach (var graphic in this._rightChoicesGraphics)
                    {
                        AudioEventHandler started = null, stopped = null;
                        graphic.Location = new Point(200, 160 + (90 * i));
                        var hiddenChildren = new List<ISprite>();
                        // The right column hooks the same _itemOneAudio Started and Stopped events
                        // as the left column, so buttons in both columns hide their children
                        // during that clip.
                        this._itemOneAudio.Started += started = (s, e) =>
                        {
                            hiddenChildren.AddRange(graphic.Children.Where(child => child.Visible));
                            foreach (var visibleComponent in hiddenChildren)
                            {
                                visibleComponent.Visible = false;
                            }
                        };
                        this._itemOneAudio.Stopped += stopped = (s, e) =>
                        {
                            foreach (var visibleComponent in hiddenChildren)
                                visibleComponent.Visible = true;
                            hiddenChildren.Clear();
                        };
                        graphic.Pressed += new EventHandler<PressEventArgs>(BannerChoiceclicked);
                        graphic.Enable();
                        i++;
                    }

                    // Six art images are loaded into their fields through out parameters, one for
                    // each button in the two columns.
                    this.InitImageHelper(out this._left1Art, this._data["LeftOneArt"]);
                    this.InitImageHelper(out this._left2Art, this._data["LeftTwoArt"]);
                    this.InitImageHelper(out this._left3Art, this._data["LeftThreeArt"]);
                    this.InitImageHelper(out this._right1Art, this._data["RightOneArt"]);
                    this.InitImageHelper(out this._right2Art, this._data["RightTwoArt"]);
                    this.InitImageHelper(out this._right3Art, this._data["RightThreeArt"]);

                    this._checkButtonGraphic = this.InitializeGraphic("CheckButton", this._sideScrollGraphic);
                    // The highlight sprite is created as a child of the check button itself.
                    this._checkButtonGraphic.HighlightSprite = this.InitializeGraphic("CheckButton_hi", this._checkButtonGraphic);

                    this._smallThoughtGraphic.Location = new Point(75, 50);
                    // The side scroll starts at x -340 and moves to 0 over 1500, while the banner
                    // moves to x -900; both moves are passed to one WaitFor.
                    this._sideScrollGraphic.Location = new Point(-340, 0);
                    this._checkButtonGraphic.Location = new Point(148, 420);

                    this.StateManager.WaitFor(
                        this._sideScrollGraphic.MoveTo(new Point(0, 0), 1500),
                            this._bannerGraphic.MoveTo(new Point(-900, 290), 1500));//Banner is moving to left to exit.
                    break;
                case 4:
                    // The instruction reads "choose the", item one, "and", item two, then the
                    // make-image clip, through PlayInstruction rather than Play.
                    AudioSequence chooseAudio = InitializeAudioSequence(_chooseTheAudio, _itemOneAudio, _andAudio, 
                        _itemTwoAudio, _makeImageAuthorWantsAudio);
                    this.StateManager.WaitFor(this.AudioManager.PlayInstruction(chooseAudio, false));
                    break;
                case 5:
                    AudioSequence guideSequnce = InitializeAudioSequence(_simileMetaphorAudio, _chooseTheAudio, 
                        _itemOneAudio, _andAudio, _itemTwoAudio, _makeImageAuthorWantsAudio);
                    // The guide sequence is the case 4 instruction with the select-word clip in
                    // front of it; it is registered with SetLastInstruction and not played here.
                    this.AudioManager.SetLastInstruction(guideSequnce);
                    this.EnableUserInput(15000, false);
                    break;
                // Interactions past 5 call RepeatInteraction, so this state stays at that point
                // until something else changes the state.
                default:
                    this.StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region " Done Create A Picture "
        [State(162)]
        public void DoneCreateAPicture()
        {
            switch (this.StateManager.Interaction)
            {
                case 0:
                    // The side scroll from CreateAPicture case 3 is disposed before the praise
                    // sequence: correct sound, GoodJob, then the ImageOf clip.
                    this._sideScrollGraphic.Dispose();

                    IAudio IAmDone = this.InitializeAudio("GoodJob", AudioType.UI, AudioRequirement.Required, true);
                    IAudio sentence = this.InitializeAudio(this._data["ImageOfAudio"],
                        AudioType.UI, AudioRequirement.Required, true);
                    AudioSequence seq = InitializeAudioSequence(_correctSfxAudio, IAmDone, sentence);
                    this.StateManager.WaitFor(this.AudioManager.Play(seq, false));
                    break;
                case 1: // Setup scene back Scroll Down.
                    this._backgroundGraphic = this.InitializeGraphic("Background");
                    this._backgroundGraphic.Location = new Point(0, 0);
                    this._scrollGraphic = this.InitializeGraphic("Scroll", this._backgroundGraphic);
                    this._scrollGraphic.Location = new Point(0, 0);
                    // The banner and background2 are disposed only after the new background and
                    // scroll exist, which gives the scene something to show throughout.
                    this._bannerGraphic.Dispose();
                    this._background2Graphic.Dispose();

                    // _graphic is reassigned to a new sprite on the scroll; the earlier one was a
                    // child of the thought bubble.
                    this._graphic = this.InitializeGraphic(this._data["Graphic"], this._scrollGraphic);
                    
                    this._finalGraphic = this.InitializeGraphic(this._data["FinalGraphic"], this._scrollGraphic);
                    // The final graphic starts hidden. Case 2 disposes _graphic and shows this one
                    // in its place.
                    this._finalGraphic.Visible = false;
                    this._finalGraphic.Location = new Point(122, 50);

                    // Data set 1 places the graphic at (160, 31); any other data set uses (194,
                    // 65).
                    this._graphic.Location = (this._dataSet == 1) ? new Point(160, 31) : new Point(194, 65);

                    IAudio HowIUsedAudio = this.InitializeAudio(this._data["HowIUsed"], AudioType.UI, AudioRequirement.Required, true);
                    IAudio thoughtof = this.InitializeAudio(this._data["ThoughtOf"], AudioType.UI, AudioRequirement.Required, true);

                    AudioSequence seq2 = InitializeAudioSequence(HowIUsedAudio, thoughtof);
                    this.StateManager.WaitFor(this.AudioManager.Play(seq2, false));
                    break;
                case 2:
                    this._graphic.Dispose();
                    this._finalGraphic.Visible = true;
                    IAudio madePictureof = this.InitializeAudio(this._data["MadePictureOf"], AudioType.UI, AudioRequirement.Required, true);
                    this.StateManager.WaitFor(this.AudioManager.Play(madePictureof, false));
                    break;
                case 3:
                    this._finalGraphic.Dispose();
                    // The scroll is hidden rather than disposed, because WhichSentenceIsSimile1
                    // parents its text to it and makes it visible again.
                    this._scrollGraphic.Hide();
                    // Case 3 waits on the video download, and only case 4 positions and plays the
                    // video.
                    this._video = this.InitializeVideo("Alert", null, true);
                    this.StateManager.WaitFor(this._video.Download());
                    break;
                case 4:
                    this._video.Location = new Point(0, 0);
                    this.StateManager.WaitFor(this._video.Play());
                    break;
                case 5:
                    this._video.Dispose();
                    IAudio alert = this.InitializeAudio("AlertWarning", AudioType.UI, AudioRequirement.Required, true);
                    this.StateManager.WaitFor(this.AudioManager.Play(alert, false));
                    break;
                case 6:
                    // Data set 1 goes on to the simile question and every other value goes to the
                    // metaphor question. This method has no default case, so interactions past 6
                    // do nothing here.
                    this.StateManager.GoToState((this._dataSet == 1) ? WhichSentenceIsSimile1State : WhichSentenceIsMetaphor1State);
                    break;
            }
        }
        #endregion


        #region " Which Sentence Is Simile 1 "
        [State(170)]
        public void WhichSentenceIsSimile1()
        {
            switch (this.StateManager.Interaction)
            {
                case 0:
                    // _activityNumber is 0 in this state and 1 in its Results state.
                    this._activityNumber = 0;
                    IAudio justbecauseorlikeor = this.InitializeAudio("JustBecauseLikeOrAs", AudioType.UI, AudioRequirement.Required, true);
                    IAudio similesare = this.InitializeAudio("SimilesAreComparisons", AudioType.UI, AudioRequirement.Required, true);
                    // The sentence clips are kept in fields because the Results state replays
                    // _correctAudio, then reassigns both fields for the second sentence pair.
                    this._incorrectAudio = this.InitializeAudio("ILikeEatTacos", AudioType.UI, AudioRequirement.Required, true);
                    this._correctAudio = this.InitializeAudio("IEatLikeABird", AudioType.UI, AudioRequirement.Required, true);
                    this._yesAudio = this.InitializeAudio("Yes!", AudioType.UI, AudioRequirement.Required, true);
                    this._isASimileComparingMyselfAudio = this.InitializeAudio("IsASimileComparingMyself", AudioType.UI, AudioRequirement.Required, true);
                    this._actuallyAudio = this.InitializeAudio("Actually", AudioType.UI, AudioRequirement.Required, true);

                    this._whichSentenceText = this.InitializeText(this._data["WhichSentence"], 32, _scrollGraphic);

                    this._incorrectText = this.InitializeText(this._data["IncorrectSentence"], 48, _scrollGraphic);
                    this._correctText = this.InitializeText(this._data["CorrectSentence"], 48, _scrollGraphic);

                    // _dividerGraphic now points at a new divider on the scroll; case 1 places it
                    // at x 385, between the two sentences.
                    this._dividerGraphic = this.InitializeGraphic("Divider", this._scrollGraphic);
                    // This undoes the Hide from DoneCreateAPicture case 3.
                    this._scrollGraphic.Visible = true;

                    _whichSentenceText.Width = 450;
                    _whichSentenceText.Location = new Point(185, 75);
                    AudioSequence rememberSeq = InitializeAudioSequence(justbecauseorlikeor, _rememberAudio, similesare);
                    this.StateManager.WaitFor(this.AudioManager.Play(rememberSeq, false));
                    break;
                case 1:
                    this._dividerGraphic.Location = new Point(385, 155);

                    // Both sentences are 275 wide, one at x 90 and the other at x 450, at the same
                    // height, 225.
                    this._incorrectText.Width = 275;
                    this._incorrectText.SetHighlightColor(this._defaultHighlightColor);
                    this._incorrectText.Location = new Point(90, 225);

                    this._correctText.Width = 275;
                    this._correctText.SetHighlightColor(this._defaultHighlightColor);

                    this._correctText.Location = new Point(450, 225);

                    // Each sentence stays highlighted only while its own clip plays: the incorrect
                    // one here, the correct one in case 2.
                    this._incorrectText.Highlight();
                    this.StateManager.WaitFor(this.AudioManager.Play(this._incorrectAudio, false));
                    break;
                case 2:
                    this._incorrectText.Unhighlight();
                    this._correctText.Highlight();
                    this.StateManager.WaitFor(this.AudioManager.Play(this._correctAudio, false));
                    break;
                case 3:
                    this._correctText.Unhighlight();
                    IAudio whichSentenceAudio = this.InitializeAudio("WhichSentenceHasSimile", AudioType.UI, AudioRequirement.Required, true);
                    this.StateManager.WaitFor(this.AudioManager.PlayInstruction(whichSentenceAudio, false));
                    break;
                case 4:
                    this._incorrectText.Highlight();
                    this._correctText.Highlight();
                    // Both sentences share the AnswerClicked handler, so that handler decides
                    // which one was pressed.
                    this._incorrectText.Pressed += new EventHandler<PressEventArgs>(this.AnswerClicked);
                    this._correctText.Pressed += new EventHandler<PressEventArgs>(this.AnswerClicked);
                    this._incorrectText.Enable();
                    this._correctText.Enable();
                    this.EnableUserInput(15000, false);
                    break;
                default:
                    this.StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion

        #region " Which Sentence Is Simile 1 Results "
        [State(171)]
        public void WhichSentenceIsSimile1Results()
        {
            switch (this.StateManager.Interaction)
            {
                case 0:
                    this._activityNumber = 1;
                    // Input is disabled before any feedback plays.
                    this.DisableUserInput(true);
                    // The right answer gets the correct sound and "Yes!"; a wrong answer gets the
                    // second incorrect sound and "Actually". Both end with _correctAudio, so the
                    // correct sentence is always read again.
                    if (this._correctAnswer)
                    {
                        AudioSequence cSeq = InitializeAudioSequence(_correctSfxAudio, _yesAudio, _correctAudio);
                        this.StateManager.WaitFor(this.AudioManager.Play(cSeq, false));
                    }
                    else
                    {
                        AudioSequence incSeq = InitializeAudioSequence(_incorrectSfx2Audio, _actuallyAudio, _correctAudio);
                        this.StateManager.WaitFor(this.AudioManager.Play(incSeq, false));
                    }
                    break;
                case 1:
                    this._incorrectText.Unhighlight();
                    this._correctText.Unhighlight();

                    // HighlightSubstring takes a start and a length. The offsets (0, 1), (13, 4)
                    // and (6, 4) depend on the exact CorrectSentence text, so changing that data
                    // moves these highlights.
                    this._correctText.HighlightSubstring(0, 1);
                    // Each clip is loaded one step before it plays: ToABird here plays in case 2,
                    // ThisSimileUsesLike in case 3, and KeepTrying, loaded in case 3, plays in
                    // case 4.
                    this._tempAudio = this.InitializeAudio("ToABird", AudioType.UI, AudioRequirement.Required, true);
                    this.StateManager.WaitFor(this.AudioManager.Play(this._isASimileComparingMyselfAudio, false));
                    break;
                case 2:
                    this._correctText.Unhighlight();
                    this._correctText.HighlightSubstring(13, 4);
                    this._tempAudio2 = this.InitializeAudio("ThisSimileUsesLike", AudioType.UI, AudioRequirement.Required, true);
                    this.StateManager.WaitFor(this.AudioManager.Play(this._tempAudio, false));
                    break;
                case 3:
                    this._correctText.Unhighlight();
                    this._correctText.HighlightSubstring(6, 4);

                    this._tempAudio = this.InitializeAudio("KeepTrying", AudioType.UI, AudioRequirement.Required, true);
                    this.StateManager.WaitFor(this.AudioManager.Play(this._tempAudio2, false));
                    break;
                case 4:
                    this._correctText.Unhighlight();
                    this._incorrectAudio = this.InitializeAudio("MouseWasQuiet", AudioType.UI, AudioRequirement.Required, true);
                    this._correctAudio = this.InitializeAudio("QuietAsMouse", AudioType.UI, AudioRequirement.Required, true);
                    // When the answer was right, this step passes nothing to WaitFor, and
                    // KeepTrying is not played.
                    if (!_correctAnswer)
                        this.StateManager.WaitFor(this.AudioManager.Play(this._tempAudio, false));
                    break;
                case 5:
                    // The same text objects are reused for the second pair and moved up from y 225
                    // to y 150.
                    this._correctText.SetText(this._data["CorrectSentence2"]);
                    this._correctText.Location = new Point(455, 150);

                    this._incorrectText.SetText(this._data["IncorrectSentence2"]);
                    this._incorrectText.Location = new Point(100, 150);
                    
                    this._incorrectText.Highlight();

                    // _incorrectAudio now holds the MouseWasQuiet clip that case 4 assigned.
                    this.StateManager.WaitFor(this.AudioManager.Play(this._incorrectAudio, false));
                    break;
                case 6:
                    this._incorrectText.Unhighlight();
                    this._correctText.Highlight();
                    this.StateManager.WaitFor(this.AudioManager.Play(this._correctAudio, false));
                    break;        
                case 7:
                    IAudio chooseSimileAudio = this.InitializeAudio("ChooseSentenceThatIsSimile", AudioType.UI, AudioRequirement.Required, true);
                    this._correctText.Unhighlight();
                    this.StateManager.WaitFor(this.AudioManager.PlayInstruction(chooseSimileAudio, false));
                    break;
                case 8:
                    // AnswerClicked is attached to both text objects again, and both are
                    // highlighted and enabled, the same way as in WhichSentenceIsSimile1 case 4.
                    this._incorrectText.Pressed += new EventHandler<PressEventArgs>(this.AnswerClicked);
                    this._correctText.Pressed += new EventHandler<PressEventArgs>(this.AnswerClicked);
                    this._incorrectText.Highlight();
                    this._correctText.Highlight();
                    this._incorrectText.Enable();
                    this._correctText.Enable();
                    this.EnableUserInput(15000, false);
                    break;
                // Interactions past 8 call RepeatInteraction, so the state holds here until
                // something else changes it.
                default:
                    this.StateManager.RepeatInteraction();
                    break;
            }
        }
        #endregion
        #endregion
    }
}
