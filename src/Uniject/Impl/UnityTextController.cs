using System;
using System.Linq;
using Assets.Plugins.Uniject.Primitives;
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Framework;
using ValneRex.Primitives;
using Uniject.ActivityFramework;
using UnityEngine;
using TextAlignment = QuaviTix.TextAlignment;

namespace Uniject.Impl
{
    /// <summary>
    /// Text drawn by a text mesh, anchored at its top left. Its size is measured from the font:
    /// the widest line, and one line height (font size times line spacing) per line.
    /// </summary>
    public class UnityTextController : UnitySpriteController, ITextController
    {
        /// <summary>
        /// The material the text is drawn with; each text gets its own copy, so its colour is its own.
        /// </summary>
        private const string TextMaterialPath = "Materials/TextMaterial";

        private readonly IFontFactory _fontFactory;
        private readonly ITextMesh _textMesh;
        private readonly IMaterial _material;
        private UnityFont _font;

        public UnityTextController(IGameObjectFactory gameObjectFactory, IFontFactory fontFactory, ITweener tween, ILogger logger, IMaterialFactory materialFactory, IApplication application)
            : base(gameObjectFactory, tween, logger)
        {
            _fontFactory = fontFactory;
            _textMesh = GameObject.Component<ITextMesh>();
            _textMesh.Anchor = TextAnchor.UpperLeft;
            _material = materialFactory.Create(TextMaterialPath);
            ((IMeshRenderer)_textMesh.Renderer).Material = _material;
        }

        public string Text
        {
            get { return _textMesh.Text; }
            set { _textMesh.Text = value; }
        }

        public float LineHeight
        {
            get { return _textMesh.FontSize * _textMesh.LineSpacing; }
        }

        public override float ActualWidth
        {
            get
            {
                var text = Text ?? string.Empty;
                return text.Split('\n').Max(line => line.Sum(character => GetCharacterWidth(character)));
            }
        }

        public override float ActualHeight
        {
            get { return (Text ?? string.Empty).Split('\n').Length * LineHeight; }
        }

        public void SetFont(FontFamily fontFamily, int fontSize)
        {
            _font = (UnityFont)_fontFactory.Create(fontFamily.GetResourcePath());
            _textMesh.Font = _font;
            _textMesh.FontSize = fontSize;
        }

        public void SetColor(QuaviTix.Color color)
        {
            _material.Color = color.ToUnityColor();
        }

        public void SetAlignment(TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Right:
                    _textMesh.Alignment = UnityEngine.TextAlignment.Right;
                    break;
                case TextAlignment.Center:
                case TextAlignment.Centered:
                case TextAlignment.CENTER:
                case TextAlignment.Middle:
                case TextAlignment.HorizontalCenter:
                    _textMesh.Alignment = UnityEngine.TextAlignment.Center;
                    break;
                default:
                    _textMesh.Alignment = UnityEngine.TextAlignment.Left;
                    break;
            }
        }

        /// <summary>
        /// The advance of the character in the current font and size; 0 before a font is set.
        /// </summary>
        public float GetCharacterWidth(char character)
        {
            CharacterInfo info;

            if (_font == null || !_font.InternalUnityObject.GetCharacterInfo(character, out info, _textMesh.FontSize, _textMesh.FontStyle))
            {
                return 0;
            }

            return info.advance;
        }

        public override void Dispose()
        {
            _material.Dispose();
            base.Dispose();
        }
    }
}
