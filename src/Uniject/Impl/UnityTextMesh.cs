/*
 * Wraps the TextMesh on a GameObject and forwards its text and layout settings. The constructor
 * reuses an existing TextMesh or adds one, so a component is attached after construction. Font and
 * renderer wrappers are created on first access, cached, and disposed along with the mesh
 * component. Font and Renderer wrap the same GameObject and parent, so they describe the object
 * this mesh lives on.
 */
using System;
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject.Impl
{
	public class UnityTextMesh : ComponentBase, ITextMesh
	{
		/// <summary>
		/// Kept so the renderer wrapper built later shares this component's parent.
		/// </summary>
		private readonly GameObjectBase _parent;

		private readonly TextMesh _textMesh;

		private UnityFont _font;
		private UnityRenderer _renderer;

		public UnityTextMesh (GameObjectBase parent, GameObject gameObject) : base(parent)
		{
		    _parent = parent;
		    _textMesh = gameObject.GetComponent<TextMesh>();

		    // Adding only when absent keeps one TextMesh per GameObject instead of stacking
		    // components.
		    if (_textMesh == null)
		    {
                _textMesh = gameObject.AddComponent<TextMesh>();
		    }
		}

		public string Text
		{
			get
			{
				// Text reads null and writes are dropped when no TextMesh is held, while the other
				// properties use it directly.
				return _textMesh != null ? _textMesh.text : null;
			}

			set
			{
				if (_textMesh == null)
				{
					return;
				}

				_textMesh.text = value;
			}
		}

		public float OffsetZ
		{
			get
			{
				return _textMesh.offsetZ;
			}
			set
			{
				_textMesh.offsetZ = value;
			}
		}

		public float CharacterSize
		{
			get
			{
				return _textMesh.characterSize;
			}
			set
			{
				_textMesh.characterSize = value;
			}
		}

		public float LineSpacing
		{
			get
			{
				return _textMesh.lineSpacing;
			}
			set
			{
				_textMesh.lineSpacing = value;
			}
		}

		public TextAnchor Anchor
		{
			get
			{
				return _textMesh.anchor;
			}
			set
			{
				_textMesh.anchor = value;
			}
		}

		public TextAlignment Alignment
		{
			get
			{
				return _textMesh.alignment;
			}
			set
			{
				_textMesh.alignment = value;
			}
		}

		public float TabSize
		{
			get
			{
				return _textMesh.tabSize;
			}
			set
			{
				_textMesh.tabSize = value;
			}
		}

		public int FontSize
		{
			get
			{
				return _textMesh.fontSize;
			}
			set
			{
				_textMesh.fontSize = value;
			}
		}

		public FontStyle FontStyle
		{
			get
			{
				return _textMesh.fontStyle;
			}
			set
			{
				_textMesh.fontStyle = value;
			}
		}

		public bool RichText
		{
			get
			{
				return _textMesh.richText;
			}
			set
			{
				_textMesh.richText = value;
			}
		}

		public IFont Font
		{
			get
			{
				if (_font == null)
				{
					// Wraps whichever font the mesh has at first read; later reads return the
					// cached wrapper.
					_font = new UnityFont(_textMesh.font);
				}

				return _font;
			}

			set
			{
				// The value must be a UnityFont, otherwise the cast throws; the cache and the mesh
				// font are updated together.
				_font = (UnityFont)value;
				_textMesh.font = _font.InternalUnityObject;
			}
		}
        
		public IRenderer Renderer
		{
			get
			{
				if (_renderer == null)
				{
					// Built on the TextMesh's own GameObject, so it controls the Renderer that
					// draws this text.
					_renderer = new UnityRenderer(_parent, _textMesh.gameObject);
				}

				return _renderer;
			}
		}

        public override void Dispose()
		{
		    if (_textMesh != null) 
            { 
                // Object.Destroy removes the component at the end of the current frame, not
                // immediately.
                UnityEngine.Object.Destroy(_textMesh);
		    }

            if (_renderer != null)
            {
                _renderer.Dispose();
            }

            if (_font != null)
            {
                _font.Dispose();
            }
		}
	}
}
