/*
 * Three scenes with explicit values: Coconut 0, Waterfall 1, Volcano 2.
 */
namespace SelvoVel.MyWordBookReview
{
    public enum Scene
    {
        Coconut = 0,
        Waterfall = 1,
        Volcano = 2
    }
}
