/*
 * Lists sixteen animation choices; Bored is 0 and each later member takes the next integer.
 */
namespace SelvoVel.AffixAction
{
    public enum AffixAnimation
    {
        Bored = 0,
        Punch,
        CraneKick,
        SideKick,
        Egyptian,
        TigerBlock,
        ArmWave,
        BackFlip,
        ChickenDance,
        Windmill,
        Disco,
        BackKick,
        Moonwalk,
        Kick,
        HeelClick,
        Bow,
    }
}
