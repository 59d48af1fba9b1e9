/*
 * Declares internal attribute types that this assembly supplies for itself, so code compiled
 * against it can use them. IgnoresAccessChecksToAttribute applies only to assemblies, may be
 * repeated, and keeps no state: its constructor discards the assembly name. EmbeddedAttribute is
 * an empty marker. The two nullable attributes carry byte flags, either one shared flag or one
 * flag per position.
 */
namespace System.Runtime.CompilerServices
{
    // This is here because there is https://github.com/dotnet/runtime/issues/49250
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal sealed class IgnoresAccessChecksToAttribute : Attribute
    {
        /// <summary>
        /// The argument is written into assembly metadata, but the instance stores nothing.
        /// </summary>
        public IgnoresAccessChecksToAttribute(string assemblyName)
        {
        }
    }
}

namespace Microsoft.CodeAnalysis
{
    using System;

    // This is here because there is https://github.com/dotnet/roslyn/issues/78337
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Parameter | AttributeTargets.ReturnValue |
        AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event |
        AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum,
        AllowMultiple = false, Inherited = false)]
    internal sealed class EmbeddedAttribute : System.Attribute
    {
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Delegate | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// A single flag that applies to the whole declaration this attribute marks.
        /// </summary>
        public readonly byte Flag;

        /// <summary>
        /// Stores the given byte unchanged, with no range check.
        /// </summary>
        public NullableContextAttribute(byte flag) => Flag = flag;
    }

    [AttributeUsage(
        AttributeTargets.Class |
        AttributeTargets.Event |
        AttributeTargets.Field |
        AttributeTargets.GenericParameter |
        AttributeTargets.Parameter |
        AttributeTargets.Property |
        AttributeTargets.ReturnValue,
        AllowMultiple = false,
        Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Holds one or more flags, depending on which constructor built the instance.
        /// </summary>
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Wraps one flag in a one-element array, so readers can always treat NullableFlags as an
        /// array.
        /// </summary>
        public NullableAttribute(byte flag) => NullableFlags = new byte[] { flag };

        /// <summary>
        /// Keeps the caller's array reference rather than a copy, and accepts any length, including
        /// null.
        /// </summary>
        public NullableAttribute(byte[] flags) => NullableFlags = flags;
    }
}
