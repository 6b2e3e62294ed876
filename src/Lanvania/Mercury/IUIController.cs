/*
 * A disposable UI controller with start and refresh calls.
 */
using System;

namespace Lanvania.Mercury
{
    public interface IUIController : IDisposable
    {
        void Start();

        void Refresh();
    }
}
