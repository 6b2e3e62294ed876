namespace Lanvania.Mercury
{
    /// <summary>
    /// The avatar's glasses items. Adds no members to ItemManager.
    /// </summary>
    public class AvatarGlassesItemManager : ItemManager
    {
    }
}
