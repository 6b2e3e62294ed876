// Stand-in for Unity 5's UnityEngine.RequireComponent: names a component that AddComponent adds first when the object lacks it.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            RequiredType = requiredComponent;
        }

        internal Type RequiredType { get; private set; }
    }
}
