namespace Minoza.DataComponent
{
    /// <summary>
    /// Status of a position in a RAW cycle file. The files name the same three states in several ways: outside the
    /// patch, inside it without data yet, and holding data.
    /// </summary>
    public enum PositionStatus
    {
        /// <summary>Outside the patch: nothing can be read or written there.</summary>
        Invalid = 0,

        /// <summary>Outside the patch.</summary>
        IsOutOfRange = Invalid,

        /// <summary>Outside the patch.</summary>
        OutOfRange = Invalid,

        /// <summary>Inside the patch, no data yet: a write adds it.</summary>
        New = 1,

        /// <summary>Inside the patch, no data yet.</summary>
        CanBeAdded = New,

        /// <summary>No data at this position.</summary>
        Ignored = New,

        /// <summary>No data at this position.</summary>
        Undefined = New,

        /// <summary>No data in this cell.</summary>
        EmptyCell = New,

        /// <summary>Data at this position.</summary>
        Existing = 2,

        /// <summary>Data at this position.</summary>
        Valid = Existing,

        /// <summary>Data at this position.</summary>
        Success = Existing,

        /// <summary>Data written at this position.</summary>
        Wrote = Existing,

        /// <summary>Data at this position.</summary>
        AlreadyInBuffer = Existing
    }
}
