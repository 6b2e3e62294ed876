using System;
using QuaviTix.Extensions;
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// The two colours of a material, kept in its "_Color" and "_Color2" properties. Setting
    /// either colour raises OnChange.
    /// </summary>
    public class TwoTone : MonoBehaviour, ITwoTone
    {
        private const string COLOR1_NAME = "_Color";
        private const string COLOR2_NAME = "_Color2";

        public event Action OnChange;

        /// <summary>
        /// When left unset, the material of the Renderer on the same object is used.
        /// </summary>
        public Material Material;

        public Color Color1
        {
            get { return CurrentMaterial.GetColor(COLOR1_NAME); }
            set
            {
                CurrentMaterial.SetColor(COLOR1_NAME, value);
                OnChange.RaiseAction();
            }
        }

        public Color Color2
        {
            get { return CurrentMaterial.GetColor(COLOR2_NAME); }
            set
            {
                CurrentMaterial.SetColor(COLOR2_NAME, value);
                OnChange.RaiseAction();
            }
        }

        private Material CurrentMaterial
        {
            get { return Material ?? (Material = GetComponent<Renderer>().material); }
        }

        public void SetMaterial(Material material)
        {
            Material = material;
        }
    }
}
