using System;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Extension
{
    /// <summary>
    /// A set of flags of the enum <typeparamref name="T"/>, stored as the bits of an unsigned long.
    /// </summary>
    public struct Flags<T> where T : struct, Enum
    {
        private ulong _value;

        /// <summary>The flags whose bits are set in <paramref name="value"/>.</summary>
        public Flags(ulong value)
        {
            _value = value;
        }

        /// <summary>Sets <paramref name="flag"/> and returns the flags.</summary>
        public Flags<T> Set(T flag)
        {
            _value |= Convert.ToUInt64(flag);
            return this;
        }

        /// <summary>True when <paramref name="flag"/> is set.</summary>
        public bool IsSet(T flag)
        {
            var bits = Convert.ToUInt64(flag);
            return (_value & bits) == bits;
        }

        /// <summary>The bits of the flags.</summary>
        public static implicit operator ulong(Flags<T> flags)
        {
            return flags._value;
        }
    }
}
