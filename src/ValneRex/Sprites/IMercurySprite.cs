using System;
using QuaviTix;
using ValneRex.Manager;
using UnityEngine;

namespace ValneRex.Sprites
{
    /// <summary>
    /// A sprite that lives in a 3D scene as a component of a scene object: its screen place and
    /// visibility, its object, flashing to draw the eye, and presses on it.
    /// </summary>
    public interface IMercurySprite
    {
        Point Location { get; set; }

        bool Visible { get; set; }

        GameObject GameObject { get; }

        event EventHandler<PressEventArgs> Pressed;

        void StartFlashing();

        void StopFlashing();
    }
}
