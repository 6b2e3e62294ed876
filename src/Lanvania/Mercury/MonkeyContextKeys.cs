/*
 * Lists monkey context keys whose names all end in a type suffix, such as _Bool, _Float, _Vector3
 * or _IClimbable, showing what kind of value each key is named for.
 */
namespace Lanvania.Mercury
{
    public enum MonkeyContextKeys
    {
        Bananas_ListGameObject,
        ChosenBanana_GameObject,
        ChosenHut_GameObject,
        CustomizationOccured_Bool,
        Huts_ListGameObjects,
        Instruments_ListGameObjects,
        InstrumentJustPurchased_Bool,
        IsBeingCustomized_Bool,
        NoItemBeingPlaced_Bool,
        ObjectToFollow_GameObject,
        PositionToFace_Vector3,
        RunToLocation_Vector3,
        RunToOffset_Float,
        SittingDown_Bool,
        TimeToLeave_Bool,
        TimeWarning_Bool,
        TreeToClimb_IClimbable
    }
}
