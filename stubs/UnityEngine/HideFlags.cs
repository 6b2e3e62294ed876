// Stand-in for Unity 5's UnityEngine.HideFlags: whether an object is shown and saved in the editor.
namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        HideAndDontSave
    }
}
