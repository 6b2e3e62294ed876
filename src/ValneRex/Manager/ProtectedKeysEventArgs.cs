/*
 * Event data for a protected-key action; the skip type stays null unless the constructor receives
 * one.
 */
using System;

using ValneRex.Enum;

namespace ValneRex.Manager 
{
  public class ProtectedKeysEventArgs : EventArgs 
  {
    public ProtectedKeyAction Action { get; set; }
    public SkipType? SkippedType { get; set; }

    public ProtectedKeysEventArgs(ProtectedKeyAction action, SkipType? skippedType = null)
    {
      Action = action;
      SkippedType = skippedType;
    }
  }
}
