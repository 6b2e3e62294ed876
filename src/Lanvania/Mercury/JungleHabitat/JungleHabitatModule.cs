/*
 * Registers the jungle habitat scene's services with the Zenject container. It installs the shared
 * framework installer first, then, only when no level is loading, adds interface-to-class bindings
 * plus bindings that hand out components found in the scene. Scene objects are looked up in two
 * ways: some at install time and captured in locals, so a missing one throws here, and some inside
 * ToMethod lambdas, so the lookup runs when the binding is resolved. Several UI pieces are reached
 * through string ids such as "Sellback" or "Store", which must match the ids in consumers' Inject
 * attributes.
 */
using ValneRex;
using UnityEngine;
using Zenject;

namespace Lanvania.Mercury.JungleHabitat
{
    public class JungleHabitatModule : MonoInstaller
    {
        public override void InstallBindings()
        {
            Debug.Log("JungleHabitatModule start InstallBindings");

            // Runs the framework installer's bindings first, so the Rebind below can replace an
            // IInstantiator binding made there.
            Container.Install<ILFrameworkModule>();

            // While Unity reports a level load in progress, every binding below is skipped and
            // only the framework installer's bindings remain.
            if (Application.isLoadingLevel == false)
            {
                // Rebind drops any existing IInstantiator binding before adding this one, where a
                // plain Bind would leave two candidates for the same contract.
                Container
                    .Rebind<IInstantiator>()
                    .ToSingle<Instantiator>();


                // GameObject.Find runs on every resolve and only sees active objects named exactly
                // "EventBus"; if none is found, GetComponent on null throws at resolve time.
                Container
                    .Bind<IEventBus>()
                    .ToMethod(x => GameObject.Find("EventBus").GetComponent<EventBus>());

                Container
                    .Bind<IUIRootFactory>()
                    .ToSingle<UIRootFactory>();

                Container
                    .Bind<IMessageBox>()
                    .ToMethod(x => GameObject.Find("MessageBox").GetComponent<uMessageBox>());

                // Found once at install time and shared by the two bindings below, so both resolve
                // components of the same GameObject.
                GameObject boosterMessages = GameObject.Find("BoosterMessages");

                Container
                     .Bind<BoosterMessages>()
                     .ToMethod(x => boosterMessages.GetComponent<BoosterMessages>());

                // The "BoosterMessages" id keeps this AudioSource apart from any unnamed
                // AudioSource binding, and injection sites must ask for that id.
                Container
                    .Bind<AudioSource>("BoosterMessages")
                    .ToMethod(x => boosterMessages.GetComponent<AudioSource>());                

                Container
                    .Bind<Utility.Utilities>()
                    .ToSingle<Utility.Utilities>();

                // Looked up eagerly: the Camera component is fetched now, and the lambda returns
                // that same instance on every resolve.
                Camera camera = GameObject.Find("JungleHabitatCamera").GetComponent<Camera>();

                Container
                    .Bind<Camera>()
                    .ToMethod(x => camera);


                // ToSingle bindings like this one create one instance on first resolve and reuse
                // it for later resolves of the contract.
                Container
                    .Bind<IStorePrefabFactory>()
                    .ToSingle<StorePrefabFactory>();

                Container
                    .Bind<ITimerFactory>()
                    .ToSingle<TimerFactory>();

                Container
                    .Bind<IAudioSourceFactory>()
                    .ToSingle<AudioSourceFactory>();

                Container
                    .Bind<IAudioSourceManager>()
                    .ToSingle<AudioSourceManager>();

                Container
                    .Bind<IUISoundSource>()
                    .ToMethod(x => GameObject.Find("uGUISoundSource").GetComponent<UISoundSource>());

                Container
                    .Bind<IPauseableManager>()
                    .ToSingle<TimeScalePauseManager>();

                Container
                    .Bind<IDuckingManager>()
                    .ToSingle<DefaultDuckingManager>();

                Container
                    .Bind<IMonoBehaviourHookFactory>()
                    .ToSingle<MonoBehaviourHookFactory>();





                Container
                    .Bind<IClimbableTreeManager>()
                    .ToSingle<ClimbableTreeManager>();

                Container
                    .Bind<ILaunchableBananaFactory>()
                    .ToSingle<LaunchableBananaFactory>();


                Container
                    .Bind<Lanvania.Unity3D.SimplyAStar.IValidPositionProvider>()
                    .ToMethod(x => GameObject.Find("WaypointPathfinder").GetComponent<Lanvania.Unity3D.SimplyAStar.WaypointPathfinder>());

                // FindObjectOfType returns the first active BatchingBuddy it finds, or null if
                // there is none, and the search repeats on each resolve.
                Container
                    .Bind<BatchingBuddy>()
                    .ToMethod(x => FindObjectOfType<BatchingBuddy>());

                Container
                    .Bind<IAssetLoader>()
                    .ToMethod(context => GameObject.Find("AssetLoader").GetComponent<JungleHabitatAssetLoader>());

                Container
                    .Bind<IUIFactory>()
                    .ToSingle<JungleHabitatUIFactory>();

                Container
                    .Bind<IMonkeyAIFactory>()
                    .ToSingle<MonkeyJungleHabitatAIFactory>();

                Container
                    .Bind<IMonkeyFactory>()
                    .ToSingle<MonkeyFactory>();

                Container
                    .Bind<IMonkeyData>()
                    .ToSingle<MonkeyData>();

                Container
                    .Bind<IHatData>()
                    .ToSingle<HatData>();

                // Unlike the ToSingle bindings around it, ToTransient makes a new
                // JungleHabitatCameraFactory for every resolve.
                Container
                    .Bind<ICameraFactory>()
                    .ToTransient<JungleHabitatCameraFactory>();

                Container
                    .Bind<ILightingFactory>()
                    .ToSingle<JungleHabitatLightingFactory>();

                Container
                    .Bind<ITutorialStateData>()
                    .ToSingle<TutorialStateData>();

                // GameObject.Find matches the "uGUI/Canvas" hierarchy path only while those
                // objects are active. The Transform.Find calls below also reach inactive children,
                // so the menus may be hidden at this point as long as the canvas is not.
                GameObject uGUI = GameObject.Find("uGUI/Canvas");

                GameObject jungleHabitatNavMenu = uGUI.transform.Find("JungleHabitatNavMenu").gameObject;

                GameObject uSellBackConfirmMenu = uGUI.transform.Find("uSellBackConfirmMenu").gameObject;

                GameObject JungleHabitatStoreMenu = uGUI.transform.Find("uStoreMenu").gameObject;

                GameObject adminMenu = uGUI.transform.Find("uAdminMenu").gameObject;

                GameObject adminPasswordMenu = uGUI.transform.Find("uAdminPasswordMenu").gameObject;


                // Sellback Confirm     
                Container
                    .Bind<IConfirmMenu>("Sellback")
                    .ToMethod(x => uSellBackConfirmMenu.GetComponent<JungleHabitatSellbackConfirmMenu>());

                Container
                    .Bind<IAdminMenu>()
                    .ToMethod(x => adminMenu.GetComponent<uAdminMenu>());

                Container
                    .Bind<IAdminPasswordMenu>()
                    .ToMethod(x => adminPasswordMenu.GetComponent<uAdminPasswordMenu>());

                // This path is relative to the nav menu; a missing child makes Find return null,
                // and .gameObject then throws during install.
                GameObject letsGoButton = jungleHabitatNavMenu.transform.Find("CenterPanel/LetsGoButton").gameObject;

                Container
                    .Bind<ILetsGoButton>()
                    .ToMethod(x => letsGoButton.GetComponent<uLetsGoButton>());

                // Same button object as ILetsGoButton, exposed through a second component under
                // the "LetsGo" id.
                Container
                    .Bind<INavMenuControl>("LetsGo")
                    .ToMethod(x => letsGoButton.GetComponent<uNavMenuButton>());


                GameObject pauseButton = jungleHabitatNavMenu.transform.Find("CenterPanel/PauseButton").gameObject;

                Container
                    .Bind<IPauseButton>()
                    .ToMethod(x => pauseButton.GetComponent<uPauseButton>());


                GameObject storeButton = jungleHabitatNavMenu.transform.Find("CenterPanel/StoreButton").gameObject;

                Container
                    .Bind<IUITreeNode>("Store")
                    .ToMethod(x => storeButton.GetComponent<uUITreeNode>());


                // Holds tutorial arrows that are not children of a nav button; the BananaPlacement
                // and Bananapult arrows are looked up under it below.
                GameObject tutorialArrows = uGUI.transform.Find("TutorialArrows").gameObject;

                GameObject storeButtonTutorialArrow = storeButton.transform.Find("TutorialArrow").gameObject;

                Container
                    .Bind<ITutorialArrow>("Store")
                    .ToMethod(x => storeButtonTutorialArrow.GetComponent<uTutorialArrow>());

                // The "Store", "Customizer" and "Sellback" ActivatableAction ids each resolve to
                // the component on their own nav button, and JungleHabitatNavMenuStoreButton
                // injects the "Sellback" one.
                Container
                    .Bind<ActivatableAction>("Store")
                    .ToMethod(x => storeButton.GetComponent<ActivatableAction>());


                GameObject customizerButton = jungleHabitatNavMenu.transform.Find("CenterPanel/CustomizeButton").gameObject;
                GameObject customizerButtonTutorialArrow = customizerButton.transform.Find("TutorialArrow").gameObject;

                Container
                    .Bind<ITutorialArrow>("Customizer")
                    .ToMethod(x => customizerButtonTutorialArrow.GetComponent<uTutorialArrow>());

                Container
                    .Bind<ActivatableAction>("Customizer")
                    .ToMethod(x => customizerButton.GetComponent<ActivatableAction>());


                GameObject sellBackButton = jungleHabitatNavMenu.transform.Find("CenterPanel/SellButton").gameObject;

                Container
                    .Bind<ActivatableAction>("Sellback")
                    .ToMethod(x => sellBackButton.GetComponent<ActivatableAction>());
                                      

                // The banana button arrow is a child of uStoreMenu itself, not of the
                // TutorialArrows container.
                GameObject bananaButtonTutorialArrow = JungleHabitatStoreMenu.transform.Find("TutorialArrow").gameObject;

                Container
                    .Bind<ITutorialArrow>("BananaButton")
                    .ToMethod(x => bananaButtonTutorialArrow.GetComponent<uTutorialArrow>());

                GameObject bananaPlacementTutorialArrow = tutorialArrows.transform.Find("BananaPlacementTutorialArrow").gameObject;

                Container
                    .Bind<ITutorialArrow>("BananaPlacement")
                    .ToMethod(x => bananaPlacementTutorialArrow.GetComponent<uTutorialArrow>());

                GameObject bananapultTutorialArrow = tutorialArrows.transform.Find("BananapultTutorialArrow").gameObject;

                Container
                    .Bind<ITutorialArrow>("Bananapult")
                    .ToMethod(x => bananapultTutorialArrow.GetComponent<uTutorialArrow>());


                Container
                    .Bind<IInstructionFactory>()
                    .ToSingle<InstructionFactory>();

                Container
                    .Bind<IRewardGameTimer>()
                    .ToSingle<JungleHabitRewardGameTimer>();

                Container
                    .Bind<IColors>()
                    .ToSingle<Colors>();


                // Taken from the store menu found through the canvas path, so uStoreMenu may still
                // be inactive when this is first resolved.
                Container
                    .Bind<IItemManager>("Store")
                    .ToMethod(x => JungleHabitatStoreMenu.GetComponent<ItemManager>());

                Container
                    .Bind<ISellbackManager>()
                    .ToSingle<JungleHabitatSellbackManager>();

                Container
                    .Bind<IPlaceableItemFactory>()
                    .ToSingle<JungleHabitatPlaceableItemFactory>();

                Container
                    .Bind<ISaticObjectPlacementIndicatorFactory>()
                    .ToSingle<SaticObjectPlacementIndicatorFactory>();

                Container
                    .Bind<IPlaceableItemsManager>()
                    .ToSingle<PlaceableItemsManager>();

                Container
                    .Bind<ISandSculptureFactory>()
                    .ToSingle<SandSculptureFactory>();

                Container
                    .Bind<IInstruction>()
                    .ToSingle<JungleHabitatInstruction>();

                Container
                    .Bind<ISceneManager>()
                    .ToSingle<SceneManager>();

                // A second binding of SceneManager, this time as IInitializable, so Zenject's
                // initializable handling calls its Initialize after installation.
                Container.Bind<IInitializable>().ToSingle<SceneManager>();

                Debug.Log("JungleHabitatModule installed bindings");
            }
        }
    }
}
