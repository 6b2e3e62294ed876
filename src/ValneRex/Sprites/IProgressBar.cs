using System;
using ValneRex.Components;

namespace ValneRex.Sprites
{
    /// <summary>
    /// Progress shown as a bar of segments, one per question.
    /// </summary>
    public interface IProgressBar : IProgressComponent, IDisposable
    {
    }
}
