/*
 * Exposes two settable colors and a material setter with a parameterless change event;
 * TwoToneColorType enumerates Color1 and Color2.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    public enum TwoToneColorType
    {
        Color1,
        Color2
    }
    
    public interface ITwoTone
    {
        event Action OnChange;

        Color Color1 { get; set; }
        Color Color2 { get; set; }

        void SetMaterial(Material material);
    }
}
