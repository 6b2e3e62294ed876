using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Base of the avatar pickers. A picker reports a selection by an item id, a colour or a value
    /// through Selected; each picker supports the overloads that fit what it picks.
    /// </summary>
    public abstract class AvatarCustomizationPicker : MonoBehaviour
    {
        /// <summary>
        /// Raised with IDEventArgs, ColorEventArgs or FloatEventArgs, depending on the picker.
        /// </summary>
        public event EventHandler Selected;

        public abstract void Select(int id);

        public abstract void Select(Color color, bool dragging);

        public abstract void Select(float value, bool dragging);

        protected void RaiseSelected(object sender, EventArgs e)
        {
            if (Selected != null)
                Selected(sender, e);
        }
    }
}
