/*
 * Lists language support modes, numbered implicitly from 0, so Immersion is the default value.
 */
namespace QuaviTix.Support
{
    public enum LanguageSupportOptions
    {
        Immersion,
        AutotranslateFade,
        L1Fade,
        AllOn,
        English
    }
}
