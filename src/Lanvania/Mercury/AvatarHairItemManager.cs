namespace Lanvania.Mercury
{
    /// <summary>
    /// The avatar's hair items. Adds no members to ItemManager.
    /// </summary>
    public class AvatarHairItemManager : ItemManager
    {
    }
}
