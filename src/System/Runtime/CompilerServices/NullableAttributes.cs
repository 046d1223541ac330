using System;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event
        | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// One flag per type in the signature; the single-byte constructor applies one flag to all
        /// of them.
        /// </summary>
        public readonly byte[] NullableFlags;

        // This attribute is used to represent the nullability of reference types in method signatures or when the node is shared between different nodes with different nullability.
        public NullableAttribute(byte i)
        {
            NullableFlags = new byte[] { i };
        }
        public NullableAttribute(byte[] i)
        {
            NullableFlags = i;
        }
    }

    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// Stores the ref safety rules version passed to the constructor.
        /// </summary>
        public readonly int Version;

        public RefSafetyRulesAttribute(int i)
        {
            this.Version = i;
        }
    }
}
