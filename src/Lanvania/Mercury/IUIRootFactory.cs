/*
 * Creates and returns the UI root GameObject.
 */
using UnityEngine;

namespace Lanvania.Mercury
{
    public interface IUIRootFactory
    {
        GameObject Create();
    }
}
