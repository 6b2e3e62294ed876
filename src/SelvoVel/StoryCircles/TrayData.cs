/*
 * Ten members in two parallel sets of five: those ending in 1 are 0 to 4, and those ending in 2
 * are 5 to 9.
 */
namespace SelvoVel.StoryCircles
{
    public enum TrayData
    {
        Title1,
        Setting1,
        Character1,
        Problem1,
        Solution1,
        Title2,
        Setting2,
        Character2,
        Problem2,
        Solution2
    }
}
