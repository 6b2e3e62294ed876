/*
 * DeterminedByServer at -1 leaves the choice to the server, unlike the fixed values USA and
 * Foreign.
 */
namespace ValneRex.Enum
{
    public enum Locale
    {
        DeterminedByServer = -1,
        USA = 0,
        Foreign = 1
    }
}
