// Stand-in for Unity 5's UnityEngine.UI.Slider: a control holding a value between 0 and 1.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        private float _value;

        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp01(value); }
        }
    }
}
