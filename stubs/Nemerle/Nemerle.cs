// A stand-in for Nemerle's runtime library, which no package registry serves: only the members that
// the generated code of the Nitra runtime calls, written from those calls.
using System;

namespace Nemerle.Core
{
    public class AssertionException : Exception
    {
        public AssertionException(string file, int line, string condition, string message)
            : base(string.Format("assertion ({0}) failed in {1}:{2} {3}", condition, file, line, message))
        {
        }
    }

    /// <summary>
    /// Only the two cases. Nemerle's option also has members such as IsSome, IsNone and Value.
    /// </summary>
    public abstract class option<T>
    {
        public sealed class Some : option<T>
        {
            public readonly T val;

            public Some(T val)
            {
                this.val = val;
            }
        }

        public sealed class None : option<T>
        {
            public static readonly None _N_constant_object = new None();

            private None()
            {
            }
        }
    }
}

namespace Nemerle.Builtins
{
    // Only the element type of the empty descriptor arrays: nothing reads a tuple's fields.
    public sealed class Tuple<T1, T2>
    {
    }
}

namespace Nemerle.Internal
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class IgnoreFieldAttribute : Attribute
    {
    }
}

namespace Nemerle.Diagnostics
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class CompileStatisticAttribute : Attribute
    {
        private readonly string _section;

        public CompileStatisticAttribute(string section)
        {
            _section = section;
        }

        public string Section
        {
            get { return _section; }
        }
    }
}
