using System.Collections.Generic;

namespace SelnoBex
{
    /// <summary>
    /// One frame: the raster pieces drawn in it, back to front.
    /// </summary>
    public class Frame
    {
        public Frame()
        {
            Instances = new List<FrameInstance>();
        }

        public List<FrameInstance> Instances { get; set; }
    }
}
