/*
 * Builds an end-of-activity reward screen in one of two modes chosen at construction. Progress-dot
 * mode shows the number correct above a dot box and plays a spoken point count. Star mode rates
 * the correct ratio and shows one to three stars with matching audio. The constructor creates
 * every graphic, text and audio for the chosen mode. Show positions them, PlayAudio hands back the
 * prepared sequence, IsDownloaded checks only that mode's media, and Dispose releases its
 * graphics. Each of these methods re-tests the same flag and thresholds, so those fields must keep
 * their constructor values.
 */
using QuaviTix;
using ValneRex.Components;
using ValneRex.Enum;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Event;

namespace Lanvania.Framework.Components.Implementation
{
    public class SpanishRewardScreen : ISpanishRewardScreen
    {
        private AudioSequence _endAudioSequence;
        private IAudio _endCincoAudio;
        private IAudio _startCincoAudio;
        private IAudio _endNumOfPoints;

        protected IGraphic ProgressBox;
        protected IGraphic _progressboxLeftend;
        protected IGraphic _progressboxRightend;
        protected IGraphic _background;
        protected int _pointsCorrect;
        protected int _pointsTotal;
        protected int _starsShowing;

        protected IText _numCorrectToDisplay;

        private IAudio[] _audioSequenceArray;

        protected bool _displayProgressBox;
        protected IGraphic _twoStar;
        protected IGraphic _threeStar;

        private const int _dotGap = 20;

        private IAudio _starAudio;

        private double _percentCorrect;

        /// <summary>
        /// Both thresholds are strict: a ratio must exceed .85 for three stars and exceed .60 for
        /// two, so exactly 0.85 gives two stars.
        /// </summary>
        private const double Excellent = .85;
        private const double Good = .60;

        public int test_pointsCorrect
        {
            get
            {
                return _pointsCorrect;
            }
        }
        public int test_starsShowing
        {
            get
            {
                return _starsShowing;
            }
        }

        public SpanishRewardScreen(IMediaSet mediaSet, IGraphicFactory graphicFactory, IAudioFactory audioFactory, ITextFactory textFactory, int pointsCorrect, int pointsTotal, bool progressDotActivity)
        {
            _pointsCorrect = pointsCorrect;
            _pointsTotal = pointsTotal;
            _displayProgressBox = progressDotActivity;

            if (_displayProgressBox)
            {
                // Zero and one have their own clip names. Any other count is formatted into the
                // name, so 7 gives "RewardAudio7pointscinco".
                if (_pointsCorrect == 0)
                {
                    _endNumOfPoints = audioFactory.Create(mediaSet, "RewardAudiozeropointscinco", AudioType.CommonAudio, AudioRequirement.Optional);
                }
                else if (_pointsCorrect == 1)
                {
                    _endNumOfPoints = audioFactory.Create(mediaSet, "RewardAudio1pointcinco", AudioType.CommonAudio, AudioRequirement.Optional);
                }
                else
                {
                    _endNumOfPoints = audioFactory.Create(mediaSet, string.Format("RewardAudio{0}pointscinco", _pointsCorrect), AudioType.CommonAudio, AudioRequirement.Optional);
                }


                // When there are points, the count clip sits between a start clip and an end clip.
                // With zero points the count clip plays alone and both wrapper clips stay null,
                // which IsDownloaded relies on.
                if (_pointsCorrect > 0)
                {
                    _startCincoAudio = audioFactory.Create(mediaSet, "RewardAudiostartcinco", AudioType.CommonAudio, AudioRequirement.Optional);
                    _endCincoAudio = audioFactory.Create(mediaSet, "RewardAudioendcinco", AudioType.CommonAudio, AudioRequirement.Optional);
                    _audioSequenceArray = new IAudio[] { _startCincoAudio, _endNumOfPoints, _endCincoAudio };
                }
                else
                {
                    _audioSequenceArray = new IAudio[] { _endNumOfPoints };

                }
                _endAudioSequence = new AudioSequence(_audioSequenceArray);
                _background = graphicFactory.Create(mediaSet, "cinco_reward_bg", null, false);
                ProgressBox = graphicFactory.Create(mediaSet, "dotbox_middle", null, false);
                _progressboxLeftend = graphicFactory.Create(mediaSet, "dotbox_leftend", null, false);
                _progressboxRightend = graphicFactory.Create(mediaSet, "dotbox_rightend", null, false);
                // FontSize is set before Width is read for the register point, so the anchor is
                // the horizontal centre of the text at its final size, along its top edge.
                _numCorrectToDisplay = textFactory.Create(_pointsCorrect.ToString(), null);
                _numCorrectToDisplay.FontSize = 188;
                _numCorrectToDisplay.SetColor(254, 252, 232, 255);
                _numCorrectToDisplay.RegPoint = new Point(_numCorrectToDisplay.Width / 2, 0);
            }
            else
            {
                _background = graphicFactory.Create(mediaSet, "cinco_reward_bg_stars", null, false);
                // The casts make 5 of 8 equal 0.625 instead of integer 0. With pointsTotal 0 the
                // result is NaN when pointsCorrect is 0, which falls to one star. It is infinity
                // when pointsCorrect is positive, which gives three stars.
                _percentCorrect = (double)_pointsCorrect / (double)_pointsTotal;
                // Worked cases: 7 of 8 is 0.875, giving three stars. 5 of 8 is 0.625, giving two.
                // 4 of 8 is 0.5, giving one.
                if (_percentCorrect > Excellent)
                {
                    _twoStar = graphicFactory.Create(mediaSet, "cinco_reward_star2", null, false);
                    _threeStar = graphicFactory.Create(mediaSet, "cinco_reward_star3", null, false);
                    _starAudio = audioFactory.Create(mediaSet, "RewardAudioExcellentcinco", AudioType.CommonAudio, AudioRequirement.Optional);
                    _starsShowing = 3;
                }
                else if (_percentCorrect > Good)
                {
                    _twoStar = graphicFactory.Create(mediaSet, "cinco_reward_star2", null, false);
                    _starAudio = audioFactory.Create(mediaSet, "RewardAudioGoodcinco", AudioType.CommonAudio, AudioRequirement.Optional);
                    _starsShowing = 2;
                }
                else
                {
                    // The one-star case creates no star graphic, only the starred background.
                    // Show, Dispose and IsDownloaded therefore touch no stars here.
                    _starAudio = audioFactory.Create(mediaSet, "RewardAudioMorePracticecinco", AudioType.CommonAudio, AudioRequirement.Optional);
                    _starsShowing = 1;
                }
                _audioSequenceArray = new IAudio[] { _starAudio };
                _endAudioSequence = new AudioSequence(_audioSequenceArray);
            }
        }

