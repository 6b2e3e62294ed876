/*
 * Looks up store sprites and prefabs by name.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IStoreMenu
    {
        Sprite FetchGraphic(string graphicName);
        GameObject FetchPrefab(string prefabName);
    }
}
