using System;
using Assets.Plugins.Uniject.Primitives;
using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;
using UnityEngine;

namespace Uniject.Impl
{
    /// <summary>
    /// An image that is a book page and folds over while it turns. The curl amount is the share of
    /// the page, from its left edge, that still lies flat: 1 is a flat page and 0 a page folded right
    /// over. The part right of the fold is mirrored to the left of it, a unit nearer the camera.
    /// </summary>
    public class UnityPageController : UnityImageController, IPageController
    {
        private float _width;
        private float _height;
        private float _curlAmount = 1;

        public UnityPageController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger, ILayerMask layerMask)
            : base(gameObjectFactory, tween, logger)
        {
        }

        public override void InitializeBitmap(ITexture2D texture, bool destroyable = true)
        {
            base.InitializeBitmap(texture, destroyable);
            _width = texture.Width;
            _height = texture.Height;
            SetCurlAmount(_curlAmount);
        }

        public override void Resize(int width, int height)
        {
            base.Resize(width, height);
            _width = width;
            _height = height;
            SetCurlAmount(_curlAmount);
        }

        public void SetCurlAmount(float curlAmount)
        {
            _curlAmount = Math.Min(Math.Max(curlAmount, 0f), 1f);

            var mesh = GameObject.Component<IMeshFilter>().Mesh as UnityMesh;
            if (mesh == null || _width <= 0)
            {
                return;
            }

            var fold = _curlAmount * _width;
            var foldU = _curlAmount;
            var foldedLeft = 2 * fold - _width;
            const float foldedZ = -1;

            var unityMesh = mesh.InternalUnityObject;
            unityMesh.Clear();
            unityMesh.vertices = new[]
            {
                new Vector3(0, 0, 0),
                new Vector3(0, -_height, 0),
                new Vector3(fold, 0, 0),
                new Vector3(fold, -_height, 0),
                new Vector3(fold, 0, foldedZ),
                new Vector3(fold, -_height, foldedZ),
                new Vector3(foldedLeft, 0, foldedZ),
                new Vector3(foldedLeft, -_height, foldedZ)
            };
            unityMesh.uv = new[]
            {
                new Vector2(0, 1),
                new Vector2(0, 0),
                new Vector2(foldU, 1),
                new Vector2(foldU, 0),
                new Vector2(foldU, 1),
                new Vector2(foldU, 0),
                new Vector2(1, 1),
                new Vector2(1, 0)
            };
            // The folded part is mirrored, so its triangles are wound the other way round.
            unityMesh.triangles = new[] { 0, 1, 2, 2, 1, 3, 4, 6, 5, 6, 7, 5 };
            unityMesh.RecalculateBounds();
            unityMesh.RecalculateNormals();
        }
    }
}
