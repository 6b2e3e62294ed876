/*
 * Builds the on-screen text for one question with a correct answer and two distractors, shuffles
 * the three answers into answer boxes labelled a), b) and c), and can add a three-region Venn
 * diagram. The constructor creates and places the question and answer texts, plus a hidden parent
 * sprite when a diagram is present. Download then creates the diagram's texts and graphics under
 * that parent, and Initialize positions the graphics and shows them, so the calls must come in
 * that order. Two arrays hold the same text objects, one in fixed answer-type order and one in
 * displayed order, and GetLutIndexAtScrambledIndex maps a displayed slot back to its type.
 */
using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.DynamicDataPOCOs;
using ValneRex.Sprites;

namespace SelvoVel.AnswerOnYourOwn
{
    public class QuestionBox
    {
        /// <summary>
        /// Each answer text is reparented to its answer box, so this position is inside the box.
        /// </summary>
        private readonly Point ANSWER_TEXT_LOCATION    = new Point(11, 2);
        private readonly Point QUESTION_TEXT_LOC       = new Point(65, 30);
        private readonly Point VENN_PARENT_LOCATION    = new Point(35, -52);
        /// <summary>
        /// These three arrays are indexed by region: 0 left, 1 centre, 2 right. This matches
        /// VennDiagramTexts.Texts and the Left/Both/Right heading order. VENN_LOCATIONS places both
        /// the plain and the shaded graphic of a region.
        /// </summary>
        private Point[] VENN_LOCATIONS      = { new Point(309, 295), new Point(458, 314), new Point(526, 295) };
        private Point[] VENN_TEXT_LOCATIONS = { new Point(329, 370), new Point(484, 370), new Point(605, 370) };
        private Point[] VENN_HEAD_LOCATIONS = { new Point(327, 230), new Point(450, 230), new Point(555, 230) };
        private Color   HIGHLIGHT_COLOR     = new Color(227, 108, 9);

        private const int NUM_VENN_REGIONS = 3;
        private const int VENN_DIAGRAM_ZINDEX      = 11;
        private const int TEXT_ZINDEX              = 12;
        private const int VENN_TEXT_SIZE           = 16;
        private const int HEADER_TEXT_SIZE         = 18;
        private const int QUESTION_TEXT_SIZE       = 20;
        private const int ANSWER_TEXT_SIZE         = 18;
        private const int HEADING_WIDTH            = 165;
        private const int VENN_CENTER_TEXT_WIDTH   = 93;
        private const int VENN_SIDE_TEXT_WIDTH     = 125;
        private const int FULL_QA_WIDTH            = 637;
        private const int PARTIAL_QA_WIDTH         = 238;

        /// <summary>
        /// Added to the question's x position when a diagram is present, so (65, 30) becomes (24,
        /// 30).
        /// </summary>
        public const int VENN_DIAGRAM_ANSWER_XOFFSET = -41;
        private   const int ANSWER_TEXT_HEIGHT     = 52;
        /// <summary>
        /// Used instead of ANSWER_TEXT_HEIGHT, together with PARTIAL_QA_WIDTH, when a diagram
        /// shares the space.
        /// </summary>
        private   const int ANSWER_TEXT_VENN_HEIGHT = 66;

        public enum TextType
        {
            Question,
            CorrectAnswer,
            Distractor1,
            Distractor2
        }

        private Activity _activity;
        private AnswerOnYourOwnQuestionData _data;

        private IRectangleSprite _vennParentSprite;
        private IGraphic[] _vennGraphics;
        private IGraphic[] _vennShadeGraphics;
        private IButtonSprite[] _answerBoxes;
        /// <summary>
        /// Fixed order matching TextType: 0 question, 1 correct answer, 2 and 3 distractors.
        /// StartFlashingCorrect relies on index 1 being the correct answer.
        /// </summary>
        private IText[] _qaTexts;
        /// <summary>
        /// The same objects as _qaTexts, in display order: 0 is the question, and 1 to 3 sit in
        /// answer boxes 0 to 2.
        /// </summary>
        private IText[] _scrambledTexts;
        private IText[] _vennTexts;
        private IText[] _vennHeadings;
        IGraphic _qaBox;

