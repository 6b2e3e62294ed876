/*
 * Turns an animation description into per-frame mesh data: lists of audio and sprite-atlas paths,
 * plus one BelrirenAnimationFrameMesh per frame built from one SubMesh per frame instance. For
 * each instance, the vertex calculator yields vertices, bounds and pivot, and the triangulator
 * cleans those vertices and produces triangles. The UV calculator and the colorizer both work from
 * the cleaned vertices, so all arrays of a sub-mesh line up. Atlas UV rectangles are computed once
 * up front and shared by every frame.
 */
using System.Collections.Generic;
using QuaviTix;
using System;

namespace SelnoBex
{
    public class AnimationMeshData : IDisposable
    {
        public readonly List<BelrirenAnimationFrameMesh> Frames; 
        public readonly List<string> AudioFiles;
        public readonly List<string> SpriteAtlases;
        
        public AnimationMeshData(BelrirenAnimationInfo info)
        {
            Frames = new List<BelrirenAnimationFrameMesh>();
            AudioFiles = new List<string>();
            SpriteAtlases = new List<string>();

            // Only the first atlas sets the size used for UV calculation. With no atlases, both
            // dimensions are 0.
            int atlasWidth = info.SpriteAtlases != null && info.SpriteAtlases.Count > 0 ? info.SpriteAtlases[0].Width : 0;
            int atlasHeight = info.SpriteAtlases != null && info.SpriteAtlases.Count > 0 ? info.SpriteAtlases[0].Height : 0;

            var textureAtlasUVCalculator = new TextureAtlasUVCalculator(info.Instances, atlasWidth, atlasHeight);
            Rect[] textureAtlasUV = textureAtlasUVCalculator.GetTextureAtlasUVRects();

            if (info.Sounds != null)
            {
                foreach (var sound in info.Sounds)
                {
                    AudioFiles.Add(sound.Path);
                }
            }

            if (info.SpriteAtlases != null)
            {
                foreach (var atlas in info.SpriteAtlases)
                {
                    SpriteAtlases.Add(atlas.Path);
                }
            }

            Frames = new List<BelrirenAnimationFrameMesh>();

            var vertexCalculator = new VertexCalculator();
            var uvCalculator = new UVCalculator(textureAtlasUV);
            var colorizer = new VertexColorizer();

            var frameBounds = new Rect(0, -1 * info.Height, info.Width, info.Height);

            // Frames keeps the order of info.Frames, so index N here is frame N of the source.
            for (int frameIndex = 0; frameIndex < info.Frames.Count; frameIndex++)
            {
                Frame frame = info.Frames[frameIndex];

                var frameMesh = new BelrirenAnimationFrameMesh(info.Width);

                for (int instanceIndex = 0; instanceIndex < frame.Instances.Count; instanceIndex++)
                {
                    FrameInstance frameInstance = frame.Instances[instanceIndex];
                    // Frame instances refer to shared raster instances by index into
                    // info.Instances.
                    RasterInstance rasterInstance = info.Instances[frameInstance.InstanceIndex];
                    Rect bounds;
                    Point pivot;

                    var vertices = vertexCalculator.GetFrameInstanceVertices(frameInstance, rasterInstance, out bounds,
                        out pivot);

                    var triangulator = new Triangulator(vertices, frameBounds, frameInstance, rasterInstance);

                    // UVs and colors are computed from these cleaned vertices rather than the raw
                    // ones, which keeps their arrays parallel to the sub-mesh vertices.
                    Point[] cleanedVertices = triangulator.GetCleanedVertices();

                    var subMesh = new SubMesh(
                        cleanedVertices,
                        uvCalculator.GetFrameInstanceUV(frameInstance, rasterInstance, cleanedVertices, bounds, pivot),
                        colorizer.GetColors(frameInstance, rasterInstance, cleanedVertices),
                        triangulator.Triangulate()
                        );

                    frameMesh.AddSubMesh(subMesh);
                }

                Frames.Add(frameMesh);
            }
        }

        /// <summary>
        /// Empties the three lists in place; the frame meshes themselves are only removed from the
        /// list.
        /// </summary>
        public void Dispose()
        {
            if (Frames != null) Frames.Clear();
            if (AudioFiles != null) AudioFiles.Clear();
            if (SpriteAtlases != null) SpriteAtlases.Clear();
        }
    }
}
