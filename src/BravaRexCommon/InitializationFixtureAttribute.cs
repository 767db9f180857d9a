namespace BravaRex.Common
{
    using System;

    /// <summary>
    /// Marks a class whose initialization methods the start-up runner calls.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class InitializationFixtureAttribute : Attribute
    {
    }
}
