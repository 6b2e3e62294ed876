using System;
using Assets.Plugins.Uniject.Primitives;
using ValneRex.Primitives;
using Uniject.Impl;
using UnityEngine;

namespace SelnoBex
{
    /// <summary>
    /// Shows the frames of an animation in the mesh of a game object. The frame meshes are built
    /// once; showing a frame copies one into the game object's mesh, scaled and maybe mirrored.
    /// </summary>
    public class AnimationMesh : IDisposable
    {
        private readonly AnimationMeshData _data;
        private readonly UnityMesh _mesh;
        private bool _flipped;
        private int _currentFrame;

        public AnimationMesh(GameObjectBase gameObject, BelrirenAnimationInfo info)
        {
            _data = new AnimationMeshData(info);
            HorizontalScale = 1;
            VerticalScale = 1;

            var meshFilter = gameObject.Component<IMeshFilter>();
            if (meshFilter.Mesh != null)
            {
                meshFilter.Mesh.Dispose();
            }

            _mesh = new UnityMesh(new Mesh());
            meshFilter.Mesh = _mesh;
        }

        public double HorizontalScale { get; set; }

        public double VerticalScale { get; set; }

        /// <summary>
        /// Shows the frame, held to the first or last frame when out of range, and returns the
        /// frame shown; -1 when the animation has no frames.
        /// </summary>
        public int UpdateMesh(int frameNum)
        {
            if (_data.Frames.Count == 0)
            {
                return -1;
            }

            _currentFrame = Math.Min(Math.Max(frameNum, 0), _data.Frames.Count - 1);
            var frame = _data.Frames[_currentFrame];

            var points = frame.GetVertices(_flipped);
            var vertices = new Vector3[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                vertices[i] = new Vector3((float)(points[i].X * HorizontalScale), (float)(points[i].Y * VerticalScale), 0);
            }

            var uvPoints = frame.GetUV();
            var uv = new Vector2[uvPoints.Length];
            for (int i = 0; i < uvPoints.Length; i++)
            {
                uv[i] = new Vector2((float)uvPoints[i].X, (float)uvPoints[i].Y);
            }

            var frameColors = frame.GetColors();
            var colors = new UnityEngine.Color[frameColors.Length];
            for (int i = 0; i < frameColors.Length; i++)
            {
                colors[i] = frameColors[i].ToUnityColor();
            }

            // Mirroring turns the triangles round, so they are wound back to face the camera.
            var triangles = (int[])frame.GetTris().Clone();
            if (_flipped)
            {
                for (int i = 0; i < triangles.Length; i += 3)
                {
                    var second = triangles[i + 1];
                    triangles[i + 1] = triangles[i + 2];
                    triangles[i + 2] = second;
                }
            }

            var mesh = _mesh.InternalUnityObject;
            mesh.Clear();
            mesh.vertices = vertices;
            mesh.uv = uv;
            mesh.colors = colors;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();

            return _currentFrame;
        }

        /// <summary>
        /// Mirrors the animation, or turns it back, and shows the current frame again.
        /// </summary>
        public void FlipHorizontally()
        {
            _flipped = !_flipped;
            UpdateMesh(_currentFrame);
        }

        /// <summary>
        /// The mesh stays with the game object's mesh filter, which disposes it.
        /// </summary>
        public void Dispose()
        {
            _data.Dispose();
        }
    }
}
