using System;

namespace ValneRex.Enum
{
    /// <summary>
    /// Placeholder colors for %Booster Bits.
    /// </summary>
    public enum BoosterBitColor
    {
        /// <summary>
        /// Denotes a red %Booster Bit.
        /// </summary>
        Red, 
        /// <summary>
        /// Denotes a yellow %Booster Bit.
        /// </summary>
        Yellow, 
        /// <summary>
        /// Denotes a green %Booster Bit.
        /// </summary>
        Green, 
        /// <summary>
        /// Denotes a purple %Booster Bit.
        /// </summary>
        Purple, 
        /// <summary>
        /// Denotes a blue %Booster Bit.
        /// </summary>
        Blue,
        /// <summary>
        /// Denotes an orange %Booster Bit.
        /// </summary>
        Orange, 
        /// <summary>
        /// Denotes a Silver %Booster Bit.
        /// </summary>
        Silver,
        Gold,
        White,
        Bronze,
        Gray,
        Hint,
        None,
        Grey,
        PerfectScore,
        Action,
        Amber,
        Black,
        CLEAR,
        Diplomat,
        GreenScreen,
        Listen,
        MotorMistake,
        NoGet,
        NoMistake,
        One,
        OrangeScreen,
        Pink,
        Read,
        Shopping,
        Two,
        Violet,
        Vocab,
        Words,
        YELLOW_2,
        RED = Red,
        YELLOW = Yellow,
        GREEN = Green,
        BLUE = Blue,
        NONE = None
    }
}
