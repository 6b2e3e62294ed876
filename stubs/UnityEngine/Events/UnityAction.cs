// Stand-in for Unity 5's UnityEngine.Events.UnityAction: a listener with no argument.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
