// Stand-in for Zenject's [PostInject]: a method called once the object's members are injected.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PostInjectAttribute : Attribute
    {
    }
}
