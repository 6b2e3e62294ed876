using System;
using System.Collections.Generic;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex.Enum;
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;

namespace SelvoVel.GoForTheGold
{
    /// <summary>
    /// A word choice of the question screen: a box with the word, which says the word when pressed,
    /// and a play button, shown after a wrong answer, that asks for the word's video. Both raise
    /// Pressed, telling which of them was pressed.
    /// </summary>
    public class GFGVideoButton : IDisposable
    {
        private readonly string _boxName;
        private readonly string _boxHighlightName;
        private readonly string _boxDimName;
        private readonly string _playName;
        private readonly string _playHighlightName;
        private readonly IMediaSet _mediaSet;
        private readonly IButtonFactory _buttonFactory;
        private readonly ITextFactory _textFactory;
        private readonly IAudioFactory _audioFactory;

        private IButtonSprite _box;
        private IButtonSprite _dimBox;
        private IButtonSprite _play;
        private IText _text;

        public GFGVideoButton(string boxName, string boxHighlightName, string boxDimName, string playName, string playHighlightName,
            IMediaSet mediaSet, IButtonFactory buttonFactory, ITextFactory textFactory, IAudioFactory audioFactory)
        {
            _boxName = boxName;
            _boxHighlightName = boxHighlightName;
            _boxDimName = boxDimName;
            _playName = playName;
            _playHighlightName = playHighlightName;
            _mediaSet = mediaSet;
            _buttonFactory = buttonFactory;
            _textFactory = textFactory;
            _audioFactory = audioFactory;
        }

        public event EventHandler<GFGVideoButtonArgs> Pressed;

        public string Word { get; private set; }

        public bool IsCorrectAnswer { get; private set; }

        public IAudio IAudio { get; private set; }

        public int Index { get; set; }

        /// <summary>
        /// The word box, where a press picks the word.
        /// </summary>
        public ISprite ISprite
        {
            get { return _box; }
        }

        public ISprite test_play
        {
            get { return _play; }
        }

        public Point Location
        {
            get { return _box.Location; }
            set { _box.Location = value; }
        }

        public int ZIndex
        {
            get { return _box.ZIndex; }
            set { _box.ZIndex = value; }
        }

        /// <summary>
        /// Makes the box, its dimmed look, the play button and the word's text.
        /// </summary>
        public WaitEvent Initialize()
        {
            _box = _buttonFactory.Create(_mediaSet, _boxName, _boxHighlightName, _boxHighlightName);
            _dimBox = _buttonFactory.Create(_mediaSet, _boxDimName, null, null, _box);
            _dimBox.Visible = false;
            _play = _buttonFactory.Create(_mediaSet, _playName, _playHighlightName, _playHighlightName, _box);
            _play.Visible = false;
            _text = _textFactory.Create("", _box);
            _box.Pressed += (s, e) => Pressed.RaiseEvent(this, new GFGVideoButtonArgs(FireEvent.WordButton));
            _play.Pressed += (s, e) => Pressed.RaiseEvent(this, new GFGVideoButtonArgs(FireEvent.PlayButton));
            return new ConsolidatedWaitEvent(new List<WaitEvent> { _box.Download(), _dimBox.Download(), _play.Download() });
        }

        /// <summary>
        /// Shows a new word: the box is undimmed and the play button hidden again.
        /// </summary>
        public WaitEvent SetWord(string word, bool isCorrectAnswer)
        {
            Word = word;
            IsCorrectAnswer = isCorrectAnswer;
            _text.SetText(word.Replace("_", " "));
            _dimBox.Visible = false;
            _play.Visible = false;
            _play.Disable();
            IAudio = _audioFactory.Create(_mediaSet, word, AudioType.Activity);
            return IAudio.Download();
        }

        public void Enable()
        {
            _box.Enable();
        }

        public void Highlight()
        {
            _box.Highlight();
        }

        public void Unhighlight()
        {
            _box.Unhighlight();
        }

        public void HighlightPlay()
        {
            _play.Highlight();
        }

        public void UnHighlightPlay()
        {
            _play.Unhighlight();
        }

        /// <summary>
        /// Marks a wrong word: it is dimmed and can not be picked again.
        /// </summary>
        public void Dim()
        {
            _dimBox.Visible = true;
            _box.Disable();
        }

        /// <summary>
        /// Shows the play button beside the box, to its right, so that a press on the box still
        /// picks the word.
        /// </summary>
        public void ShowVideoButton()
        {
            _play.Location = new Point(_box.Width, 0);
            _play.Visible = true;
            _play.Enable();
        }

        public void HideVideoButton()
        {
            _play.Visible = false;
            _play.Disable();
        }

        public void Dispose()
        {
            _text.Dispose();
            _play.Dispose();
            _dimBox.Dispose();
            _box.Dispose();
        }
    }
}
