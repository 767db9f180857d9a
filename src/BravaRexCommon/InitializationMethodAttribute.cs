namespace BravaRex.Common
{
    using System;

    /// <summary>
    /// Marks the static method of an initialization fixture that the start-up runner calls, its
    /// parameters bound by name from the configuration parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public sealed class InitializationMethodAttribute : Attribute
    {
    }
}
