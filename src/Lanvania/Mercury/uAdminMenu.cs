using UnityEngine;
using Zenject;

namespace Lanvania.Mercury
{
    /// <summary>
    /// The admin menu's actions on the student's reward data: save it, write it to the log, or
    /// clear it.
    /// </summary>
    public class uAdminMenu : MonoBehaviour, IAdminMenu
    {
        [Inject]
        private IStudentData _studentData = null;

        public virtual void SaveStudentData()
        {
            _studentData.SaveChanges();
        }

        public virtual void DebugStudentData()
        {
            _studentData.Debug();
        }

        public virtual void ResetStudentData()
        {
            _studentData.Clear();
        }
    }
}
