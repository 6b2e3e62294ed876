/*
 * Track item manager that adds nothing to the base ItemManager.
 */
using ValneRex.Enum;
using Zenject;

namespace Lanvania.Mercury
{
    public class MazelCoasterTrackItemManager : ItemManager
    {
    }
}
