namespace Lanvania.Mercury
{
    /// <summary>
    /// The avatar's pattern items. Adds no members to ItemManager.
    /// </summary>
    public class AvatarPatternItemManager : ItemManager
    {
    }
}
