using System.Collections.Generic;

namespace SelnoBex
{
    /// <summary>
    /// An animation as read from its JSON: the raster pieces cut from the sprite atlases, and for
    /// each frame where the pieces are drawn. Sizes are in pixels; frame space has its origin at
    /// the top left and y pointing down.
    /// </summary>
    public class BelrirenAnimationInfo
    {
        public BelrirenAnimationInfo()
        {
            Frames = new List<Frame>();
            Instances = new List<RasterInstance>();
        }

        public double FrameRate { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public List<Frame> Frames { get; set; }

        /// <summary>
        /// The raster pieces; a frame instance names one by its index here.
        /// </summary>
        public List<RasterInstance> Instances { get; set; }

        public List<AnimationSound> Sounds { get; set; }

        public List<SpriteAtlas> SpriteAtlases { get; set; }
    }
}
