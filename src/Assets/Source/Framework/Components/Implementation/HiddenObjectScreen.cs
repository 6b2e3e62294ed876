/*
 * Pairs a top and a bottom graphic and keeps an elliptical mask on the top graphic aligned with
 * the current detector's mask area. Assigning Detector unhooks DetectorMoved from the previous
 * detector before hooking the new one, so only one detector drives the mask at a time. Assigning
 * null leaves nothing hooked. On each detector move, the mask area is turned into a fractional
 * rectangle and passed to TopScreen.SetMask.
 */
using System;
using System.Collections.Generic;
using QuaviTix.Extensions;
using ValneRex.Components.HiddenObjectsComponent;
using ValneRex.Manager;
using ValneRex.Sprites;

namespace Assets.Source.Framework.Components.Implementation
{
    public class HiddenObjectScreen : IDisposable, IHiddenObjectScreen
    {
        private IHiddenObjectDetector _detector;
 
        public HiddenObjectScreen(IGraphic topScreen, IGraphic btmScreen)
        {
            if (topScreen == null)
            {
                throw new ArgumentNullException("topScreen");
            }

            if (btmScreen == null)
            {
                throw new ArgumentNullException("btmScreen");
            }
            
            TopScreen = topScreen;
            BottomScreen = btmScreen;

            TopScreen.EnableEllipticalMask();
            TopScreen.PassthroughEvents = true;
        }

        public IGraphic TopScreen { get; private set; }
        public IGraphic BottomScreen { get; private set; }

        public IHiddenObjectDetector Detector {
            get { return _detector; }
            set
            {
                // Unhooking must come before the field changes, because RemoveDetector reads the
                // current Detector.
                RemoveDetector();
                _detector = value;
                SetupDetector();
            }
        }
        public IEnumerable<IHiddenObject> HiddenObjects
        {
            // Returns null rather than an empty sequence when no detector is set.
            get { return Detector != null ? Detector.HiddenObjects : null; }
        }

        private void RemoveDetector()
        {
            if (Detector == null)
            {
                return;
            }

            Detector.DetectorMoved -= DetectorOnMoved;
        }

        private void SetupDetector()
        {
            if (Detector == null)
            {
                return;
            }

            Detector.DetectorMoved += DetectorOnMoved;
        }

        private void DetectorOnMoved(object sender, PressEventArgs pressEventArgs)
        {
            var pos = Detector.MaskArea;

            // X and Width are divided by 800, and Y and Height by 600: a mask at (200,150) sized
            // 80 by 60 becomes (0.25, 0.25, 0.1, 0.1).
            var maskMRect =new QuaviTix.Rect(pos.X/800d, pos.Y/600d, pos.Width/800d, pos.Height/600d);
                
            TopScreen.SetMask(maskMRect);

        }

        #region Implementation of IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Unhooks first, so a later detector move does not reach the disposed screens.
            RemoveDetector();
            TopScreen.SafeDispose();
            BottomScreen.SafeDispose();
        }

        #endregion
    }
}
