/*
 * Holds the equipped hat type and prefab name plus a purchased flag per hat type, with events for
 * download and hat selection and calls to clear and debug.
 */
using System;
using System.Collections.Generic;

namespace Lanvania.Mercury
{
    public interface IHatData
    {
        event EventHandler<SuccessArgs> Downloaded;
        event EventHandler<HatEquippedArgs> HatSelected;

        HatType CurrentlyEquippedHatType { get; }
        string CurrentlyEquippedHatPrefabName { get; }
        Dictionary<HatType, bool> PurchasedHats { get; }

        void UpdateHat(HatType hatType, string prefabName);

        void Clear();
        void Debug();
    }
}
