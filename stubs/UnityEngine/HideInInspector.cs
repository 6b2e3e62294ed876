// Stand-in for Unity 5's UnityEngine.HideInInspector: keeps a field out of the editor's inspector; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
