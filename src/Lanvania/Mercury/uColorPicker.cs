using UnityEngine;
using UnityEngine.UI;

namespace Lanvania.Mercury
{
    /// <summary>
    /// A colour picker made of swatch buttons: each Button on this object or below it selects the
    /// colour of its own graphic. Only colour selection applies; the id and value overloads throw.
    /// </summary>
    public class uColorPicker : AvatarCustomizationPicker
    {
        public void Start()
        {
            foreach (var swatch in gameObject.GetComponentsInChildren<Button>())
            {
                var graphic = swatch.targetGraphic;
                swatch.onClick.AddListener(() => Select(graphic.color, false));
            }
        }

        public override void Select(int id)
        {
            throw new System.NotImplementedException();
        }

        public override void Select(Color color, bool dragging)
        {
            RaiseSelected(this, new ColorEventArgs(color, dragging));
        }

        public override void Select(float value, bool dragging)
        {
            throw new System.NotImplementedException();
        }
    }
}
