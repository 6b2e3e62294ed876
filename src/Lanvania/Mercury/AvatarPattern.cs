/*
 * Applies a pattern item's texture to the material's _ColorMap property. At Start, Type decides
 * which events it follows: Top subscribes to shirt pattern events, and every other value
 * subscribes to pants pattern events. Without a material, events change nothing.
 */
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    public class AvatarPattern : MonoBehaviour
    {
        private const string PATTERN_TEXTURE = "_ColorMap";

        [Inject]
        private IAvatarData _avatarData;

        [Inject("Pattern")]
        private IItemManager _patternItemManager;

        public Material Material;
        public PatternType Type;

        public void Start()
        {
            if (Type == PatternType.Top)
                _avatarData.ShirtPatternSet += SetPattern;
            else
                _avatarData.PantsPatternSet += SetPattern;
        }

        private void SetPattern(object sender, IDEventArgs e)
        {
            var patternData = _patternItemManager.FetchData(e.ID);

            if (Material != null)
                Material.SetTexture(PATTERN_TEXTURE, patternData.Texture);
        }
    }
}
