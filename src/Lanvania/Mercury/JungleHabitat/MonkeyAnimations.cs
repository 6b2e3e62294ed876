/*
 * Names the monkey animations, with values 0 to 39 in declaration order; inserting or reordering
 * members changes the number behind later names, so any stored numeric value would then map to a
 * different animation.
 */
namespace Lanvania.Mercury.JungleHabitat
{
    public enum MonkeyAnimations
    {
        ADHD,
        BeeCatch,
        Bongos,
        CautiousObserve,
        CautiousWalk,
        Cartwheel,
        ChaseTail,
        CheckMeOut,
        Climb,
        Dizzy,
        Doze,
        DuckNCover,
        Eat,
        Flip,
        Hungry,
        Idle,
        IdleHandClap,
        LayDown,
        LookAtWatch,
        PianoChopsticks,
        PianoScales,
        PianoSlam,
        Running,
        ShakeIt,
        ShimmyShake,
        SittingBeeCatch,
        SitDown,
        SittingDrawInSand,
        SittingFootJiggle,
        SittingScratchArmPit,
        SittingYawn,
        Sleep,
        Splash,
        StartledJump,
        TireSwing,
        TurnLeft,
        TurnRight,
        Twist,
        Wave,
        Yawn
    }
}
