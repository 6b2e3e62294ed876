using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An AI that is ticked from outside and disposed when no longer needed.
/// </summary>
public interface IAI : IDisposable
{
    void Tick();
    Dictionary<string, System.Object> Context { get; } // arbitrary data we can use to pass stuff around
    void Reevaluate();
}
