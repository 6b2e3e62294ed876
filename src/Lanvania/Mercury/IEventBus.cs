/*
 * Holds the game's shared notification delegates, grouped by store, avatar customizer, placeable
 * items, cannon and nav bar, so the code raising a notification and the code handling it meet
 * through one object.
 */
using System;

namespace Lanvania.Mercury
{
    public interface IEventBus
    {

        #region Store
        /// <summary>
        /// These are get/set delegate properties, not events: += works through the getter and
        /// setter, but a plain = replaces every existing handler, and a property may be null when
        /// nothing has subscribed, so it should be invoked with a null check.
        /// </summary>
        EventHandler<PlacementIndicatorClickedArgs> OnPlacementIndicatorClicked { get; set; }
        EventHandler<IDEventArgs> OnPlaceableItemPurchased { get; set; }
        EventHandler<PlaceableItemSoldArgs> OnPlaceableItemSold { get; set; }
        EventHandler<HatPurchasedArgs> OnHatPurchased { get; set; }
        #endregion

        #region Avatar Customizer
        EventHandler<HatEquippedArgs> OnHatEquipped { get; set; }
        EventHandler<MonkeyTextureSelectedArgs> OnMonkeySkinColorSelected { get; set; }
        EventHandler<MonkeyColorSelectedArgs> OnMonkeyFurColorSelected { get; set; }
        EventHandler<MonkeyTextureSelectedArgs> OnSetMonkeyTextureRequested { get; set; }
        EventHandler<MonkeyColorSelectedArgs> OnSetMonkeyColorRequested { get; set; }
        #endregion

        #region Placeable Items
        EventHandler<PlaceableTypeVacancyArgs> OnPlaceableTypeMaxed { get; set; }
        EventHandler<PlaceableTypeVacancyArgs> OnPlaceableTypeVacancy { get; set; }
        EventHandler<PlaceableItemArgs> OnItemBeingPlaced { get; set; }
        EventHandler<PlaceableItemArgs> OnItemPlaced { get; set; }
        /// <summary>
        /// Non-generic EventHandler entries pass handlers a plain EventArgs with no custom data.
        /// </summary>
        EventHandler OnAllItemsPlaced { get; set; }
        #endregion

        EventHandler OnMonkeySwingStarted { get; set; }
        EventHandler OnMonkeySwingEnded { get; set; }
        EventHandler<VolcanoAboutToEruptArgs> OnVolcanoAboutToErupt { get; set; }
        EventHandler<AdminPasswordMenuSubmitArgs> OnAdminPasswordMenuSubmit { get; set; }
        EventHandler OnMonkeySelectionComplete { get; set; }

        #region Mazel Cannon
        EventHandler OnHungerMeterFull { get; set; }
        EventHandler OnBananasLoaded { get; set; }
        EventHandler<BananaFiredEventArgs> OnBananaFired { get; set; }
        EventHandler OnItemSellRequested { get; set; }
        #endregion

        #region NavBar
        /// <summary>
        /// The nav bar entries are bare Actions, so handlers get no sender or arguments, unlike the
        /// EventHandler entries above.
        /// </summary>
        Action OnPlayAudioButtonPressed { get; set; }
        Action OnContinueButtonPressed { get; set; }
        Action OnExitButtonPressed { get; set; }
        #endregion

    }
}
