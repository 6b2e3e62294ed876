/*
 * Event data pairing a pause screen mode with press audio.
 */
using System;

using ValneRex.Sprites;

namespace ValneRex.Manager
{
  public class PauseScreenClickedEventArgs : EventArgs
  {
    public IAudio PressAudio { get; set; }
    public PauseScreenMode Mode { get; set; }
  }
}
