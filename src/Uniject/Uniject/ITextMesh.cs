/*
 * Declares the read-write settings of text drawn on a game object, using Unity's TextAnchor,
 * TextAlignment and FontStyle types and the program's IFont, plus a read-only IRenderer.
 */
using ValneRex.Primitives;
using UnityEngine;

namespace Uniject
{
    /// <summary>
    /// The component that draws text on a game object.
    /// </summary>
    public interface ITextMesh
    {
        string Text { get; set; }

        float OffsetZ { get; set; }

        float CharacterSize { get; set; }

        float LineSpacing { get; set; }

        TextAnchor Anchor { get; set; }

        TextAlignment Alignment { get; set; }

        float TabSize { get; set; }

        int FontSize { get; set; }

        FontStyle FontStyle { get; set; }

        bool RichText { get; set; }

        IFont Font { get; set; }

        /// <summary>
        /// Only a getter, so the renderer can be reached through the mesh but not replaced.
        /// </summary>
        IRenderer Renderer { get; }
    }
}
