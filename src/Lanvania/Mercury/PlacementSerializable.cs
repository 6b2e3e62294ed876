/*
 * Flat snapshot of a placed object that a serializer can handle. It stores the prefab name and
 * placeable type, plus position, rotation and scale as separate floats, and has helpers that
 * rebuild the Unity vectors and rotation.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public class PlacementSerializable
    {
        public string PrefabName { get; set; }
        public string PlaceableType { get; set; }
        public float PositionX { get; set; }
        public float PositionY { get; set; }
        public float PositionZ { get; set; }
        public float RotationX { get; set; }
        public float RotationY { get; set; }
        public float RotationZ { get; set; }
        public float ScaleX { get; set; }
        public float ScaleY { get; set; }
        public float ScaleZ { get; set; }

        /// <summary>
        /// Leaves every value at its default: null strings and zero floats.
        /// </summary>
        public PlacementSerializable() { }
        public PlacementSerializable(string prefabName, string placeableType, Transform transform)
        {
            PrefabName = prefabName;
            PlaceableType = placeableType;
            // Position and Euler angles are world-space values, while scale is taken from
            // localScale.
            PositionX = transform.position.x;
            PositionY = transform.position.y;
            PositionZ = transform.position.z;
            RotationX = transform.eulerAngles.x;
            RotationY = transform.eulerAngles.y;
            RotationZ = transform.eulerAngles.z;
            ScaleX = transform.localScale.x;
            ScaleY = transform.localScale.y;
            ScaleZ = transform.localScale.z;
        }

        public Vector3 GetPosition()
        {
            return new Vector3(PositionX, PositionY, PositionZ);
        }

        public Quaternion GetRotation()
        {
            // The stored angles are in degrees, which is what Transform.eulerAngles gives and
            // Quaternion.Euler expects.
            return Quaternion.Euler(RotationX, RotationY, RotationZ);
        }

        public Vector3 GetScale()
        {
            return new Vector3(ScaleX, ScaleY, ScaleZ);
        }
    }
}
