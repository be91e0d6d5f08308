/*
 * Shared helper that disposes each value of a dictionary and then empties it.
 */
using System;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Axes;

/// <summary>
/// A collection of <see cref="IDisplayAxis"/>.
/// </summary>
/// <seealso cref="IDisplayAxisCollection"/>
internal sealed partial class DisplayAxisCollection
{
    #region Logic

    /// <summary>
    /// Keys are not disposed. If a value's Dispose throws, the loop stops and the dictionary is not
    /// cleared.
    /// </summary>
    private static void ClearAndDisposeElements<TKey, TValue>(IDictionary<TKey, TValue> dictionary) where TValue : IDisposable
    {
        foreach (TValue element in dictionary.Values)
        {
            element.Dispose();
        }
        dictionary.Clear();
    }

    #endregion Logic
}
