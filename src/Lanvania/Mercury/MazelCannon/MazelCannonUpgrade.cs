/*
 * Lists the five upgradable cannon stats, from power to booster arrows in the air.
 */
namespace Lanvania.Mercury.MazelCannon
{
    public enum MazelCannonUpgrade
    {
        CannonPower,
        BalloonClipCapacity,
        BalloonPopPower,
        BalloonsInAir,
        BoosterArrowsInAir
    }
}
