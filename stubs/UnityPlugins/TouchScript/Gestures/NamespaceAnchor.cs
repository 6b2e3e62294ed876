// Stand-in for the TouchScript.Gestures namespace: one test imports it and uses nothing from it.
// A namespace reaches other assemblies only through a type, hence this one.
namespace TouchScript.Gestures
{
    internal static class NamespaceAnchor
    {
    }
}
