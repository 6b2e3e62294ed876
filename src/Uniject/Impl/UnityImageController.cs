/*
 * Shows a textured rectangular plane and changes how it is drawn through shaders, colors, masks
 * and an optional trail. InitializeBitmap loads the texture and captures the Material, and several
 * members rely on it, since ActualWidth, GetPixel and the texture scale and offset calls read
 * Texture or Material directly. The current effect is kept in _effect so ApplyEffect can be called
 * before the renderer's material is ready and be applied again by InitializeBitmap; SetColor also
 * reads it. ApplyShader and SetMask share _maskSet, and AttachTrail, Resize and Clip share the
 * trail object.
 */
using System;
using QuaviTix;
using QuaviTix.Effects;
using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject;
using Uniject.ActivityFramework;
using UnityEngine;
using UnitySpriteUtilities = Uniject.Impl.IGameObjectUtilities;


namespace Uniject.Impl {

    /// <summary>
    /// Controls a 3D rectangular image
    /// </summary>
    public class UnityImageController : UnitySpriteController, IImageController {
        public ITexture2D Texture;
        protected IMaterial Material;

        private ITrailRenderer _trailRenderer;
        private GameObjectBase _trailGameObject;
        private readonly IGameObjectFactory _gameObjectFactory;

        /// <summary>
        /// Last effect passed to ApplyEffect, kept even when it could not yet be applied.
        /// </summary>
        private IEffect _effect;
        /// <summary>
        /// Set by ApplyShader once the ellipse mask shader is in place; SetMask only checks it to
        /// decide whether to warn.
        /// </summary>
        private bool _maskSet;

        public UnityImageController(IGameObjectFactory gameObjectFactory, ITweener tween, ILogger logger)
            : base(gameObjectFactory, tween, logger) {
            _gameObjectFactory = gameObjectFactory;

            _effect = null;
            _maskSet = false;
        }

        public virtual void InitializeEmpty() {
            UnitySpriteUtilities utilities = GameObject.GetUtilities();
            // Gives the object a 1 by 1 plane without a texture; IsBitmapInitialized stays false.
            utilities.AddSimplePlane(1,1);
        }
        public virtual void InitializeBitmap(ITexture2D texture, bool destroyable = true) {
            IsBitmapInitialized = true;

            Texture = texture;
            UnitySpriteUtilities utilities = GameObject.GetUtilities();
            // The out parameter fills Material, which SetTextureScale and SetTextureOffset use
            // later.
            utilities.ApplyTexture(texture, out Material);

            // Re-applies an effect chosen before the material was ready, since ApplyEffect stores
            // the effect and returns early in that case.
            if (_effect != null) {
                ApplyEffect(_effect);
            }
            
            if (!destroyable) {
                GameObject.Tag = "DoNotDestroyTexture"; // So memory doesn't free it
            }
        }

        public bool IsBitmapInitialized { get; protected set; }

        public override float ActualWidth {
            get { return Texture.Width; }
        }

        public override float ActualHeight {
            get { return Texture.Height; }
        }

        public virtual void Resize(int width, int height) {
            UnitySpriteUtilities utilities = GameObject.GetUtilities();
            utilities.ResizePlane(width, height);

            // Keeps the trail anchored to the plane's new size: half the width to the right, half
            // the height down, z 1. Bounds of 200 by 100 put it at (100, -50, 1).
            if (_trailGameObject != null) {
                _trailGameObject.Transform.LocalPosition = new Vector3(GameObject.Renderer.Bounds.size.x / 2, -GameObject.Renderer.Bounds.size.y / 2, 1f);
            }
        }

        public void Clip(int originalWidth,int originalHeight, QuaviTix.Rect clipRect) {
            UnitySpriteUtilities utilities = GameObject.GetUtilities();
            utilities.ClipPlane(originalWidth, originalHeight, clipRect.ToUnityRect());

            if (_trailGameObject != null) {
                _trailGameObject.Transform.LocalPosition = new Vector3(GameObject.Renderer.Bounds.size.x/2, -GameObject.Renderer.Bounds.size.y/2, 1f);
            }
        }

        public void SetColor(QuaviTix.Color color) {
            UnitySpriteUtilities utilities = GameObject.GetUtilities();
            utilities.SetPlaneColor(color.ToUnityColor());

            // While a color replacement effect is active, _Alpha is copied again from the material
            // color just set, the same way ApplyEffect sets it on switching to that effect.
            if (_effect is ColorReplacementEffect) {
                GameObject.Renderer.Material.SetFloat("_Alpha", GameObject.Renderer.Material.Color.a);
            }
        }
        