        /// <summary>
        /// Stays -1 unless _showCorrectRegions finds a region with empty text.
        /// </summary>
        private int _shadedVennRegion;
        public int ShadedVennRegion { get => _shadedVennRegion; private set => _shadedVennRegion = value; }

        public bool Visible
        {
            get
            {
                // Only the question text is read, because the setter always changes all four texts
                // together.
                return _qaTexts[0].Visible;
            }
            set
            {
                foreach (IText qaText in _qaTexts)
                {
                    qaText.Visible = value;
                }
                if (HasVennDiagram)
                {
                    for (int vennIndex = 0; vennIndex < NUM_VENN_REGIONS; vennIndex++)
                    {
                        _vennTexts[vennIndex].Visible = value;
                        _vennHeadings[vennIndex].Visible = value;
                    }

                    // With a diagram, showing calls _showCorrectRegions, which reads graphics
                    // created by Download. Setting this to true therefore needs Download to have
                    // run first.
                    if (value)
                    {
                        _showCorrectRegions();
                    }
                    else
                    {
                        _vennParentSprite.Visible = false;
                    }
                }
            }
        }

        public bool HasVennDiagram
        {
            get
            {
                return _data.VennDiagramTexts != null;
            }
        }

        public AnswerOnYourOwnQuestionData Data
        {
            get
            {
                return _data;
            }
        }

        public QuestionBox(Activity activity, AnswerOnYourOwnQuestionData data, IGraphic qaBox, IButtonSprite[] answerBoxes)
        {
            _activity = activity;
            _data = data;
            _qaBox = qaBox;
            _answerBoxes = answerBoxes;
            // This must follow the field assignments above, because it reads _data, _qaBox and
            // _answerBoxes.
            _setUpQuestionAndAnswerTexts();

            ShadedVennRegion = -1;
            if (HasVennDiagram)
            {
                // The parent exists from construction so that Download can attach the diagram's
                // texts and graphics to it. It stays hidden until _showCorrectRegions runs.
                _vennParentSprite = activity.InitializeRectangleSprite(null);
                _vennParentSprite.Location = VENN_PARENT_LOCATION;
                _vennParentSprite.ZIndex = VENN_DIAGRAM_ZINDEX;
                _vennParentSprite.Visible = false;
            }
        }

        public int GetLutIndexAtScrambledIndex(int index)
        {
            // The stored enum minus one gives 0 for the correct answer and 1 or 2 for a
            // distractor. For example, a slot holding Distractor2 (3) returns 2, and index 0, the
            // question, returns -1.
            int lutIndex = (int)_scrambledTexts[index].Vars["TextType"];
            return lutIndex - 1;
        }

        public void Download()
        {
            // Both steps use the parent sprite made by the constructor, and both do nothing when
            // there is no diagram.
            _setUpVennDiagramTexts();
            _downloadVennDiagram();
        }

        public void Initialize()
        {
            // This positions the graphic arrays that Download creates, so it must follow Download.
            _initializeVennDiagram();
        }

        public void StartFlashingCorrect()
        {
            // This is on the question box because the mathematically correct thing
            // is to flash the correct answer on the question disk, not the actual answer box
            _qaTexts[1].StartFlashing();
        }

        public void StopFlashingCorrect()
        {
            _qaTexts[1].StopFlashing();
        }

        public void HighlightQuestion()
        {
            _scrambledTexts[0].Highlight();
        }

        public void UnhighlightQuestion()
        {
            _scrambledTexts[0].Unhighlight();
        }

        public void HighlightAnswer(int index)
        {
            _scrambledTexts[index].Highlight();
        }

        public void UnhighlightAnswer(int index)
        {
            _scrambledTexts[index].Unhighlight();
        }

        public void DisableAnswers()
        {
            for (int answerIndex = 0; answerIndex < _answerBoxes.Length; answerIndex++)
            {
                _answerBoxes[answerIndex].Disable();
            }
        }

        public void EnableNonGrayAnswers()
        {
            for (int answerIndex = 0; answerIndex < _answerBoxes.Length; answerIndex++)
            {
                // Grayed boxes stay disabled after a DisableAnswers call.
                if (!_answerBoxes[answerIndex].IsGrayed)
                {
                    _answerBoxes[answerIndex].Enable();
                }
            }
        }

