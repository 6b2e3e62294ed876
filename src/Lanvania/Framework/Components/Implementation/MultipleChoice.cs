using System;
using System.Collections.Generic;
using System.Linq;
using SelvoVel;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Media;
using ValneRex.Sprites;

namespace Lanvania.Framework.Components.Implementation
{
    /// <summary>
    /// A question box in the question area and one answer box per answer in the answer area, all
    /// under one root. Each question part (by key) and each answer shows its animation, video,
    /// graphic or else its text, inside its box. Box names left null take the default art of the
    /// "Component_MultipleChoice" media; the highlight and dim names are overlays shown while a box
    /// is highlighted or grayed. Answer indexes count the answers as shown, which is a shuffled
    /// order when randomized (RandomizedOrder maps them back). Both areas start hidden, showing a
    /// question part shows the question area; answers start enabled and the question box disabled.
    /// LayoutQuestionAndAnswers arranges everything by the layout properties; locations, answer box
    /// sizes, the font size and the answer colour apply at once.
    /// </summary>
    public class MultipleChoice : IMultipleChoice
    {
        private const string DefaultQuestionBoxName = "QuestionBox";
        private const string DefaultQuestionBoxHighlightName = "QuestionBoxHighlight";
        private const string DefaultQuestionBoxDimName = "QuestionBoxDim";
        private const string DefaultAnswerBoxName = "AnswerBox";
        private const string DefaultAnswerBoxHighlightName = "AnswerBoxHighlight";
        private const string DefaultAnswerBoxDimName = "AnswerBoxDim";
        private const double AnswerGap = 10;

        protected readonly IGraphicFactory GraphicFactory;
        protected readonly IMediaSet MediaSet;

        private readonly ITextFactory _textFactory;
        private readonly IAnimationFactory _animationFactory;
        private readonly IAudioFactory _audioFactory;
        private readonly IVideoFactory _videoFactory;
        private readonly IAudioManager _audioManager;

        private readonly IRectangleSprite _root;
        private readonly IRectangleSprite _questionArea;
        private readonly IRectangleSprite _answerArea;
        private readonly IGraphic _questionBox;
        private readonly IGraphic _questionCustomBackground;
        private readonly IGraphic _questionCustomForeground;
        private readonly Dictionary<string, ISprite> _questionParts = new Dictionary<string, ISprite>();
        private readonly Dictionary<string, IAudio> _questionAudios = new Dictionary<string, IAudio>();
        private readonly List<Answer> _answers;
        private readonly List<int> _order;
        private readonly List<IGraphic> _answerBoxes = new List<IGraphic>();
        private readonly List<ISprite> _answerContents = new List<ISprite>();
        private readonly List<IText> _answerTexts = new List<IText>();

        /// <summary>
        /// Media handed in by the caller; they are let go of, not disposed, with the component.
        /// </summary>
        private readonly List<ISprite> _givenSprites = new List<ISprite>();

        /// <summary>
        /// Everything that has to load before IsDownloaded.
        /// </summary>
        private readonly List<IDownloadable> _downloadables = new List<IDownloadable>();

        private double _width;
        private double _height;
        private Point _questionAreaLocation;
        private Point _answerAreaLocation;
        private double _answerBoxWidth;
        private double _answerBoxHeight;
        private uint _textFontSize;
        private Color _answerColor = Colors.Black;

        public event EventHandler<AnswerSelectedEventArgs> AnswerSelected;

        public event EventHandler<PressEventArgs> QuestionBoxPressed;

