using SelvoVel.Framework;
using Lanvania.Framework;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;

namespace SelvoVel.UnityReviewMenu
{
    /// <summary>
    /// The activity menu a student's session offers for review: the student picks an activity of
    /// the menu, which the sequence then starts (SequencedOrchestrator keeps the choice). The
    /// sidebar's teacher tools are hidden.
    /// </summary>
    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Hide)]
    [ProductFeature(Product.LanvaniaIL)]
    public class UnityReviewMenu : SelvoVel.ActivityMenu.ActivityMenu
    {
        public UnityReviewMenu(ActivityDependencies dependencies, IProtectedKeysManager protectedKeysManager,
             IPreferences preferences, ITeacherSessionData teacherSessionData,
             ActivitySpecificDataBuilder activitySpecificDataBuilder, ICloudDetector cloudDetector,
             ICloudSiteCodeProvider cloudSiteCodeProvider, IActivityNameMap activityNameMap)
            : base(dependencies, protectedKeysManager, preferences, teacherSessionData, activitySpecificDataBuilder,
             cloudDetector, cloudSiteCodeProvider, activityNameMap) { }

        protected override void Init()
        {
            base.Init();

            // The menu's art is the activity menu's media set.
            StateManager.WaitFor(AddMediaFromAnotherMediaSet("ActivityMenu"));
        }

        protected override void HideSidebarIcons()
        {
            _sidebarBoomerangBoy.Visible = false;
            _sidebarManagerButton.Visible = false;
            _sidebarReportsButton.Visible = false;
            _sidebarSettingsButton.Visible = false;
            _sidebarMuseumButton.Visible = false;
        }
    }
}
