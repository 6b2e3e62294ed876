/*
 * Creates and returns a launchable banana GameObject.
 */
using UnityEngine;

namespace Lanvania.Mercury.MazelCannon
{
    public interface ILaunchableBananaFactory
    {
        GameObject Create();
    }
}