        public MultipleChoice(IRectangleFactory rectangleFactory, IGraphicFactory graphicFactory, ITextFactory textFactory,
            IAnimationFactory animationFactory, IAudioFactory audioFactory, IVideoFactory videoFactory, IButtonFactory buttonFactory,
            IRandomFactory randomFactory, IAudioManager audioManager, IMediaSet mediaSet,
            Dictionary<string, Question> questionParts, List<Answer> answers, Orientation orientation, uint textFontSize,
            uint width, uint height, uint questionAreaWidth, uint questionAreaHeight, uint answerAreaWidth, uint answerAreaHeight,
            string questionBoxName, string questionBoxHighlightName, string questionBoxDimName,
            string answerBoxName, string answerBoxHighlightName, string answerBoxDimName,
            string questionCustomBackground, string questionCustomForeground, bool randomize)
        {
            GraphicFactory = graphicFactory;
            MediaSet = mediaSet;
            _textFactory = textFactory;
            _animationFactory = animationFactory;
            _audioFactory = audioFactory;
            _videoFactory = videoFactory;
            _audioManager = audioManager;

            Orientation = orientation;
            _textFontSize = textFontSize;
            _width = width;
            _height = height;
            QuestionAreaWidth = questionAreaWidth;
            QuestionAreaHeight = questionAreaHeight;
            AnswerAreaWidth = answerAreaWidth;
            AnswerAreaHeight = answerAreaHeight;
            QuestionJustification = Justification.Center;
            AnswerJustification = Justification.Center;
            Rows = 1;

            _root = rectangleFactory.Create();
            _root.SetColor(Colors.Transparent);
            // Both areas show with the component until a caller hides one (NewsbreakComprehension,
            // ReadingAce and TutorialScrollAndMultipleCorrect never show them).
            _questionArea = rectangleFactory.Create(_root);
            _questionArea.SetColor(Colors.Transparent);
            _answerArea = rectangleFactory.Create(_root);
            _answerArea.SetColor(Colors.Transparent);

            // The custom background is made first so the question box is drawn over it.
            if (!string.IsNullOrEmpty(questionCustomBackground))
            {
                _questionCustomBackground = CreateGraphic(questionCustomBackground, _questionArea);
            }
            _questionBox = CreateBox(questionBoxName ?? DefaultQuestionBoxName, questionBoxHighlightName ?? DefaultQuestionBoxHighlightName,
                questionBoxDimName ?? DefaultQuestionBoxDimName, _questionArea);
            _questionBox.Disable();
            _questionBox.Pressed += OnQuestionBoxPressed;
            if (!string.IsNullOrEmpty(questionCustomForeground))
            {
                _questionCustomForeground = CreateGraphic(questionCustomForeground, _questionArea);
            }

            foreach (var part in questionParts)
            {
                var sprite = CreateItemSprite(part.Value, _questionBox);
                sprite.Visible = false;
                _questionParts[part.Key] = sprite;
                if (!string.IsNullOrEmpty(part.Value.AudioMediaName))
                {
                    var audio = _audioFactory.Create(mediaSet, part.Value.AudioMediaName, AudioType.L2);
                    _questionAudios[part.Key] = audio;
                    _downloadables.Add(audio);
                }
            }

            _order = Enumerable.Range(0, answers.Count).ToList();
            if (randomize)
            {
                for (int i = _order.Count - 1; i > 0; i--)
                {
                    var j = randomFactory.Next(i + 1);
                    var swap = _order[i];
                    _order[i] = _order[j];
                    _order[j] = swap;
                }
            }
            _answers = _order.Select(i => answers[i]).ToList();

            for (int i = 0; i < _answers.Count; i++)
            {
                var index = i;
                var box = CreateBox(answerBoxName ?? DefaultAnswerBoxName, answerBoxHighlightName ?? DefaultAnswerBoxHighlightName,
                    answerBoxDimName ?? DefaultAnswerBoxDimName, _answerArea);
                box.Pressed += (sender, args) => OnAnswerPressed(index);
                box.Enable();
                _answerBoxes.Add(box);

                var content = CreateItemSprite(_answers[i], box);
                _answerContents.Add(content);
                _answerTexts.Add(content as IText);
            }

            TextFontSize = textFontSize;
            LayoutQuestionAndAnswers();
        }

        #region Layout properties

        public Orientation Orientation { get; set; }

