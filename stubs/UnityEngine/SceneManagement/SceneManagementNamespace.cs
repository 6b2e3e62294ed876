// Stand-in for Unity 5's UnityEngine.SceneManagement: one file imports the namespace and uses nothing from it; an internal type makes the namespace exist in the assembly.
namespace UnityEngine.SceneManagement
{
    internal static class SceneManagementNamespace
    {
    }
}
