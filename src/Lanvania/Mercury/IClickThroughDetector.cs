/*
 * Signals ClickCaught, with no arguments, when it catches a click.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IClickThroughDetector
    {
        event Action ClickCaught;
    }
}
