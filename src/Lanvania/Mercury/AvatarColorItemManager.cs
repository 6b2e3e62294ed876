/*
 * Declares a distinct ItemManager component type that adds no members of its own.
 */
namespace Lanvania.Mercury
{
    public class AvatarColorItemManager : ItemManager
    {
    }
}
