// Stand-in for Unity 5's UnityEngine.Material: a shader with its named properties (colours, textures, floats), only remembered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        private Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>
        /// A copy of the source material with its shader and properties.
        /// </summary>
        public Material(Material source)
        {
            shader = source.shader;
            foreach (var property in source._properties)
            {
                _properties[property.Key] = property.Value;
            }
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        /// <summary>
        /// Unity's HasProperty answers whether the material's shader declares the property. Here it
        /// only reports whether the name has been set on this material or copied from a source
        /// material. So it is false for every shader property that was never set.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            return _properties.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color color)
        {
            _properties[propertyName] = color;
        }

        /// <summary>
        /// The colour set under the name; white if none was.
        /// </summary>
        public Color GetColor(string propertyName)
        {
            object value;
            return _properties.TryGetValue(propertyName, out value) ? (Color)value : Color.white;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            _properties[propertyName] = texture;
        }

        private Texture GetTexture(string propertyName)
        {
            object value;
            return _properties.TryGetValue(propertyName, out value) ? (Texture)value : null;
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            _properties[propertyName + "_Scale"] = scale;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            _properties[propertyName + "_Offset"] = offset;
        }

        public void SetFloat(string propertyName, float value)
        {
            _properties[propertyName] = value;
        }
    }
}
