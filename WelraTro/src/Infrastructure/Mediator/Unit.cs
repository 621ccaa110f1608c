/*
 * Value type that stands for "no result": all instances are equal, compare as 0, hash to 0 and
 * print as "()". Value is the shared instance, and Task is a completed Task<Unit> that can be
 * returned without a new allocation.
 */
using System;
using System.Threading.Tasks;

namespace WelraTro.Infrastructure.Mediator
{
    public struct Unit : IEquatable<Unit>, IComparable<Unit>, IComparable
    {
        public static readonly Unit Value = new Unit();

        public static readonly Task<Unit> Task = System.Threading.Tasks.Task.FromResult(Value);

        public int CompareTo(Unit other)
        {
            return 0;
        }

        int IComparable.CompareTo(object obj)
        {
            return 0;
        }

        public override int GetHashCode()
        {
            return 0;
        }

        public bool Equals(Unit other)
        {
            return true;
        }

        public override bool Equals(object obj)
        {
            // Any boxed Unit compares equal; null and objects of other types do not.
            return obj is Unit;
        }

        public static bool operator ==(Unit first, Unit second)
        {
            return true;
        }

        public static bool operator !=(Unit first, Unit second)
        {
            return false;
        }

        public override string ToString()
        {
            return "()";
        }
    }
}