        /// <summary>
        /// Width of the whole component, used for an area whose own width is 0.
        /// </summary>
        public double Width
        {
            set { _width = value; }
        }

        /// <summary>
        /// Height of the whole component, used (less the question area) for an answer area whose
        /// own height is 0.
        /// </summary>
        public double Height
        {
            set { _height = value; }
        }

        public Justification QuestionJustification { get; set; }

        public Justification AnswerJustification { get; set; }

        /// <summary>
        /// Rows of answers when horizontal, columns when vertical.
        /// </summary>
        public uint Rows { get; set; }

        public Point QuestionAreaLocation
        {
            get { return _questionAreaLocation; }
            set
            {
                _questionAreaLocation = value;
                _questionArea.Location = value;
            }
        }

        public Point AnswerAreaLocation
        {
            get { return _answerAreaLocation; }
            set
            {
                _answerAreaLocation = value;
                _answerArea.Location = value;
            }
        }

        public double QuestionAreaWidth { get; set; }

        public double QuestionAreaHeight { get; set; }

        /// <summary>
        /// Space kept between the question box's edges and its parts.
        /// </summary>
        public uint QuestionBoxBufferSize { get; set; }

        public Point QuestionBoxAdjustment { get; set; }

        public Point QuestionCustomForegroundAdjustment { get; set; }

        public Point QuestionCustomBackgroundAdjustment { get; set; }

        public Point AnswerBoxAdjustment { get; set; }

        public double AnswerAreaWidth { get; set; }

        public double AnswerAreaHeight { get; set; }

        /// <summary>
        /// Set the width of the Answer Boxes.
        /// </summary>
        public double AnswerBoxWidth
        {
            get { return _answerBoxWidth; }
            set
            {
                _answerBoxWidth = value;
                _answerBoxes.ForEach(b => b.Width = value);
            }
        }

        /// <summary>
        /// Set the height of the Answer Boxes.
        /// </summary>
        public double AnswerBoxHeight
        {
            get { return _answerBoxHeight; }
            set
            {
                _answerBoxHeight = value;
                _answerBoxes.ForEach(b => b.Height = value);
            }
        }

        /// <summary>
        /// Font size of the answer texts, and of the question texts while QuestionFontSize is 0.
        /// </summary>
        public uint TextFontSize
        {
            get { return _textFontSize; }
            set
            {
                _textFontSize = value;
                foreach (var text in AnswerTexts)
                {
                    text.FontSize = value;
                }
            }
        }

        public uint QuestionFontSize { get; set; }

        public Color AnswerColor
        {
            get { return _answerColor; }
            set
            {
                _answerColor = value;
                foreach (var text in AnswerTexts)
                {
                    text.SetColor(value);
                }
            }
        }

        #endregion

        #region IVisibleComponent

        public Point Location
        {
            get { return _root.Location; }
            set { _root.Location = value; }
        }

        public bool Visible
        {
            get { return _root.Visible; }
            set { _root.Visible = value; }
        }

        public int ZIndex
        {
            get { return _root.ZIndex; }
            set { _root.ZIndex = value; }
        }

        #endregion

        public IEnumerable<IText> AnswerTexts
        {
            get { return _answerTexts.Where(t => t != null); }
        }

        public ISprite QuestionBox
        {
            get { return _questionBox; }
        }

        /// <summary>
        /// Null when the answer shows no text.
        /// </summary>
        public IText GetAnswerText(int index)
        {
            return _answerTexts[index];
        }

        public bool IsDownloaded
        {
            get { return _downloadables.All(d => d.IsDownloaded); }
        }

        public DownloadWaitEvent Download()
        {
            foreach (var downloadable in _downloadables)
            {
                downloadable.Download();
            }
            return new DownloadWaitEvent(this);
        }

