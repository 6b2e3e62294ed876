/*
 * Names two page sizes: Small takes the value 0 and Large takes 1.
 */
namespace SelvoVel.Passage
{
    public enum PageSize
    {
        Small,
        Large
    }
}
