/*
 * Numbers nav menu buttons 0 to 4; each underscore name carries its own value.
 */
namespace Lanvania.Mercury
{
    public enum NavMenuButtons
    {
        _0,
        _1,
        Pause,
        LetsGo,
        _4
    }
}
