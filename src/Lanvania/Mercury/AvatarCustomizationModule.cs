/*
 * Sets up Zenject bindings for the avatar customization scene. It installs a shared framework
 * module first and then, unless a level is still loading, binds service interfaces to single
 * instances and binds scene components to lookups by GameObject name or hierarchy path. Some
 * GameObjects, such as ManagerContainer, the nav menu canvas, the center panel and AvatarPackage,
 * are found once during install and captured by the lambdas. Others are found again each time a
 * lambda runs. String identifiers separate bindings of the same type, such as item managers and
 * pickers, and consumers ask for them by that id, as AvatarGlasses does with "Glasses".
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Lanvania.Mercury
{
    public class AvatarCustomizationModule : MonoInstaller
    {
        public override void InstallBindings()
        {
            // The framework bindings are installed before the early return, so they are present
            // even while a level is loading.
            Container.Install<ILFrameworkModule>();

            // While a level is loading, only the framework module is installed and every binding
            // below is skipped.
            if (Application.isLoadingLevel)
                return;

            // With ToSingle, every consumer of an interface shares the one instance the container
            // creates for it.
            Container.Bind<ValneRex.IInstantiator>().ToSingle<Instantiator>();
            Container.Bind<IPauseableManager>().ToSingle<TimeScalePauseManager>();

            Container.Bind<IAvatarData>().ToSingle<AvatarData>();
            Container.Bind<IAvatarCustomizer>().ToSingle<AvatarCustomizer>();

            Container.Bind<IRewardGameTimer>().ToSingle<DefaultRewardGameTimer>();

            Container.Bind<ITimerFactory>().ToSingle<TimerFactory>();
            Container.Bind<ITimer>().ToSingle<Timer>();
            Container.Bind<IColors>().ToSingle<Colors>();

            // The Find runs now, during install; if ManagerContainer is absent, the captured
            // reference is null and the three lambdas using it fail when resolved.
            var managerContainer = GameObject.Find("ManagerContainer");
            // ToMethod lambdas run when the binding is resolved, not at install, and GetComponent
            // yields null if the component is missing from the object.
            Container.Bind<ITimerTicker>().ToMethod(x => managerContainer.GetComponent<TimerTicker>());
            Container.Bind<IDuckingManager>().ToMethod(x => managerContainer.GetComponent<AvatarCustomizationAudioManager>());
            Container.Bind<IGalleryManager>().ToMethod(x => managerContainer.GetComponent<AvatarGalleryManager>());
            Container.Bind<IPurchaseManager>().ToSingle<AvatarCustomizationPurchaseManager>();

            var canvas = GameObject.Find("AvatarCustomizationNavMenu");
            // Transform.Find searches this object's children by name, or by a slash-separated
            // path, rather than the whole scene.
            var centerPanel = canvas.transform.Find("CenterPanel").gameObject;
            Container.Bind<IPauseButton>().ToMethod(x => centerPanel.transform.Find("PauseButton").GetComponent<uPauseButton>());
            // Unlike the IPauseButton binding, this searches the whole scene by name at resolve
            // time, so any active object named PauseButton can match.
            Container.Bind<INavMenuControl>("Pause").ToMethod(x => GameObject.Find("PauseButton").GetComponent<uNavMenuButton>());
            // One GameObject supplies two bindings: the ILetsGoButton component and the "LetsGo"
            // nav control.
            var letsGoButton = centerPanel.transform.Find("LetsGoButton").gameObject;
            Container.Bind<ILetsGoButton>().ToMethod(x => letsGoButton.GetComponent<uLetsGoButton>());
            Container.Bind<INavMenuControl>("LetsGo").ToMethod(x => letsGoButton.GetComponent<uNavMenuButton>());
            // The ids "Undo", "Reset" and "Random" each select a different INavMenuControl
            // binding, all resolved from children of the center panel.
            Container.Bind<INavMenuControl>("Undo").ToMethod(x => centerPanel.transform.Find("UndoButton").GetComponent<uNavMenuButton>());
            Container.Bind<INavMenuControl>("Reset").ToMethod(x => centerPanel.transform.Find("ResetButton").GetComponent<uNavMenuButton>());
            Container.Bind<INavMenuControl>("Random").ToMethod(x => centerPanel.transform.Find("RandomizeButton").GetComponent<uNavMenuButton>());
            Container.Bind<ActivatableAction>("GalleryButton").ToMethod(x => centerPanel.transform.Find("GalleryButton").GetComponent<ActivatableAction>());

            // This button object provides both the "CustomizerButton" action and the "Customizer"
            // tree node.
            var customizerButton = centerPanel.transform.Find("CustomizerButton").gameObject;
            Container.Bind<ActivatableAction>("CustomizerButton").ToMethod(x => customizerButton.GetComponent<ActivatableAction>());
            Container.Bind<IUITreeNode>("Customizer").ToMethod(x => customizerButton.GetComponent<uUITreeNode>());

            // The path walks LeftPanel and then MessageBox under the canvas.
            var messageBox = canvas.transform.Find("LeftPanel/MessageBox").gameObject;
            Container.Bind<IMessageBox>().ToMethod(x => messageBox.GetComponent<uMessageBox>());

            // The BoosterMessages component and its AudioSource come from the same object; the
            // audio source is bound under an id so that it does not take the place of other
            // AudioSource bindings.
            var boosterMessages = GameObject.Find("BoosterMessages");
            Container.Bind<BoosterMessages>().ToMethod(x => boosterMessages.GetComponent<BoosterMessages>());
            Container.Bind<AudioSource>("BoosterMessages").ToMethod(x => boosterMessages.GetComponent<AudioSource>());
            
            // This anonymous delegate has no parameter list, but it behaves like the lambdas: the
            // Find runs at resolve time.
            Container.Bind<IAdminMenu>().ToMethod(delegate
            {
                return GameObject.Find("uAdminMenu").GetComponent<uAdminMenu>();
            });
            Container.Bind<IAdminPasswordMenu>().ToMethod(delegate
            {
                return GameObject.Find("uAdminPasswordMenu").GetComponent<uAdminPasswordMenu>();
            });
            Container.Bind<IPopupMenu>().ToMethod(x => GameObject.Find("PopupMenu").GetComponent<PopupMenu>());
            Container.Bind<IUISoundSource>().ToMethod(x => GameObject.Find("uGUISoundSource").GetComponent<UISoundSource>());
            // GameObject.Find with a slash path matches the hierarchy path rather than a bare
            // name.
            Container.Bind<IGalleryButtonFactory>().ToMethod(x => GameObject.Find("AvatarGalleryPanel/ScrollView/Gallery").GetComponent<AvatarGalleryButtonFactory>());
            Container.Bind<IScreenshotCamera>().ToMethod(x => GameObject.Find("PhotoBoothCamera").GetComponent<AvatarScreenshotCamera>());

            // All six item managers live on the one Managers child, and each id picks a different
            // component type from it.
            var avatarPackage = GameObject.Find("AvatarPackage");
            var avatarManagers = avatarPackage.transform.Find("Managers").gameObject;
            Container.Bind<IItemManager>("Hair").ToMethod(x => avatarManagers.GetComponent<AvatarHairItemManager>());
            Container.Bind<IItemManager>("Pattern").ToMethod(x => avatarManagers.GetComponent<AvatarPatternItemManager>());
            Container.Bind<IItemManager>("Glasses").ToMethod(x => avatarManagers.GetComponent<AvatarGlassesItemManager>());
            Container.Bind<IItemManager>("Logo").ToMethod(x => avatarManagers.GetComponent<AvatarLogoItemManager>());
            Container.Bind<IItemManager>("Shirt").ToMethod(x => avatarManagers.GetComponent<AvatarShirtItemManager>());
            Container.Bind<IItemManager>("Pants").ToMethod(x => avatarManagers.GetComponent<AvatarPantsItemManager>());

            // The mesh and pattern pickers share the Pickers child, and the id decides which
            // picker component a consumer receives.
            var avatarPickers = avatarPackage.transform.Find("Pickers").gameObject;
            Container.Bind<AvatarCustomizationPicker>("Shirt").ToMethod(x => avatarPickers.GetComponent<AvatarShirtPicker>());
            Container.Bind<AvatarCustomizationPicker>("Pants").ToMethod(x => avatarPickers.GetComponent<AvatarPantsPicker>());
            Container.Bind<AvatarCustomizationPicker>("ShirtPattern").ToMethod(x => avatarPickers.GetComponent<AvatarShirtPatternPicker>());
            Container.Bind<AvatarCustomizationPicker>("PantsPattern").ToMethod(x => avatarPickers.GetComponent<AvatarPantsPatternPicker>());
            Container.Bind<AvatarCustomizationPicker>("Hair").ToMethod(x => avatarPickers.GetComponent<AvatarHairPicker>());
            Container.Bind<AvatarCustomizationPicker>("Glasses").ToMethod(x => avatarPickers.GetComponent<AvatarGlassesPicker>());
            Container.Bind<AvatarCustomizationPicker>("Logo").ToMethod(x => avatarPickers.GetComponent<AvatarLogoPicker>());

            var avatar = avatarPackage.transform.Find("Avatar").gameObject;
            Container.Bind<ISpinnable>().ToMethod(x => avatar.GetComponent<Spinnable>());

            // The slider pickers are found by hierarchy path each time they are resolved.
            Container.Bind<AvatarCustomizationPicker>("BodyThickness").ToMethod(x => GameObject.Find("BodySlider/Container/Slider").GetComponent<AvatarBodyThicknessPicker>());
            Container.Bind<AvatarCustomizationPicker>("PantsThickness").ToMethod(x => GameObject.Find("PantsThickness/Container/Slider").GetComponent<AvatarPantsThicknessPicker>());
            // Every color picker has the same uColorPicker type, so only the scene path tells them
            // apart; each id maps to one path.
            Container.Bind<AvatarCustomizationPicker>("SkinColor").ToMethod(x => GameObject.Find("SkinColor/Panel/uColorPicker").GetComponent<uColorPicker>());
            Container.Bind<AvatarCustomizationPicker>("HairColor").ToMethod(x => GameObject.Find("HairColor/Panel/uColorPicker").GetComponent<uColorPicker>());
            Container.Bind<AvatarCustomizationPicker>("EyeColor").ToMethod(x => GameObject.Find("EyeColor/Panel/uColorPicker").GetComponent<uColorPicker>());
            Container.Bind<AvatarCustomizationPicker>("ShirtColor").ToMethod(x => GameObject.Find("ShirtStyleAndColor/uColorPicker1").GetComponent<uColorPicker>());
            Container.Bind<AvatarCustomizationPicker>("ShirtColor2").ToMethod(x => GameObject.Find("ShirtStyleAndColor/uColorPicker2").GetComponent<uColorPicker>());
            Container.Bind<AvatarCustomizationPicker>("PantsColor").ToMethod(x => GameObject.Find("PantsStyleAndColor/uColorPicker1").GetComponent<uColorPicker>());
            Container.Bind<AvatarCustomizationPicker>("PantsColor2").ToMethod(x => GameObject.Find("PantsStyleAndColor/uColorPicker2").GetComponent<uColorPicker>());
            Container.Bind<AvatarCustomizationPicker>("ShoeColor").ToMethod(x => GameObject.Find("ShoeColor/uColorPicker").GetComponent<uColorPicker>());
            Container.Bind<AvatarCustomizationPicker>("HatColor").ToMethod(x => GameObject.Find("HatColor/uColorPicker1").GetComponent<uColorPicker>());
            Container.Bind<AvatarCustomizationPicker>("HatColor2").ToMethod(x => GameObject.Find("HatColor/uColorPicker2").GetComponent<uColorPicker>());
        }
    }
}
