/*
 * Plain property bag holding the settings and image data for one image comparison, with no logic
 * of its own.
 */
using UnityEngine;
using System;


namespace Lanvania.Automation
{
    public class CompareImageModel
    {
        public string Expected { get; set; }
        public string Activity { get; set; }
        public string Platform { get; set; }
        public int Dataset { get; set; }
        public int ColorTolerance { get; set; }
        /// <summary>
        /// A float, unlike the integer ColorTolerance; neither has a range enforced here.
        /// </summary>
        public float PixelTolerance { get; set; }
        public string Type { get; set; }
        public string Image { get; set; }
        public byte[] ImageBytes { get; set; }
    }
}
