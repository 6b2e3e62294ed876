/*
 * Shows a row of equally sized graphics, one slot per question, and records whether each slot is
 * unanswered, correct or incorrect. The constructor builds every slot from the activity and can
 * attach highlight and gray sprites, which MarkCorrect and MarkIncorrect switch on. Setting Width,
 * Buffer, Location, X or Y recomputes spacing and moves every graphic left to right from the
 * location. States live in a list parallel to the graphics, so showing the bar again restores each
 * slot's look from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTix;
using ValneRex.Sprites;

namespace SelvoVel.UnderstandingContext
{
    class ProgressBar
    {
        public enum ProgressState { Unanswered, Correct, Incorrect };

        private Activity _activity;

        /// <summary>
        /// Holds one graphic per slot in left-to-right order; the layout code assumes every graphic
        /// is as wide as the first.
        /// </summary>
        private List<IGraphic> _points;
        private string _emptyName;
        private string _correctName;
        private string _incorrectName;

        /// <summary>
        /// Same length and order as _points, so one index addresses both lists.
        /// </summary>
        private List<ProgressState> _states;

        private bool _visible;
        private int _zindex;
        private double _width;
        private double _buffer;

        private Point _location;

        public bool Visible
        {
            get { return _visible; }
            // Hiding or showing first clears highlight and gray so every graphic starts from its
            // base sprite; showing then reapplies the stored states through ResetStates.
            set
            {
                _visible = value;
                foreach (IGraphic g in _points)
                {
                    g.Unhighlight();
                    g.Ungray();
                    g.Visible = value;
                }
                if (_visible)
                    ResetStates();
            }
        }
        public int ZIndex
        {
            get { return _zindex; }
            set
            {
                _zindex = value;
                foreach (IGraphic g in _points) g.ZIndex = _zindex;
            }
        }
        public double Width
        {
            get { return _width; }
            // Solves for the gap between slots. Example: Width 100, slot width 10, 4 slots gives
            // (100 - 10) / 3 = 30, minus 10 leaves a 20 buffer, and 4*10 + 3*20 = 100.
            set
            {
                _width = value;

                double totalBuffer = _width - _points[0].Width;
                totalBuffer /= (_points.Count - 1);

                _buffer = totalBuffer - _points[0].Width;

                ResetLocations();
            }
        }
        public double Buffer
        {
            get { return _buffer; }
            set
            {
                _buffer = value;
                // Inverse of the Width setter: slot widths plus the gaps between them, so Width
                // stays consistent with the new buffer.
                _width = _points[0].Width * _points.Count + _buffer * (_points.Count - 1);

                ResetLocations();
            }
        }
        public Point Location
        {
            get { return _location; }
            set
            {
                _location = value;
                ResetLocations();
            }
        }
        public double X
        {
            get { return _location.X; }
            set
            {
                _location.X = value;
                ResetLocations();
            }
        }
        public double Y
        {
            get { return _location.Y; }
            set
            {
                _location.Y = value;
                ResetLocations();
            }
        }
        public int Count
        {
            get { return _points.Count; }
        }
        /// <summary>
        /// num must be at least 1 and empty must name a sprite; correct and incorrect are optional,
        /// and when omitted the matching sprite is left unset.
        /// </summary>
        public ProgressBar(Activity activity, int num, string empty, string correct = null, string incorrect = null)
        {
            if (activity == null)
                throw new ArgumentNullException("activity");
            if (num < 1)
                throw new ArgumentException("num");
            if (String.IsNullOrEmpty(empty))
                throw new ArgumentException("empty");

            _activity = activity;
            _emptyName = empty;
            _correctName = correct;
            _incorrectName = incorrect;
            _points = new List<IGraphic>();
            _states = new List<ProgressState>();

            for (int i = 0; i < num; i++)
            {
                IGraphic g = _activity.InitializeGraphic(_emptyName);
                if (!String.IsNullOrEmpty(_correctName))
                    g.HighlightSprite = _activity.InitializeGraphic(_correctName);
                if (!String.IsNullOrEmpty(_incorrectName))
                    g.GraySprite = _activity.InitializeGraphic(_incorrectName);

                _points.Add(g);

                // Every slot starts Unanswered, keeping _states the same length as _points.
                _states.Add(ProgressState.Unanswered);
            }
        }
        /// <summary>
        /// The explicit check covers only the upper bound; a negative index reaches the list
        /// indexer, which also throws ArgumentOutOfRangeException.
        /// </summary>
        public void MarkCorrect(int index)
        {
            if (!(index < _points.Count))
                throw new ArgumentOutOfRangeException("index");

            // Ungraying first keeps a slot that was marked incorrect from showing both sprites.
            _points[index].Ungray();
            _points[index].Highlight();

            _states[index] = ProgressState.Correct;
        }
        public void MarkIncorrect(int index)
        {
            if (!(index < _points.Count))
                throw new ArgumentOutOfRangeException("index");

            // Mirror of MarkCorrect: removes the highlight first so only the gray sprite shows.
            _points[index].Unhighlight();
            _points[index].Gray();

            _states[index] = ProgressState.Incorrect;
        }
		public ProgressState GetState(int index)
		{
			if (!(index < _points.Count))
			    throw new ArgumentOutOfRangeException("index");

			return _states[index];
		}
        public bool IsCorrect(int index)
        {
            if (!(index < _points.Count))
                throw new ArgumentOutOfRangeException("index");

            return _states[index] == ProgressState.Correct;
        }
        public bool IsIncorrect(int index)
        {
            if(!(index < _points.Count))
                throw new ArgumentOutOfRangeException("index");

            return _states[index] == ProgressState.Incorrect;
        }
        public bool IsUnanswered(int index)
        {
            if (!(index < _points.Count))
                throw new ArgumentOutOfRangeException("index");

            return _states[index] == ProgressState.Unanswered;
        }
        public void Dispose()
        {
            foreach (IGraphic g in _points)
                g.Dispose();
        }
        /// <summary>
        /// Chains positions: the first graphic sits at _location and each next one starts at the
        /// previous X plus its width plus _buffer, on the same Y. Example: location X 0, width 10,
        /// buffer 20 puts slots at 0, 30, 60.
        /// </summary>
        private void ResetLocations()
        {
            if (_points.Count > 0)
                _points[0].Location = _location;

            for (int i = 1; i < _points.Count; i++)
            {
                _points[i].Location = new Point(_points[i - 1].Location.X + _points[i - 1].Width + _buffer, _points[i - 1].Location.Y);
            }
        }
        /// <summary>
        /// Clears both effects before reapplying, so a slot shows at most one of highlight or gray,
        /// and Unanswered slots show only their base sprite.
        /// </summary>
        private void ResetStates()
        {
            for (int i = 0; i < Count; i++)
            {
                _points[i].Unhighlight();
                _points[i].Ungray();

                if (_states[i] == ProgressState.Correct)
                    _points[i].Highlight();
                else if (_states[i] == ProgressState.Incorrect)
                    _points[i].Gray();
            }
        }
    }
}