        public bool CheckCollisionPoint(int naturalHeight, int x, int y) {
            // Turns the top-down y into a texture row counted from the bottom, as Unity textures
            // are laid out: with naturalHeight 100, y 10 reads row 90. A point counts as a hit
            // only if a texture exists and that pixel's alpha is above zero.
            return (Texture != null && Texture.GetPixel(x, (naturalHeight - y)).a > 0);
        }

        public QuaviTix.Color GetPixel(int naturalHeight, int x, int y){
            // Same row flip as CheckCollisionPoint, but without the null check on Texture.
            return Texture.GetPixel(x, (naturalHeight - y)).ToLanvaniaColor();
        }

        public void SetTextureScale(string propertyName, Vector2 offset) {
            // Material is set only by InitializeBitmap, so this and SetTextureOffset need that
            // call first.
            Material.SetTextureScale(propertyName, offset);
        }
        
        public void SetTextureOffset(string propertyName, Vector2 offset) {
            Material.SetTextureOffset(propertyName, offset);
        }        

        public void ApplyShader(string shader) {
            // Only the ellipse mask shader is accepted; any other name is logged and the shader
            // stays as it was.
            switch (shader) {
                case "Custom/TransparentSpriteWithEllipseMask":
                    GameObject.Renderer.Material.SetShader(shader);
                    _maskSet = true;
                    break;
                default:
                    Logger.WarnFormat("Unknown shader not applied: {0}", shader);
                    break;
            }
        }

        public void SetMask(QuaviTix.Rect maskRect) {
            // Only warns; the four mask values are written even when no mask shader was applied.
            if (!_maskSet) {
                Logger.Warning("Attempted to SetMask when no valid mask is present. Add a mask by calling ApplyShader.");
            }
            // _MaskX and _MaskY take the rectangle's top-left corner, _MaskRx and _MaskRy its
            // width and height.
            GameObject.Renderer.Material.SetFloat("_MaskX", (float)maskRect.TopLeft.X);
            GameObject.Renderer.Material.SetFloat("_MaskY", (float)maskRect.TopLeft.Y);
            GameObject.Renderer.Material.SetFloat("_MaskRx", (float)maskRect.Width);
            GameObject.Renderer.Material.SetFloat("_MaskRy", (float)maskRect.Height);
        }

