namespace Lanvania.Mercury
{
    /// <summary>
    /// The avatar's pants items. Adds no members to ItemManager.
    /// </summary>
    public class AvatarPantsItemManager : ItemManager
    {
    }
}
