/*
 * Runs a fill-in-the-blank sentence assessment made of segments, where options are tapped or
 * dragged into blanks in a sentence that grows one segment at a time. The constructor builds a
 * SegmentItem per segment and an OptionsBox per option group, and wires input handlers for the
 * chosen input mode. Update waits until every option, the sentence and any check mark report
 * ready, then stacks the options once and starts the first segment. AdvanceSegment appends each
 * blank's surrounding text and a blank string to the sentence, and records each blank's plain and
 * formatted character index. AdjustSentenceOption and AdjustBlank keep those indices and positions
 * in step whenever a blank is widened or restored. SubmitAnswer grades the blanks, records
 * branching choices that pick the next segment's option groups, and advances once every blank in
 * the current segment is submitted; most lookups go through _currentSegmentItem, so they need a
 * started segment.
 */
using System;
using System.Collections.Generic;
using Assets.Source.Framework.Components.Implementation.CommonData;
using SelvoVel;
using SelvoVel.Extensions;
using System.Linq;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Components.CommonData;
using ValneRex.Components.SentenceBuilderComponent;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Factory.SentenceBuilderComponent;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using Point = QuaviTix.Point;

namespace Assets.Source.Framework.Components.Implementation.SentenceBuilder
{
	public class SentenceBuilderComponent : AssessmentComponent, ISentenceBuilderComponent
	{
		#region Private Data

		private readonly IMediaSet _mediaSet;
        private readonly IRandomFactory _randomFactory;
		private readonly IRectangleFactory _rectangleFactory;
		private readonly ITextFactory _textFactory;
        private readonly ISentenceBuilderItemFactory _sentenceBuilderItemFactory;
        private readonly ILogger _logger;

        /// <summary>
        /// Kept alongside the base class copy because the formatting data and the sentence data are
        /// read from it when creating the sentence, the options and the blanks.
        /// </summary>
        private readonly ISentenceBuilderComponentData _sentenceBuilderComponentData;

        /// <summary>
        /// One entry per segment, in the order given to the constructor; AdvanceSegment indexes it
        /// with _currentSegmentIndex, and each entry's OptionsBoxes list is cut down to the chosen
        /// groups once its segment starts.
        /// </summary>
        protected readonly List<SegmentItem> _segmentItems;

        /// <summary>
        /// Null until the first AdvanceSegment, so every method that reads it assumes a segment has
        /// started.
        /// </summary>
        protected SegmentItem _currentSegmentItem;

        /// <summary>
        /// Local layout flag only; the public IsLayoutCompleted also requires the base class
        /// layout.
        /// </summary>
        private bool _isLayoutCompleted;
        /// <summary>
        /// Index of the next segment to show, so after AdvanceSegment it points one past the
        /// current segment; for example it is 1 while the first segment is shown.
        /// </summary>
        private int _currentSegmentIndex;
        private readonly bool _allowDragAndDrop;
        private readonly bool _shouldGrade;
        private readonly bool _shouldShuffle;
        private readonly bool _grayAndDisableOptionsOnIncorrect;
        private readonly bool _scoreAgainstBlankSkills;
        /// <summary>
        /// Ensures Update starts the first segment only once; later segments are started from
        /// SubmitAnswer.
        /// </summary>
        private bool _hasStarted;

        /// <summary>
        /// Makes sure the downloaded event is raised only once, even though Update runs on every
        /// tick until layout completes.
        /// </summary>
        private bool _downloadSignaled;

		#endregion

		#region Protected Data

		protected EventHandler<EventArgs> _sentenceSegmentStarted;

		#endregion
		#region Events

		public event EventHandler<EventArgs> SentenceSegmentStarted
		{
			add { _sentenceSegmentStarted += value; }
			remove { _sentenceSegmentStarted -= value; }
		}


		#endregion
    
        #region Properties 

	    public ISentenceBuilderSentence Sentence { get; private set; }
 
		#endregion

		#region Constructor

        /// <summary>
        /// Builds every segment's options up front, so all of them must load before IsDownloaded
        /// reports true, and then creates the sentence text that blanks are appended to.
        /// </summary>
        public SentenceBuilderComponent(GameObjectBase gameObject, ILogger logger, IMediaSet mediaSet, IAudioManager audioManager,
			IRectangleFactory rectangleFactory, ITextFactory textFactory, IButtonFactory buttonFactory, IRandomFactory randomFactory, 
			string skillName, ISentenceBuilderItemFactory sentenceBuilderItemFactory, 
			List<ISentenceBuilderSegmentData> sentenceBuilderSegments, ISentenceBuilderComponentData sentenceBuilderComponentData)
			: base(gameObject, mediaSet, audioManager, sentenceBuilderComponentData, rectangleFactory, buttonFactory, randomFactory, skillName)
		{
			_segmentItems = new List<SegmentItem>();

            _mediaSet = mediaSet;
            _logger = logger;
            _randomFactory = randomFactory;
            _rectangleFactory = rectangleFactory;
            _textFactory = textFactory;

            // Sentence Builder Data
            _sentenceBuilderItemFactory = sentenceBuilderItemFactory;
            _sentenceBuilderComponentData = sentenceBuilderComponentData;
            // ComponentOptionsData must implement ISentenceBuilderComponentOptionsData; otherwise
            // the as cast yields null and the next line throws a NullReferenceException.
            var componentOptionsData = sentenceBuilderComponentData.ComponentOptionsData as ISentenceBuilderComponentOptionsData;
            _shouldGrade = componentOptionsData.ShouldGrade;
            _shouldShuffle = componentOptionsData.ShuffleAnswers;
            _allowDragAndDrop = componentOptionsData.AllowDragAndDrop;
            _grayAndDisableOptionsOnIncorrect = componentOptionsData.GrayAndDisableOptionsOnIncorrect;
            _scoreAgainstBlankSkills = componentOptionsData.ScoreAgainstBlankSkills;
            MultipleOptionsPerTarget = false;

            InitializeSegments(sentenceBuilderSegments);

			// Setup the sentence
            Sentence = sentenceBuilderItemFactory.CreateSentence(sentenceBuilderComponentData.SentenceBuilderSentenceData, _sentenceBuilderComponentData.TextFormattingData, _sentenceBuilderComponentData.AdditionalTextFormattingData, Container);
            Sentence.Location = Point.Origin;
            Sentence.Text.WordWrap = true;
            // Wrapping at the component width decides where FormatBlank and
            // ConvertPositionToLocation find line breaks and blank positions.
            Sentence.Text.Width = sentenceBuilderComponentData.Size.X;
            Sentence.Container.Disable();

			DisableCheckMark();
		}

