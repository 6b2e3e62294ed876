/*
 * Instantiates store item objects by prefab name, optionally at a given position, rotation and
 * scale.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IStorePrefabFactory
    {
        GameObject CreateItemGameObject(string itemPrefabName);
        GameObject CreateItemGameObject(string itemPrefabName, Vector3 position, Quaternion rotation, Vector3 scale);
    }
}
