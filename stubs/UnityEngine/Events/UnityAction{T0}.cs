// Stand-in for Unity 5's UnityEngine.Events.UnityAction<T0>: a listener with one argument.
namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
}
