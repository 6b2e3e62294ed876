/*
 * Network transport choices with explicit codes 0 to 8; Config, at 0, is the default.
 */
namespace ValneRex.Enum
{
    public enum NetworkImplementation
    {
        Config = 0,
        Sockets = 1,
        Dart = 2,
        DartAsync = 3,
        IPWorks = 4,
        MsgConnectSockets = 5,
        MsgConnectMMF = 6,
        MsgConnectIntrathread = 7,
        CopyData = 8,
    };
}