        private void _setUpQuestionAndAnswerTexts()
        {
            _qaTexts = new IText[]
            {
                _activity.InitializeText(_data.Question, QUESTION_TEXT_SIZE),
                _activity.InitializeText(_data.CorrectAnswer, ANSWER_TEXT_SIZE),
                _activity.InitializeText(_data.Distractor1, ANSWER_TEXT_SIZE),
                _activity.InitializeText(_data.Distractor2, ANSWER_TEXT_SIZE)
            };
            _qaTexts[0].Vars["TextType"] = TextType.Question;
            _qaTexts[1].Vars["TextType"] = TextType.CorrectAnswer;
            _qaTexts[2].Vars["TextType"] = TextType.Distractor1;
            _qaTexts[3].Vars["TextType"] = TextType.Distractor2;

            _scrambledTexts = new IText[4];
            _scrambledTexts[0] = _qaTexts[0];
            // With 4 texts this is (1, 4, 3): a random order of the answer indices 1, 2 and 3. The
            // question stays at slot 0.
            List<int> scrambleArray = _createScrambleArray(1, _qaTexts.Length, _qaTexts.Length - 1);
            for (int scrambledIndex = 1; scrambledIndex < _qaTexts.Length; scrambledIndex++)
            {
                // For example, with the order [3, 1, 2], box 0 gets Distractor2, box 1 the correct
                // answer and box 2 Distractor1.
                _scrambledTexts[scrambledIndex] = _qaTexts[scrambleArray[scrambledIndex - 1]];
            }
            // The labels follow display slot, not answer type. Because the objects are shared, the
            // prefix also appears through _qaTexts.
            _scrambledTexts[1].SetText("a) " + _scrambledTexts[1].GetText());
            _scrambledTexts[2].SetText("b) " + _scrambledTexts[2].GetText());
            _scrambledTexts[3].SetText("c) " + _scrambledTexts[3].GetText());
            // The question text gets the same width and height as the answers.
            for (int textIndex = 0; textIndex < _qaTexts.Length; textIndex++)
            {
                _scrambledTexts[textIndex].Width = _data.VennDiagramTexts != null
                                                 ? PARTIAL_QA_WIDTH
                                                 : FULL_QA_WIDTH;
                _scrambledTexts[textIndex].Height = _data.VennDiagramTexts != null
                                                   ? ANSWER_TEXT_VENN_HEIGHT
                                                   : ANSWER_TEXT_HEIGHT;
                _scrambledTexts[textIndex].VerticalContentAlignment = VerticalContentAlignment.Top;
                _scrambledTexts[textIndex].SetHighlightColor(HIGHLIGHT_COLOR);
            }

            _scrambledTexts[0].ChangeParentTo(_qaBox, false);
            // The x offset of -41 is passed to AddX only when the diagram is present.
            _scrambledTexts[0].Location = HasVennDiagram ? QUESTION_TEXT_LOC.AddX(VENN_DIAGRAM_ANSWER_XOFFSET) : QUESTION_TEXT_LOC;
            for (int textIndex = 1; textIndex < _qaTexts.Length; textIndex++)
            {
                // Display slot 1 to 3 goes into answer box 0 to 2, so _answerBoxes needs at least
                // three entries.
                _scrambledTexts[textIndex].ChangeParentTo(_answerBoxes[textIndex - 1], false);
                _scrambledTexts[textIndex].Location = ANSWER_TEXT_LOCATION;
            }
        }

