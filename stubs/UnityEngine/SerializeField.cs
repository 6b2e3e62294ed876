// Stand-in for Unity 5's UnityEngine.SerializeField: marks a private field as saved with the scene; no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
