/*
 * Shows a staff status panel with the activity's current state and interaction, followed by any
 * mastery scores, percentage scores and saved data the sequence data provider holds. Show and Hide
 * set IsVisible and the Persistent showing flag together with the background's visibility. The
 * framework calls Update, which rebuilds the text every frame, but only while IsVisible is true.
 */
using System;
using System.Linq;
using System.Text;
using SelvoVel.Sprites;
using QuaviTix;
using ValneRex.Framework;
using ValneRex.Primitives;
using ValneRex.Sprites;
using ValneRex.Static;

namespace SelvoVel
{
    /// <summary>
    /// Staff window that shows the running activity's state and interaction and the scores and
    /// saved data gathered so far. While shown it refreshes every frame. It sits at
    /// Persistent.DebugStatusWindowRect, and remembers in Persistent whether it is showing.
    /// </summary>
    public class DebugStatusWindow : ComponentBase
    {
        private static readonly Rect DefaultRect = new Rect(10, 60, 300, 200);

        private readonly StateManager _stateManager;
        private readonly ISequenceDataProvider _sequenceDataProvider;
        private readonly IRectangleSprite _background;
        private readonly IText _text;

        public DebugStatusWindow(StateManager stateManager, RectangleFactory rectangleFactory, TextFactory textFactory, ISequenceDataProvider sequenceDataProvider)
            : base(stateManager.GameObject)
        {
            _stateManager = stateManager;
            _sequenceDataProvider = sequenceDataProvider;

            // A stored rect with zero or negative width or height is treated as unset and replaced
            // by DefaultRect (10, 60, 300 by 200), so the panel never starts collapsed.
            if (Persistent.DebugStatusWindowRect.Width <= 0 || Persistent.DebugStatusWindowRect.Height <= 0)
            {
                Persistent.DebugStatusWindowRect = DefaultRect;
            }

            _background = rectangleFactory.Create(Persistent.DebugStatusWindowRect);
            _text = textFactory.Create(string.Empty, _background);
            // Starts hidden, matching IsVisible, which is false until Show is called.
            _background.Visible = false;
        }

        public bool IsVisible { get; private set; }

        public void Show()
        {
            IsVisible = true;
            Persistent.DebugStatusWindowShowing = true;
            // Refreshes before making the panel visible, so its first shown frame already has
            // current text rather than the empty string from the constructor.
            Refresh();
            _background.Visible = true;
        }

        public void Hide()
        {
            IsVisible = false;
            Persistent.DebugStatusWindowShowing = false;
            _background.Visible = false;
        }

        protected override void Update()
        {
            if (IsVisible)
            {
                Refresh();
            }
        }

        private void Refresh()
        {
            var status = new StringBuilder();
            status.AppendFormat("State: {0}  Interaction: {1}", _stateManager.State, _stateManager.Interaction).AppendLine();

            // Each of the three collections may be null, and a null one leaves its section out; an
            // empty one also adds no lines.
            if (_sequenceDataProvider.MasteryScores != null)
            {
                foreach (var score in _sequenceDataProvider.MasteryScores)
                {
                    status.AppendFormat("Mastery {0}: {1}", score.Key, score.Value).AppendLine();
                }
            }

            if (_sequenceDataProvider.PercentageScores != null)
            {
                foreach (var score in _sequenceDataProvider.PercentageScores)
                {
                    // Each entry prints as a correct/possible pair, e.g. a score with NumCorrect 3
                    // and NumPossible 5 shows as "Percentage <key>: 3/5".
                    status.AppendFormat("Percentage {0}: {1}/{2}", score.Key, score.Value.NumCorrect, score.Value.NumPossible).AppendLine();
                }
            }

            if (_sequenceDataProvider.SavedData != null)
            {
                foreach (var saved in _sequenceDataProvider.SavedData)
                {
                    status.AppendFormat("Saved {0}: {1}", saved.Key, saved.Value).AppendLine();
                }
            }

            _text.SetText(status.ToString());
        }

        public override void Dispose()
        {
            // Disposes the background it created before the base component is torn down.
            _background.Dispose();
            base.Dispose();
        }
    }
}
