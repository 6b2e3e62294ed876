/*
 * Replaces the held GameObject, exposes it and a node transform, and signals swaps by event.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface ISwappableGameObject
    {
        event Action GameObjectSwapped;

        void SwapGameObject(GameObject newGameObject);
        GameObject GetGameObject();

        Transform Node { get; }
    }
}
