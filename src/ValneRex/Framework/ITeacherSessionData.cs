/*
 * Holds a teacher token as bytes and a force-login flag, with a Reset method.
 */
namespace ValneRex.Framework
{
    public interface ITeacherSessionData
    {
        byte[] Token { get; set; }

        bool ForceLogin { get; set; }

        void Reset();
    }
}
