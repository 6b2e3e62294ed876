using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Looks up logo textures by name or picks a random name.
    /// </summary>
    public interface ILogoList
    {
        Texture2D FetchLogo(string logoName);
        string FetchRandomLogoName();
    }
}
