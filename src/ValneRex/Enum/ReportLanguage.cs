/*
 * Uses the same codes as ManagerLanguage for the shared languages, leaves 9 and 10 unused, and
 * adds Russian at 12.
 */
namespace ValneRex.Enum
{
    public enum ReportLanguage
    {
        English = 0,
        Japanese = 1,
        Spanish = 2,
        ChineseTraditional = 3,
        ChineseSimplified = 4,
        Korean = 5,
        PortugueseBrazil = 6,
        French = 7,
        HaitianCreole = 8,
        Vietnamese = 11,
        Russian = 12,
    }
}
