/*
 * Defines the EventArgs payloads passed with game events. Each class is a plain holder whose
 * constructor copies its arguments into public fields, which handlers may read or overwrite. The
 * placeable item and hat purchase payloads both derive from ItemPurchasedArgs, so a handler typed
 * for that base can read the prefab name and price of either.
 */
using System;
using UnityEngine;

namespace Lanvania.Mercury
{
    public class BananaFiredEventArgs : EventArgs
    {
        public GameObject Banana;

        public BananaFiredEventArgs(GameObject banana)
        {
            Banana = banana;
        }
    }

    /// <summary>
    /// The enum value travels as a string, so handlers compare or parse text rather than an enum
    /// type.
    /// </summary>
    public class EnumEventArgs : EventArgs
    {
        public string EnumStringValue;

        public EnumEventArgs(string enumValue)
        {
            EnumStringValue = enumValue;
        }
    }

    /// <summary>
    /// Pairs a nav menu button with the state it should change to; the revert args below carry only
    /// the button.
    /// </summary>
    public class NavMenuStateButtonChangeRequestedArgs : EventArgs
    {
        public NavMenuButtons Button;
        public ButtonState ButtonState;

        public NavMenuStateButtonChangeRequestedArgs(NavMenuButtons button, ButtonState buttonState)
        {
            Button = button;
            ButtonState = buttonState;
        }
    }

    public class NavMenuStateButtonRevertRequestedArgs : EventArgs
    {
        public NavMenuButtons Button;

        public NavMenuStateButtonRevertRequestedArgs(NavMenuButtons button)
        {
            Button = button;
        }
    }

    /// <summary>
    /// Pattern is a Texture2D reference, so handlers see the same texture object the sender holds.
    /// </summary>
    public class MonkeyTextureSelectedArgs : EventArgs
    {
        public Texture2D Pattern;

        public MonkeyTextureSelectedArgs(Texture2D pattern)
        {
            Pattern = pattern;
        }
    }

    public class MonkeyColorSelectedArgs : EventArgs
    {
        public Color Color;

        public MonkeyColorSelectedArgs(Color color)
        {
            Color = color;
        }
    }

    public class StudentDataUpdateArgs : EventArgs
    {
        public int BoosterBits;
        public int Level;
        public int XP;

        public StudentDataUpdateArgs(int boosterBits, int level, int xp)
        {
            BoosterBits = boosterBits;
            Level = level;
            XP = xp;
        }
    }

    public class AdminPasswordMenuSubmitArgs : EventArgs
    {
        public string Password;

        public AdminPasswordMenuSubmitArgs(string password)
        {
            Password = password;
        }
    }

    /// <summary>
    /// PlaceableType is qualified with JungleHabitat because this file sits in the parent
    /// namespace.
    /// </summary>
    public class PlaceableTypeVacancyArgs : EventArgs
    {
        public JungleHabitat.PlaceableType PlaceableType;

        public PlaceableTypeVacancyArgs(JungleHabitat.PlaceableType placeableType)
        {
            PlaceableType = placeableType;
        }
    }

    public class PlaceableItemArgs : EventArgs
    {
        public JungleHabitat.HabitatPlaceableItem Item;

        public PlaceableItemArgs(JungleHabitat.HabitatPlaceableItem item)
        {
            Item = item;
        }
    }

    /// <summary>
    /// Base for the purchase payloads; derived constructors forward the prefab name and price to
    /// it.
    /// </summary>
    public class ItemPurchasedArgs : EventArgs
    {
        public string PrefabName;
        public int Price;

        public ItemPurchasedArgs(string prefabName, int price)
        {
            PrefabName = prefabName;
            Price = price;
        }
    }

    public class PlaceableItemPurchasedArgs : ItemPurchasedArgs
    {
        public JungleHabitat.PlaceableType PlaceableType;

        public PlaceableItemPurchasedArgs(string prefabName, int price, JungleHabitat.PlaceableType placeableType) : base(prefabName, price)
        {
            PlaceableType = placeableType;
        }
    }

    /// <summary>
    /// Carries the sellback amount chosen by the sender alongside the sold item.
    /// </summary>
    public class PlaceableItemSoldArgs : EventArgs
    {
        public JungleHabitat.HabitatPlaceableItem Item;
        public int SellbackValue;

        public PlaceableItemSoldArgs(JungleHabitat.HabitatPlaceableItem item, int sellbackValue)
        {
            Item = item;
            SellbackValue = sellbackValue;
        }
    }

    public class HatPurchasedArgs : ItemPurchasedArgs
    {
        public HatType HatType;

        public HatPurchasedArgs(string prefabName, int price, HatType hatType) : base (prefabName, price)
        {
            HatType = hatType;
        }
    }

    /// <summary>
    /// Argument order is hat type then prefab name, the reverse of HatPurchasedArgs, where the
    /// prefab name comes first.
    /// </summary>
    public class HatEquippedArgs : EventArgs
    {
        public HatType HatType;
        public string PrefabName;

        public HatEquippedArgs(HatType hatType, string prefabName)
        {
            HatType = hatType;
            PrefabName = prefabName;
        }
    }
}