        public void ApplyEffect(IEffect effect) {
            _effect = effect;

            if (!GameObject.Renderer.Material.IsInitialized) { return; }

            // Passing null returns the plane to the plain transparent sprite shader with the fixed
            // color (120, 120, 120).
            if (effect == null) {
                GameObject.Renderer.Material.SetShader("Custom/TransparentSprite");
                SetColor(new QuaviTix.Color(120, 120, 120));
                return;
            }

            // Each effect type swaps in its own shader and then sets its parameters; a type
            // matching no branch leaves the shader unchanged but still stays in _effect.
            if (effect is TintEffect) {
                GameObject.Renderer.Material.SetShader("Custom/TransparentSprite");
                SetColor(((TintEffect)effect).TintColor);
            }
            else if (effect is BlurEffect) {
                BlurEffect blurEffect = (BlurEffect)effect;
                GameObject.Renderer.Material.SetShader("Custom/BlurSprite");
                GameObject.Renderer.Material.SetFloat("_BlurAmount", blurEffect.BlurAmount);
            }
            else if (effect is GrayscaleEffect) {
                GameObject.Renderer.Material.SetShader("Custom/GrayscaleSprite");
                SetColor(new QuaviTix.Color(90, 90, 90));
            }
            else if (effect is GlowEffect) {
                GlowEffect glowEffect = (GlowEffect)effect;
                GameObject.Renderer.Material.SetShader("Custom/GlowSprite");
                SetColor(glowEffect.GlowColor);
                // The glow amount is written only when it differs from 0.004, so that value leaves
                // the shader's current _BlurAmount in place.
                if (!glowEffect.GlowAmount.Equals(0.004f)) GameObject.Renderer.Material.SetFloat("_BlurAmount", glowEffect.GlowAmount);
            }
            else if (effect is FillEffect) {
                GameObject.Renderer.Material.SetShader("Custom/ColorFillSprite");
                FillEffect fillEffect = (FillEffect)effect;
                SetColor(fillEffect.FillColor);
            } else if (effect is BrightnessContrastEffect) {
                BrightnessContrastEffect brightnessContrastEffect = (BrightnessContrastEffect)effect;
                GameObject.Renderer.Material.SetShader("Custom/BrightnessContrastSprite");
                GameObject.Renderer.Material.SetFloat("_Brightness", brightnessContrastEffect.Brightness);
                GameObject.Renderer.Material.SetFloat("_Contrast", brightnessContrastEffect.Contrast);
            } else if (effect is PageEffect) {
                GameObject.Renderer.Material.SetShader("Custom/PageSprite");
                SetColor(new QuaviTix.Color(120, 120, 120));
            } 
                else if (effect is HSVEffect)
                    {
                        HSVEffect HSVeffect = (HSVEffect)effect;
                        GameObject.Renderer.Material.SetShader("Custom/HSVSprite");
                        // Each HSV setting is written only when it differs from 0, 1 and 1
                        // respectively, otherwise the shader keeps its current value; a HueShift
                        // of 0.5 with default saturation and value sets only _HueShift.
                        if (!HSVeffect.HueShift.Equals(0.0f)) GameObject.Renderer.Material.SetFloat("_HueShift", HSVeffect.HueShift);
                        if (!HSVeffect.Saturation.Equals(1.0f)) GameObject.Renderer.Material.SetFloat("_Sat", HSVeffect.Saturation);
                        if (!HSVeffect.Value.Equals(1.0f)) GameObject.Renderer.Material.SetFloat("_Val", HSVeffect.Value);
            
                    } 
                else if(effect is ColorReplacementEffect)
                    {
                        ColorReplacementEffect cReffect = (ColorReplacementEffect)effect;
                        GameObject.Renderer.Material.SetShader("Custom/ColorReplacement");
                        // _Alpha starts from the material color's current alpha, and SetColor
                        // keeps it in step afterwards.
                        GameObject.Renderer.Material.SetFloat("_Alpha", GameObject.Renderer.Material.Color.a);
                        GameObject.Renderer.Material.SetFloat("_Saturation", cReffect.SaturationOffset);
                        GameObject.Renderer.Material.SetFloat("_Value", cReffect.ValueOffset);
                        GameObject.Renderer.Material.SetFloat("_Shift", cReffect.Shift);
                        GameObject.Renderer.Material.SetFloat("_LimitL", cReffect.LowerLimit);
                        GameObject.Renderer.Material.SetFloat("_LimitU", cReffect.UpperLimit);
                        GameObject.Renderer.Material.SetFloat("_Inverted", -1.0f);
                    }
        }

        public void SetBitmapFilterMode(FilterMode filterMode) {
            if (Texture == null) {
                return;
            }
            Texture.FilterMode = filterMode;
        }

        /// <summary>
        /// Attaches a trail to this image.
        /// Start it by calling StartTrailing().
        /// </summary>
        /// <param name="color">Any valid lanvania color</param>
        /// <param name="startWidth">The width (in Mesh units) of the line the moment it is translated from standard to trail</param>
        /// <param name="endWidth">The width the mesh line will shrink to by the time secondsBeforeTrailFades is complete</param>
        /// <param name="secondsBeforeTrailFades">How long the trail will shrink and fade for</param>
        public void AttachTrail(QuaviTix.Color color, int startWidth, int endWidth, float secondsBeforeTrailFades) {
            // The trail lives on its own game object; the renderer returned by the utilities is
            // what StartTrailing and StopTrailing act on, and Resize and Clip reposition that
            // object.
            _trailGameObject = _gameObjectFactory.Create(false);
            _trailRenderer = _trailGameObject.GetUtilities().AttachTrail(color, startWidth, endWidth, secondsBeforeTrailFades,
                GameObject);
        }

        public void StartTrailing() {
            // Before AttachTrail there is no renderer, so this and StopTrailing do nothing.
            if (_trailRenderer != null) {
                _trailRenderer.StartTrailing();
            }
        }

        public void StopTrailing() {
            if (_trailRenderer != null) {
                _trailRenderer.StopTrailing();
            }
        }


        public override void Dispose() {
            // Base cleanup runs first, then the texture, if one was loaded, goes to
            // CleanUpTextureIfPossible.
            base.Dispose();

            if (Texture != null) {
                Texture.CleanUpTextureIfPossible();
            }
        }
    }
}
