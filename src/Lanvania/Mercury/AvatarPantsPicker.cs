using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Picks a pants style by its item id. Only id selection applies; the colour and value overloads throw.
    /// </summary>
    public class AvatarPantsPicker : AvatarCustomizationPicker
    {
        public override void Select(int id)
        {
            RaiseSelected(this, new IDEventArgs(id));
        }

        public override void Select(Color color, bool dragging)
        {
            throw new System.NotImplementedException();
        }

        public override void Select(float value, bool dragging)
        {
            throw new System.NotImplementedException();
        }
    }
}