        public void Show()
        {
            _background.Location = new Point(0, 0);

            if (_displayProgressBox)
            {
                // This first register point uses the box's original width. It is replaced after
                // the width is changed below.
                ProgressBox.RegPoint = new Point(ProgressBox.Width / 2, ProgressBox.Height / 2);

                // The left end anchors on its right edge and the right end on its left edge, both
                // vertically centred. Placing them at the box's two edges makes them meet the
                // middle piece.
                _progressboxLeftend.RegPoint = new Point(_progressboxLeftend.Width, _progressboxLeftend.Height / 2);

                _progressboxRightend.RegPoint = new Point(0, _progressboxRightend.Height / 2);
                ProgressBox.Location = new Point(400, 490);
                // The middle piece grows by 41 per point, so 5 points gives a width of 205,
                // centred on x 400.
                ProgressBox.Width = _pointsTotal * 41;
                // The register point is recomputed because the width just changed. Without this,
                // the box would no longer be centred on 400.
                ProgressBox.RegPoint = new Point(ProgressBox.Width / 2, ProgressBox.Height / 2);
                ProgressBox.ZIndex = 2;
                // The ends are placed from the new width, half of it to either side of 400, at the
                // same y as the box.
                _progressboxLeftend.Location = new Point(400 - ProgressBox.Width / 2, 490);
                _progressboxLeftend.ZIndex = 1;
                _progressboxRightend.Location = new Point(400 + ProgressBox.Width / 2, 490);
                _progressboxRightend.ZIndex = 1;

                _numCorrectToDisplay.Location = new Point(520, 90);
                _numCorrectToDisplay.ZIndex = 1;
            }
            else
            {
                // Star graphics go at the origin like the background, and they are only placed for
                // the tiers that created them.
                if (_percentCorrect > Excellent)
                {
                    _twoStar.Location = Point.Origin;
                    _threeStar.Location = Point.Origin;
                }
                else if (_percentCorrect > Good)
                {
                    _twoStar.Location = Point.Origin;
                }
            }
        }

        /// <summary>
        /// Returns the sequence built in the constructor without starting it, so the caller decides
        /// when it plays.
        /// </summary>
        public AudioSequence PlayAudio()
        {
            return _endAudioSequence;
        }

        /// <summary>
        /// Releases only the graphics and text created for the current mode, using the same branch
        /// tests as the constructor. The audio objects and the sequence are not disposed here.
        /// </summary>
        public void Dispose()
        {
            if (_displayProgressBox)
            {
                ProgressBox.Dispose();
                _progressboxLeftend.Dispose();
                _progressboxRightend.Dispose();
                _numCorrectToDisplay.Dispose();
            }
            else if (_percentCorrect > Excellent)
            {
                _twoStar.Dispose();
                _threeStar.Dispose();
            }
            else if (_percentCorrect > Good)
            {
                _twoStar.Dispose();
            }
            _background.Dispose();
        }

        /// <summary>
        /// Starts from true and ANDs in the download state of each element the constructor made for
        /// this mode. The start and end clips are checked only when points are above zero, because
        /// otherwise they are null.
        /// </summary>
        public bool IsDownloaded
        {
            get
            {
                bool isDownloaded = true;

                isDownloaded &= _background.IsDownloaded;
                if (_displayProgressBox)
                {
                    isDownloaded &= ProgressBox.IsDownloaded;
                    isDownloaded &= _progressboxLeftend.IsDownloaded;
                    isDownloaded &= _progressboxRightend.IsDownloaded;
                    isDownloaded &= _endNumOfPoints.IsDownloaded;
                    if (_pointsCorrect > 0)
                    {
                        isDownloaded &= _startCincoAudio.IsDownloaded;
                        isDownloaded &= _endCincoAudio.IsDownloaded;
                    }
                }
                else
                {
                    if (_percentCorrect > Excellent)
                    {
                        isDownloaded &= _twoStar.IsDownloaded;
                        isDownloaded &= _threeStar.IsDownloaded;
                    }
                    else if (_percentCorrect > Good)
                    {
                        isDownloaded &= _twoStar.IsDownloaded;
                    }
                    isDownloaded &= _starAudio.IsDownloaded;
                }
                return isDownloaded;
            }
        }

        /// <summary>
        /// Starts no loading itself; it returns a new wait event bound to this screen.
        /// </summary>
        public ValneRex.Event.DownloadWaitEvent Download()
        {
            return new DownloadWaitEvent(this);
        }

        public IMediaElementLoader MediaElementLoader
        {
            get;
            private set;
        }
    }
}
