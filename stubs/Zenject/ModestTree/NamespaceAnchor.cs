// Stand-in for the ModestTree namespace that ships with Zenject: two files import it and use
// nothing from it. A namespace reaches other assemblies only through a type, hence this one.
namespace ModestTree
{
    internal static class NamespaceAnchor
    {
    }
}
