/*
 * Creates on-screen keyboard sprites from a media set, a background and key button media names for
 * the normal, highlight and depressed states.
 */
using QuaviTix;
using ValneRex.Factory;
using ValneRex.Media;
using ValneRex.Sprites;
using UnityEngine;

namespace ValneRex.Factory
{
    public interface IKeyboardFactory
    {
        IKeyboardSprite Create(IMediaSet mediaset, string background, string keyButtonNormal, string keyButtonHighlight, string keyButtonDepressed, ISprite parent = null, bool readable = false);
        /// <summary>
        /// Adds spacebar media names for the same three states, which the first overload lacks. In
        /// both overloads parent defaults to null and readable to false.
        /// </summary>
        IKeyboardSprite Create(IMediaSet mediaset, string background,string keyButtonNormal, string keyButtonHighlight, string keyButtonDepressed, string spacebarNormal, string spacebarHighlight, string spacebarDepressed, ISprite parent = null, bool readable = false);
    }
}
