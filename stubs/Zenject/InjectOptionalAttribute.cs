// Stand-in for Zenject's [InjectOptional]: injected when bound, left null otherwise.
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : Attribute
    {
    }
}