        /// <summary>
        /// The question box grows to hold its largest part with QuestionBoxBufferSize all round
        /// (the question area's width and height, when set, fix its size instead) and is placed in
        /// the question area by QuestionJustification; the parts are centred in it. The answers go
        /// into equal cells of the answer area, row by row when horizontal and column by column
        /// when vertical, each placed in its cell by AnswerJustification and centred vertically.
        /// The adjustments are added to the places found.
        /// </summary>
        public void LayoutQuestionAndAnswers()
        {
            _questionArea.Location = _questionAreaLocation;
            _answerArea.Location = _answerAreaLocation;
            LayoutQuestion();
            LayoutAnswers();
        }

        public void Show()
        {
            _root.Visible = true;
        }

        public void Hide()
        {
            _root.Visible = false;
        }

        /// <summary>
        /// Shows the part under key alone, and the question area.
        /// </summary>
        public void ShowQuestionPart(string key)
        {
            foreach (var part in _questionParts)
            {
                part.Value.Visible = part.Key == key;
            }
            _questionArea.Visible = true;
        }

        public T GetQuestionPart<T>(string key) where T : ISprite
        {
            return (T)_questionParts[key];
        }

        public void ShowQuestionArea()
        {
            _questionArea.Visible = true;
        }

        public void HideQuestionArea()
        {
            _questionArea.Visible = false;
        }

        public void ShowAnswerArea()
        {
            _answerArea.Visible = true;
        }

        public void HideAnswerArea()
        {
            _answerArea.Visible = false;
        }

        /// <summary>
        /// Plays the audio, animation or video of the part under key; with no key, of every part
        /// shown.
        /// </summary>
        public WaitEvent[] PlayQuestionMedia(string key = null)
        {
            var keys = key != null
                ? new List<string> { key }
                : _questionParts.Where(p => p.Value.Visible).Select(p => p.Key).ToList();

            var waitEvents = new List<WaitEvent>();
            foreach (var partKey in keys)
            {
                IAudio audio;
                if (_questionAudios.TryGetValue(partKey, out audio))
                {
                    waitEvents.Add(_audioManager.Play(audio));
                }

                var part = _questionParts[partKey];
                if (part is IAnimation)
                {
                    waitEvents.Add(((IAnimation)part).Play());
                }
                else if (part is IVideo)
                {
                    waitEvents.Add(((IVideo)part).Play());
                }
            }
            return waitEvents.ToArray();
        }

        public void HighlightAnswers()
        {
            _answerBoxes.ForEach(b => b.Highlight());
        }

        public void UnhighlightAnswers()
        {
            _answerBoxes.ForEach(b => b.Unhighlight());
        }

        public void HighlightAnswer(int index)
        {
            _answerBoxes[index].Highlight();
        }

        public void UnhighlightAnswer(int index)
        {
            _answerBoxes[index].Unhighlight();
        }

        public void StartFlashingAnswer(int index)
        {
            _answerBoxes[index].StartFlashing();
        }

        public void StopFlashingAnswer(int index)
        {
            _answerBoxes[index].StopFlashing();
        }

        /// <summary>
        /// Grays the answer's box and its content.
        /// </summary>
        public void GrayAnswer(int index)
        {
            _answerBoxes[index].Gray();
            var content = _answerContents[index] as IGrayable;
            if (content != null)
            {
                content.Gray();
            }
        }

        public void UngrayAnswer(int index)
        {
            _answerBoxes[index].Ungray();
            var content = _answerContents[index] as IGrayable;
            if (content != null)
            {
                content.Ungray();
            }
        }

        public void EnableAnswer(int index)
        {
            _answerBoxes[index].Enable();
        }

        public void EnableAnswers()
        {
            _answerBoxes.ForEach(b => b.Enable());
        }

        public void DisableAnswer(int index)
        {
            _answerBoxes[index].Disable();
        }

        public void DisableAnswers()
        {
            _answerBoxes.ForEach(b => b.Disable());
        }

        public void EnableQuestionBox()
        {
            _questionBox.Enable();
        }

        public void DisableQuestionBox()
        {
            _questionBox.Disable();
        }

