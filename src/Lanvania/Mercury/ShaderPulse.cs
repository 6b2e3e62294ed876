/*
 * Highlights a set of renderers by switching their materials to an outline shader and pulsing the
 * colour between two greys, then restores the originals. The constructor records each distinct
 * material with its original shader and colour. Play switches the shaders and starts the pulse,
 * Update eases the colour back and forth in legs of _pulseTime, and Stop puts the recorded shader
 * and colour back. The hook receiver methods are all empty.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Keeps a material together with the shader and colour it had before highlighting, so that
    /// Stop can restore them.
    /// </summary>
    [System.Serializable]
    public class MaterialInfo
    {
        public string Name;
        public Material Material;
        public Shader Shader;
        public Color Color;

        private MaterialInfo() { }
        public MaterialInfo( Material material, Shader shader, Color color )
        {
            Name = material.name;
            Material = material;
            Shader = shader;
            Color = color;
        }
    }

    public class ShaderPulse : System.IDisposable, IMonoBehaviourHookReceiver, IShaderPulse
    {
        private Shader _illumShader;
        private Shader _illumShaderWithNormal;

        private Color _illumBaseColor = new Color(0.4f, 0.4f, 0.4f, 1f);
        private Color _illumBrightColor = new Color(0.6f, 0.6f, 0.6f, 1f);
        private Color _toColor;
        private Color _fromColor;

        private float _timer = 0f;
        private bool _pulseIn = false;

        private bool _pulsing = false;
        private float _pulseTime = 0.3333f;

        private AnimationCurve _animationEase = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        private List<MaterialInfo> _materials = new List<MaterialInfo>();

        public ShaderPulse(IEnumerable<Renderer> renderers)
        {
            _illumShader = Shader.Find("Custom/ColoredOutline");
            _illumShaderWithNormal = Shader.Find("Custom/ColoredOutlineWithNormal");
            // If either shader is not found, the error is only logged and construction continues.
            if (_illumShader == null || _illumShaderWithNormal == null) { Debug.LogError("Could not find Selected Object Shaders!"); }

            foreach (var renderer in renderers)
            {
                // The exact type test excludes subclasses of these two renderers and every other
                // kind of renderer.
                if (renderer.GetType() == typeof(MeshRenderer) || renderer.GetType() == typeof(SkinnedMeshRenderer))
                {
                    // Renderer.materials gives this renderer's own material instances, and the
                    // Find check skips any instance that is already recorded.
                    foreach (var material in renderer.materials)
                    {
                        Material mat = material;
                        if (_materials.Find(item => item.Material == mat) == null)
                        {
                            var materialInfo = new MaterialInfo(mat, mat.shader, mat.color);
                            _materials.Add(materialInfo);
                        }
                    }
                }
            }
        }

        public void Play()
        {
            _pulsing = true;
            foreach (var materialInfo in _materials)
            {

                // Materials that have a _BumpMap property get the outline shader variant with
                // normals.
                if (materialInfo.Material.HasProperty("_BumpMap"))
                {
                    materialInfo.Material.shader = _illumShaderWithNormal;
                }
                else
                {
                    materialInfo.Material.shader = _illumShader;
                }

                materialInfo.Material.color = _illumBaseColor;
                _toColor = _illumBrightColor;
                _fromColor = _illumBaseColor;
                _timer = 0f;
            }

            // The first material is set to white, but Update overwrites every colour the next time
            // it runs while pulsing.
            if (_materials.Count > 0) { _materials[0].Material.color = Color.white; }
        }

        public void Stop()
        {
            _pulsing = false;
            foreach (var materialInfo in _materials)
            {
                materialInfo.Material.shader = materialInfo.Shader;
                materialInfo.Material.color = materialInfo.Color;
            }
        }

        /// <summary>
        /// ShaderPulse is not a MonoBehaviour, so this runs only when some caller invokes it each
        /// frame.
        /// </summary>
        public void Update()
        {
            if (!_pulsing) { return; }

            _timer += Time.deltaTime;

            // Each leg lasts _pulseTime, about a third of a second. At the switch the timer
            // restarts at 0, so the colour starts from the new from colour.
            if (_timer > _pulseTime)
            {
                SwitchPulseDirection();
                _timer = 0;
            }

            foreach (var materialInfo in _materials)
            {
                // Halfway through a leg, timer/_pulseTime is 0.5, the symmetric ease gives 0.5,
                // and the colour is midway between the 0.4 and 0.6 greys, at 0.5.
                materialInfo.Material.color = Color.Lerp(_fromColor, _toColor, _animationEase.Evaluate(_timer / _pulseTime));
            }

        }

        private void SwitchPulseDirection()
        {
            _pulseIn = !_pulseIn;
            if (_pulseIn)
            {
                _fromColor = _illumBaseColor;
                _toColor = _illumBrightColor;
            }
            else
            {
                _fromColor = _illumBrightColor;
                _toColor = _illumBaseColor;
            }
        }

        /// <summary>
        /// There is nothing to release here; Stop is what restores the materials.
        /// </summary>
        public void Dispose() { }

        public void OnClick() { }
        public void OnPress() { }
        public void OnRelease() { }
        public void OnMouseUp() { }
        public void OnMouseDown() { }
        public void OnMouseDrag() { }
        public void OnTriggerEnter(Collider other) { }
        public void OnTriggerExit(Collider other) { }
        public void OnTriggerStay(Collider other) { }
        public void OnCollisionEnter(Collision collision) { }
        public void OnCollisionExit(Collision collision) { }
        public void OnCollisionStay(Collision collision) { }
        public void OnDrawGizmosSelected() { }
    }
}
