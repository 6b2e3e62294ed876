/*
 * Gives a GameObjectBase helpers for building, resizing, clipping, tinting, flipping and texturing
 * its plane mesh, and for attaching a trail. GetUtilities hands out the object made by the
 * swappable UtilFactory, which by default wraps the game object in GameObjectUtilities. Mesh work
 * is delegated to the mesh filter component's own utilities, while material setup stays here.
 * Adding a plane or applying a texture assigns a fresh transparent sprite material to the mesh
 * renderer, and applying a texture also resizes the plane to the texture's size.
 */
using System;
using ValneRex.Primitives;
using UnityEngine;
using Assets.Plugins.Uniject.Primitives;

namespace Uniject.Impl
{
    public static class GameObjectBaseExtensions
    {
        public static IGameObjectUtilities GetUtilities(this GameObjectBase gameObject)
        {
            return UtilFactory(gameObject);
        }
        /// <summary>
        /// Static and settable, so assigning it changes what every later GetUtilities call returns,
        /// across the whole process.
        /// </summary>
        public static Func<GameObjectBase, IGameObjectUtilities> UtilFactory { get; set; }

        static GameObjectBaseExtensions()
        {
            UtilFactory = (x) => { return new GameObjectUtilities(x); };
        }
    }

    public class GameObjectUtilities : IGameObjectUtilities
    {
        private readonly GameObjectBase _gameObject;

        public GameObjectUtilities(GameObjectBase gameObject)
        {
            _gameObject = gameObject;
        }

        public void AddSimplePlane(int width, int height)
        {
            // Every mesh method here returns without effect when the wrapped game object is null.
            if (_gameObject == null)
            {
                return;
            }

            // Adding a plane installs a new material first. The resize methods below keep the
            // existing renderer material and only rebuild the mesh.
            var meshFilter = CreateMeshFilter();
            meshFilter.GetUtilities().CreateMesh(width, height);
        }

        public void AddComplexPlane(int width, int height)
        {
            if (_gameObject == null)
            {
                return;
            }

            var meshFilter = CreateMeshFilter();
            meshFilter.GetUtilities().CreateComplexMesh(width, height);
        }


        private IMeshFilter CreateMeshFilter()
        {
            var rendererComponent = _gameObject.Component<IMeshRenderer>();

            rendererComponent.Material = GetNewTransparentSpriteMaterial();

            return _gameObject.Component<IMeshFilter>();
        }

        public void ResizePlane(int width, int height)
        {
            if (_gameObject == null)
            {
                return;
            }

            var meshFilter = _gameObject.Component<IMeshFilter>();
            meshFilter.GetUtilities().CreateMesh(width, height);
        }

        public void ResizeComplexPlane(int width, int height)
        {
            if (_gameObject == null)
            {
                return;
            }

            var meshFilter = _gameObject.Component<IMeshFilter>();
            meshFilter.GetUtilities().CreateComplexMesh(width, height);
        }

        public void ClipPlane(int originalWidth, int originalHeight, Rect clipRect)
        {
            if (_gameObject == null)
            {
                return;
            }

            var meshFilter = _gameObject.Component<IMeshFilter>();

            meshFilter.GetUtilities().CreateClippedMesh(originalWidth, originalHeight, clipRect);
        }

        public void SetPlaneColor(UnityEngine.Color color)
        {
            if (_gameObject == null)
            {
                return;
            }

            // The tint is applied only when a renderer exists, it has a material, and that
            // material is not disposed; otherwise the call does nothing.
            if (_gameObject.Renderer != null && _gameObject.Renderer.Material != null &&
                !_gameObject.Renderer.Material.IsDisposed)
            {
                _gameObject.Renderer.Material.Color = color;
            }
        }

        public void ApplyTexture(ITexture texture, out IMaterial material)
        {
            // When the game object is null, material comes back null and the plane is left as it
            // is.
            if (!ApplyTextureImpl(texture, out material))
            {
                return;
            }

            // The plane is rebuilt at the texture's width and height, so a 128 by 64 texture gives
            // a 128 by 64 plane.
            ResizePlane(texture.Width, texture.Height);
        }

        public void ApplyComplexTexture(ITexture texture, out IMaterial material)
        {
            if (!ApplyTextureImpl(texture, out material))
            {
                return;
            }

            ResizeComplexPlane(texture.Width, texture.Height);
        }

        public Uniject.Impl.ITrailRenderer AttachTrail(QuaviTix.Color color, int startWidth, int endWidth, float secondsBeforeTrailFadesOut, GameObjectBase parentGameObject)
        {
            // The trail object becomes a child of parentGameObject. It is placed half the parent's
            // renderer bounds height below the parent's local origin.
            _gameObject.Transform.Parent = parentGameObject.Transform;
            _gameObject.Transform.LocalPosition = new Vector3(0, -parentGameObject.Renderer.Bounds.size.y / 2, 0);

            _gameObject.Name = "Trail";

            var trailRenderer = _gameObject.Component<Uniject.Impl.ITrailRenderer>();
            trailRenderer.StartWidth = startWidth;
            trailRenderer.EndWidth = endWidth;
            trailRenderer.SecondsBeforeTrailFadesOut = secondsBeforeTrailFadesOut;
            trailRenderer.Color = color.ToUnityColor();
            // The trail renderer is returned in its stopped state.
            trailRenderer.StopTrailing();
            return trailRenderer;
        }

        public void FlipMeshHorizontally()
        {
            if (_gameObject == null)
            {
                return;
            }

            var meshFilter = _gameObject.Component<IMeshFilter>();
            meshFilter.GetUtilities().FlipMeshHorizontally();
        }

        private bool ApplyTextureImpl(ITexture texture, out IMaterial material)
        {
            if (_gameObject == null)
            {
                material = null;
                return false;
            }

            // Clamp wrapping and bilinear filtering are set on the texture object itself, so they
            // apply wherever that texture is used.
            texture.WrapMode = TextureWrapMode.Clamp;
            texture.FilterMode = FilterMode.Bilinear;

            var renderer = _gameObject.Component<IMeshRenderer>();

            // The old material is disposed before it is replaced, which leaves only the new
            // material on the renderer.
            if (renderer.Material != null)
            {
                renderer.Material.Dispose();
            }

            material = GetNewTransparentSpriteMaterial();
            material.MainTexture = texture;
            renderer.Material = material;
            // The reference count rises once per successful apply. The caller receives the new
            // material through the out parameter.
            texture.ReferenceCount++;

            return true;
        }

        /// <summary>
        /// Virtual, so a subclass can supply a different material. The base creates a UnityMaterial
        /// from the Materials/TransparentSpriteMaterial path.
        /// </summary>
        protected virtual IMaterial GetNewTransparentSpriteMaterial()
        {
            return new UnityMaterial("Materials/TransparentSpriteMaterial");
        }
    }
}
