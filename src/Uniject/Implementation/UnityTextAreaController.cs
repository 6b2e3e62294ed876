/*
 * Draws an editable GUI text area on each OnGUI call of its game object. Area and font size are
 * given on an 800 by 600 stage and scaled to the main camera's pixel size at every draw. The typed
 * text is read back from Unity's TextArea, stored in Text, and reported through TextChanged.
 * Visible switches the whole game object, and Dispose destroys it.
 */
using System;
using QuaviTix;
using QuaviTix.Extensions;
using ValneRex;
using ValneRex.Primitives;
using Uniject.Impl;
using UnityEngine;
using Rect = QuaviTix.Rect;

namespace Uniject.Implementation
{
    /// <summary>
    /// A GUI text area drawn in the GUI loop of its game object, which must be GUI enabled. The
    /// area is given on the 800 by 600 stage and drawn scaled to the main camera.
    /// </summary>
    public class UnityTextAreaController : ComponentBase, ITextAreaController
    {
        private const float StageWidth = 800f;
        private const float StageHeight = 600f;

        private readonly ICameras _cameras;
        private readonly IResourceLoader _resourceLoader;
        private FontFamily _fontFamily;
        private IFont _font;

        public UnityTextAreaController(GameObjectBase gameObject, ICameras cameras, IResourceLoader resourceLoader)
            : base(gameObject)
        {
            _cameras = cameras;
            _resourceLoader = resourceLoader;
            // Visible and Enabled both start on, and Text starts empty so the first GUI draw has a
            // string to show.
            gameObject.Name = "TextArea";
            Text = string.Empty;
            Visible = true;
            Enabled = true;
        }

        public event EventHandler TextChanged;

        public Rect Area { get; set; }

        public string Text { get; set; }

        public int Capacity { get; set; }

        public int FontSize { get; set; }

        public FontFamily FontFamily
        {
            get { return _fontFamily; }
            set
            {
                _fontFamily = value;
                // Each assignment loads the font again from the family's resource path.
                _font = _resourceLoader.LoadFont(value.GetResourcePath());
            }
        }

        public QuaviTix.Color TextColor { get; set; }

        public bool Visible
        {
            // Visible switches the whole game object, so a hidden area gets no OnGUI calls.
            get { return GameObject.Active; }
            set { GameObject.Active = value; }
        }

        /// <summary>
        /// A disabled area is drawn but cannot be typed in.
        /// </summary>
        public new bool Enabled { get; set; }

        public override void OnGUI()
        {
            // For example, a 1600 by 1200 camera gives scales of 2, so an area of (100, 50, 200,
            // 100) is drawn at (200, 100, 400, 200).
            var scaleX = _cameras.Main.PixelWidth / StageWidth;
            var scaleY = _cameras.Main.PixelHeight / StageHeight;
            var position = new UnityEngine.Rect((float)Area.X * scaleX, (float)Area.Y * scaleY, (float)Area.Width * scaleX, (float)Area.Height * scaleY);

            var style = new GUIStyle(GUI.skin.textArea)
            {
                fontSize = Mathf.RoundToInt(FontSize * scaleY),
                font = _font == null ? null : ((UnityFont)_font).InternalUnityObject
            };
            style.normal.textColor = TextColor.ToUnityColor();

            // The GUI enabled state is shared by all GUI drawing, so it is put back after the area
            // is drawn to leave later controls unaffected.
            var wasEnabled = GUI.enabled;
            GUI.enabled = Enabled;
            var text = GUI.TextArea(position, Text, Capacity, style);
            GUI.enabled = wasEnabled;

            // TextChanged fires only when the text Unity returns differs from the stored text, not
            // on every draw.
            if (text != Text)
            {
                Text = text;
                TextChanged.RaiseEvent(this, EventArgs.Empty);
            }
        }

        public override void Dispose()
        {
            // The area owns its game object, so disposing it destroys that object before the base
            // teardown.
            GameObject.Destroy();
            base.Dispose();
        }
    }
}
