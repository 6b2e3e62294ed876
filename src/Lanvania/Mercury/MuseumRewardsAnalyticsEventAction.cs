/*
 * Names analytics actions for the museum menu, stores, customizers, item handling, let's-go and
 * banana launches; values run 0 to 29 in declaration order, so reordering or inserting members
 * changes the number behind later names.
 */
namespace Lanvania.Mercury
{
    public enum MuseumRewardsAnalyticsEventAction
    {
        MuseumMenuTimer,
        MuseumMenuUnlockedExhibits,
        MuseumMenuButtonPressed,
        MuseumButtonPressed,
        StoreButtonPressed,
        MonkeyCustomizerButtonPressed,
        MazelCustomizerButtonPressed,
        AvatarCustomizerButtonPressed,
        ColorPickerSelection,
        SkinColorSelected,
        FurColorSelected,
        HairColorSelected,
        ShirtColorSelected,
        PantsColorSelected,
        ShoesColorSlected,
        EyeColorSelected,
        ShirtTypeSelected,
        PantsTypeSelected,
        BodyThicknessSelected,
        PantsThicknessSelected,
        HairSelected,
        HatPurchased,
        HatEquipped,
        GlassesSelected,
        ItemPurchased,
        ItemSold,
        ItemMoved,
        LetsGoButtonPressed,
        LetsGoForced,
        BananaLaunched
    }
}
