/*
 * Supplies small helpers for two-dimensional buffers: overlap tests and intersections between
 * ranges that may be reversed, write and update counters that reset when read, a matching of one
 * destination index to a range of source indices, and a column axis that caches its window
 * positions in model units. The types share no state. The column axis depends on its base class
 * for window positions and compression settings.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net;
using BaseUtil.Net.Data;
using BaseUtil.Net.Math;
using BaseUtil.Net.Value;
using Minoza.Model.Layout.Utils;

namespace Minoza.Model.Layout.Data.Buffer
{
	internal static class AxisIntersectionHelper
	{
		public struct Intersection
		{
			/// <summary>
			/// Left at its default value, so both Start and End are 0.
			/// </summary>
			public static readonly Intersection Empty;

			public double Start;
			public double End;
		}

		public static Intersection CalculateIntersection(IReadOnlyAxis first, IReadOnlyAxis second)
		{
			// The empty result is returned only when both axes are empty. If just one is empty,
			// its bounds are still intersected.
			if (first.IsEmpty && second.IsEmpty) return Intersection.Empty;
			return CalculateIntersection(first.Start, first.End, second.Start, second.End);
		}

		/// <summary>
		/// Reversed bounds are swapped first. For example, (5, 1) and (3, 8) become (1, 5) and (3,
		/// 8), which gives Start 3 and End 5.
		/// </summary>
		public static Intersection CalculateIntersection(double firstStart, double firstEnd, double secondStart, double secondEnd)
		{
			Normalize(ref firstStart, ref firstEnd);
			Normalize(ref secondStart, ref secondEnd);
			return CalculateIntersectionNormalized(firstStart, firstEnd, secondStart, secondEnd);
		}

		public static bool AreIntersecting(double firstStart, double firstEnd, double secondStart, double secondEnd)
		{
			Normalize(ref firstStart, ref firstEnd);
			Normalize(ref secondStart, ref secondEnd);
			return AreIntersectingNormalized(firstStart, firstEnd, secondStart, secondEnd);
		}

		#region : Helpers :

		private static bool AreIntersectingNormalized(double firstStart, double firstEnd, double secondStart, double secondEnd)
		{
			// Ranges that only touch count as intersecting. For example, (0, 2) and (2, 4) give a
			// zero-length intersection at 2.
			return Comparison.IsSmallerThanOrEqual(firstStart, secondEnd) && Comparison.IsGreaterThanOrEqual(firstEnd, secondStart);
		}

		private static Intersection CalculateIntersectionNormalized(double firstStart, double firstEnd, double secondStart, double secondEnd)
		{
			if (!AreIntersectingNormalized(firstStart, firstEnd, secondStart, secondEnd)) return Intersection.Empty;

			return new Intersection
			{
				Start = Math.Max(firstStart, secondStart),
				End = Math.Min(firstEnd, secondEnd)
			};
		}

		private static void Normalize(ref double start, ref double end)
		{
			if (Comparison.IsSmallerThanOrEqual(start, end)) return;

			double temp = start;
			start = end;
			end = temp;
		}

		#endregion
	}

	internal class BufferStatisticCalculator : IBufferStatistics
	{
		private int _updateRate;
		private int _writtenDataCount;
		private int _readDataCount;

		/// <summary>
		/// Each call adds count to the written total and counts one read and one update, so the
		/// read and update counters track calls rather than data size.
		/// </summary>
		public void AddWrittenDataCount(int count)
		{
			_writtenDataCount += count;
			++_readDataCount;
			++_updateRate;
		}

		/// <summary>
		/// Each getter returns the total since its previous call and resets it to zero.
		/// </summary>
		public int GetAndClearUpdateRateCount()
		{
			int result = _updateRate;
			_updateRate = 0;
			return result;
		}

		public int GetAndClearWrittenDataCount()
		{
			int result = _writtenDataCount;
			_writtenDataCount = 0;
			return result;
		}

		public int GetAndClearReadDataCount()
		{
			int result = _readDataCount;
			_readDataCount = 0;
			return result;
		}
	}

	/// <summary>
	/// One destination index matched to a contiguous span of source indices, widened as sources are
	/// appended.
	/// </summary>
	internal class LookUpTableIndexMatch : IReadOnlyLookUpTableIndexMatch
	{
		private IntValueTuple _sourceRange;

		public IntValueTuple SourceRange => _sourceRange;
		public int Destination { get; }

		public LookUpTableIndexMatch(int destinationIndex, int sourceIndex)
		{
			Destination = destinationIndex;
			_sourceRange = new IntValueTuple(sourceIndex);
		}

		public void AppendSource(int value)
		{
			Append(value);
		}

		#region : Helpers :

		/// <summary>
		/// If the value is past Last, only Last moves. Otherwise First can only move lower. Seeded
		/// with 5, appending 7 gives (5, 7), appending 3 gives (3, 7), and appending 6 leaves the
		/// range unchanged.
		/// </summary>
		private void Append(int value)
		{
			if (value > _sourceRange.Last)
			{
				_sourceRange.Last = value;
				return;
			}
			_sourceRange.First = Math.Min(_sourceRange.First, value);
		}

		#endregion
	}

	internal sealed class TwoDimensionalBufferColumnAxis : TwoDimensionalBufferAxis
	{
		private readonly List<float> _absolutePositionsCache;
		private readonly IConverter<double, double> _modelWindowAxisUnitConverter;

		public IReadOnlyList<float> AbsolutePositionsCache => _absolutePositionsCache;

		public TwoDimensionalBufferColumnAxis(IReadOnlyDiscreteAxis sourceAxis, double targetedStart, double targetedEnd, int targetedSize) : base(sourceAxis, targetedStart, targetedEnd, targetedSize)
		{
			_modelWindowAxisUnitConverter = TwoDimensionalBufferUtils.CreateModelUnitConverter(sourceAxis.Unit);
			_absolutePositionsCache = new List<float>(WindowCount);
		}

		/// <summary>
		/// The base class is updated first so that GetPositions already reflects the new
		/// compression setting when the cache is rebuilt.
		/// </summary>
		public override void UpdateCompressionSettings(bool isBufferCompressed)
		{
			base.UpdateCompressionSettings(isBufferCompressed);
			UpdateAbsolutePositionsCache();
		}

		/// <summary>
		/// Rebuilt from scratch, converting each source-unit position to a model-unit float.
		/// WindowCount only sets the initial capacity.
		/// </summary>
		private void UpdateAbsolutePositionsCache()
		{
			_absolutePositionsCache.Clear();
			foreach (double position in GetPositions())
			{
				float modelWindowPosition = (float)_modelWindowAxisUnitConverter.Convert(position);
				_absolutePositionsCache.Add(modelWindowPosition);
			}
		}
	}
}
