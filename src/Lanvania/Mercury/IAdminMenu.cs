/*
 * Admin actions on student data: save it, debug it or reset it.
 */
namespace Lanvania.Mercury
{
	public interface IAdminMenu
	{
        void SaveStudentData();
        void DebugStudentData();
        void ResetStudentData();
	}
}
