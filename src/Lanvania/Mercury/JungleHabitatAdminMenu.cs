/*
 * Extends the admin menu so that its debug and reset student data actions first run the base
 * behavior and then raise DebugStudentDataPressed or ResetStudentDataPressed through RaiseAction.
 */
using System;
using QuaviTix.Extensions;

namespace Lanvania.Mercury
{
    public class JungleHabitatAdminMenu : uAdminMenu
    {
        public event Action DebugStudentDataPressed;
        public event Action ResetStudentDataPressed;

        public override void DebugStudentData()
        {
            base.DebugStudentData();

            DebugStudentDataPressed.RaiseAction();
        }

        public override void ResetStudentData()
        {
            base.ResetStudentData();

            ResetStudentDataPressed.RaiseAction();
        }
    }

}
