/*
 * Keeps a shirt-type toggle in step with the avatar. Turning it on selects its item through the
 * injected shirt picker, and a shirt-type change on the avatar data with this toggle's ID turns it
 * back on.
 */
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationShirtToggle : AvatarCustomizationToggle
    {
        private AvatarShirtPicker _shirtPicker;
        private Image _graphic;

        public override void InjectPicker(AvatarCustomizationPicker picker)
        {
            // The `as` cast yields null unless an AvatarShirtPicker is passed.
            _shirtPicker = picker as AvatarShirtPicker;
        }

        public override void Initialize(ItemData data)
        {
            base.Initialize(data);

            _graphic = transform.Find("Graphic").GetComponent<Image>();
            
            _graphic.sprite = _data.Sprite;
            
            _avatarData.ShirtTypeSet += ShirtTypeSet;
        }

        public override void OnValueChanged(bool active)
        {
            // Only switching on selects; switching off leaves the avatar unchanged.
            if (active)
                _shirtPicker.Select(_data.ID);
        }
        
        private void ShirtTypeSet(object sender, IDEventArgs e)
        {
            // Other IDs are ignored, so only the toggle whose ID matches is switched on.
            if(e.ID == _data.ID)
                _toggle.isOn = true;
        }
    }
}
