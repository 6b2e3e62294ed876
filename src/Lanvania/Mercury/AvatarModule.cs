/*
 * Builds the avatar's dependency bindings from objects found in the scene at install time. It
 * binds the instantiator and avatar data, then finds the avatar package object. Six item-manager
 * bindings, each with its own identifier, are served by components on the package's Managers
 * child. All nineteen customization-picker identifiers resolve to one shared NoopPicker from the
 * Pickers child. The package must exist in the scene before this installer runs, and it must have
 * Managers and Pickers children.
 */
using Zenject;
using UnityEngine;
using Lanvania.Automation;

namespace Lanvania.Mercury
{
    public class AvatarModule : Installer
    {
        public override void InstallBindings()
        {
            // Rebind drops any binding this interface already has in the container, so this
            // Instantiator single instance takes its place.
            Container.Rebind<ValneRex.IInstantiator>().ToSingle<Instantiator>();

            Container.Bind<IAvatarData>().ToSingle<AvatarData>();

            // The LOD package name is only looked up when the first name is not found; the lookups
            // run during install, not at resolve time.
            var avatarPackage = GameObject.Find("AvatarPackage") ?? GameObject.Find("AvatarPackageLOD");
            var avatar        = avatarPackage.transform.Find("Avatar") ?? avatarPackage.transform.Find("LowPolyAvatar");

            // Every item manager is a component on this one Managers object; each lambda below
            // captures it and calls GetComponent only when its binding is resolved.
            var avatarManagers = avatarPackage.transform.Find("Managers").gameObject;
            // The string identifier is what separates these six bindings of the same interface, so
            // a consumer must ask for the matching identifier.
            Container.Bind<IItemManager>("Hair").ToMethod(x => avatarManagers.GetComponent<AvatarHairItemManager>());
            Container.Bind<IItemManager>("Pattern").ToMethod(x => avatarManagers.GetComponent<AvatarPatternItemManager>());
            Container.Bind<IItemManager>("Glasses").ToMethod(x => avatarManagers.GetComponent<AvatarGlassesItemManager>());
            Container.Bind<IItemManager>("Logo").ToMethod(x => avatarManagers.GetComponent<AvatarLogoItemManager>());
            Container.Bind<IItemManager>("Shirt").ToMethod(x => avatarManagers.GetComponent<AvatarShirtItemManager>());
            Container.Bind<IItemManager>("Pants").ToMethod(x => avatarManagers.GetComponent<AvatarPantsItemManager>());

            // The pickers object is looked up once here and its NoopPicker component is fetched
            // immediately, unlike the managers.
            var pickers = avatarPackage.transform.Find("Pickers").gameObject;

            // There are no pickers in this scene.  Since the managers still need one, we'll use NoOpPickers.
            AvatarCustomizationPicker noOpPicker = pickers.GetComponent<NoopPicker>();

            // Each identifier hands back the same picker instance, so any state on it is shared by
            // all nineteen consumers.
            Container.Bind<AvatarCustomizationPicker>("Shirt").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("Pants").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("ShirtPattern").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("PantsPattern").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("Hair").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("Glasses").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("Logo").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("BodyThickness").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("PantsThickness").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("SkinColor").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("HairColor").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("EyeColor").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("ShirtColor").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("ShirtColor2").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("PantsColor").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("PantsColor2").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("ShoeColor").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("HatColor").ToMethod(x => noOpPicker);
            Container.Bind<AvatarCustomizationPicker>("HatColor2").ToMethod(x => noOpPicker);
        }
    }
}
