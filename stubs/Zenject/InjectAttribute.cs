// Stand-in for Zenject's [Inject]: marks what the container fills, optionally by identifier.
using System;

namespace Zenject
{
    /// <summary>
    /// On a field, property or constructor parameter: resolved from the container, matched to the
    /// binding with the same identifier. On a constructor: the one the container calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
        public InjectAttribute()
        {
        }

        public InjectAttribute(string identifier)
        {
            Identifier = identifier;
        }

        public string Identifier { get; private set; }
    }
}
