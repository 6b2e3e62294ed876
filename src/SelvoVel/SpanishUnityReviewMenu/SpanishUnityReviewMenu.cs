/*
 * A review-menu variant of the Spanish activity menu that also loads the Spanish menu's media. It
 * hides every sidebar control it names and marks the session as coming from the review menu.
 */
using SelvoVel.Framework;
using Lanvania.Framework;
using ValneRex;
using ValneRex.Attributes;
using ValneRex.Enum;
using ValneRex.Framework;
using ValneRex.Manager;
using ValneRex.Primitives;

namespace SelvoVel.SpanishUnityReviewMenu
{
    [ActivityVisibility(ReleaseLevel.Release, ReleaseVisibility.Hide)]
    [ProductFeature(Product.Espanol)]
    public class SpanishUnityReviewMenu : SelvoVel.SpanishActivityMenu.SpanishActivityMenu
    {
        /// <summary>
        /// Taken from the dependencies so HideSidebarIcons can set the review-menu flag.
        /// </summary>
        private readonly ISessionData _sessionData;

        public SpanishUnityReviewMenu(ActivityDependencies dependencies, IProtectedKeysManager protectedKeysManager,
             IPreferences preferences, ITeacherSessionData teacherSessionData,
             ActivitySpecificDataBuilder activitySpecificDataBuilder, ICloudDetector cloudDetector,
             ICloudSiteCodeProvider cloudSiteCodeProvider, IActivityNameMap activityNameMap)
            : base(dependencies, protectedKeysManager, preferences, teacherSessionData, activitySpecificDataBuilder,
             cloudDetector, cloudSiteCodeProvider, activityNameMap)
        {
            _sessionData = dependencies.SessionData;
        }

        protected override void Init()
        {
            // The base Init installs the Spanish data provider and waits for the "ActivityMenu"
            // media; this menu then adds the "SpanishActivityMenu" set.
            base.Init();

            StateManager.WaitFor(AddMediaFromAnotherMediaSet("SpanishActivityMenu"));
        }

        /// <summary>
        /// Does not call the base version: it hides its own set of sidebar controls and records on
        /// the session that this menu was the source.
        /// </summary>
        protected override void HideSidebarIcons()
        {
            _sidebarBoomerangBoy.Visible = false;
            _sidebarManagerButton.Visible = false;
            _sidebarReportsButton.Visible = false;
            _sidebarSettingsButton.Visible = false;
            _sidebarMuseumButton.Visible = false;
            _sessionData.FromReviewMenu = true;
        }
    }
}
