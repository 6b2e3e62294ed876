using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// Draws a fading trail behind a moving game object.
    /// </summary>
    public interface ITrailRenderer
    {
        Color32 Color { set; }

        int StartWidth { set; }

        int EndWidth { set; }

        float SecondsBeforeTrailFadesOut { get; set; }

        void StopTrailing();

        void StartTrailing();
    }
}
