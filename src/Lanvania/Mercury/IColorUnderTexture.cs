/*
 * Exposes a settable Unity color alongside a call that assigns a material.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IColorUnderTexture
    {
        Color Color { get; set; }

        void SetMaterial(Material material);
    }
}
