namespace Lanvania.Mercury
{
    /// <summary>
    /// The avatar's shirt items. Adds no members to ItemManager.
    /// </summary>
    public class AvatarShirtItemManager : ItemManager
    {
    }
}
