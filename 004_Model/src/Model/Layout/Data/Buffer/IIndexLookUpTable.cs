/*
 * Maps source indexes to destination indexes. A lookup returns a bool and gives a match with a
 * source range and a destination index.
 */
using Minoza.Model.Layout.Utils;
using System;

namespace Minoza.Model.Layout.Data.Buffer
{
    interface IIndexLookUpTable
    {
        int SourceCount { get; }
        bool TryFindDestinationIndex(int sourceIndex, out IReadOnlyLookUpTableIndexMatch indexMatch);
    }

    interface IReadOnlyLookUpTableIndexMatch
    {
        IntValueTuple SourceRange { get; }
        int Destination { get; }
    }
}
