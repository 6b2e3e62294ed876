/*
 * Keeps a pants-type toggle in step with the avatar. Switching the toggle on selects its item
 * through the injected pants picker, and a pants-type change on the avatar data with this toggle's
 * ID switches it back on.
 */
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationPantsToggle : AvatarCustomizationToggle
    {
        private AvatarPantsPicker _pantsPicker;
        private Image _graphic;

        public override void InjectPicker(AvatarCustomizationPicker picker)
        {
            // The `as` cast yields null unless an AvatarPantsPicker is passed.
            _pantsPicker = picker as AvatarPantsPicker;
        }

        public override void Initialize(ItemData data)
        {
            base.Initialize(data);
            
            _graphic = transform.Find("Graphic").GetComponent<Image>();
            
            _graphic.sprite = _data.Sprite;
            
            _avatarData.PantsTypeSet += PantsTypeSet;
        }

        public override void OnValueChanged(bool active)
        {
            // Turning the toggle off selects nothing.
            if (active)
                _pantsPicker.Select(_data.ID);
        }
        
        private void PantsTypeSet(object sender, IDEventArgs e)
        {
            // Only the matching ID sets the toggle on; other toggles are left as they are.
            if(e.ID == _data.ID)
                _toggle.isOn = true;
        }
    }
}
