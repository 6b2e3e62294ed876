// Part of the stand-in for the program's servers: a logged-in student's session, and how far through its activities it is.
namespace Servers
{
    public class StudentSession
    {
        public StudentSession(RosterStudent student)
        {
            Student = student;
        }

        public RosterStudent Student { get; private set; }

        /// <summary>
        /// The place in the sequence of the activity to hand out next.
        /// </summary>
        public int Next { get; set; }

        public bool Ended { get; set; }
    }
}
