// Stand-in for Unity 5's UnityEngine.ExecuteInEditMode: lets a script run in the editor; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
