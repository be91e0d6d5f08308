/*
 * Maps a cursor usage to the position type used for position lookups. Index and Scan map to their
 * namesakes, Depth maps to ParentDepth, and any other value throws NotSupportedException.
 */
namespace Minoza.Model.Extensions
{
    using System;

    using Minoza.Model.Data;
    using Minoza.Model.Position;

    internal static class CursorUsageExtensions
    {
        public static PositionType GetPositionType(this CursorUsage cursorUsage)
        {
            switch (cursorUsage)
            {
                case CursorUsage.Index:
                    return PositionType.Index;
                case CursorUsage.Scan:
                    return PositionType.Scan;
                case CursorUsage.Depth:
                    return PositionType.ParentDepth;
                default:
                    throw new NotSupportedException(string.Format("Invalid or unsupported cursor usage '{0}'.", cursorUsage));
            }
        }
    }
}
