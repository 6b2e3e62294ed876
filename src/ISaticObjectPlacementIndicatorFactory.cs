/*
 * Produces an IJungleHabitatPlacementIndicator from a given indicator GameObject.
 */
using Lanvania.Mercury;
using UnityEngine;

public interface ISaticObjectPlacementIndicatorFactory
{
	IJungleHabitatPlacementIndicator Create (GameObject indicatorGameObject);
}