        /// <summary>
        /// Index (as shown) of the first correct answer, or -1.
        /// </summary>
        public int CorrectAnswer()
        {
            return _answers.FindIndex(a => a.IsCorrect);
        }

        /// <summary>
        /// For each answer as shown, its index in the answer list given.
        /// </summary>
        public List<int> RandomizedOrder()
        {
            return new List<int>(_order);
        }

        /// <summary>
        /// The answer boxes, as shown.
        /// </summary>
        public List<ISprite> Answers()
        {
            return _answerBoxes.Cast<ISprite>().ToList();
        }

        public void ChangeParentTo(ISprite parent)
        {
            _root.ChangeParentTo(parent);
        }

        /// <summary>
        /// Media handed in stay alive, taken off the component.
        /// </summary>
        public virtual void Dispose()
        {
            _questionBox.Pressed -= OnQuestionBoxPressed;
            foreach (var sprite in _givenSprites)
            {
                sprite.ChangeParentTo(null);
                sprite.Visible = false;
            }
            foreach (var audio in _questionAudios.Values)
            {
                audio.Dispose();
            }
            _root.Dispose();
        }

        /// <summary>
        /// The answer as given, shown at index.
        /// </summary>
        protected Answer AnswerAt(int index)
        {
            return _answers[index];
        }

        protected int AnswerCount
        {
            get { return _answers.Count; }
        }

        protected IGraphic AnswerBoxAt(int index)
        {
            return _answerBoxes[index];
        }

        protected IGraphic CreateGraphic(string mediaName, ISprite parent)
        {
            var graphic = GraphicFactory.Create(MediaSet, mediaName, parent);
            _downloadables.Add(graphic);
            return graphic;
        }

        /// <summary>
        /// A box graphic with its highlight and dim overlays.
        /// </summary>
        private IGraphic CreateBox(string name, string highlightName, string dimName, ISprite parent)
        {
            var box = CreateGraphic(name, parent);
            box.HighlightSprite = CreateGraphic(highlightName, box);
            box.HighlightSprite.Location = Point.Origin;
            box.GraySprite = CreateGraphic(dimName, box);
            box.GraySprite.Location = Point.Origin;
            return box;
        }

        /// <summary>
        /// The item's animation, video or graphic (given or by name), or else its text.
        /// </summary>
        private ISprite CreateItemSprite(Item item, ISprite parent)
        {
            ISprite sprite;
            if (item.AnimationMedia != null)
            {
                sprite = Adopt(item.AnimationMedia, parent);
            }
            else if (!string.IsNullOrEmpty(item.AnimationMediaName))
            {
                sprite = _animationFactory.Create(MediaSet, item.AnimationMediaName, parent);
            }
            else if (item.VideoMedia != null)
            {
                sprite = Adopt(item.VideoMedia, parent);
            }
            else if (!string.IsNullOrEmpty(item.VideoMediaName))
            {
                sprite = _videoFactory.Create(_audioManager, MediaSet, item.VideoMediaName, parent);
            }
            else if (item.GraphicMedia != null)
            {
                sprite = Adopt(item.GraphicMedia, parent);
            }
            else if (!string.IsNullOrEmpty(item.GraphicMediaName))
            {
                sprite = GraphicFactory.Create(MediaSet, item.GraphicMediaName, parent);
            }
            else
            {
                var text = _textFactory.Create(item.Text ?? string.Empty, parent);
                text.SetColor(_answerColor);
                return text;
            }

            _downloadables.Add(sprite);
            return sprite;
        }

        private ISprite Adopt(ISprite sprite, ISprite parent)
        {
            sprite.ChangeParentTo(parent);
            sprite.Visible = true;
            _givenSprites.Add(sprite);
            return sprite;
        }

