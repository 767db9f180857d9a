namespace BravaRex.Common
{
    using System;

    /// <summary>
    /// Marks a method of an initialization fixture that the service runs at start-up.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InitializationMethodAttribute : Attribute
    {
    }
}
