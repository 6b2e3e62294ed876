/*
 * Three button positions: Left at 0, then Center and Right.
 */
namespace SelvoVel.MyKindOfArt
{
    public enum ButtonLocation
    {
        Left = 0,
        Center,
        Right
    }
}
