namespace Lanvania.Mercury
{
    /// <summary>
    /// The avatar's logo items. Adds no members to ItemManager.
    /// </summary>
    public class AvatarLogoItemManager : ItemManager
    {
    }
}
