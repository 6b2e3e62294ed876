using UnityEngine;

namespace Uniject
{
    /// <summary>
    /// A texture wrapper that gives access to the Unity texture inside it.
    /// </summary>
    public interface IUnityTextureWrapper
    {
        Texture InternalUnityObject { get; }
    }
}
