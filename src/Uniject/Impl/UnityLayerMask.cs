/*
 * Looks up a Unity layer index by its name through LayerMask.
 */
using UnityEngine;

namespace Uniject.Impl
{
    public class UnityLayerMask : ILayerMask
    {
        public int NameToLayer(string layerName)
        {
            return LayerMask.NameToLayer(layerName);
        }
    }
}
