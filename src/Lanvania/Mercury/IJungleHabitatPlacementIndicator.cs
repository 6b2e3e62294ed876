using UnityEngine;

namespace Lanvania.Mercury
{
    /// <summary>
    /// Extends placement indicators with a static object and a string position key.
    /// </summary>
    public interface IJungleHabitatPlacementIndicator : IPlacementIndicator
    {
        GameObject StaticObject { get; }

        string PositionKey { get; }
    }
}
