/*
 * Locks and hides the cursor every frame while locking is on, as it is at first; UnlockCursor
 * frees and shows it at once, and LockCursor resumes locking on the next Update.
 */
using UnityEngine;

namespace SelvoVel.MouseTutorial
{
    public class MouseTamer : MonoBehaviour
    {
        private bool _locking = true;

        public void LockCursor()
        {
            _locking = true;
        }

        public void UnlockCursor()
        {
            _locking = false;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        private void Update()
        {
            if (_locking)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
    }
}
