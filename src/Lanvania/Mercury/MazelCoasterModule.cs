/*
 * Zenject installer that registers the scene's services. It first installs a shared framework
 * module. Then, unless a level is loading, it binds interfaces either to singleton implementations
 * or to lambdas that fetch components from named scene objects. Some GameObject.Find calls run
 * once during installation, so those objects must exist in the scene at install time, while others
 * run inside the lambdas. Identifiers such as "Track", "Store", "LetsGo", "Play" and "PayToRide"
 * let an injectee pick among several bindings of one interface.
 */
using UnityEngine;
using Zenject;
using ValneRex;
using ValneRex.Manager;
using ValneRex.Media;
using QuaviTix.Tasks;
using SelvoVel;
using QuaviTix;

namespace Lanvania.Mercury
{
    public class MazelCoasterModule : MonoInstaller
    {
        /// <summary>
        /// Created lazily by the ICoroutine binding and then reused, so every resolution shares one
        /// manager and one host GameObject.
        /// </summary>
        private CoroutineManager _coroutineManager = null;

        public MazelCoasterModule() : base()
        {
        }

        public override void InstallBindings()
        {
            // The framework module is installed even while a level is loading; only the bindings
            // inside the check below are skipped.
            Container.Install<ILFrameworkModule>();

            if (!Application.isLoadingLevel)
            {
                Container.Bind<IInstantiator>().ToSingle<Instantiator>();

                // The first resolution creates a GameObject carrying an empty
                // MazelCoasterMonoBehavior, which hosts the coroutine manager. Later resolutions
                // return that same instance.
                Container.Bind<ICoroutine>().ToMethod((context) =>
                {
                    if (_coroutineManager == null)
                    {
                        GameObject coroutineManagerObject = new GameObject();
                        coroutineManagerObject.name = "CoRoutineManager";
                        _coroutineManager = new CoroutineManager(coroutineManagerObject.AddComponent<MazelCoasterMonoBehavior>());
                    }
                    return _coroutineManager;
                });

                Container.Bind<IColors>().ToSingle<Colors>();
                Container.Bind<ITimer>().ToSingle<Timer>();
                Container.Bind<IPauseableManager>().ToSingle<TimeScalePauseManager>();
                Container.Bind<IRewardGameTimer>().ToSingle<MazelCoasterRewardGameTimer>();

                // Found once here, during installation, and captured by the lambdas below. The
                // object must therefore exist in the scene already, and later resolutions reuse
                // this reference instead of searching again.
                GameObject managerContainer = GameObject.Find("ManagerContainer");

                Container.Bind<ICameraManager>().ToMethod((context) => { return managerContainer.GetComponent<MazelCoasterCameraManager>(); });
                Container.Bind<ITrackManager>().ToMethod((context) => { return managerContainer.GetComponent<MazelCoasterTrackManager>(); });
                Container.Bind<ISellbackManager>().ToMethod((context) => { return managerContainer.GetComponent<MazelCoasterSellbackManager>(); });
                Container.Bind<ITimerTicker>().ToMethod((context) => { return managerContainer.GetComponent<TimerTicker>(); });

                // The component is fetched once at install, and the same instance serves both
                // ICharacterManager and ISpinnable.
                var characterManager = managerContainer.GetComponent<MazelCoasterCharacterManager>();
                Container.Bind<ICharacterManager>().ToMethod((context) => { return characterManager; });
                Container.Bind<ISpinnable>().ToMethod((context) => { return characterManager; });

                // Unlike managerContainer, this search runs inside the lambda, so the store menu
                // is looked up each time the binding is resolved.
                Container.Bind<IItemManager>("Track").ToMethod((x) =>
                {
                    return GameObject.Find("MazelCoasterStoreMenu").GetComponent<MazelCoasterTrackItemManager>();
                });

                // The nav menu and its CenterPanel child are found at install, while the button
                // components under them are fetched inside the lambdas.
                GameObject navMenu = GameObject.Find("MazelCoasterNavMenu");
                GameObject centerPanel = navMenu.transform.Find("CenterPanel").gameObject;

                GameObject storeButton = centerPanel.transform.Find("StoreButton").gameObject;
                Container.Bind<IUITreeNode>("Store").ToMethod((x) =>
                {
                    return storeButton.GetComponent<uUITreeNode>();
                });

                // One GameObject supplies two bindings: its uLetsGoButton component as
                // ILetsGoButton, and its uNavMenuButton component as the "LetsGo" INavMenuControl.
                GameObject letsGoButton = centerPanel.transform.Find("LetsGoButton").gameObject;
                Container.Bind<ILetsGoButton>().ToMethod((x) =>
                {
                    return letsGoButton.GetComponent<uLetsGoButton>();
                });
                Container.Bind<INavMenuControl>("LetsGo").ToMethod((x) =>
                {
                    return letsGoButton.GetComponent<uNavMenuButton>();
                });

                Container.Bind<IPauseButton>().ToMethod((x) =>
                {
                    return centerPanel.transform.Find("PauseButton").GetComponent<uPauseButton>();
                });

                GameObject playButton = centerPanel.transform.Find("PlayButton").gameObject;
                Container.Bind<INavMenuControl>("Play").ToMethod((x) =>
                {
                    return playButton.GetComponent<NavMenuButtonWithSpriteOverride>();
                });
                // IPlayTrigger and ICameraTrigger both resolve to the same
                // MazelCoasterNavMenuController component on the nav menu.
                Container.Bind<IPlayTrigger>().ToMethod((context) => { return navMenu.GetComponent<MazelCoasterNavMenuController>(); });
                Container.Bind<ICameraTrigger>().ToMethod((context) => { return navMenu.GetComponent<MazelCoasterNavMenuController>(); });

                GameObject messageBox = navMenu.transform.Find("LeftPanel/MessageBox").gameObject;
                Container.Bind<IMessageBox>().ToMethod((x) =>
                {
                    return messageBox.GetComponent<uMessageBox>();
                });

                // One component instance is bound both as BoosterMessages and as its own type, so
                // injectees of either type get the same object. The AudioSource on the same
                // GameObject is bound under "BoosterMessages".
                GameObject boosterMessages = GameObject.Find("BoosterMessages");
                MazelCoasterBoosterMessages boosterMessagesScript = boosterMessages.GetComponent<MazelCoasterBoosterMessages>();
                Container.Bind<BoosterMessages>().ToMethod((context) => { return boosterMessagesScript; });
                Container.Bind<MazelCoasterBoosterMessages>().ToMethod((context) => { return boosterMessagesScript; });
                Container.Bind<AudioSource>("BoosterMessages").ToMethod((context) => { return boosterMessages.GetComponent<AudioSource>(); });
                Container.Bind<ActivatableAction>("Customizer").ToMethod((x) =>
                {
                    return centerPanel.transform.Find("CustomizeButton").GetComponent<ActivatableAction>();
                });

                Container.Bind<IAdminMenu>().ToMethod((context) => { return GameObject.Find("uAdminMenu").GetComponent<uAdminMenu>(); });
                Container.Bind<IAdminPasswordMenu>().ToMethod((context) => { return GameObject.Find("uAdminPasswordMenu").GetComponent<uAdminPasswordMenu>(); });
                Container.Bind<IUISoundSource>().ToMethod((context) => { return GameObject.Find("uGUISoundSource").GetComponent<UISoundSource>(); });
                Container.Bind<IUITreeNode>("AdminPasswordMenu").ToMethod((x) =>
                {
                    return GameObject.Find("uAdminPasswordMenu").GetComponent<uUITreeNode>();
                });
                Container.Bind<IClickThroughDetector>().ToMethod((context) => { return GameObject.Find("ClickThroughDetector").GetComponent<ClickThroughDetector>(); });
                // The "PayToRide" identifier selects the generic confirm menu, while an unnamed
                // IConfirmMenu resolves to the sell-back confirm menu.
                Container.Bind<IConfirmMenu>("PayToRide").ToMethod((context) => { return GameObject.Find("uConfirmMenu").GetComponent<uConfirmMenu>(); });
                Container.Bind<IConfirmMenu>().ToMethod((context) => { return GameObject.Find("uSellBackConfirmMenu").GetComponent<MazelCoasterSellbackConfirmMenu>(); });

                Container.Bind<IDuckingManager>().ToMethod((context) => { return managerContainer.GetComponent<MazelCoasterAudioManager>(); });

                Container.Bind<ITimerFactory>().ToSingle<TimerFactory>();
            }
        }

        /// <summary>
        /// Resolves the GlobalMediaContainer from the container and returns the task produced by
        /// its media download and stub preparation.
        /// </summary>
        private Task<IMediaSet> SetupGlobalMedia()
        {
            GlobalMediaContainer mediaContainer = Container.Resolve<GlobalMediaContainer>();
            return mediaContainer.DownloadGlobalMediaAndPrepareStubs();
        }
    }
}
