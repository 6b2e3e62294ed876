using ValneRex.Framework;

namespace Lanvania.Framework.ServerCommunication
{
    /// <summary>
    /// The signed-in teacher's session: the login token and whether the next start must show the
    /// login again. Reset forgets both.
    /// </summary>
    public class TeacherSessionData : ITeacherSessionData
    {
        public byte[] Token { get; set; }

        public bool ForceLogin { get; set; }

        public void Reset()
        {
            Token = null;
            ForceLogin = false;
        }
    }
}
