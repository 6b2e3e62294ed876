/*
 * A disposable, downloadable scene manager that can pause and resume.
 */
using ValneRex.Sprites;
using System;

namespace Lanvania.Mercury
{
    public interface ISceneManager : IDisposable, IDownloadable
    {
        void Pause();
        void UnPause();
    }
}
