/*
 * Bobs the object up and down between MinHeight and MaxHeight following a sine of time, while
 * keeping its x and z.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public class OscillationY : MonoBehaviour
    {
        public float Speed = 3.0f;
        public float MaxHeight = 2.0f;
        public float MinHeight = 1.0f;

        // Update is called once per frame
        public void Update()
        {
            float sine = Mathf.Sin(Time.time * Speed);
            int minSine = -1;
            int maxSine = 1;
            float min = MinHeight;
            float max = MaxHeight;

            // Maps the sine from -1..1 onto min..max. For example, a sine of 0 with heights 1 and
            // 2 gives 0.5 * 1 + 1 = 1.5.
            float result = (sine - minSine) / (maxSine - minSine) * (max - min) + min;

            transform.position = new Vector3(transform.position.x, result, transform.position.z);
        }
    }
}