        private void LayoutQuestion()
        {
            var buffer = (double)QuestionBoxBufferSize;
            var questionFontSize = QuestionFontSize > 0 ? QuestionFontSize : _textFontSize;
            double contentWidth = 0;
            double contentHeight = 0;
            foreach (var part in _questionParts.Values)
            {
                var text = part as IText;
                if (text != null)
                {
                    text.FontSize = questionFontSize;
                }
                contentWidth = Math.Max(contentWidth, part.Width);
                contentHeight = Math.Max(contentHeight, part.Height);
            }

            _questionBox.Width = QuestionAreaWidth > 0 ? QuestionAreaWidth : Math.Max(_questionBox.Width, contentWidth + 2 * buffer);
            _questionBox.Height = QuestionAreaHeight > 0 ? QuestionAreaHeight : Math.Max(_questionBox.Height, contentHeight + 2 * buffer);

            foreach (var part in _questionParts.Values)
            {
                part.Location = new Point((_questionBox.Width - part.Width) / 2, (_questionBox.Height - part.Height) / 2);
            }

            var areaWidth = QuestionAreaWidth > 0 ? QuestionAreaWidth : (_width > 0 ? _width : _questionBox.Width);
            _questionBox.Location = new Point(JustifiedX(QuestionJustification, areaWidth, _questionBox.Width), 0) + QuestionBoxAdjustment;

            if (_questionCustomBackground != null)
            {
                _questionCustomBackground.Location = _questionBox.Location + QuestionCustomBackgroundAdjustment;
            }
            if (_questionCustomForeground != null)
            {
                _questionCustomForeground.Location = _questionBox.Location + QuestionCustomForegroundAdjustment;
            }
        }

        private void LayoutAnswers()
        {
            var count = _answerBoxes.Count;
            if (count == 0)
            {
                return;
            }

            var lines = (int)Math.Max(1, Rows);
            var perLine = (count + lines - 1) / lines;
            var horizontal = Orientation != Orientation.Vertical;
            var columns = horizontal ? perLine : lines;
            var rows = horizontal ? lines : perLine;

            var boxWidth = _answerBoxes.Max(b => b.Width);
            var boxHeight = _answerBoxes.Max(b => b.Height);
            var areaWidth = AnswerAreaWidth > 0 ? AnswerAreaWidth : (_width > 0 ? _width : columns * (boxWidth + AnswerGap));
            var areaHeight = AnswerAreaHeight > 0
                ? AnswerAreaHeight
                : (_height > QuestionAreaHeight ? _height - QuestionAreaHeight : rows * (boxHeight + AnswerGap));
            var cellWidth = areaWidth / columns;
            var cellHeight = areaHeight / rows;

            for (int i = 0; i < count; i++)
            {
                var row = horizontal ? i / perLine : i % perLine;
                var column = horizontal ? i % perLine : i / perLine;
                var box = _answerBoxes[i];
                box.Location = new Point(
                    column * cellWidth + JustifiedX(AnswerJustification, cellWidth, box.Width),
                    row * cellHeight + (cellHeight - box.Height) / 2) + AnswerBoxAdjustment;

                var content = _answerContents[i];
                var text = content as IText;
                if (text != null)
                {
                    text.FontSize = _textFontSize;
                    text.Width = box.Width;
                    text.TextAlignment = TextAlignment.Center;
                    text.CenterOnParent();
                }
                else
                {
                    content.Location = new Point((box.Width - content.Width) / 2, (box.Height - content.Height) / 2);
                }
            }
        }

        private static double JustifiedX(Justification justification, double areaWidth, double width)
        {
            switch (justification)
            {
                case Justification.Left:
                    return 0;
                case Justification.Right:
                    return areaWidth - width;
                default:
                    return (areaWidth - width) / 2;
            }
        }

        private void OnQuestionBoxPressed(object sender, PressEventArgs args)
        {
            QuestionBoxPressed.RaiseEvent(this, args);
        }

        private void OnAnswerPressed(int index)
        {
            AnswerSelected.RaiseEvent(this, new AnswerSelectedEventArgs(_answers[index], index));
        }
    }
}
