namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler's overload resolution priority (C# 13), which .NET Framework 4.8 does not declare: among
    /// applicable overloads, those of lower priority are not considered.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute : Attribute
    {
        /// <summary>Gives the member <paramref name="priority"/>.</summary>
        public OverloadResolutionPriorityAttribute(int priority)
        {
            Priority = priority;
        }

        /// <summary>The priority; higher wins.</summary>
        public int Priority { get; }
    }
}