        #endregion

        #region Private Abstract Methods

        /// <summary>
        /// For each option group, creates a rectangle under Container that holds that group's
        /// options. SentenceBlanks starts empty and is filled by FormatBlank, and BranchingOptions
        /// starts empty and is filled by SubmitAnswer.
        /// </summary>
        private void InitializeSegments(List<ISentenceBuilderSegmentData> sentenceBuilderSegments)
        {
            foreach (var segment in sentenceBuilderSegments)
            {
                var optionsBoxes = new List<OptionsBox>();
                foreach (var optionGroup in segment.OptionGroups)
                {
                    var optionsData = new List<ISentenceBuilderOption>();
                    var optionBoxContainer = _rectangleFactory.Create(Container);
                    foreach (var optionData in optionGroup.Options)
                    {
                        var option = _sentenceBuilderItemFactory.CreateOption(optionData, _allowDragAndDrop, _sentenceBuilderComponentData.TextFormattingData, _sentenceBuilderComponentData.AdditionalTextFormattingData, optionBoxContainer);

                        // Setup the option for the correct input type
                        if (_allowDragAndDrop)
                        {
                            option.InputSprite.PressEnded += ItemDropped;
                            option.InputSprite.PressMoved += InputSpriteOnPressMoved;
                        }
                        else
                        {
                            option.InputSprite.PressEnded += OptionInputSpriteOnPressEnded;
                        }

                        // PlayOptionAudioOnClick is read during construction, so it must already
                        // have its value once the base constructor has run.
                        if (PlayOptionAudioOnClick)
                        {
                            option.PressBegan += PlayTargetAudio;
                        }

                        optionsData.Add(option);
                    }

                    var optionBox = new OptionsBox { BoxContainer = optionBoxContainer, Options = optionsData, OptionGroup = optionGroup, SentenceBlanks = new List<ISentenceBuilderBlank>() };
                    optionsBoxes.Add(optionBox);
                }

                _segmentItems.Add(new SegmentItem{ OptionsBoxes = optionsBoxes, SegmentData = segment, BranchingOptions = new List<ISentenceBuilderBranchingData>() });
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Order matters: layout positions depend on loaded sizes, AdvanceSegment depends on the
        /// stacked options, and the downloaded event is raised last. Once IsLayoutCompleted is
        /// true, the first check returns immediately on every later tick.
        /// </summary>
        protected override void Update()
        {
            if (Disposing || IsLayoutCompleted)
                return;

            if (!IsDownloaded)
                return;

            base.Update();

            if (!_isLayoutCompleted)
                Layout();

            if (!_hasStarted)
                AdvanceSegment();


            // _downloaded is checked here because it may have no subscribers.
            if (_downloadSignaled || _downloaded == null || !IsDownloaded)
                return;

            _downloadSignaled = true;
            _downloaded.RaiseEvent(this, new EventArgs());
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Checks every option in every segment, not only the current one. The sentence counts only
        /// once created, and the check mark only when UseCheckMark is set; with no segments, All
        /// returns true.
        /// </summary>
        public override bool IsDownloaded
        {
            get
            {
                var downloaded = _segmentItems.All(boxes => boxes.OptionsBoxes.All(ob => ob.Options.All(o => o.IsLayoutCompleted)));

                if (Sentence != null)
                    downloaded &= Sentence.IsLayoutCompleted;

                if (UseCheckMark)
                    downloaded &= CheckMarkButtonSprite.IsDownloaded;

                return downloaded;
            }
        }

        public override bool IsLayoutCompleted
        {
            get
            {
                return base.IsLayoutCompleted && _isLayoutCompleted;
            }
        }

        /// <summary>
        /// Stacks each group's options vertically from y = 0 with a 5 unit gap; for example,
        /// heights 20 and 30 give y = 0 and y = 25. StartLocation is set to the same point, so
        /// incorrect or deselected options return to their place in the stack.
        /// </summary>
        protected override void Layout()
        {
            if (!IsDownloaded)
                throw new InvalidOperationException("Cannot call Layout if the sprites for the SentenceBuilderComponent are not downloaded first");

            foreach (var segment in _segmentItems)
            {
                foreach (var option in segment.OptionsBoxes)
                {
                    // Sort/shuffle the options
                    var heightOffset = 0.0;

                    // Randomize answers
                    if (_shouldShuffle)
                        option.Options.Shuffle(_randomFactory);

                    // Shift the answers according to their height
                    foreach (var sentenceOption in option.Options)
                    {
                        var location = new Point(0, heightOffset);
                        heightOffset += sentenceOption.Height + 5;

                        sentenceOption.Location = location;
                        sentenceOption.StartLocation = location;
                    }
                }
            }

            // Layout Completed
            _isLayoutCompleted = true;
        }

        public override void Dispose()
        {
            // Set first so that Update stops working on a component that is being torn down.
            Disposing = true;
            Sentence.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Removes the PressEnded and PressMoved handlers that InitializeSegments attached for the
        /// same input mode, and disposes the box container that holds the options.
        /// </summary>
        private void DisposeOptionBox(OptionsBox box)
        {
            foreach (var option in box.Options)
            {
                // Detach the input handlers for the option's input type
                if (_allowDragAndDrop)
                {
                    option.InputSprite.PressEnded -= ItemDropped;
                    option.InputSprite.PressMoved -= InputSpriteOnPressMoved;
                }
                else
                {
                    option.InputSprite.PressEnded -= OptionInputSpriteOnPressEnded;
                }

                box.BoxContainer.Dispose();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// On the first segment, _currentSegmentItem is null, so no branching data applies and each
        /// blank must belong to exactly one option group. On later segments, the branching choices
        /// recorded by SubmitAnswer for the previous segment pick the group by NewOptionGroupId. A
        /// blank with no branching entry, or an empty branching list, keeps the first matching
        /// group.
        /// </summary>
        private void AdvanceSegment()
        {
            _hasStarted = true;
            var newSegment = _segmentItems[_currentSegmentIndex];
            if (newSegment == null)
                throw new ArgumentException(string.Empty);

            // Get the option boxes for this segment and the branching options for this segment
            var optionsBoxesForNewSegment = new List<OptionsBox>();
            var branchingOptionsForNewSegment = _currentSegmentItem != null ? _currentSegmentItem.BranchingOptions : null;

            // Get the formatted segment text (the text that includes the formatting characters) and the positions at the end of the unformatted and formatted text
            var newSentence = _currentSegmentIndex == 0 ? string.Empty : Sentence.Text.GetTextMeshText(true);
            var unformattedIndex = _currentSegmentIndex == 0 ? 0 : Sentence.Text.GetTextMeshText(false).Length; // The number of characters in the unformatted sentence
            var formattedIndex = newSentence.Length; // The number of characters in the formatted sentence

            // For each blank, get the option group that corresponds to the blank
            foreach (var blankData in newSegment.SegmentData.Blanks)
            {
                // Get the option groups for the blank
                var optionBoxes = newSegment.OptionsBoxes.Where(og => og.OptionGroup.BlankIds.Contains(blankData.ID)).ToList();
                var optionBox = optionBoxes[0];
                if (branchingOptionsForNewSegment == null)
                {
                    // If there is no branching data there should only be one available option group
                    if (optionBoxes.Count > 1)
                        throw new Exception("Too many option groups for blank Id: " + blankData.ID);
                }
                else if (branchingOptionsForNewSegment.Count > 0)
                {
                    // If there is branching data for the blank we need to get the correct branching data and option group
                    var blankBranchingData = branchingOptionsForNewSegment.Find(b => b.BlankId.Equals(blankData.ID));
                    if (blankBranchingData != null)
                        optionBox = optionBoxes.Find(gd => gd.OptionGroup.Id.Equals(blankBranchingData.NewOptionGroupId));
                }

                if (optionBox == null)
                    throw new Exception("Option group not found for blank Id: " + blankData.ID);

                // Add the option group to the list of option groups that will be used for this segment (if they are not already used)
                if(!optionsBoxesForNewSegment.Contains(optionBox))
                    optionsBoxesForNewSegment.Add(optionBox);

                // Adjust the sentence so that there is a place for the option to fit into the sentence without re-laying out the sentence.
                FormatBlank(ref newSentence, ref unformattedIndex, ref formattedIndex, blankData, optionBox);
            }

            // Unchosen groups are dropped here, so later lookups through _currentSegmentItem only
            // see boxes that actually have blanks.
            newSegment.OptionsBoxes = optionsBoxesForNewSegment;
            _currentSegmentItem = newSegment;
            _currentSegmentIndex++;

            // Raised after _currentSegmentItem is updated, so listeners calling GetCurrentTargets
            // or GetCurrentOptionGroups see the new segment.
            _sentenceSegmentStarted.RaiseEvent(this, EventArgs.Empty);
        }

        /// <summary>
        /// Sizes the blank to the widest and tallest option in the box, appends BeforeBlank, the
        /// blank string and AfterBlank to the sentence, then creates a target rectangle at the
        /// blank's position. The ref indices are left pointing just past AfterBlank, so the next
        /// blank in the same segment continues from there.
        /// </summary>
        private void FormatBlank(ref string newSentence, ref int unformattedIndex, ref int formattedIndex, ISentenceBuilderBlankData blankData, OptionsBox optionBox)
        {
            // Get the required space for the blank
            var maxWidth = 0d;
            var maxHeight = 0d;
            foreach (var item in optionBox.Options)
            {
                maxWidth = Math.Max(maxWidth, item.Width);
                maxHeight = Math.Max(maxHeight, item.Height);
            }

            // Create the string to replace the blank in the sentence
            var lastNewLineIndex = Sentence.Text.GetTextMeshText(true).LastIndexOf("\n", StringComparison.Ordinal);
            if (lastNewLineIndex < 0)
                lastNewLineIndex = 0;

            // Underscores make the empty blank visible; AdjustSentenceOption later swaps them for
            // a transparent string once an option fills the blank.
            var blankString = GetBlankStringOfWidth(maxWidth, Sentence.Text.FontSize, '_');
            newSentence += blankData.BeforeBlank;
            // BeforeBlank advances both indices by the same amount, so it is counted as plain
            // characters with no markup.
            unformattedIndex += blankData.BeforeBlank.Length;
            formattedIndex += blankData.BeforeBlank.Length;
            newSentence += blankString;

            Sentence.Text.SetText(newSentence);
            var previousMeshText = Sentence.Text.GetTextMeshText(true);
            lastNewLineIndex = previousMeshText.IndexOf("\n", lastNewLineIndex, StringComparison.Ordinal);

            // As long as we have added a new line character and we did not use all of the available space then re-format the last word for the line that we added a new line character to
            var height = Sentence.Height;
            while (lastNewLineIndex >= 0 && height + maxHeight > Sentence.Text.Height)
            {
                // Re-format the last word on the line that we added the newline character to
                newSentence = newSentence.Insert(lastNewLineIndex, "\n");
                Sentence.Text.SetText(newSentence);
            }

            // Update the options box to reflect the blank and the text position
            newSentence += blankData.AfterBlank;
            Sentence.Text.SetText(newSentence);
            // unformattedIndex now points at the first blank character, because the blank string
            // and AfterBlank have not yet been counted.
            var newSentenceBlankLocation = Sentence.Text.ConvertPositionToLocation(unformattedIndex);
            // The rectangle is parented to the sentence text and its bottom edge sits one font
            // size below the blank's top. For example, with FontSize 32, maxHeight 40 and blank Y
            // 100, the rectangle's Y is 92.
            var blankRectangle = _rectangleFactory.Create(new Rect(
                                                        newSentenceBlankLocation.X,
                                                        newSentenceBlankLocation.Y + Sentence.Text.FontSize - maxHeight,
                                                        maxWidth, maxHeight),
                                                        Sentence.Text);
            var sentenceBlank = _sentenceBuilderItemFactory.CreateBlank(blankData, null);
            sentenceBlank.BlankTextIndex = unformattedIndex;
            sentenceBlank.BlankFormattedTextIndex = formattedIndex;
            sentenceBlank.BlankString = blankString;
            sentenceBlank.InitialBlankString = blankString;
            sentenceBlank.BlankFormattedString = blankString;
            sentenceBlank.BlankPosition = newSentenceBlankLocation;
            sentenceBlank.Enable();
            // The same rectangle serves as both the drop target and the input area, so collision
            // checks in GetCollidingTarget use the blank's full option-sized area.
            sentenceBlank.TargetSprite = blankRectangle;
            sentenceBlank.InputSprite = blankRectangle;
            optionBox.SentenceBlanks.Add(sentenceBlank);

            // Update the position of the option box
            newSentenceBlankLocation = newSentenceBlankLocation.AddY((int)(maxHeight / 2) + 15);
            var optionBoxLocation = optionBox.OptionGroup.Location;
            optionBox.BoxContainer.Location = optionBoxLocation == Point.Origin ? newSentenceBlankLocation : optionBoxLocation;
            optionBox.BoxContainer.Visible = true;

            unformattedIndex += (blankString + blankData.AfterBlank).Length;
            formattedIndex += (blankString + blankData.AfterBlank).Length;
        }

        /// <summary>
        /// Inserting swaps the blank's string for a transparent, option-wide string and reparents
        /// the option into the sentence container; removing does the reverse. Because either change
        /// alters the text length and line wrapping, every blank at or after this one is then
        /// located again.
        /// </summary>
        private void AdjustSentenceOption(OptionsBox box, ISentenceBuilderBlank blank, ISentenceBuilderOption option, bool insert)
        {
            // Insert the sentence option into the sentence or take it out of the sentence
            var boxIndex = _currentSegmentItem.OptionsBoxes.IndexOf(box);
            var blankIndex = box.SentenceBlanks.IndexOf(blank);
            var sentenceText = Sentence.Text;
            var unformattedIndex = blank.BlankTextIndex;
            var formattedIndex = blank.BlankFormattedTextIndex;
            if (insert)
            {
                // The blank length should be the width of the option + a space on each side so that the text does not appear too close to the blank after insertion
                var newBlankString = GetBlankStringOfWidth(option.Width + sentenceText.FontSize / 3, sentenceText.FontSize, '.');
                // The alpha 00 color tag keeps the dots in the text, holding the space, while
                // making them invisible; only the formatted text contains the tag, which is why
                // two strings and two indices are tracked.
                var newBlankFormattedString = "<color=#00000000>" + newBlankString + "</color>";
                var newFormattedSentence = sentenceText.GetTextMeshText(true).ReplaceFirst(blank.BlankString, newBlankFormattedString, formattedIndex);
                sentenceText.SetText(newFormattedSentence);

                blank.BlankString = newBlankString;
                blank.BlankFormattedString = newBlankFormattedString;
                // Disabling the filled blank removes it from GetCollidingTarget, which only
                // returns enabled blanks.
                blank.Disable();
                option.InputSprite.ChangeParentTo(Sentence.Container, false);
            }
            else
            {
                // We need to remove the sentence option from the sentence and return it to its place in the option box
                var newLocation = new Point(option.InputSprite.X - box.BoxContainer.X, option.InputSprite.Y - box.BoxContainer.Y);
                option.InputSprite.ChangeParentTo(box.BoxContainer, false);
                option.InputSprite.Location = newLocation;
                var sentenceString = sentenceText.GetTextMeshText(true);
                var newSentence = sentenceString.ReplaceFirst(blank.BlankFormattedString, blank.InitialBlankString, formattedIndex);
                sentenceText.SetText(newSentence);
                blank.BlankFormattedString = blank.InitialBlankString;
                blank.BlankString = blank.InitialBlankString;
                blank.Enable();
            }

            // Everything else needs to shift to accommodate the new width
            foreach (var sentenceBlank in _currentSegmentItem.OptionsBoxes.SelectMany(b => b.SentenceBlanks).Where(b => b.BlankTextIndex >= blank.BlankTextIndex).OrderBy(b => b.BlankTextIndex).ToList())
            {
                AdjustBlank(sentenceBlank, ref formattedIndex, ref unformattedIndex);
            }

            // Only boxes after the changed one move. Each is shifted horizontally to its blank's
            // new X and keeps its Y; when a box has several blanks, the last one decides.
            for (var i = boxIndex + 1; i < _currentSegmentItem.OptionsBoxes.Count; i++)
            {
                var adjBox = _currentSegmentItem.OptionsBoxes[i];
                foreach (var sentenceBlank in adjBox.SentenceBlanks)
                {
                    if(!adjBox.BoxContainer.IsDisposed)
                        adjBox.BoxContainer.Location = new Point(sentenceBlank.BlankPosition.X, adjBox.BoxContainer.Location.Y);
                }
            }
        }

        /// <summary>
        /// Finds the blank string again in both the plain and formatted text, starting at the
        /// running indices, then refreshes the blank's stored position and indices. The indices are
        /// left just past the blank for the next call, and any option placed in the blank is moved
        /// along with it.
        /// </summary>
        private void AdjustBlank(ISentenceBuilderBlank blank, ref int formattedIndex, ref int textIndex)
        {
            var text = Sentence.Text;
            textIndex = text.GetTextMeshText(false).IndexOf(blank.BlankString, textIndex, StringComparison.Ordinal);
            formattedIndex = text.GetTextMeshText(true).IndexOf(blank.BlankFormattedString, formattedIndex, StringComparison.Ordinal);
            var newLocation = text.ConvertPositionToLocation(textIndex);
            blank.BlankPosition = newLocation;
            blank.BlankTextIndex = textIndex;
            blank.BlankFormattedTextIndex = formattedIndex;
            // Lifts the blank so the bottom of its target sprite lines up one font size below the
            // text position, matching the placement in FormatBlank.
            blank.Location = blank.BlankPosition.AddY((int)(Sentence.Text.FontSize - blank.TargetSprite.Height));
            textIndex += blank.BlankString.Length;
            formattedIndex += blank.BlankFormattedString.Length;

            // Move the option in the sentence
            var option = blank.Option;
            if (option != null)
                option.Location = GetOptionLocation(option, blank);
        }

        /// <summary>
        /// Subtracts the option's own text offset so its baseline lines up with the blank, and
        /// shifts it 4 units right into the padding added in AdjustSentenceOption.
        /// </summary>
        private Point GetOptionLocation(ISentenceBuilderOption option, ISentenceBuilderBlank blank)
        {
            // Calculate the position for the option.  The y value must be adjusted to make the option baseline match the blanks left most edge bottom.
            var commaAdjustment = option.Text != null ? (int) option.Text.Y : 0;
            return blank.BlankPosition.SubtractY(commaAdjustment).AddX(4);
        }

        /// <summary>
        /// Grows a string of the fill character until its measured width reaches the requested
        /// width. While measuring, the text is bracketed by a dot on each side, and the width of
        /// two dots is subtracted so that only the fill characters count; that width is measured
        /// before FontSize is applied.
        /// </summary>
        private string GetBlankStringOfWidth(double width, double fontSize, char character)
        {
            // Just prepend enough characters to exceed the string length by two spaces
            var newBlankString = ".";
            var blankString = _textFactory.Create(newBlankString, null);
            var excessLength = blankString.Width * 2;
            blankString.FontSize = fontSize;
            while (blankString.Width - excessLength < width)
            {
                newBlankString += character;
                blankString.SetText(newBlankString + ".");
            }
            
            blankString.Dispose();

            // Removes the leading dot that was only there for measuring, so the result holds only
            // fill characters.
            return newBlankString.Substring(1);
        }

        /// <summary>
        /// Grades every unsubmitted blank in the current segment that holds an option. Correct
        /// options are locked in place and their branching choice is recorded; incorrect ones are
        /// returned to the stack. Then one event is raised, and once all blanks are submitted the
        /// segment's boxes are disposed and the next segment starts. If no such blank holds an
        /// option, correct stays true and the correct-answer path fires with empty lists.
        /// </summary>
        protected override void SubmitAnswer(bool fireEvents = true)
        {
            DisableCheckMark();
            var correct = true;
            var correctItems = new List<IAssessmentItem>();
            var correctSkills = new List<string>();
            var incorrectItems = new List<IAssessmentItem>();
            var incorrectSkills = new List<string>();

            foreach (var blankBox in _currentSegmentItem.OptionsBoxes)
            {
                foreach (var blank in blankBox.SentenceBlanks.Where(sb => !sb.IsSubmitted))
                {
                    var option = blank.Option;
                    if (option == null)
                        continue;

                    // With grading off, every placed option counts as correct.
                    var isCorrect = IsSelectedAnswerCorrect(option) || !_shouldGrade;
                    // Option skills take precedence over blank skills; with neither set, a null
                    // entry is added and replaced below by the component's single SkillName.
                    var skillName = ScoreAgainstOptionSkills ? option.SkillName : _scoreAgainstBlankSkills ? blank.SkillName : null;

                    if (isCorrect)
                    {
                        correctItems.Add(option);
                        correctSkills.Add(skillName);
                        option.Disable();
                        option.Unhighlight();

                        // In tap mode with a check mark, the blank may already be widened from the
                        // earlier selection, so the sentence is widened here only while the blank
                        // still holds its initial string.
                        if (UseCheckMark && !_allowDragAndDrop && blank.BlankString.Equals(blank.InitialBlankString))
                        {
                            AdjustSentenceOption(blankBox, blank, option, true);
                        }

                        // Mark the blank as submitted
                        blank.IsSubmitted = true;

                        if (_currentSegmentItem.SegmentData.BranchingData != null)
                        {
                            // The matching entry goes into the current segment's BranchingOptions,
                            // which the next AdvanceSegment reads to choose option groups.
                            var branchingData = _currentSegmentItem.SegmentData.BranchingData.Find(bd => bd.SelectedOptionId.Equals(blank.Option.ID));
                            // There may not be an option group to transition to so just check for null before adding so that everything that evaluates after this is the same
                            if (branchingData != null)
                            {
                                _currentSegmentItem.BranchingOptions.Add(branchingData);
                            }
                        }
                    }
                    else
                    {
                        incorrectItems.Add(option);
                        incorrectSkills.Add(skillName);
                        // DeSelectTarget clears and re-enables the blank and restores its
                        // underscores if it had been widened.
                        DeSelectTarget(option);
                        option.InputSprite.Location = option.StartLocation;

                        // if there is only one blank allowed for the option group and we should gray and disable the option then do that here
                        if (blankBox.OptionGroup.BlankIds.Count <= 1 && _grayAndDisableOptionsOnIncorrect)
                        {
                            option.Disable();
                            option.Gray();
                        }

                        option.Unhighlight();
                        blank.Option = null;
                    }

                    correct &= isCorrect;
                }
            }

            var allBlanksCompleted = _currentSegmentItem.OptionsBoxes.All(box => box.SentenceBlanks.All(sb => sb.IsSubmitted));
            // _currentSegmentIndex already points past the current segment; for example, with 3
            // segments, showing the third gives 3 >= 3.
            var allSegmentsCompleted = allBlanksCompleted && _currentSegmentIndex >= _segmentItems.Count;

            // Without per-option or per-blank skills, the whole submission is scored once against
            // SkillName, in either the correct or the incorrect list.
            if (!_scoreAgainstBlankSkills && !ScoreAgainstOptionSkills)
            {
                var correctAnswer = new List<string> { SkillName };
                if (correct)
                {
                    correctSkills = correctAnswer;
                    incorrectSkills = null;
                }
                else
                {
                    correctSkills = null;
                    incorrectSkills = correctAnswer;
                }
            }

            var assessmentAnswerSubmittedEventArgs = new AssessmentAnswerSubmittedEventArgs
            {
                CorrectItems = correctItems,
                CorrectSkills = correctSkills,
                IncorrectItems = incorrectItems,
                IncorrectSkills = incorrectSkills
            };
            if (fireEvents)
            {
                // A correct submission raises the finished event only on the last segment; an
                // earlier segment raises the correct-answer event even if some blanks there are
                // still unfilled.
                if (correct)
                {
                    if (allSegmentsCompleted)
                        OnComponentFinished(assessmentAnswerSubmittedEventArgs);
                    else
                        OnCorrectAnswer(assessmentAnswerSubmittedEventArgs);
                }
                else
                    OnIncorrectAnswer(assessmentAnswerSubmittedEventArgs);
            }

            // On the last segment the boxes are disposed but no new segment is started.
            if (allBlanksCompleted)
            {
                foreach (var box in _currentSegmentItem.OptionsBoxes)
                    DisposeOptionBox(box);

                if(!allSegmentsCompleted)
                    AdvanceSegment();
            }
        }


        private bool IsSelectedAnswerCorrect(ISentenceBuilderOption option)
        {
            return option.TargetID == option.SelectedTargetID;
        }

        /// <summary>
        /// Handles taps in tap mode: the tapped option fills the first unsubmitted blank of its own
        /// box. With a check mark the option is always placed in the sentence and highlighted for
        /// confirmation; without one it is placed only if correct.
        /// </summary>
        private void OptionInputSpriteOnPressEnded(object sender, PressEventArgs pressEventArgs)
        {
            var option = GetOptionFromSender(sender) as ISentenceBuilderOption;
            var blankBox = GetOptionBoxFromOption(option);
            var target = blankBox.SentenceBlanks.Find(b => !b.IsSubmitted);
            if (target == null)
                return;

            // The option needs to know what its target is
            target.Option = option;

            LastSelectedAssessmentItem = option;
            option.SelectedTargetID = target.ID;

            if (UseCheckMark)
            {
                // Highlight the current selection
                foreach (var blankOption in blankBox.Options)
                {
                    if (blankOption.Equals(option))
                        blankOption.Highlight(0.3f);
                    else
                        blankOption.Unhighlight();
                }
            }
            if (UseCheckMark || IsOptionCorrect(option))
                AdjustSentenceOption(blankBox, target, option, true);
            // In force-correct mode a tapped answer is marked submitted immediately, without
            // waiting for SubmitAnswer.
            if (InForceCorrectMode)
                target.IsSubmitted = true;
            OnAnswerSelectionChanged(UseCheckMark, !UseCheckMark);
        }

        /// <summary>
        /// True when every blank of the current segment holds an option, which is also true for a
        /// segment with no blanks.
        /// </summary>
        protected override bool AllOptionsAnswered()
        {
            return _currentSegmentItem.OptionsBoxes.All(box => box.SentenceBlanks.All(sb => sb.Option != null));
        }

        /// <summary>
        /// Returns false for items that are not sentence options.
        /// </summary>
        protected override bool IsOptionCorrect(IDragAndDropOption option)
        {
            var sentenceBuilderOption = option as ISentenceBuilderOption;
            if (sentenceBuilderOption == null)
                return false;

            // We don't check if an answer is correct unless there is grading on so we call it correct by default
            if (!_shouldGrade)
                return true;

            // With shared options, TargetID is null-checked before comparing; otherwise the ==
            // comparison in IsSelectedAnswerCorrect is used.
            if (_currentSegmentItem.SegmentData.SharedOptions)
                return option.TargetID != null && option.TargetID.Equals(option.SelectedTargetID);
            else 
                return IsSelectedAnswerCorrect(sentenceBuilderOption);
        }

        /// <summary>
        /// Matches the sender against the input sprites of options in the current segment only;
        /// returns null if nothing matches.
        /// </summary>
        protected override IAssessmentItem GetOptionFromSender(object sender)
        {
            var sprite = sender as ISprite;
            IDragAndDropOption option = null;
            foreach (var box in _currentSegmentItem.OptionsBoxes)
            {
                option = box.Options.Find(o => o.InputSprite.Equals(sprite));
                if (option != null)
                    break;
            }
            return option;
        }

        protected override IDragAndDropTarget GetSelectedTarget(IDragAndDropOption option)
        {
            var sentenceOption = option as ISentenceBuilderOption;
            var blankBox = GetOptionBoxFromOption(sentenceOption);

            return blankBox == null ? null : blankBox.SentenceBlanks.Find(b => b.ID.Equals(option.SelectedTargetID));
        }

        /// <summary>
        /// Cycles through all of the enabled blanks and returns the first one whose target sprite is colliding with the input sprite of the item
        /// </summary>
        protected override IDragAndDropTarget GetCollidingTarget(IDragAndDropOption option)
        {
            var sentenceOption = option as ISentenceBuilderOption;
            if (sentenceOption == null)
                return null;

            var optionSprite = sentenceOption.InputSprite;
            var optionBox = GetOptionBoxFromOption(sentenceOption);
            // Filled blanks are disabled by AdjustSentenceOption, so an option can only drop into
            // an empty blank of its own box.
            return optionBox.SentenceBlanks.FirstOrDefault(blank => blank.IsEnabled && blank.TargetSprite.IsCollidingWith(optionSprite));
        }

        /// <summary>
        /// Without a check mark, each drop is submitted at once. The sentence is widened either
        /// when a check mark is used or when the drop is correct, and the result is true only when
        /// no check mark is used.
        /// </summary>
        protected override bool MoveItemToTarget(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            var option = dropItem as ISentenceBuilderOption;
            var blank = target as ISentenceBuilderBlank;
            var correct = IsOptionCorrect(option);

            if (!UseCheckMark)
                SubmitOneOption(dropItem);

            if (UseCheckMark || correct)
                AdjustSentenceOption(GetOptionBoxFromOption(option), blank, option, true);

            return !UseCheckMark;
        }

        /// <summary>
        /// If the option already sat in a different blank, that blank is cleared first, so an
        /// option occupies at most one blank at a time.
        /// </summary>
        protected override void SelectTarget(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            var blank = target as ISentenceBuilderBlank;
            var option = dropItem as ISentenceBuilderOption;
            if (blank != null)
            {
                if (dropItem.SelectedTargetID != null && dropItem.SelectedTargetID != blank.ID)
                {
                    var box = GetOptionBoxFromOption(option);
                    var otherBlank = box.SentenceBlanks.Find(b => b.ID.Equals(dropItem.SelectedTargetID));

                    otherBlank.Option = null;
                }

                blank.Option = dropItem as ISentenceBuilderOption;
                dropItem.SelectedTargetID = blank.ID;
            }
        }

        /// <summary>
        /// Restores the sentence only if the blank was actually widened, which is detected by its
        /// current string differing from the initial one, and moves the option back into its box.
        /// </summary>
        protected override void DeSelectTarget(IDragAndDropOption dropItem)
        {
            var option = dropItem as ISentenceBuilderOption;
            var optionBox = GetOptionBoxFromOption(option);
            if (dropItem.SelectedTargetID != null)
            {
                var blank = optionBox.SentenceBlanks.Find(b => b.ID.Equals(dropItem.SelectedTargetID));
                if (blank != null)
                {
                    blank.Option = null;
                    blank.Enable();
                    if (!blank.InitialBlankString.Equals(blank.BlankString))
                        AdjustSentenceOption(optionBox, blank, option, false);
                }

                dropItem.SelectedTargetID = null;
            }
        }

        protected override void DeSelectItem(IDragAndDropOption dropItem, IDragAndDropTarget target)
        {
            var blank = target as ISentenceBuilderBlank;

            // Nothing is captured by the target
            if (blank != null)
            {
                blank.Option = null;
            }

            // Send him back

            dropItem.InputSprite.MoveTo(dropItem.StartLocation, 500f);
        }

        protected override void DisableIncorrectAnswer(IDragAndDropOption option)
        {
            var target = GetSelectedTarget(option);
            if (target != null)
            {
                target.Unhighlight();
                target.Enable();
            }

            // Only options with no TargetID, which belong in no blank, are grayed and disabled
            // here.
            if (option.TargetID == null && _grayAndDisableOptionsOnIncorrect)
            {
                DisableAnswer(option.ID, -1);
                GrayAnswer(option.ID, -1);
            }

            base.DisableIncorrectAnswer(option);
        }

        /// <summary>
        /// Picks one option and target pair to force. With EachOptionAsQuestion it uses the last
        /// selected option and its correct blank, and if that option is already correct it just
        /// ends the mode. Otherwise it takes the first unsubmitted blank whose correct option is
        /// not yet in it. Every other target and option is then disabled, so only that pair stays
        /// usable.
        /// </summary>
        public override void BeginForceCorrectMode(bool useLastSelectedAnswer = false)
        {
            // Get the next incorrect target/option pair
            IDragAndDropOption option = null;
            IDragAndDropTarget target = null;
            if (EachOptionAsQuestion && LastSelectedAssessmentItem != null)
            {
                // Get the last selected option instead
                option = (IDragAndDropOption)LastSelectedAssessmentItem;

                // If the option is correct, just end force correct mode and stop here
                if (option.SelectedTargetID == option.TargetID)
                {
                    EndForceCorrectMode(option);
                    return;
                }
                
                // Get the correct target
                target = (IDragAndDropTarget)GetTargetFromStringId(option.TargetID);
            }
            else
            {
                foreach (var currentTarget in GetAllTargets().Cast<ISentenceBuilderBlank>().Where(c => !c.IsSubmitted))
                {
                    // Find the correct option.
                    option = GetAllAnswers().Cast<IDragAndDropOption>().ToList().Find(o => o.TargetID == currentTarget.ID && o.SelectedTargetID != currentTarget.ID);
                    if (option != null)
                    {
                        target = currentTarget;
                        break;
                    }
                }
            }

            // Ends the mode when there is no pair left to correct.
            if (option == null || target == null)
            {
                EndForceCorrectMode(option);
                return;
            }

            // Copy the desired target Id to a member
            ForceCorrectTargetId = target.ID;
            ForceCorrectOptionId = option.ID;

            // Disable all other targets
            foreach (var currentTarget in GetAllTargets().Cast<IDragAndDropTarget>().Where(t => t != target))
            {
                currentTarget.Disable();
                currentTarget.Unhighlight();
            }

            // Disable all of the other options
            foreach (var currentOption in GetAllAnswers().Cast<IDragAndDropOption>().Where(o => o != option))
            {
                currentOption.Disable();
                currentOption.Unhighlight();
            }

            // Make sure the selected answer and target are enabled
            target.Enable();
            option.Enable();

            // In case we need to do anything else
            base.BeginForceCorrectMode(useLastSelectedAnswer);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Searches only the current segment's boxes, so it returns null for options from other
        /// segments.
        /// </summary>
        private OptionsBox GetOptionBoxFromOption(ISentenceBuilderOption option)
        {
            return _currentSegmentItem.OptionsBoxes.Find(box => box.Options.Contains(option));
        }

        #endregion

        #region ISentenceBuilderComponent Implementation

        public override double Width
        {
            get { return Container.Width; }
        }

        public override double Height
        {
            get { return Container.Height; }
        }

        /// <summary>
        /// Only options of the current segment are returned; finished ones are left out unless
        /// includeFinished is set, and targetID narrows the list to options belonging in that
        /// blank.
        /// </summary>
        public override List<IAssessmentItem> GetAllAnswers(string targetID = null, bool includeFinished = false)
        {
            var options = _currentSegmentItem.OptionsBoxes.SelectMany(box => box.Options).Where(o => includeFinished || !o.IsFinished);
            if (targetID != null)
                options = options.Where(o => o.TargetID == targetID);

            // This cast is really ugly, but we need a base type with the nongeneric list.  This is easier than creating a new interface for all the items
            return options.Cast<IAssessmentItem>().ToList();
        }

        /// <summary>
        /// Returns the blanks of the current segment, leaving out finished ones unless
        /// includeFinished is set.
        /// </summary>
        public override List<IAssessmentItem> GetAllTargets(bool includeFinished = false)
        {
            return _currentSegmentItem.OptionsBoxes.SelectMany(box => box.SentenceBlanks).Where(b => includeFinished || !b.IsFinished).Cast<IAssessmentItem>().ToList();
        }

        protected override IAssessmentItem GetOptionFromStringId(string stringId)
        {
            return _currentSegmentItem.OptionsBoxes.SelectMany(box => box.Options).ToList().Find(o => o.ID == stringId);
        }

        /// <summary>
        /// Searches every segment and returns the options of the first group with that Id, or null.
        /// Groups not chosen by AdvanceSegment were removed from their segment, so they can no
        /// longer be found once that segment has started.
        /// </summary>
        public List<ISentenceBuilderOption> GetOptionsInOptionGroup(string optionGroupId)
        {
            return _segmentItems.SelectMany(segment => segment.OptionsBoxes, (segment, box) => new {segment, box}).Where(a => a.box.OptionGroup.Id == optionGroupId).Select(a => a.box.Options).FirstOrDefault();
        }

        public List<ISentenceBuilderOptionGroupData> GetCurrentOptionGroups()
        {
            return _currentSegmentItem.OptionsBoxes.Select(box => box.OptionGroup).ToList();
        }

        public List<ISentenceBuilderBlank> GetCurrentTargets()
        {
            var blanks = new List<ISentenceBuilderBlank>();
            foreach (var optionBox in _currentSegmentItem.OptionsBoxes)
            {
                blanks.AddRange(optionBox.SentenceBlanks);
            }
            return blanks;
        }

        /// <summary>
        /// Covers every shown segment, including the current one. Within a segment, audio follows
        /// box order and then blank order, so if one box holds blanks 1 and 3 and another holds
        /// blank 2, the order is 1, 3, 2.
        /// </summary>
        public AudioSequence GetCurrentSentenceAudio()
        {
            var audio = new List<IAudio>();

            // First we will loop over the segments that we have shown, getting the audio from before a blank, the option in the blank and after a blank
            for (var i = 0; i < _currentSegmentIndex; i++)
            {
                var segmentItem = _segmentItems[i];
                foreach (var blank in segmentItem.OptionsBoxes.SelectMany(box => box.SentenceBlanks))
                {
                    // Before the blank
                    if (blank.BeforeAudio != null)
                        audio.Add(blank.BeforeAudio);

                    // Blank
                    if (blank.Option != null && blank.Option.Audio != null)
                        audio.Add(blank.Option.Audio);

                    // After the blank
                    if (blank.AfterAudio != null)
                        audio.Add(blank.AfterAudio);
                }
            }

            return new AudioSequence(audio.ToArray());
        }

        /// <summary>
        /// A filled blank highlights its option; an empty one highlights its blank string in the
        /// text, starting at its stored plain index.
        /// </summary>
        public void HighlightOptionInSentence(string blankId)
        {
            var blank = GetBlankFromId(blankId);
            if (blank == null)
                return;

            if (blank.Option != null)
            {
                blank.Option.Highlight(0.3f);
            }
            else
            {
                var sentenceText = Sentence.Text;
                var index = blank.BlankTextIndex;
                sentenceText.HighlightText(blank.BlankString, 1, false, true, true, index);
            }
        }

        /// <summary>
        /// Mirrors HighlightOptionInSentence: it unhighlights the option if the blank is filled,
        /// otherwise the blank string at its stored plain index.
        /// </summary>
        public void UnhighlightOptionInSentence(string blankId)
        {
            var blank = GetBlankFromId(blankId);
            if (blank == null)
                return;

            if (blank.Option != null)
            {
                blank.Option.Unhighlight();
            }
            else
            {
                var sentenceText = Sentence.Text;
                var textIndex = blank.BlankTextIndex;
                sentenceText.UnHighlightText(blank.BlankString, 1, false, true, textIndex);
            }
        }

        /// <summary>
        /// Searches every segment, not only the current one; returns null if no blank has that Id.
        /// </summary>
        private ISentenceBuilderBlank GetBlankFromId(string blankId)
        {
            return _segmentItems.SelectMany(segment => segment.OptionsBoxes).SelectMany(box => box.SentenceBlanks).ToList().Find(bl => bl.ID == blankId);
        }

        protected override IAssessmentItem GetTargetFromStringId(string stringId)
        {
            return GetBlankFromId(stringId);
        }

        /// <summary>
        /// Returns the blank where the last selected option belongs, found by its TargetID, rather
        /// than the blank it was dropped into.
        /// </summary>
        public override IAssessmentItem GetTargetFromLastSelected()
        {
            var selectedOption = LastSelectedAssessmentItem as IDragAndDropOption;
            return selectedOption == null ? null : GetTargetFromStringId(selectedOption.TargetID);
        }
        #endregion
        #region Helper Classes

        /// <summary>
        /// Groups one segment's data with its option boxes and the branching choices made while it
        /// was active.
        /// </summary>
        protected class SegmentItem
        {
            public List<OptionsBox> OptionsBoxes { get; set; }
            public ISentenceBuilderSegmentData SegmentData { get; set; }
            /// <summary>
            /// Filled by SubmitAnswer for this segment and read by the next segment's
            /// AdvanceSegment.
            /// </summary>
            public List<ISentenceBuilderBranchingData> BranchingOptions { get; set; } 
        }

        /// <summary>
        /// One option group: its options, the blanks it feeds in the current segment, and the
        /// container sprite holding the option stack.
        /// </summary>
        protected class OptionsBox
        {
            public List<ISentenceBuilderBlank> SentenceBlanks { get; set; }
            /// <summary>
            /// The parent of the stacked options; AdjustSentenceOption positions options relative
            /// to it when they are taken out of the sentence.
            /// </summary>
            public ISprite BoxContainer { get; set; }
            public List<ISentenceBuilderOption> Options { get; set; }
            public ISentenceBuilderOptionGroupData OptionGroup { get; set; } 
        }

        #endregion
    }
}
