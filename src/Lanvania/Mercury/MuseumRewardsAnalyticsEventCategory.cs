/*
 * Names analytics categories covering the museum menu, stores, customizers, nav bars and
 * Bananapult.
 */
namespace Lanvania.Mercury
{
    public enum MuseumRewardsAnalyticsEventCategory
    {
        MuseumMenu,
        JungleHabitatStore,
        MazelCoasterStore,
        MonkeyCustomizer,
        MazelCustomizer,
        AvatarCustomizer,
        JungleHabitatNavBar,
        MazelCoasterNavBar,
        AvatarCustomizerNavBar,
        Bananapult
    }
}
