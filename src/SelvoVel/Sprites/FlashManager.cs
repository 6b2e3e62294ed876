/*
 * Flashes a group of highlightable items in step. A timer created with a 300 ms interval toggles
 * every registered item between highlighted and unhighlighted on each tick. StartFlashing adds an
 * item and brings it into the group's current phase. StopFlashing unhighlights and removes an
 * item, and stops the timer once none are left. The shared flag _allHighlighted records the
 * group's phase, so an item that joins late matches the others.
 */
using ValneRex.Event;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Sprites;
using System;
using System.Collections.Generic;

namespace SelvoVel.Sprites
{
    public class FlashManager : IDisposable
    {
        public const int FLASH_INTERVAL_MS = 300;
        
        /// <summary>
        /// The items currently flashing; a HashSet, so adding the same item twice registers it
        /// once.
        /// </summary>
        private readonly HashSet<IHighlightable> _flashingHighlightables;
        private IActivityTimer _timer;
        /// <summary>
        /// True while the group is in its lit phase; each timer tick flips it.
        /// </summary>
        private bool _allHighlighted;

        public FlashManager(IActivityTimerFactory activityTimerFactory)
        {
            _flashingHighlightables = new HashSet<IHighlightable>();
            _timer = activityTimerFactory.Create(FLASH_INTERVAL_MS, OnActivityTimerHandler, true);
            _allHighlighted = false;
        }

        public void StartFlashing(IHighlightable highlightable)
        {
            _flashingHighlightables.Add(highlightable);

            // The first item starts the group lit, and a later item is lit only when the group is
            // already lit. For example, if two items are in their dark phase, a third stays dark
            // until the next tick lights all three together.
            if (_allHighlighted || _flashingHighlightables.Count == 1)
            {
                highlightable.Highlight();
                _allHighlighted = true;
            }

            _timer.Start();
        }

        public void StopFlashing(IHighlightable highlightable)
        {
            // The item is unhighlighted before removal so it is not left lit after leaving the
            // group mid-phase.
            highlightable.Unhighlight();
            _flashingHighlightables.Remove(highlightable);

            if (_flashingHighlightables.Count == 0)
            {
                _timer.Stop();
            }
        }

        private void HighlightAll()
        {
            foreach (var highlightable in _flashingHighlightables)
            {
                highlightable.Highlight();
            }

            _allHighlighted = true;
        }

        private void UnhighlightAll()
        {
            foreach (var highlightable in _flashingHighlightables)
            {
                highlightable.Unhighlight();
            }

            _allHighlighted = false;
        }

        private void OnActivityTimerHandler(object sender, ActivityTimerEventArgs e)
        {
            if (_allHighlighted)
            {
                UnhighlightAll();
            }
            else
            {
                HighlightAll();
            }
        }

        /// <summary>
        /// The timer is nulled after disposal, so a second Dispose call skips it and only clears
        /// the empty set.
        /// </summary>
        public void Dispose()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }

            _flashingHighlightables.Clear();
        }
    }
}