        private void _setUpVennDiagramTexts()
        {
            if (_data.VennDiagramTexts != null)
            {
                // Texts is read at indices 0 to 2 and needs at least three entries. An entry may
                // be null or empty; it is still made into a text, and its region is shaded.
                _vennTexts = new IText[]
                {
                    _activity.InitializeText(_data.VennDiagramTexts.Texts[0], VENN_TEXT_SIZE, true, _vennParentSprite),
                    _activity.InitializeText(_data.VennDiagramTexts.Texts[1], VENN_TEXT_SIZE, true, _vennParentSprite),
                    _activity.InitializeText(_data.VennDiagramTexts.Texts[2], VENN_TEXT_SIZE, true, _vennParentSprite)
                };
                _vennHeadings = new IText[]
                {
                    _activity.InitializeText(_data.VennDiagramTexts.LeftHeading, HEADER_TEXT_SIZE, true, _vennParentSprite),
                    _activity.InitializeText("Both",                             HEADER_TEXT_SIZE, true, _vennParentSprite),
                    _activity.InitializeText(_data.VennDiagramTexts.RightHeading, HEADER_TEXT_SIZE, true, _vennParentSprite)
                };

                for (int vennIndex = 0; vennIndex < NUM_VENN_REGIONS; vennIndex++)
                {
                    _vennTexts[vennIndex].Location = VENN_TEXT_LOCATIONS[vennIndex];
                    // The texts get z index 12, one above the diagram parent's 11.
                    _vennTexts[vennIndex].ZIndex   = TEXT_ZINDEX;
                    // The centre region is narrower, so its text wraps at 93 instead of 125.
                    _vennTexts[vennIndex].Width    = vennIndex == 1 ? VENN_CENTER_TEXT_WIDTH : VENN_SIDE_TEXT_WIDTH;
                    _vennTexts[vennIndex].TextAlignment = TextAlignment.Center;

                    _vennHeadings[vennIndex].Location = VENN_HEAD_LOCATIONS[vennIndex];
                    _vennHeadings[vennIndex].ZIndex   = TEXT_ZINDEX;
                    _vennHeadings[vennIndex].Width    = HEADING_WIDTH;
                    _vennHeadings[vennIndex].TextAlignment = TextAlignment.Center;
                }
            }
        }

        private void _downloadVennDiagram()
        {
            if (_data.VennDiagramTexts != null)
            {
                // Each region has a plain graphic and a shaded graphic. _showCorrectRegions shows
                // exactly one of the two per region.
                _vennGraphics = new IGraphic[]
                {
                    _activity.InitializeGraphic("venn_l", _vennParentSprite),
                    _activity.InitializeGraphic("venn_c", _vennParentSprite),
                    _activity.InitializeGraphic("venn_r", _vennParentSprite)
                };
                _vennShadeGraphics = new IGraphic[]
                {
                    _activity.InitializeGraphic("venn_l_shade", _vennParentSprite),
                    _activity.InitializeGraphic("venn_c_shade", _vennParentSprite),
                    _activity.InitializeGraphic("venn_r_shade", _vennParentSprite)
                };
            }
        }

        private void _initializeVennDiagram()
        {
            if (_data.VennDiagramTexts != null)
            {
                for (int vennIndex = 0; vennIndex < NUM_VENN_REGIONS; vennIndex++)
                {
                    _vennGraphics[vennIndex].Location = VENN_LOCATIONS[vennIndex];
                    _vennShadeGraphics[vennIndex].Location = VENN_LOCATIONS[vennIndex];
                }
                _showCorrectRegions();
            }
        }

        private void _showCorrectRegions()
        {
            for (int vennIndex = 0; vennIndex < NUM_VENN_REGIONS; vennIndex++)
            {
                // For example, Texts ["cats", "", "dogs"] shows the plain left and right graphics,
                // shades the centre, and sets ShadedVennRegion to 1.
                _vennGraphics[vennIndex].Visible = !String.IsNullOrEmpty(_data.VennDiagramTexts.Texts[vennIndex]);
                _vennShadeGraphics[vennIndex].Visible = String.IsNullOrEmpty(_data.VennDiagramTexts.Texts[vennIndex]);
                // If several regions are empty, the last one wins. ShadedVennRegion is not reset
                // here, so it keeps -1 from the constructor when no region is empty.
                if (_vennShadeGraphics[vennIndex].Visible) ShadedVennRegion = vennIndex;
            }
            _vennParentSprite.Visible = true;
        }

        private List<int> _createScrambleArray(int min, int max, int length)
        {
            // The range holds max - min distinct values, so it must hold at least length of them,
            // or the rejection loop below could never finish.
            if (max - min < length) throw new ArgumentException("Min - max must be greater than or equal to length.");

            Random rnd = new Random();

            List<int> nums = new List<int>();
            for (int i = 0; i < length; i++)
            {
                // Next excludes max, so values run from min to max - 1. A repeat is redrawn until
                // it is new, which gives a permutation when length equals max - min.
                var val = rnd.Next(min, max);
                while (nums.Contains(val))
                {
                    val = rnd.Next(min, max);
                }
                nums.Add(val);
            }

            return nums;
        }

    }
}
