/*
 * A one-shot flag: the first IsFirstRequest after construction or Reset returns true, and later
 * calls return false, all under a lock on the instance.
 */
namespace SelvoVel
{
    public class VolatileFlag
    {
        private bool _flag;

        public bool IsFirstRequest()
        {
            lock (this)
            {
                if (!_flag)
                {
                    _flag = true;
                    return true;
                }
                return false;
            }
        }

        public void Reset()
        {
            lock (this)
            {
                _flag = false;
            }
        }
    }
}
