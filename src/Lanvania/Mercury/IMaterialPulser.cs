using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Plays, stops and destroys a pulse effect with adjustable outline color and size.
    /// </summary>
    public interface IMaterialPulser
    {
        void Play();
        void Stop();
        void Destroy();

        void SetOutlineColor(Color c);
        void SetOutlineSize(float size);
    }
}
