/*
 * Lists game states, from launch angle and power through store and pause.
 */
namespace Lanvania.Mercury.MazelCannon
{
    public enum GameState
    {
        LaunchAngle,
        LaunchPower,
        Launched,
        Ended,
        Store,
        HighScoreCelebration,
        Unpause,
        Paused
    }
}
