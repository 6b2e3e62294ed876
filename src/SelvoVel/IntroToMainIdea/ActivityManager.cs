namespace SelvoVel.IntroToMainIdea
{
    /// <summary>
    /// How an activity goes on to the next one of a curriculum (data set 6 goes on from its
    /// "mostly about" press, state 602): the curriculum takes the selection, and OpenNext ends the
    /// activity as the other activities end, so the orchestrator starts the one that comes next.
    /// </summary>
    public class ActivityManager
    {
        public ActivityManager(Curriculum curriculum)
        {
            Curriculum = curriculum;
        }

        public Curriculum Curriculum { get; private set; }

        public void OpenNext(Activity activity)
        {
            activity.LetsGo();
        }
    }
}
