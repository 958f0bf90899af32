/*
 * Gives each kind of id its own sealed class over one generic base, so the compiler keeps a knob
 * id from being passed where a monitor id is wanted, while every kind compares, hashes and sorts
 * by its string. Being serializable, an id crosses the boundary as a copy, and that copy still
 * equals the server's id and finds the same dictionary entry.
 */
using System;

namespace Intel.PerfTune.RemotingBoundary2
{
    /// <summary>
    /// An identifier made of one string. Two ids of the same kind are equal when their strings
    /// are equal, so a fresh instance finds the entry a dictionary holds under another one; ids
    /// sort by their string.
    /// </summary>
    [Serializable]
    public abstract class Identifier<T> : IEquatable<T>, IComparable<T>, IComparable where T : Identifier<T>
    {
        /// <summary>
        /// The constructor's null check means this is never null, so hashing and ToString need no
        /// null case.
        /// </summary>
        private readonly string m_ID;

        protected Identifier(string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            m_ID = id;
        }

        public bool Equals(T other)
        {
            // Ordinal comparison is case-sensitive and ignores culture, so "Cpu" and "CPU" are two
            // different ids.
            return !ReferenceEquals(other, null) && string.Equals(m_ID, other.m_ID, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            // An id of another kind, e.g. a MonitorID checked against a KnobID, casts to null and
            // so is unequal.
            return Equals(obj as T);
        }

        public override int GetHashCode()
        {
            // Equal strings give equal hashes, which matches Equals and lets ids serve as
            // dictionary keys.
            return m_ID.GetHashCode();
        }

        public int CompareTo(T other)
        {
            // Null sorts before any id; otherwise ordinal order, so "B" (66) sorts before "a"
            // (97).
            return ReferenceEquals(other, null) ? 1 : string.CompareOrdinal(m_ID, other.m_ID);
        }

        int IComparable.CompareTo(object obj)
        {
            // An object that is not a T casts to null here and therefore compares as greater (1).
            return CompareTo(obj as T);
        }

        public override string ToString()
        {
            return m_ID;
        }

        public static bool operator ==(Identifier<T> left, Identifier<T> right)
        {
            // Two nulls are equal, and one null against an id is not.
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right as T);
        }

        public static bool operator !=(Identifier<T> left, Identifier<T> right)
        {
            return !(left == right);
        }
    }

    [Serializable]
    public sealed class KnobID : Identifier<KnobID>
    {
        public KnobID(string id) : base(id) { }
    }

    [Serializable]
    public sealed class MonitorID : Identifier<MonitorID>
    {
        public MonitorID(string id) : base(id) { }
    }

    [Serializable]
    public sealed class ParamID : Identifier<ParamID>
    {
        public ParamID(string id) : base(id) { }
    }

    [Serializable]
    public sealed class ProfileID : Identifier<ProfileID>
    {
        public ProfileID(string id) : base(id) { }
    }

    [Serializable]
    public sealed class TestID : Identifier<TestID>
    {
        public TestID(string id) : base(id) { }
    }

    [Serializable]
    public sealed class AutoTuneID : Identifier<AutoTuneID>
    {
        public AutoTuneID(string id) : base(id) { }
    }

    [Serializable]
    public sealed class TuningTimeID : Identifier<TuningTimeID>
    {
        public TuningTimeID(string id) : base(id) { }
    }

    [Serializable]
    public sealed class VoltageSpecID : Identifier<VoltageSpecID>
    {
        public VoltageSpecID(string id) : base(id) { }
    }

    /// <summary>
    /// A profile rule's id; a new rule gets a new unique one.
    /// </summary>
    [Serializable]
    public sealed class RuleID : Identifier<RuleID>
    {
        /// <summary>
        /// Each call draws a fresh guid, so every new rule's id differs from all others.
        /// </summary>
        public RuleID() : base(Guid.NewGuid().ToString()) { }
    }
}
