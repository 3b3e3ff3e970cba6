// Stand-in for the Composite UI Application Block's ObjectBuilder, which no package registry
// serves: only what this program calls.
using System;

namespace Microsoft.Practices.ObjectBuilder
{
    /// <summary>
    /// Marks the constructor that the container calls when it creates an object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor)]
    public sealed class InjectionConstructorAttribute : Attribute
    {
    }
}
