/*
 * Feeds two colour pickers into the sibling TwoTone component: a selection on the first picker
 * sets Color1, and one on the second sets Color2. Event arguments that are not ColorEventArgs make
 * the as-cast yield null and are ignored.
 */
using UnityEngine;
using System;

namespace Lanvania.Mercury
{
    [RequireComponent(typeof(TwoTone))]
    public class TwoToneColorDriver : MonoBehaviour
    {
        public uColorPicker ColorPicker1;
        public uColorPicker ColorPicker2;

        private TwoTone _twoTone;

        public TwoToneColorDriver() : base()
        {
        }

        /// <summary>
        /// Both pickers must be assigned before Start, because Start subscribes to them directly.
        /// RequireComponent ensures that GetComponent finds a TwoTone.
        /// </summary>
        public void Start()
        {
            _twoTone = GetComponent<TwoTone>();

            ColorPicker1.Selected += Color1Selected;
            ColorPicker2.Selected += Color2Selected;
        }

        private void Color1Selected(object sender, EventArgs e)
        {
            ColorEventArgs args = e as ColorEventArgs;
            if (args != null)
            {
                _twoTone.Color1 = args.Color;
            }
        }

        private void Color2Selected(object sender, EventArgs e)
        {
            ColorEventArgs args = e as ColorEventArgs;
            if (args != null)
            {
                _twoTone.Color2 = args.Color;
            }
        }
    }
}
