/*
 * Three balloon colors, Red at 0, then Blue and Purple.
 */
namespace SelvoVel.MatchItUp
{
    public enum BalloonColor
    {
        Red = 0,
        Blue,
        Purple,
    }
}
