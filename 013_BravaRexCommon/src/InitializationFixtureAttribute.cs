namespace BravaRex.Common
{
    using System;

    /// <summary>
    /// Marks a class whose initialization methods the service runs at start-up.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class InitializationFixtureAttribute : Attribute
    {
    }
}
