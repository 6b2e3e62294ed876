/*
 * Creates a new RenderTexture of the given size and depth, owned by this wrapper and destroyed on
 * Dispose.
 */
using UnityEngine;

namespace Uniject.Impl
{
    public class UnityRenderTexture : UnityTexture
    {
        public UnityRenderTexture(int width, int height, int depth) : base(new RenderTexture(width, height, depth))
        {
        }
    }
}
